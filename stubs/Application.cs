// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The host application: the documents it opened, the last one active, and the picks the user
    /// is going to make, in order.
    /// </summary>
    public class Application
    {
        public Queue<ScriptedPick> Picks { get; } = new Queue<ScriptedPick>();

        internal Document ActiveDocument { get; private set; }

        internal void Opened(Document document) => ActiveDocument = document;

        /// <summary>
        /// Opens a model file: one line a curve, "kind x1 y1 z1 x2 y2 z2 size..." in feet, where
        /// kind is pipe, flexpipe or conduit (size: diameter), cabletray (width height), or duct or
        /// flexduct followed by round (diameter), rectangular or oval (width height); then lines
        /// "pick N", each picking the N-th curve of the file. A line starting with # is a comment.
        /// </summary>
        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            var lines = File.ReadAllLines(modelPath.Path);
            var document = new Document(this);
            var curves = new List<MEPCurve>();
            foreach (var raw in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var words = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "pick")
                {
                    Picks.Enqueue(ScriptedPick.Click(curves[int.Parse(words[1]) - 1].Id));
                    continue;
                }

                var shape = ConnectorProfileType.Round;
                var first = 1;
                if (words[0] == "duct" || words[0] == "flexduct")
                {
                    shape = (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), words[1], true);
                    first = 2;
                }

                var n = words.Skip(first).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                var start = new XYZ(n[0], n[1], n[2]);
                var end = new XYZ(n[3], n[4], n[5]);
                var height = n.Length > 7 ? n[7] : n[6];
                switch (words[0])
                {
                    case "pipe": curves.Add(Pipe.Create(document, start, end, n[6])); break;
                    case "flexpipe": curves.Add(FlexPipe.Create(document, start, end, n[6])); break;
                    case "conduit": curves.Add(Conduit.Create(document, start, end, n[6])); break;
                    case "cabletray": curves.Add(CableTray.Create(document, start, end, n[6], height)); break;
                    case "duct": curves.Add(Duct.Create(document, start, end, shape, n[6], height)); break;
                    case "flexduct": curves.Add(FlexDuct.Create(document, start, end, shape, n[6], height)); break;
                    default: throw new InvalidDataException($"Unknown kind of curve: {raw}");
                }
            }

            return document;
        }
    }
}
