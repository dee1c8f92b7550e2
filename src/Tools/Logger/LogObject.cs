using System;
using Braletor.Galrovio.Tools.IoC;
using Braletor.Galrovio.Tools.Logger.LogBroadcaster;

namespace Braletor.Galrovio.Tools.Logger
{
    /// <summary>
    /// Base of the objects that log their errors.
    /// </summary>
    public abstract class LogObject : ContainerObject
    {
        protected void Error(Exception exception)
        {
            Broadcaster.Error(exception);
        }
    }
}
