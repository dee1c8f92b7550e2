/*
 * Exercises the family, document, element, drafting, geometry and join helpers against documents
 * from the test host, with one xUnit class per area. Each class takes a fresh document in a field
 * initializer, and xUnit builds a new instance for every test, so no state carries from one test
 * to the next. The family tests also own a unique temporary folder, created in the constructor and
 * deleted recursively in Dispose. Into that folder the File helper writes small text files, which
 * the tests then load as a model or as a family's types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Braletor.Galrovio.Revit.Attributes;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.Plugin.Commands.Extensions;
using Braletor.Galrovio.Revit.Plugin.Commands.Utils;
using Xunit;
using static Braletor.Galrovio.Revit.UnitTests.TestHost;

namespace Braletor.Galrovio.Revit.UnitTests
{
    public class FamilyAndDocumentTests : IDisposable
    {
        private readonly Document _document = NewDocument();
        /// <summary>
        /// A new GUID per instance keeps repeated or parallel runs from sharing files, and Dispose
        /// removes the folder with everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public FamilyAndDocumentTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Writes each argument as one line and returns the full path, ready for the open or import
        /// helpers; an existing file of the same name is overwritten.
        /// </summary>
        private string File(string name, params string[] lines)
        {
            var path = Path.Combine(_folder, name);
            System.IO.File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Passed wherever an overload takes load options; no assertion here depends on how it
        /// answers.
        /// </summary>
        private class LoadOptions : IFamilyLoadOptions
        {
        }

        [Fact]
        public void OpenRevitDocument_MakesAReadOnlyFileWritableAndLogsAMissingOne()
        {
            // The two pipe lines in the text give the model the two pipes counted below.
            var path = File("model.txt", "pipe 0 0 0 8 0 0 0.5", "pipe 10 2 0 10 10 0 0.5");
            // Marked read-only first, so the assertion after opening shows that the helper clears
            // the flag.
            System.IO.File.SetAttributes(path, FileAttributes.ReadOnly);
            var document = App.OpenRevitDocument(path);
            Assert.False(new FileInfo(path).IsReadOnly);
            Assert.Equal(2, new FilteredElementCollector(document).OfClass(typeof(Pipe)).Count());

            // Assigned inside the lambda so the result can be checked after the output is
            // captured: a missing path yields null and a message naming the file.
            Document missing = null;
            Assert.Contains("missing.txt", Output(() => missing = App.OpenRevitDocument(Path.Combine(_folder, "missing.txt")), true));
            Assert.Null(missing);
        }

        [Fact]
        public void ImportFamily_LoadsOnceWithOrWithoutItsTransaction()
        {
            var valve = File("Valve.rfa", "DN50", "DN100");
            // The true argument takes the with-transaction path. The family takes its name from
            // the file name without the extension, and its types from the file's lines, in order.
            var family = _document.ImportFamily(valve, true);
            Assert.Equal("Valve", family.Name);
            Assert.Equal(new[] { "DN50", "DN100" }, family.GetFamilySymbols().Select(s => s.Name));
            Assert.Same(family, _document.FindFamily("Valve"));
            // Loading the same file again returns null, with or without load options, while new
            // files load through both the options overload and the path-only overload.
            Assert.Null(_document.ImportFamily(valve));
            Assert.Null(_document.ImportFamily(valve, new LoadOptions()));
            Assert.NotNull(_document.ImportFamily(File("Damper.rfa", "A"), new LoadOptions(), true));
            Assert.NotNull(_document.ImportFamily(File("Tap.rfa", "A")));
            Assert.Null(_document.FindFamily("Pump"));
        }

        [Fact]
        public void ImportFamilySymbol_ByNameOrTheFirstType()
        {
            // A matching name picks that type and a blank name falls back to the first type, but
            // an unknown name gives null instead of falling back.
            Assert.Equal("DN100", _document.ImportFamilySymbol(File("Valve.rfa", "DN50", "DN100"), "DN100", new LoadOptions(), true).Name);
            Assert.Equal("DN50", _document.ImportFamilySymbol(File("Gate.rfa", "DN50", "DN100"), " ", new LoadOptions()).Name);
            Assert.Equal("B1", _document.ImportFirstFamilySymbol(File("Bend.rfa", "B1", "B2"), new LoadOptions()).Name);
            Assert.Null(_document.ImportFamilySymbol(File("Cap.rfa", "C1"), "C9", new LoadOptions()));
        }

        [Fact]
        public void LoadFamilySymbol_ByIdOrByFamilyAndName()
        {
            var family = _document.ImportFamily(File("Valve.rfa", "DN50", "DN100"));
            var symbols = family.GetFamilySymbols().ToList();
            // By element id the exact symbol comes back. By family id, an unknown type name falls
            // back to the first symbol, and an invalid family id gives null.
            Assert.Same(symbols[1], _document.LoadFamilySymbol(symbols[1].Id));
            Assert.Same(symbols[1], _document.LoadFamilySymbol(family.Id, "DN100"));
            Assert.Same(symbols[0], _document.LoadFamilySymbol(family.Id, "DN999"));
            Assert.Null(_document.LoadFamilySymbol(ElementId.InvalidElementId, "DN50"));
            // The loaded family reports Generic Models as its category, the two category helpers
            // agree with FamilyCategory, and a null family gives null.
            Assert.Equal(BuiltInCategory.OST_GenericModel, (BuiltInCategory)family.GetCategoryId().IntegerValue);
            Assert.Same(family.FamilyCategory, family.GetCategory());
            Assert.Same(family.FamilyCategory, family.GetFamilyCategory());
            Assert.Null(((Family)null).GetFamilyCategory());
        }

        [Fact]
        public void EnsureAvailability_ActivatesWithOrWithoutItsTransaction()
        {
            var symbols = _document.ImportFamily(File("Valve.rfa", "DN50", "DN100")).GetFamilySymbols().ToList();
            // Freshly imported symbols start inactive; EnsureAvailability activates them on its
            // own and inside an enclosing transaction, where the false argument is also accepted.
            Assert.False(symbols[0].IsActive);
            Assert.True(symbols[0].EnsureAvailability().IsActive);
            _document.Transaction(() =>
            {
                Assert.True(symbols[0].EnsureAvailability().IsActive);
                Assert.True(symbols[1].EnsureAvailability(false).IsActive);
            }, new TransactionOptions("outer"));
        }

        [Fact]
        public void ViewsAndIds()
        {
            // While the active view is a 3D view, that view is the one returned.
            Assert.Same(_document.ActiveView, _document.GetView3D());
            var active = _document.ActiveView;
            // A template View3D and a plain active view are added, so the lookup has to skip both
            // and still return the original 3D view.
            new View3D(_document) { IsTemplate = true };
            _document.ActiveView = new View(_document);
            Assert.Same(active, _document.GetView3D());
            // Separate documents yield different ids.
            Assert.NotEqual(new Document().DocumentId(), _document.DocumentId());
        }
    }

    /// <summary>
    /// Ties the class to a fixed schema GUID and name; each property below maps to one string field
    /// named in its attribute.
    /// </summary>
    [GalrovioSchema("6f1e1d7a-3b0c-4f5e-9a41-2f8d0c6b7e15", Name = "PipeNote")]
    public class PipeNote
    {
        [GalrovioEntity(DataType = typeof(string), FieldName = "Note")]
        public string Note { get; set; }

        [GalrovioEntity(DataType = typeof(string), FieldName = "Owner")]
        public string Owner { get; set; }
    }

    public class ElementTests
    {
        private readonly Document _document = NewDocument();

        [Fact]
        public void Categories_OfElementsAndTheirParents()
        {
            var kinds = new[] { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Ceilings, BuiltInCategory.OST_Roofs, BuiltInCategory.OST_RoofSoffit, BuiltInCategory.OST_StructuralFraming };
            // Each element gets one of the six categories, and the predicates in the next array
            // follow the same order.
            var elements = kinds.Select(k => new Element(_document, k, P(0, 0), P(1, 1, 1))).ToList();
            Assert.Equal(kinds.ToList(), elements.Select(e => e.GetBuiltInCategory()).ToList());
            var tests = new Func<Element, bool>[] { ElementExtensions.IsWall, ElementExtensions.IsFloor, ElementExtensions.IsCeiling, ElementExtensions.IsRoof, ElementExtensions.IsRoofSoffit, ElementExtensions.IsBeam };
            for (var i = 0; i < kinds.Length; i++)
            {
                // For predicate i the expected row is true only at position i. For example, i = 2
                // (IsCeiling) expects false, false, true, false, false, false, so each predicate
                // accepts its own category and rejects the other five.
                Assert.Equal(Enumerable.Range(0, kinds.Length).Select(j => j == i), elements.Select(tests[i]));
            }

            var walls = elements[0].Category;
            // Two levels of subcategory under the wall category test the walk up the parent chain.
            var child = new Category(new ElementId(9001), CategoryType.Model, walls);
            var grandchild = new Category(new ElementId(9002), CategoryType.Model, child);
            // Parents are followed to the top: a top-level category is its own root, and null
            // stays null.
            Assert.Same(walls, grandchild.GetRootCategory());
            Assert.Same(walls, walls.GetRootCategory());
            Assert.Null(((Category)null).GetRootCategory());
            // Subcategory checks are strict, so an ancestor matches but the category itself and a
            // descendant do not. The root's integer id works like the category object, and a null
            // id gives false.
            Assert.True(grandchild.IsSubCategoryOf(walls));
            Assert.False(walls.IsSubCategoryOf(walls));
            Assert.False(child.IsSubCategoryOf(grandchild));
            Assert.True(grandchild.IsSubCategoryOf((int)BuiltInCategory.OST_Walls));
            Assert.False(grandchild.IsSubCategoryOf((int?)null));
            // Text notes count as annotation; walls and a null category do not.
            Assert.True(Category.GetCategory(_document, BuiltInCategory.OST_TextNotes).IsAnnotation());
            Assert.False(walls.IsAnnotation());
            Assert.False(((Category)null).IsAnnotation());
        }

        [Fact]
        public void TypesAndParameters()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            Assert.IsType<PipeType>(pipe.GetElementType());
            // The parameter is added under a custom name, so lookups by that name and by the
            // built-in id can both be shown to return the same object. An invalid id and an absent
            // name give null.
            var segment = pipe.AddParameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM, StorageType.ElementId, "管段");
            Assert.Same(segment, pipe.GetParameter("管段"));
            Assert.Same(segment, pipe.GetParameter((int)BuiltInParameter.RBS_PIPE_SEGMENT_PARAM));
            Assert.Null(pipe.GetParameter((int)BuiltInParameter.INVALID));
            Assert.Null(pipe.GetParameter("长度"));
        }

        [Fact]
        public void WriteDataThenReadData()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            // Nothing is stored yet, so the read gives null.
            Assert.Null(pipe.ReadData<PipeNote, string>("Note"));
            Assert.True(pipe.WriteData<PipeNote, string>("Note", "check the slope"));
            // The first write runs its own transaction and this one runs inside an outer
            // transaction with the false argument; both fields are then read back independently.
            Assert.True(_document.Transaction(() => pipe.WriteData<PipeNote, string>("Owner", "hvac", false), new TransactionOptions("outer")));
            Assert.Equal("check the slope", pipe.ReadData<PipeNote, string>("Note"));
            Assert.Equal("hvac", pipe.ReadData<PipeNote, string>("Owner"));
            // The schema, found by the attribute's GUID, carries the vendor id and vendor-only
            // write access checked below.
            var schema = Schema.Lookup(new Guid("6f1e1d7a-3b0c-4f5e-9a41-2f8d0c6b7e15"));
            Assert.Equal("SOLBEVIO", schema.VendorId);
            Assert.Equal(AccessLevel.Vendor, schema.WriteAccessLevel);
            // Data is stored per element, so another pipe reads null.
            Assert.Null(Pipe.Create(_document, P(0, 0), P(8, 0), 0.5).ReadData<PipeNote, string>("Note"));
            // A type without the schema attribute cannot be written, so the call reports false.
            Assert.False(pipe.WriteData<ElementTests, string>("Note", "no schema"));
        }
    }

    public class DraftingAndGeometryTests
    {
        private readonly Document _document = NewDocument();

        /// <summary>
        /// Collects every model curve as a line, so the counts below include all lines drawn so far
        /// in the test.
        /// </summary>
        private List<Line> ModelLines() => new FilteredElementCollector(_document).OfClass(typeof(ModelCurve)).Cast<ModelCurve>().Select(c => (Line)c.GeometryCurve).ToList();

        [Fact]
        public void DrawModelLines_InTheirOwnSketchPlanes()
        {
            DraftingUtils.DrawModelLine(_document, Line.CreateBound(P(0, 0, 0), P(1, 2, 3)), true);
            DraftingUtils.DrawModelLine(_document, P(0, 0, 0), P(0, 2, 3), false);
            // Equal end points add nothing, and the null in the next array is skipped, so the
            // total after these calls is 3.
            DraftingUtils.DrawModelLine(_document, P(0, 0, 0), P(0, 0, 0), false);
            DraftingUtils.DrawModelLines(_document, new[] { Line.CreateBound(P(0, 0, 5), P(4, 0, 6)), null }, true);
            Assert.Equal(3, ModelLines().Count);
            // Three points with true draw a closed chain of 3 lines (total 6); with false the
            // closing segment is dropped, leaving 2 (total 8).
            DraftingUtils.DrawModelLines(_document, new[] { P(0, 0), P(1, 0), P(1, 1) }, true);
            Assert.Equal(6, ModelLines().Count);
            DraftingUtils.DrawModelLines(_document, new[] { P(0, 0), P(1, 0), P(1, 1) }, false);
            Assert.Equal(8, ModelLines().Count);
            // The closed square adds 4 lines and the open triangle adds 2, so 8 + 4 + 2 = 14.
            DraftingUtils.DrawPolygons(_document, new[] { new[] { P(0, 0), P(1, 0), P(1, 1), P(0, 1) } }, true);
            DraftingUtils.DrawPolygons(_document, new[] { new[] { P(0, 0), P(1, 0), P(1, 1) } }, false);
            Assert.Equal(14, ModelLines().Count);
        }

        [Fact]
        public void DrawBoxesFacesAxesAndText()
        {
            // A 30 degree turn about Z moves the box corners but keeps the edge lengths.
            var turned = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 6, XYZ.Zero);
            DraftingUtils.DrawBoundingBox(_document, new BoundingBoxXYZ { Min = P(0, 0, 0), Max = P(2, 3, 4), Transform = turned });
            var lines = ModelLines();
            Assert.Equal(12, lines.Count);
            // A box has 12 edges, four of each length, so 2·4 + 3·4 + 4·4 = 36. The transformed
            // max corner then shows that the box transform is applied.
            Assert.Equal(2 * 4 + 3 * 4 + 4 * 4, lines.Sum(l => l.Length), 9);
            Assert.Contains(lines, l => l.GetEndPoint(0).IsAlmostEqualTo(turned.OfPoint(P(2, 3, 4))) || l.GetEndPoint(1).IsAlmostEqualTo(turned.OfPoint(P(2, 3, 4))));
            // The element's box adds 12 more edges (24), and the floor's single upward face adds
            // its 4 edges (28).
            DraftingUtils.DrawBoundingBox(_document, new Element(_document, BuiltInCategory.OST_Walls, P(10, 0), P(11, 1, 1)));
            Assert.Equal(24, ModelLines().Count);
            DraftingUtils.DrawPlanarFace(_document, GeometryUtils.GetElementUpwardsPlanarFaces(new Element(_document, BuiltInCategory.OST_Floors, P(0, 0), P(5, 5, 1))).Single());
            Assert.Equal(28, ModelLines().Count);

            // 304.8 mm is one internal unit, so an axis from the origin along X ends at (1, 0).
            DraftingUtils.DrawAxis(_document, P(0, 0), XYZ.BasisX, 304.8, "x");
            Assert.Contains(ModelLines(), l => l.GetEndPoint(1).IsAlmostEqualTo(P(1, 0)));
            // The axis added 1 line and the coordinate frame adds 3, giving 32. The notes are the
            // axis label followed by the origin label and the three axis labels.
            DraftingUtils.DrawCoordinates(_document, Transform.Identity, 304.8, Tuple.Create("o", "x", "y", "z"));
            Assert.Equal(32, ModelLines().Count);
            var notes = new FilteredElementCollector(_document).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
            Assert.Equal(new[] { "x", "o", "x", "y", "z" }, notes.Select(n => n.Text));
            // All the notes share one text type with this name, whose size is 0.5 mm in internal
            // units, that is 0.5 / 304.8.
            var types = new FilteredElementCollector(_document).OfClass(typeof(TextNoteType)).Where(t => t.Name == "DraftUtils default text - 0.5 mm").ToList();
            var type = Assert.Single(types);
            Assert.All(notes, n => Assert.Equal(type.Id, n.GetTypeId()));
            Assert.Equal(0.5 / 304.8, type.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble(), 12);
            // Whitespace text draws nothing, so the count stays at 5.
            DraftingUtils.DrawText(_document, P(0, 0), " ");
            Assert.Equal(5, new FilteredElementCollector(_document).OfClass(typeof(TextNote)).Count());
            // A second document gets its own text type of the same name.
            var second = NewDocument();
            DraftingUtils.DrawText(second, P(0, 0), "b");
            var secondNote = new FilteredElementCollector(second).OfClass(typeof(TextNote)).Single();
            Assert.Equal("DraftUtils default text - 0.5 mm", second.GetElement(secondNote.GetTypeId())?.Name);
            var third = NewDocument();
            // The note drawn inside the rolled-back transaction is discarded, and the note drawn
            // afterwards must still point at a type that exists in this document.
            third.Transaction(() => { DraftingUtils.DrawText(third, P(0, 0), "c"); return false; }, new TransactionOptions("rolled back"));
            DraftingUtils.DrawText(third, P(0, 0), "d");
            Assert.NotNull(third.GetElement(new FilteredElementCollector(third).OfClass(typeof(TextNote)).Single().GetTypeId()));
        }

        [Fact]
        public void GeometryUtils_FacesAndSolidsOfAnElement()
        {
            // A 10 × 10 × 1 floor has one upward face, one downward face and four sideways faces.
            var floor = new Element(_document, BuiltInCategory.OST_Floors, P(0, 0, 0), P(10, 10, 1));
            Assert.True(GeometryUtils.GetElementUpwardsPlanarFaces(floor).Single().GetFaceNormal().IsAlmostEqualTo(XYZ.BasisZ));
            Assert.True(GeometryUtils.GetElementDownwardsPlanarFaces(floor).Single().GetSurfaceNormal().IsAlmostEqualTo(-XYZ.BasisZ));
            Assert.Equal(4, GeometryUtils.GetElementSidewaysPlanarFaces(floor).Count());
            Assert.Null(GeometryUtils.GetElementFaces(null));

            var top = GeometryUtils.GetElementUpwardsPlanarFaces(floor).Single();
            Assert.Equal(4, top.GetEdges().Count());
            // A vertical line through (5, 5) running from z 0 to 3 crosses the top face at z 1.
            // The line below the face misses unless the true argument is passed, which then gives
            // the same point.
            Assert.True(top.GetJointsWith(Line.CreateBound(P(5, 5, 0), P(5, 5, 3))).Single().IsAlmostEqualTo(P(5, 5, 1)));
            var below = Line.CreateBound(P(5, 5, -3), P(5, 5, -2));
            Assert.Null(top.GetJointsWith(below));
            Assert.True(top.GetJointsWith(below, true).Single().IsAlmostEqualTo(P(5, 5, 1)));
            Assert.False(below.IsBound);
            Assert.Null(((Face)null).GetEdges());
        }

        [Fact]
        public void FindFarthest_TheLastHitOfTheRay()
        {
            // The walls span x 2–3 and x 6–7. A ray along +X from x 0 hits both, and the farthest
            // hit is the far side of the second wall at x 7; a ray along +Y and a null intersector
            // both give null.
            new Element(_document, BuiltInCategory.OST_Walls, P(2, -1, 0), P(3, 1, 3));
            new Element(_document, BuiltInCategory.OST_Walls, P(6, -1, 0), P(7, 1, 3));
            var intersector = new ReferenceIntersector(_document.GetView3D());
            Assert.True(intersector.FindFarthest(P(0, 0, 1), XYZ.BasisX).GetReference().GlobalPoint.IsAlmostEqualTo(P(7, 0, 1)));
            Assert.Null(intersector.FindFarthest(P(0, 0, 1), XYZ.BasisY));
            Assert.Null(((ReferenceIntersector)null).FindFarthest(P(0, 0, 1), XYZ.BasisX));
        }
    }

    public class JoinTests
    {
        private readonly Document _document = NewDocument();
        private readonly Element _wall;
        private readonly Element _floor;
        private readonly Element _beam;
        private readonly Element _far;

        public JoinTests()
        {
            // Wall, floor and beam overlap near the origin, while the far wall shares no space
            // with any of them.
            _wall = new Element(_document, BuiltInCategory.OST_Walls, P(0, 0, 0), P(10, 1, 3));
            _floor = new Element(_document, BuiltInCategory.OST_Floors, P(0, 0, 0), P(10, 10, 0.5));
            _beam = new Element(_document, BuiltInCategory.OST_StructuralFraming, P(0, 0, 2), P(10, 0.5, 2.5));
            _far = new Element(_document, BuiltInCategory.OST_Walls, P(50, 50, 0), P(51, 51, 3));
        }

        [Fact]
        public void JoinGeometry_SwitchesTheOrderSoTheFirstCuts()
        {
            // The floor joins first as the cutting element; the call with false then switches the
            // join so that the wall cuts.
            JoinGeometryUtils.JoinGeometry(_document, _floor, _wall);
            _wall.JoinGeometry(_floor, false);
            Assert.True(JoinGeometryUtils.IsCuttingElementInJoin(_document, _wall, _floor));
            // Joining the far wall to elements it does not touch creates no join.
            _far.JoinGeometry(_wall, true);
            _far.JoinGeometry(_floor, false);
            Assert.Empty(JoinGeometryUtils.GetJoinedElements(_document, _far));
            // Wall and beam overlap in x 0–10, y 0–0.5, z 2–2.5; the level does not intersect the
            // wall.
            Assert.True(_wall.IsIntersectedWith(_beam));
            Assert.False(_wall.IsIntersectedWith(_far));
            Assert.False(Level.Create(_document, 2).IsIntersectedWith(_wall));
        }

        [Fact]
        public void JoinGeometry_TwoListsThenGetAndUnjoin()
        {
            // The null in the cutting list is skipped, and the far wall, which does not intersect,
            // is not joined, so one cutting and one cut element remain.
            _wall.JoinGeometry(new[] { _floor, null }, new[] { _beam, _far }, true);
            _wall.GetJoinedElements(out var cutting, out var cut);
            Assert.Equal(new[] { _floor.Id }, cutting.Select(e => e.Id));
            Assert.Equal(new[] { _beam.Id }, cut.Select(e => e.Id));

            // The out parameters report exactly what was unjoined, and they feed the rejoin below.
            _wall.UnJoinGeometry(out var wasCutting, out var wasCut);
            Assert.Equal(new[] { _floor.Id }, wasCutting.Select(e => e.Id));
            Assert.Equal(new[] { _beam.Id }, wasCut.Select(e => e.Id));
            Assert.Empty(JoinGeometryUtils.GetJoinedElements(_document, _wall));

            _wall.JoinGeometry(wasCutting, wasCut, false);
            // Only the floor is unjoined, so the beam stays; the parameterless overload then
            // clears the rest.
            _wall.UnJoinGeometry(new[] { _floor }, null);
            Assert.Equal(new[] { _beam.Id }, JoinGeometryUtils.GetJoinedElements(_document, _wall));
            _wall.UnJoinGeometry();
            Assert.Empty(JoinGeometryUtils.GetJoinedElements(_document, _wall));
        }
    }
}
