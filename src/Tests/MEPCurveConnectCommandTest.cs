/*
 * Revit command that has the user pick two connectable MEP curves of the same class and joins them
 * in one transaction, then raises an external event so the pick-and-connect cycle repeats. The
 * command's Execute registers the UIApplication in the container and creates the event; both must
 * happen before Connect reads Application or raises Event. The handler's Execute only runs Connect
 * again. A cancel surfacing as Revit's OperationCanceledException ends the cycle quietly, and any
 * other exception is shown in a dialog, which also ends it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.SelectionFilters;
using Braletor.Galrovio.Tools.IoC;
using Braletor.Galrovio.Tools.IoC.Extensions;

namespace Braletor.Galrovio.Revit.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class MEPCurveConnectCommandTest : ContainerObject, IExternalCommand, IExternalEventHandler
    {
        private UIApplication _application;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Container.Singleton(commandData.Application);
            Event = ExternalEvent.Create(this);
            Connect();
            return Result.Succeeded;
        }

        public void Execute(UIApplication app)
        {
            Connect();
        }

        public string GetName()
        {
            return "Connect";
        }

        /// <summary>
        /// Filled on first read from the container, which the command's Execute must already have
        /// populated.
        /// </summary>
        private UIApplication Application => _application ?? (_application = Container.GetService<UIApplication>());

        private ExternalEvent Event { get; set; }

        private void Connect()
        {
            try
            {
                Selection selection = Application.ActiveUIDocument.Selection;
                Document document = Application.ActiveUIDocument.Document;
                MEPCurve mepCurveA = selection.SelectElement<MEPCurve>(document, "请选择第一根管线");
                // The second pick accepts only a different element of exactly the same runtime
                // class as the first, which CanConnect approves with default options.
                ElementId secondMepCurveId = selection.SelectElement(
                    new DelegateElementSelectionFilter(e =>
                        e.Id != mepCurveA.Id && e is MEPCurve candidate && candidate.GetType() == mepCurveA.GetType() &&
                        mepCurveA.CanConnect(candidate, new MEPCurveConnectOptions())),
                    "请选择第二根" + mepCurveA.GetTypeName());
                // If the cast yields null, the connect is skipped but the event is still raised
                // again.
                MEPCurve mepCurveB = document.GetElement(secondMepCurveId) as MEPCurve;

                if (mepCurveA != null && mepCurveB != null)
                {
                    document.Transaction(() => mepCurveA.Connect(mepCurveB, new MEPCurveConnectOptions(), false), new TransactionOptions("连接管线"));
                }

                // Raising the event queues the handler's Execute, which calls Connect again, so
                // picking repeats until a cancel or an error skips this line.
                Event.Raise();
            }
            catch (OperationCanceledException)
            {
            }
            catch (System.Exception ex)
            {
                TaskDialog.Show("Error", ex.ToString());
            }
        }
    }
}
