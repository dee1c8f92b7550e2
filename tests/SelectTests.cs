/*
 * Checks picking, selection, highlighting and UI helpers against the test host's scripted user.
 * Picks are queued beforehand with Pick or App.Picks.Enqueue and consumed in order, and an empty
 * queue acts as the user cancelling. Highlight tests give the duct a transparency of 20 and watch
 * its overrides from inside a selection filter, so they can compare what is shown during a pick
 * with what is restored afterwards. The last class covers the active view, solid fill, dockable
 * pane settings, placing an element type, and the exception handler routing through the registered
 * view service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Core.Interfaces;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Plugin.Commands.Extensions;
using Braletor.Galrovio.Revit.Plugin.Commands.Utils;
using Braletor.Galrovio.Revit.SelectionFilters;
using Braletor.Galrovio.Tools.Basic;
using Braletor.Galrovio.Tools.IoC;
using Xunit;
using static Braletor.Galrovio.Revit.UnitTests.TestHost;

namespace Braletor.Galrovio.Revit.UnitTests
{
    /// <summary>
    /// Tests of the Selection extensions against a pipe, a duct and a tray laid side by side.
    /// </summary>
    public class SelectionTests
    {
        private readonly Document _document = NewDocument();
        private readonly Selection _selection;
        private readonly Pipe _pipe;
        private readonly Duct _duct;
        private readonly CableTray _tray;

        public SelectionTests()
        {
            _selection = UIApp.ActiveUIDocument.Selection;
            _pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            _duct = Duct.Create(_document, P(0, 5), P(8, 5), ConnectorProfileType.Round, 1, 0);
            _tray = CableTray.Create(_document, P(0, 9), P(8, 9), 1, 0.5);
        }

        [Fact]
        public void SelectElement_TakesTheFirstPickTheFilterAllowsAndCancelsWithNoneLeft()
        {
            Pick(_duct);
            // A null document is accepted, and the element id is returned.
            Assert.Equal(_duct.Id, _selection.SelectElement(null, "any"));
            Pick(_duct, _pipe);
            // The duct fails the Pipe filter, so the next queued pick, the pipe, is taken.
            Assert.Same(_pipe, _selection.SelectElement<Pipe>(_document, "a pipe"));
            Pick(_tray, _pipe);
            Assert.Equal(_pipe.Id, _selection.SelectPipe("p"));
            // The queue is now empty, which acts as the user cancelling.
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => _selection.SelectPipe("p"));
        }

        [Fact]
        public void SelectElements_NumbersItsPromptsAndKeepsThePicksWhenTheUserCancels()
        {
            var numbers = new List<int>();
            Pick(_pipe, _duct, _pipe);
            // Prompts are numbered from 1. The duct is rejected without using up a number. Prompt
            // 3 meets the empty queue, and the two pipes picked so far are kept.
            Assert.Equal(new[] { _pipe.Id, _pipe.Id }, _selection.SelectPipes(n =>
            {
                numbers.Add(n);
                return $"pipe {n}";
            }).ToList());
            Assert.Equal(new[] { 1, 2, 3 }, numbers);
            Pick(_tray, _pipe);
            Assert.Equal(2, _selection.SelectElements().Count());
        }

        [Fact]
        public void SelectConnectableMEPCurve_OnlyAConnectableCurveOfTheSameKindNeverItself()
        {
            var other = Pipe.Create(_document, P(10, 2), P(10, 10), 0.5);
            var skew = Pipe.Create(_document, P(15, 5, 5), P(25, 5, 5), 0.5);
            Pick(_pipe, _duct, skew, other);
            // The pipe itself, the duct and the skew pipe are all refused; the skew pipe runs
            // parallel at z = 5. Other lies in the same plane, and its line meets the pipe's
            // extension at (10, 0).
            Assert.Same(other, _selection.SelectConnectableMEPCurve(_pipe));
        }

        [Fact]
        public void TheSelectionItself()
        {
            _selection.SetSelectedElements(new Element[] { _pipe, _duct });
            Assert.True(_selection.IsAnythingSelected());
            // Passing null leaves the current selection as it was.
            _selection.SetSelectedElements(null);
            Assert.Equal(new Element[] { _pipe, _duct }, _selection.GetSelectedElements(_document));
            _selection.ClearSelection();
            Assert.False(_selection.IsAnythingSelected());
        }

        [Fact]
        public void Filters_AllowWhatTheirRuleAllows()
        {
            var reference = new Reference(_pipe);
            // An element filter allows every reference, and a reference filter allows every
            // element, whatever their rules say.
            Assert.True(new DelegateElementSelectionFilter(e => e is Pipe).AllowElement(_pipe));
            Assert.False(new DelegateElementSelectionFilter(e => e is Pipe).AllowElement(_duct));
            Assert.True(new DelegateElementSelectionFilter(e => false).AllowReference(reference, null));
            // No pick point is passed, so the rule p != null fails.
            Assert.False(new DelegateReferenceSelectionFilter((r, p) => p != null).AllowReference(reference, null));
            Assert.True(new DelegateReferenceSelectionFilter((r, p) => false).AllowElement(_duct));
            Assert.True(new ElementCategorySelectionFilter(BuiltInCategory.OST_DuctCurves).AllowElement(_duct));
            Assert.False(new ElementCategorySelectionFilter(BuiltInCategory.OST_DuctCurves).AllowElement(_pipe));
            Assert.False(new ElementCategorySelectionFilter(BuiltInCategory.OST_DuctCurves).AllowElement(null));
            Assert.True(new ElementClassSelectionFilter<MEPCurve>().AllowElement(_tray));
        }
    }

    /// <summary>
    /// Tests of highlighting the pre-chosen elements during picks, and of restoring their overrides
    /// afterwards.
    /// </summary>
    public class HighlightTests
    {
        private readonly Document _document = NewDocument();
        private readonly UIDocument _uiDocument = UIApp.ActiveUIDocument;
        private readonly Pipe _pipe;
        private readonly Duct _duct;

        public HighlightTests()
        {
            _pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            _duct = Duct.Create(_document, P(0, 5), P(8, 5), ConnectorProfileType.Round, 1, 0);
            // The duct starts with transparency 20, so each test can check that it is restored.
            _document.ActiveView.SetElementOverrides(_duct.Id, new OverrideGraphicSettings().SetSurfaceTransparency(20));
        }

        /// <summary>A filter that allows pipes and notes the duct's overrides while the user picks.</summary>
        private ISelectionFilter Watching(List<OverrideGraphicSettings> seen) =>
            new DelegateElementSelectionFilter(e =>
            {
                // The filter runs while the pick is in progress, so this captures the overrides
                // shown during picking.
                seen.Add(_document.ActiveView.GetElementOverrides(_duct.Id));
                return e is Pipe;
            });

        [Fact]
        public void PickElementByClick_HighlightsThePreselectedWhileTheUserPicksThenRestoresThem()
        {
            var seen = new List<OverrideGraphicSettings>();
            Pick(_duct, _pipe);
            // The duct is in the highlight list, so while the user picks it shows the default
            // highlight. The filter runs once per queued pick, giving 2 records.
            Assert.Same(_pipe, RevitSelectionUtils.PickElementByClick(_uiDocument, Watching(seen), "pick", new List<Element> { _duct }));
            Assert.All(seen, s =>
            {
                Assert.Equal(50, s.Transparency);
                Assert.Equal(255, s.SurfaceForegroundPatternColor.Blue);
                Assert.Equal(0, s.SurfaceBackgroundPatternColor.Red);
                Assert.Equal(_document.GetSolidFillPatternId(), s.SurfaceForegroundPatternId);
                Assert.Equal(255, s.ProjectionLineColor.Blue);
            });
            Assert.Equal(2, seen.Count);
            Assert.Equal(20, _document.ActiveView.GetElementOverrides(_duct.Id).Transparency);
        }

        [Fact]
        public void PickElementsByRectangle_UsesTheCustomHighlightAndRestoresWhenTheUserCancels()
        {
            var seen = new List<OverrideGraphicSettings>();
            App.Picks.Enqueue(ScriptedPick.Rectangle(_pipe.Id, _duct.Id));
            // The highlight function's transparency of 70 replaces the default. The rectangle
            // holds both elements, but only the pipe passes the filter.
            Assert.Equal(new Element[] { _pipe }, RevitSelectionUtils.PickElementsByRectangle(_uiDocument, Watching(seen), null, new List<Element> { _duct }, e => new OverrideGraphicSettings().SetSurfaceTransparency(70)));
            Assert.All(seen, settings => Assert.Equal(70, settings.Transparency));
            Assert.Equal(2, seen.Count);

            // No pick is queued, so the rectangle is cancelled. The wrapping exception reports
            // that a highlight was in place, keeps the original exception, and the duct's 20 comes
            // back.
            var cancelled = Assert.Throws<SelectionCancelledException>(() => RevitSelectionUtils.PickElementsByRectangle(_uiDocument, null, null, new List<Element> { _duct }));
            Assert.True(cancelled.HasHighlightElements);
            Assert.NotNull(cancelled.OperationCanceledException);
            Assert.Equal(20, _document.ActiveView.GetElementOverrides(_duct.Id).Transparency);
            // With no highlight list, the cancellation reports no highlight elements.
            Assert.False(Assert.Throws<SelectionCancelledException>(() => RevitSelectionUtils.PickElementByClick(_uiDocument, null, null, null)).HasHighlightElements);
            Assert.Equal(20, _document.ActiveView.GetElementOverrides(_duct.Id).Transparency);
        }

        [Fact]
        public void Picks_WithAndWithoutAFilter()
        {
            var pipes = new DelegateElementSelectionFilter(e => e is Pipe);
            Pick(_duct, _pipe);
            Assert.Same(_pipe, RevitSelectionUtils.PickElementByClick(_uiDocument, pipes, "pick", null, null));
            Pick(_duct);
            Assert.Same(_duct, RevitSelectionUtils.PickElementByClick(_uiDocument, null, "pick", null, null));
            App.Picks.Enqueue(ScriptedPick.Rectangle(_pipe.Id, _duct.Id));
            Assert.Equal(new Element[] { _pipe }, RevitSelectionUtils.PickElementsByRectangle(_uiDocument, pipes, "pick", null, null));
            App.Picks.Enqueue(ScriptedPick.Rectangle(_pipe.Id, _duct.Id));
            Assert.Equal(2, RevitSelectionUtils.PickElementsByRectangle(_uiDocument, null, "pick", null, null).Count);

            // A null UIDocument returns null instead of picking.
            Assert.Null(RevitSelectionUtils.PickElementByClick(null, null, null, null));
            Assert.Null(RevitSelectionUtils.PickElementsByRectangle(null));
        }

        [Fact]
        public void PickElementsWithinLinkInstance_TheLinkedElementsInsideTheDraggedBox()
        {
            var linked = new Document();
            var inside = Pipe.Create(linked, P(2, 2), P(6, 2), 0.5);
            Pipe.Create(linked, P(2, 20), P(6, 20), 0.5);
            Duct.Create(linked, P(2, 4), P(6, 4), ConnectorProfileType.Round, 1, 0);
            // The link rotates the linked model by 90° about the Z axis, so the inside pipe from
            // (2, 2) to (6, 2) lands between (-2, 2) and (-2, 6), within the box.
            var link = RevitLinkInstance.Create(_document, linked, Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, XYZ.Zero));
            // The far pipe maps to x = -20, outside the box. The duct maps to x = -4, inside the
            // box, but the Pipe filter drops it.
            App.Picks.Enqueue(ScriptedPick.Box(P(-8, -1), P(1, 8)));
            var picked = RevitSelectionUtils.PickElementsWithinLinkInstance(_uiDocument, link, new DelegateElementSelectionFilter(e => e is Pipe));
            Assert.Equal(new[] { inside.Id }, picked.Select(e => e.Id));
            // A box of zero size catches nothing.
            App.Picks.Enqueue(ScriptedPick.Box(P(0, 0), P(0, 0)));
            Assert.Empty(RevitSelectionUtils.PickElementsWithinLinkInstance(_uiDocument, link, null, "drag"));
        }

        [Fact]
        public void TemporaryHighlight_DuringTheActionOnly()
        {
            var highlight = new OverrideGraphicSettings().SetSurfaceTransparency(90);
            var during = 0;
            // The highlight applies only while the action runs; then the duct's 20 is back.
            _duct.TemporaryHighlight(_uiDocument, highlight, () => during = _duct.GetOverrides().Transparency);
            Assert.Equal(90, during);
            Assert.Equal(20, _duct.GetOverrides().Transparency);
            Assert.Equal(90, _duct.TemporaryHighlight(_uiDocument, highlight, () => _duct.GetOverrides().Transparency));
            Assert.Equal(20, _duct.GetOverrides().Transparency);
            // When the action throws, the exception passes through and the overrides are still
            // restored.
            Assert.Throws<OperationCanceledException>(() => _duct.TemporaryHighlight(_uiDocument, highlight, () => throw new OperationCanceledException()));
            Assert.Equal(20, _duct.GetOverrides().Transparency);
            Assert.Throws<OperationCanceledException>(() => _duct.TemporaryHighlight<int>(_uiDocument, highlight, () => throw new OperationCanceledException()));
            Assert.Equal(20, _duct.GetOverrides().Transparency);
            // A null highlight leaves the duct's overrides untouched during the action.
            Assert.Equal(20, _duct.TemporaryHighlight(_uiDocument, null, () => _duct.GetOverrides().Transparency));
            // A null element or a null function yields the default 0, and the action is not run.
            Assert.Equal(0, ((Element)null).TemporaryHighlight(_uiDocument, highlight, () => 1));
            Assert.Equal(0, _duct.TemporaryHighlight<int>(_uiDocument, highlight, null));
            var ran = false;
            ((Element)null).TemporaryHighlight(_uiDocument, highlight, () => ran = true);
            Assert.False(ran);
        }

        [Fact]
        public void OverrideGraphicSettings_DuplicateAndFill()
        {
            var blue = new Color(0, 0, 255);
            var original = new OverrideGraphicSettings().SetSurfaceTransparency(30);
            // Duplicate gives an independent copy: the original's background colour stays null.
            // The fill setters write both the foreground and background colour and pattern.
            var copy = original.Duplicate().SetFillColor(blue).SetFillPatternId(new ElementId(7));
            Assert.Null(original.SurfaceBackgroundPatternColor);
            Assert.Equal(30, copy.Transparency);
            Assert.Same(blue, copy.SurfaceBackgroundPatternColor);
            Assert.Same(blue, copy.SurfaceForegroundPatternColor);
            Assert.Equal(7, copy.SurfaceBackgroundPatternId.IntegerValue);
            Assert.Equal(7, copy.SurfaceForegroundPatternId.IntegerValue);
            Assert.Null(((OverrideGraphicSettings)null).Duplicate());
        }
    }

    /// <summary>
    /// Tests of the UI helpers: the active view, solid fill, dockable pane settings, placing an
    /// element type and the exception handler.
    /// </summary>
    public class UIHelperTests
    {
        private readonly Document _document = NewDocument();

        [Fact]
        public void ActiveViewAndSolidFill()
        {
            Assert.Same(_document.ActiveView, UIApp.ActiveUIDocument.GetActiveView());
            var solid = _document.GetSolidFillPatternId();
            Assert.True(((FillPatternElement)_document.GetElement(solid)).GetFillPattern().IsSolidFill);
            // A null document yields InvalidElementId.
            Assert.Equal(ElementId.InvalidElementId, ((Document)null).GetSolidFillPatternId());
        }

        [Fact]
        public void DockablePanesAndPlacing()
        {
            var data = new DockablePaneProviderData();
            data.SetVisibleByDefault(false);
            Assert.False(data.VisibleByDefault);
            var state = new DockablePaneState();
            state.SetMinWidth(200);
            state.SetMinHeight(100);
            Assert.Equal(200, state.MinimumWidth);
            Assert.Equal(100, state.MinimumHeight);

            var pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            var elbow = ((PipeType)_document.GetElement(pipe.GetTypeId())).Elbow;
            Assert.True(UIApp.ActiveUIDocument._CanPlaceElementType(elbow));
            // Each null argument raises an ArgumentException whose ParamName names it.
            Assert.Equal("uiDocument", Assert.Throws<ArgumentException>(() => ((UIDocument)null)._CanPlaceElementType(elbow)).ParamName);
            Assert.Equal("elementType", Assert.Throws<ArgumentException>(() => UIApp.ActiveUIDocument._CanPlaceElementType(null)).ParamName);
        }

        [Fact]
        public void TranslationHandler_ShowsTheViewServiceDialogElseATaskDialog()
        {
            // The handler pairs an exception type and message with the text it displays.
            var handler = new TaskDialogTranslationExceptionHandlerAttribute(typeof(InvalidOperationException), "No elbow", "没有设置默认弯头");
            var views = new Views();
            // The recording service is registered only for this call. The finally block resets the
            // registration to null even if the assertion fails.
            SimpleContainer.Container.Register(typeof(IViewService), () => views);
            try
            {
                Assert.True(handler.Handle(new InvalidOperationException("No elbow")));
            }
            finally
            {
                SimpleContainer.Container.Register(typeof(IViewService), () => null);
            }

            // Exactly one dialog was shown, carrying the display text and a single confirm button.
            var dialog = views.Shown.Single();
            Assert.Equal("没有设置默认弯头", dialog.Message);
            Assert.False(dialog.ShowCancelButton);
            Assert.Equal("关闭", dialog.ConfirmButtonText);

            // With the service now resolving to null, Handle still returns true, and the display
            // text appears in what Output captures, by the test's name a task dialog.
            Assert.Contains("没有设置默认弯头", Output(() => Assert.True(handler.Handle(new InvalidOperationException("No elbow")))));
        }

        /// <summary>
        /// Records each dialog it is asked to show and reports it as confirmed.
        /// </summary>
        private class Views : IViewService
        {
            public List<MessageDialogData> Shown { get; } = new List<MessageDialogData>();

            public bool ShowMessageDialog(MessageDialogData data)
            {
                Shown.Add(data);
                return true;
            }
        }
    }
}
