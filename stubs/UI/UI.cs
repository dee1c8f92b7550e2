// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded }

    public enum TaskDialogResult { Close }

    public enum ExternalEventRequest { Accepted }

    public class TaskDialog
    {
        /// <summary>Prints the title and text.</summary>
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine($"[{title}] {mainInstruction}");
            return TaskDialogResult.Close;
        }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    /// <summary>A raised event runs when the host next runs its pending events.</summary>
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> Pending = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler) => _handler = handler;


        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public ExternalEventRequest Raise()
        {
            // Raising an event that is still queued keeps a single entry and still answers
            // Accepted here, whereas Revit answers Pending for an event raised but not yet run.
            if (!Pending.Contains(this))
            {
                Pending.Add(this);
            }

            return ExternalEventRequest.Accepted;
        }

        /// <summary>The host's part: runs the events raised so far; how many ran.</summary>
        public static int RunPending(UIApplication application)
        {
            var events = Pending.ToList();
            Pending.Clear();
            events.ForEach(e => e._handler.Execute(application));
            return events.Count;
        }
    }

    public class UIApplication
    {
        private readonly Dictionary<Document, UIDocument> _uiDocuments = new Dictionary<Document, UIDocument>();

        public UIApplication(Application application) => Application = application;

        public Application Application { get; }

        /// <summary>
        /// A fixed 1920 by 1080 rectangle at the origin in this stub, whereas Revit reports the
        /// extents of its actual drawing area.
        /// </summary>
        public Rectangle DrawingAreaExtents { get; } = new Rectangle(0, 0, 1920, 1080);

        /// <summary>The document last opened.</summary>
        public UIDocument ActiveUIDocument
        {
            get
            {
                var document = Application.ActiveDocument;
                if (document == null)
                {
                    return null;
                }

                if (!_uiDocuments.TryGetValue(document, out var uiDocument))
                {
                    _uiDocuments[document] = uiDocument = new UIDocument(this, document);
                }

                return uiDocument;
            }
        }
    }

    /// <summary>A view's window fills the application's drawing area.</summary>
    public class UIView
    {
        private readonly UIApplication _application;

        internal UIView(UIApplication application, View view)
        {
            _application = application;
            ViewId = view.Id;
        }

        public ElementId ViewId { get; }
        /// <summary>
        /// Always true in this stub, so a UIView never goes stale. In Revit it turns false once the
        /// view's window is closed.
        /// </summary>
        public bool IsValidObject => true;
        public Rectangle GetWindowRectangle() => _application.DrawingAreaExtents;
    }

    public class UIDocument
    {
        private readonly Dictionary<ElementId, UIView> _views = new Dictionary<ElementId, UIView>();
        private readonly UIApplication _application;

        internal UIDocument(UIApplication application, Document document)
        {
            _application = application;
            Document = document;
            Selection = new Selection.Selection(this);
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }

        public View ActiveView => Document.ActiveView;

        public View ActiveGraphicalView => Document.ActiveView;

        /// <summary>
        /// An empty body: nothing is redrawn here, whereas Revit refreshes the display of the
        /// active view.
        /// </summary>
        public void RefreshActiveView()
        {
        }

        /// <summary>The active view is the one open view.</summary>
        public IList<UIView> GetOpenUIViews()
        {
            var view = Document.ActiveView;
            if (view == null)
            {
                return new List<UIView>();
            }

            if (!_views.TryGetValue(view.Id, out var uiView))
            {
                _views[view.Id] = uiView = new UIView(_application, view);
            }

            return new List<UIView> { uiView };
        }

        public bool CanPlaceElementType(ElementType elementType) => elementType is FamilySymbol && elementType.Document == Document;
    }

    public class DockablePaneProviderData
    {
        public bool VisibleByDefault { get; set; } = true;
    }

    public class DockablePaneState
    {
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public enum PickBoxStyle { Enclosing }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max)
        {
            Min = min;
            Max = max;
        }

        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    /// <summary>One thing the user is going to do: click an element, drag a rectangle over elements, or drag a box.</summary>
    public class ScriptedPick
    {
        private ScriptedPick() { }

        internal ElementId ElementId { get; private set; }
        internal XYZ Point { get; private set; }
        internal List<ElementId> ElementIds { get; private set; }
        internal PickedBox PickedBox { get; private set; }

        public static ScriptedPick Click(ElementId elementId, XYZ point = null) => new ScriptedPick { ElementId = elementId, Point = point };

        public static ScriptedPick Rectangle(params ElementId[] elementIds) => new ScriptedPick { ElementIds = elementIds.ToList() };

        public static ScriptedPick Box(XYZ min, XYZ max) => new ScriptedPick { PickedBox = new PickedBox(min, max) };
    }

    /// <summary>
    /// Each pick takes the user's next scripted pick; a pick that the filter or the kind of pick
    /// refuses is passed over, and with none left the user has cancelled.
    /// </summary>
    public class Selection
    {
        private readonly UIDocument _uiDocument;
        private List<ElementId> _selected = new List<ElementId>();

        internal Selection(UIDocument uiDocument) => _uiDocument = uiDocument;

        private Document Document => _uiDocument.Document;

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, null);

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, null);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                // The status prompt is ignored in this stub, whereas Revit shows it in the status
                // bar while the user picks.
                var pick = Next(statusPrompt);
                if (pick.ElementId == null || !(Document.GetElement(pick.ElementId) is Element element))
                {
                    continue;
                }

                var box = element.get_BoundingBox(null);
                var reference = new Reference(element) { GlobalPoint = pick.Point ?? (box == null ? null : (box.Min + box.Max) / 2) };
                if (selectionFilter == null || (selectionFilter.AllowElement(element) && selectionFilter.AllowReference(reference, reference.GlobalPoint)))
                {
                    return reference;
                }
            }
        }

        public IList<Element> PickElementsByRectangle() => PickElementsByRectangle(null, null);

        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle(null, statusPrompt);

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter) => PickElementsByRectangle(selectionFilter, null);

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt)
        {
            ScriptedPick pick;
            do
            {
                pick = Next(statusPrompt);
            }
            while (pick.ElementIds == null);

            return pick.ElementIds.Select(Document.GetElement).Where(e => e != null && (selectionFilter?.AllowElement(e) ?? true)).ToList();
        }

        public PickedBox PickBox(PickBoxStyle style) => PickBox(style, null);

        public PickedBox PickBox(PickBoxStyle style, string statusPrompt)
        {
            ScriptedPick pick;
            do
            {
                pick = Next(statusPrompt);
            }
            while (pick.PickedBox == null);

            return pick.PickedBox;
        }

        public ICollection<ElementId> GetElementIds() => _selected.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => _selected = elementIds.ToList();

        private ScriptedPick Next(string statusPrompt)
        {
            var picks = Document.Application?.Picks;
            if (picks == null || picks.Count == 0)
            {
                throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            }

            return picks.Dequeue();
        }
    }
}
