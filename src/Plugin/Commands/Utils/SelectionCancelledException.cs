/*
 * Reports that the user cancelled a Revit pick. It keeps Revit's cancellation exception and
 * records whether pre-selected elements had been highlighted when the cancel happened.
 */
using System;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Utils
{
    public class SelectionCancelledException : Exception
    {
        /// <summary>
        /// The Revit exception is stored only in the property below; it is not passed to the base
        /// Exception as InnerException, and no message is set.
        /// </summary>
        public SelectionCancelledException(Autodesk.Revit.Exceptions.OperationCanceledException operationCanceledException)
        {
            OperationCanceledException = operationCanceledException;
        }

        public bool HasHighlightElements { get; set; }

        public Autodesk.Revit.Exceptions.OperationCanceledException OperationCanceledException { get; }
    }
}
