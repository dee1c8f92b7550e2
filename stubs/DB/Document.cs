// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public enum ElementTypeGroup { TextNoteType }

    public interface IFamilyLoadOptions
    {
    }

    /// <summary>
    /// The model: elements by id. A new document has a level at elevation 0, an active 3D view, a
    /// solid fill pattern and a text type; each kind of curve type is made at its first use. While
    /// a transaction is open, each change records how to undo it, for a roll back.
    /// </summary>
    public class Document
    {
        private readonly Dictionary<int, Element> _elements = new Dictionary<int, Element>();
        private readonly Dictionary<BuiltInCategory, Category> _categories = new Dictionary<BuiltInCategory, Category>();
        private readonly Dictionary<string, MEPCurveType> _curveTypes = new Dictionary<string, MEPCurveType>();
        private readonly TextNoteType _defaultTextNoteType;
        private int _nextId = 1000;

        /// <summary>
        /// Revit gives no public constructor for Document, since documents come from the
        /// application; this stub makes a new one directly, already holding a level, a 3D view, a
        /// solid fill pattern and a text type.
        /// </summary>
        public Document(Application application = null)
        {
            Application = application;
            Create = new Creation.Document(this);
            DefaultLevel = Level.Create(this, 0);
            ActiveView = new View3D(this) { Name = "{3D}" };
            new FillPatternElement(this, "Solid fill", true);
            _defaultTextNoteType = new TextNoteType(this, "2.5mm");
            _defaultTextNoteType.AddParameter(BuiltInParameter.TEXT_SIZE, StorageType.Double).Set(2.5 / 304.8);
            _defaultTextNoteType.AddParameter(BuiltInParameter.TEXT_WIDTH_SCALE, StorageType.Double).Set(1.0);
            application?.Opened(this);
        }

        internal Application Application { get; }
        public Creation.Document Create { get; }
        public View ActiveView { get; set; }
        internal Level DefaultLevel { get; }
        internal Transaction OpenTransaction { get; set; }
        internal List<Tuple<ElementId, ElementId>> Joins { get; } = new List<Tuple<ElementId, ElementId>>();
        internal IEnumerable<Element> Elements => _elements.Values.ToList();
        internal bool Undoing { get; set; }

        /// <summary>Notes how to undo a change made in the open transaction.</summary>
        internal void Record(Action undo)
        {
            if (OpenTransaction != null && !Undoing)
            {
                OpenTransaction.Log.Add(undo);
            }
        }

        internal void Add(Element element)
        {
            element.Id = new ElementId(_nextId++);
            element.UniqueId = Guid.NewGuid().ToString();
            _elements[element.Id.IntegerValue] = element;
            Record(() =>
            {
                _elements.Remove(element.Id.IntegerValue);
                element.IsValidObject = false;
            });
        }

        internal void RecordJoins()
        {
            var joins = Joins.ToList();
            Record(() =>
            {
                Joins.Clear();
                Joins.AddRange(joins);
            });
        }

        internal Category Category(BuiltInCategory category)
        {
            if (!_categories.TryGetValue(category, out var result))
            {
                var type = category == BuiltInCategory.OST_TextNotes ? CategoryType.Annotation : CategoryType.Model;
                _categories[category] = result = new Category(new ElementId(category), type);
            }

            return result;
        }

        internal T CurveType<T>(Func<Document, T> make, object variant = null) where T : MEPCurveType
        {
            var key = typeof(T).Name + variant;
            if (!_curveTypes.TryGetValue(key, out var type) || !type.IsValidObject)
            {
                _curveTypes[key] = type = make(this);
            }

            return (T)type;
        }

        public Element GetElement(Reference reference) => GetElement(reference?.ElementId);

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id.IntegerValue, out var element) ? element : null;

        /// <summary>Deletes the element: its connectors let go of their neighbours.</summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            var element = GetElement(id) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.");
            element.Deleting();
            element.IsValidObject = false;
            _elements.Remove(id.IntegerValue);
            RecordJoins();
            Joins.RemoveAll(j => j.Item1 == id || j.Item2 == id);
            Record(() =>
            {
                _elements[id.IntegerValue] = element;
                element.IsValidObject = true;
            });
            // Only the given id is returned here, while Revit's Delete returns the ids of every
            // element it removes, including those deleted along with the given one.
            return new List<ElementId> { id };
        }

        /// <summary>
        /// An empty body in this stub. Revit's Regenerate updates the model so that geometry and
        /// other derived values reflect the changes made so far in the transaction.
        /// </summary>
        public void Regenerate()
        {
        }

        /// <summary>
        /// The group argument is ignored, so this stub gives its one text note type for any group.
        /// Revit looks up the default type of the group that is asked for.
        /// </summary>
        public ElementId GetDefaultElementTypeId(ElementTypeGroup group) => _defaultTextNoteType.Id;

        public bool LoadFamily(string filename, out Family family) => LoadFamily(filename, null, out family);

        /// <summary>
        /// A family file lists its types, one a line; the family is named after the file. False
        /// when the file is missing or the family is already loaded.
        /// </summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            family = null;
            var name = Path.GetFileNameWithoutExtension(filename);
            if (!File.Exists(filename) || FindFamily(name) != null)
            {
                return false;
            }

            family = new Family(this, name, BuiltInCategory.OST_GenericModel);
            foreach (var typeName in TypeNames(filename))
            {
                family.AddSymbol(typeName);
            }

            return true;
        }

        /// <summary>Loads one type of a family file; false when it is missing or already loaded.</summary>
        public bool LoadFamilySymbol(string filename, string name, IFamilyLoadOptions familyLoadOptions, out FamilySymbol symbol)
        {
            symbol = null;
            if (!File.Exists(filename) || !TypeNames(filename).Contains(name))
            {
                return false;
            }

            var familyName = Path.GetFileNameWithoutExtension(filename);
            var family = FindFamily(familyName) ?? new Family(this, familyName, BuiltInCategory.OST_GenericModel);
            if (family.GetFamilySymbolIds().Any(id => GetElement(id).Name == name))
            {
                return false;
            }

            symbol = family.AddSymbol(name);
            return true;
        }

        private static List<string> TypeNames(string filename) => File.ReadAllLines(filename).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();

        private Family FindFamily(string name) => Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack }

    public class FailuresAccessor
    {
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }
    }

    /// <summary>
    /// One open transaction a document at a time; at commit the failures preprocessor may roll it
    /// back. A roll back undoes its changes, the last first.
    /// </summary>
    public class Transaction
    {
        private readonly Document _document;
        private FailureHandlingOptions _options = new FailureHandlingOptions();
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name) => _document = document;

        internal List<Action> Log { get; } = new List<Action>();

        public TransactionStatus Start()
        {
            if (_document.OpenTransaction != null)
            {
                throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet.");
            }

            _document.OpenTransaction = this;
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            EnsureStarted();
            var result = _options.Preprocessor?.PreprocessFailures(new FailuresAccessor()) ?? FailureProcessingResult.Continue;
            return End(result == FailureProcessingResult.ProceedWithRollBack ? TransactionStatus.RolledBack : TransactionStatus.Committed);
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            return End(TransactionStatus.RolledBack);
        }

        public TransactionStatus GetStatus() => _status;
        internal bool HasStarted() => _status == TransactionStatus.Started;
        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;
        public FailureHandlingOptions GetFailureHandlingOptions() => new FailureHandlingOptions().SetFailuresPreprocessor(_options.Preprocessor);
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _options = options;

        private void EnsureStarted()
        {
            if (!HasStarted())
            {
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            }
        }

        private TransactionStatus End(TransactionStatus status)
        {
            if (status == TransactionStatus.RolledBack)
            {
                Undo(_document, Log, 0);
            }

            _document.OpenTransaction = null;
            return _status = status;
        }

        internal static void Undo(Document document, List<Action> log, int from)
        {
            document.Undoing = true;
            for (var i = log.Count - 1; i >= from; i--)
            {
                log[i]();
            }

            log.RemoveRange(from, log.Count - from);
            document.Undoing = false;
        }
    }

    /// <summary>A sub-transaction needs an open transaction on its document; its roll back undoes its own changes.</summary>
    public class SubTransaction
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private int _mark;

        public SubTransaction(Document document) => _document = document;

        public TransactionStatus Start()
        {
            if (_document.OpenTransaction == null)
            {
                throw new Exceptions.InvalidOperationException("The document has no open transaction.");
            }

            _mark = _document.OpenTransaction.Log.Count;
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => _status = Ended(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            _status = Ended(TransactionStatus.RolledBack);
            Transaction.Undo(_document, _document.OpenTransaction.Log, _mark);
            return _status;
        }

        private TransactionStatus Ended(TransactionStatus status)
        {
            if (_status != TransactionStatus.Started)
            {
                throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            }

            return status;
        }
    }

    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementId, XYZ translation)
        {
            return new List<ElementId> { document.GetElement(elementId).CopyTo(translation).Id };
        }

        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            document.GetElement(elementId).Moved(Transform.CreateTranslation(translation));
        }

        /// <summary>Turns the element about the line, counterclockwise seen from its direction's tip.</summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            document.GetElement(elementId).Moved(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }
    }
}
