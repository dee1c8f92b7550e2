using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Revit.Tests;
using Xunit;

// The tests share one application and one container, as Revit's process does, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Braletor.Galrovio.Revit.UnitTests
{
    /// <summary>
    /// The host's part, one per process as in Revit: one application, whose active document is the
    /// one a test makes last. The add-in's command runs once first, as Revit would start it, with
    /// no pick scripted, so the user cancels at once.
    /// </summary>
    internal static class TestHost
    {
        public static readonly Application App = new Application();
        public static readonly UIApplication UIApp = new UIApplication(App);

        static TestHost()
        {
            NewDocument();
            var message = string.Empty;
            new MEPCurveConnectCommandTest().Execute(new ExternalCommandData { Application = UIApp }, ref message, new ElementSet());
        }

        public static Document NewDocument()
        {
            App.Picks.Clear();
            return new Document(App);
        }

        public static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        /// <summary>The user is going to click these elements, in order.</summary>
        public static void Pick(params Element[] elements) => elements.ToList().ForEach(e => App.Picks.Enqueue(ScriptedPick.Click(e.Id)));

        /// <summary>What the action writes to the standard output, or to the error stream.</summary>
        public static string Output(Action action, bool error = false)
        {
            var output = new StringWriter();
            var previous = error ? Console.Error : Console.Out;
            if (error) Console.SetError(output);
            else Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                if (error) Console.SetError(previous);
                else Console.SetOut(previous);
            }

            return output.ToString();
        }
    }
}
