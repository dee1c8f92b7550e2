using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Braletor.Galrovio.Revit.Tests;

namespace ConnectExample
{
    /// <summary>
    /// Plays the host's part: opens a model file, starts the add-in's command with the file's
    /// picks, runs the events it raises until none is left, and prints the model.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ConnectExample MODEL_FILE");
                // Exit code 2 marks a usage error, apart from the 1 given when the command does
                // not succeed.
                return 2;
            }

            var application = new Application();
            var document = application.OpenDocumentFile(new FilePath(args[0]), new OpenOptions());
            var uiApplication = new UIApplication(application);
            var message = string.Empty;
            IExternalCommand command = new MEPCurveConnectCommandTest();
            var result = command.Execute(new ExternalCommandData { Application = uiApplication }, ref message, new ElementSet());
            // The events the command raises run only here, so loop until a pass runs none, since
            // an event may raise another.
            while (ExternalEvent.RunPending(uiApplication) > 0)
            {
            }

            Console.WriteLine($"Command: {result}");
            // Ordered by id so that the output of two runs on one model lines up.
            foreach (var element in new FilteredElementCollector(document).Where(e => e is MEPCurve || e is FamilyInstance).OrderBy(e => e.Id.IntegerValue))
            {
                Print(element);
            }

            return result == Result.Succeeded ? 0 : 1;
        }

        private static void Print(Element element)
        {
            // Main's filter lets through only MEPCurves and FamilyInstances, so anything else here
            // is a FamilyInstance.
            var connectors = element is MEPCurve curve ? curve.ConnectorManager : ((FamilyInstance)element).MEPModel.ConnectorManager;
            var place = element.Location is LocationCurve location
                ? $"{location.Curve.GetEndPoint(0)} - {location.Curve.GetEndPoint(1)}"
                : $"at {((LocationPoint)element.Location).Point}";
            var kind = element is FamilyInstance fitting ? fitting.Symbol.FamilyName : element.GetType().Name;
            Console.WriteLine($"{kind} {element.Id}: {place}");
            foreach (Connector connector in connectors.Connectors)
            {
                var others = connector.AllRefs.OfType<Connector>().Select(c => $"{c.Owner.GetType().Name} {c.Owner.Id}").ToList();
                Console.WriteLine($"  connector {connector.Id} at {connector.Origin}: {(others.Any() ? string.Join(", ", others) : "free")}");
            }
        }
    }
}
