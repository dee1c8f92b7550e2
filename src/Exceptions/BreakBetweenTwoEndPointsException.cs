/*
 * Message-only exception; the constructor passes the message straight to System.Exception and adds
 * no data.
 */
using System;

namespace Braletor.Galrovio.Revit.Exceptions
{
    /// <summary>
    /// 当打断掉的计算距离超出管线时抛出该异常
    /// </summary>
    public class BreakBetweenTwoEndPointsException : Exception
    {
        public BreakBetweenTwoEndPointsException(string message) : base(message)
        {
        }
    }
}
