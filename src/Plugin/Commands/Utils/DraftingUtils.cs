/*
 * Draws debugging geometry into a Revit document as model lines and text notes: axes, coordinate
 * frames, bounding boxes, polylines, polygons and the edges of planar faces. Each public method
 * returns quietly when the document or another required input is null. Most drawing ends in the
 * two-point DrawModelLine, which skips near-coincident endpoints and swallows any failure. Methods
 * whose flag is named transaction open their own transaction when it is true; the rest pass false
 * and expect the caller to have one open. Text uses the given note type, or a cached default that
 * is found or created by name in the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Utils
{
    public static class DraftingUtils
    {
        /// <summary>
        /// Cached across calls for the document that needed it last; another document, or the same
        /// one after the type was rolled back, finds or makes its own.
        /// </summary>
        private static TextNoteType _defaultTextNoteType;

        /// <summary>
        /// displayLength is in millimetres and is converted to internal units, and the direction is
        /// normalized first, so its length doesn't matter: origin (0,0,0), direction (0,0,5) and
        /// 1000 put the end 1000 mm up the Z axis.
        /// </summary>
        public static void DrawAxis(Document document, XYZ origin, XYZ direction, double displayLength = 1000,
                                    string symbol = null, TextNoteType textNoteType = null)
        {
            if (document == null || origin == null || direction == null)
            {
                return;
            }

            var end = origin.Add(direction.Normalize().Multiply(displayLength.MillimeterToInternal()));
            DrawModelLine(document, origin, end, false);

            // The label is placed at the far end of the axis.
            if (symbol != null && !string.IsNullOrWhiteSpace(symbol))
            {
                DrawText(document, end, symbol, textNoteType);
            }
        }

        public static void DrawBoundingBox(Document document, BoundingBoxXYZ boundingBox)
        {
            if (document == null || boundingBox == null)
            {
                return;
            }

            // Min and Max are in the box's own coordinates, so the edges are found there and each
            // corner is mapped to model coordinates as it is drawn.
            var min = boundingBox.Min;
            var max = boundingBox.Max;
            var vertexes = new List<XYZ>
                           {
                               min,
                               new XYZ(max.X, min.Y, min.Z),
                               new XYZ(min.X, max.Y, min.Z),
                               new XYZ(min.X, min.Y, max.Z),
                               max,
                               new XYZ(min.X, max.Y, max.Z),
                               new XYZ(max.X, min.Y, max.Z),
                               new XYZ(max.X, max.Y, min.Z)
                           };
            // Each vertex is paired only with the vertices after it, so every pair appears once.
            vertexes.SelectMany((vertexI, i) => vertexes.Skip(i + 1).Select(vertexJ => new Tuple<XYZ, XYZ>(vertexI, vertexJ)))
                    .ToList()
                    .ForEach(tuple =>
                             {
                                 // When two coordinates match (by IsEqualTo), the pair runs along
                                 // one axis. In a flat box more pairs qualify, and coincident ones
                                 // are dropped by DrawModelLine.
                                 if ((tuple.Item1.X.IsEqualTo(tuple.Item2.X) && tuple.Item1.Y.IsEqualTo(tuple.Item2.Y)) || (tuple.Item1.X.IsEqualTo(tuple.Item2.X) && tuple.Item1.Z.IsEqualTo(tuple.Item2.Z)) || (tuple.Item1.Y.IsEqualTo(tuple.Item2.Y) && tuple.Item1.Z.IsEqualTo(tuple.Item2.Z)))
                                 {
                                     DrawModelLine(document, boundingBox.Transform.OfPoint(tuple.Item1), boundingBox.Transform.OfPoint(tuple.Item2), false);
                                 }
                             });
        }

        public static void DrawBoundingBox(Document document, Element element)
        {
            if (document == null || element == null)
            {
                return;
            }

            // The box is taken from the active view; an element with no box there gets null from
            // get_BoundingBox, so nothing is drawn.
            DrawBoundingBox(document, element.get_BoundingBox(document.ActiveView));
        }

        /// <summary>
        /// In symbols, Item1 labels the origin and Item2 to Item4 label the X, Y and Z axes; a null
        /// tuple draws unlabeled axes.
        /// </summary>
        public static void DrawCoordinates(Document document, Transform transform, double displayLength = 1000,
                                           Tuple<string, string, string, string> symbols = null, TextNoteType textNoteType = null)
        {
            if (document == null || transform == null)
            {
                return;
            }

            DrawText(document, transform.Origin, symbols?.Item1, textNoteType);
            DrawAxis(document, transform.Origin, transform.BasisX, displayLength, symbols?.Item2, textNoteType);
            DrawAxis(document, transform.Origin, transform.BasisY, displayLength, symbols?.Item3, textNoteType);
            DrawAxis(document, transform.Origin, transform.BasisZ, displayLength, symbols?.Item4, textNoteType);
        }

        public static void DrawModelLine(Document document, Line line, bool transaction)
        {
            if (document == null || line == null)
            {
                return;
            }

            // With transaction true the method reruns itself with false inside a named
            // transaction, so the curve is created once, within that transaction.
            if (transaction)
            {
                document.Transaction(() => DrawModelLine(document, line, false), new TransactionOptions("draw a model line"));
                return;
            }

            // NewModelCurve needs the curve to lie in the sketch plane, so a plane is built to
            // contain this line.
            document.Create.NewModelCurve(line, NewSketchPlanePassLine(document, line));
        }

        public static void DrawModelLine(Document document, XYZ startPoint, XYZ endPoint, bool transaction)
        {
            // Almost-equal endpoints are skipped before Line.CreateBound. Any exception from
            // creating or drawing the line is swallowed, so a bad segment leaves nothing drawn and
            // raises no error.
            if (document == null || startPoint == null || endPoint == null || startPoint.IsAlmostEqualTo(endPoint))
            {
                return;
            }

            try
            {
                DrawModelLine(document, Line.CreateBound(startPoint, endPoint), transaction);
            }
            catch (Exception)
            {
            }
        }

        public static void DrawModelLines(Document document, IEnumerable<Line> lines, bool transaction)
        {
            if (document == null)
            {
                return;
            }

            // With transaction true, all lines share one transaction. Unlike the point overload, a
            // failure here is not caught and propagates.
            if (transaction)
            {
                document.Transaction(() => DrawModelLines(document, lines, false), new TransactionOptions("draw model lines"));
                return;
            }

            lines?.ToList()?.ForEach(line => DrawModelLine(document, line, false));
        }

        public static void DrawModelLines(Document document, IEnumerable<XYZ> points, bool closed)
        {
            if (document == null || points == null)
            {
                return;
            }

            // The points are copied to a list so the closing point can be appended without
            // touching the caller's sequence.
            var tempPoints = points.ToList();

            if (tempPoints.Count < 2)
            {
                return;
            }

            if (closed)
            {
                // Repeating the first point adds the closing segment: A, B, C closed give A-B, B-C
                // and C-A.
                tempPoints.Add(tempPoints.First());
            }

            for (var i = 0; i < tempPoints.Count - 1; i++)
            {
                DrawModelLine(document, tempPoints[i], tempPoints[i + 1], false);
            }
        }

        public static void DrawPlanarFace(Document document, PlanarFace planarFace)
        {
            if (document == null || planarFace == null)
            {
                return;
            }

            // Edges are cast with as, so curved edges become null and are skipped by the null
            // check in the Line overload.
            DrawModelLines(document,
                           planarFace.EdgeLoops.OfType<EdgeArray>().SelectMany(edgeArray =>
                                                                                   edgeArray.OfType<Edge>().Select(edge => edge.AsCurve() as Line)), false);
        }

        public static void DrawPolygons(Document document, IEnumerable<IEnumerable<XYZ>> loops, bool closed = true)
        {
            if (document == null)
            {
                return;
            }

            // For a closed loop of four points, i runs from 0 to 2, and at i = 2 the segment from
            // point 3 back to point 0 is added, giving four segments; a loop with fewer than two
            // points draws nothing.
            loops?.Select(loop => loop.ToList()).ToList().ForEach(loop =>
                                                                  {
                                                                      for (int i = 0; i < loop.Count - 1; i++)
                                                                      {
                                                                          DrawModelLine(document, loop[i], loop[i + 1], false);
                                                                          if (i == loop.Count - 2 && closed)
                                                                          {
                                                                              DrawModelLine(document, loop[i + 1], loop[0], false);
                                                                          }
                                                                      }
                                                                  });
        }

        public static void DrawText(Document document, XYZ origin, string text, TextNoteType textNoteType = null)
        {
            if (document == null || origin == null || string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            if (textNoteType == null)
            {
                textNoteType = GetDefaultTextNoteType(document);
            }

            // The note is created in the active view only.
            TextNote.Create(document, document.ActiveView.Id, origin, text, new TextNoteOptions(textNoteType.Id));
        }

        /// <summary>
        /// The cache is refreshed when it is empty, no longer a valid object, or from another
        /// document. A type with the target name is reused before a new one is duplicated, so
        /// repeat calls in one document share a single type.
        /// </summary>
        private static TextNoteType GetDefaultTextNoteType(Document document)
        {
            if (_defaultTextNoteType == null || !_defaultTextNoteType.IsValidObject || !_defaultTextNoteType.Document.Equals(document))
            {
                var textHeight = 0.5;
                // The height is formatted to one decimal in the name, so 0.5 gives a name ending
                // in "0.5 mm".
                var targetTypeName = $"DraftUtils default text - {textHeight:0.0} mm";
                _defaultTextNoteType =
                    new FilteredElementCollector(document).OfClass(typeof(TextNoteType))
                                                          .FirstOrDefault(type => type.Name == targetTypeName) as TextNoteType;
                // Duplicating changes the document and needs an open transaction; if the document
                // has no default text type, null is returned.
                if (_defaultTextNoteType == null)
                {
                    var defaultTypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                    _defaultTextNoteType = (document.GetElement(defaultTypeId) as TextNoteType)?.Duplicate(targetTypeName) as TextNoteType;
                    // The text size is 0.5 mm converted to internal units, with a width factor of
                    // 1.
                    _defaultTextNoteType?.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(textHeight.MillimeterToInternal());
                    _defaultTextNoteType?.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(1);
                }
            }

            return _defaultTextNoteType;
        }

        private static SketchPlane NewSketchPlanePassLine(Document document, Line line)
        {
            if (document == null || line == null)
            {
                return null;
            }

            var p = line.GetEndPoint(0);
            var q = line.GetEndPoint(1);

            // The normal is always perpendicular to the line. If the endpoints share X, the line
            // lies in a constant-X plane, so BasisX is the normal; Y and Z follow the same rule.
            // Otherwise Z×d = (-dy, dx, 0), which is nonzero because a vertical line already
            // matched on X: for (0,0,0)→(1,1,1) this gives (-1,1,0) normalized, whose dot product
            // with the line is 0.
            XYZ normal = p.X.IsEqualTo(q.X)
                             ? XYZ.BasisX
                             : p.Y.IsEqualTo(q.Y) ? XYZ.BasisY : p.Z.IsEqualTo(q.Z) ? XYZ.BasisZ : XYZ.BasisZ.CrossProduct(line.Direction).Normalize();

            return SketchPlane.Create(document, p.Create(normal));
        }
    }
}
