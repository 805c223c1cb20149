// Stand-in for the CAD host's API (Autodesk.Revit.DB): the document, its transactions, element
// collectors and parameter bindings, all in memory. Not the host's code; only the members the
// add-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private long nextId = 100000;
        internal Transaction openTransaction;

        public Document(string title, ForgeTypeId areaUnit)
        {
            Title = title;
            units = new Units(areaUnit);
            ParameterBindings = new BindingMap(this);
        }

        private readonly Units units;

        public string Title { get; }
        public string PathName { get; internal set; } = string.Empty;
        public ApplicationServices.Application Application { get; internal set; }
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; }
        public ProjectInfo ProjectInformation => elements.OfType<ProjectInfo>().FirstOrDefault();
        public ProjectLocation ActiveProjectLocation => elements.OfType<ProjectLocation>().FirstOrDefault();

        public PhaseArray Phases => new PhaseArray(elements.OfType<Phase>().ToList());

        internal IEnumerable<Element> Elements => elements;

        public Units GetUnits() => units;

        public Element GetElement(ElementId id)
        {
            return id == null ? null : elements.FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        /// Deletes the elements and the elements they own (such as a view's regions); gives every
        /// deleted id.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            List<Element> doomed = elements.Where(e => elementIds.Contains(e.Id) || elementIds.Contains(e.OwnerViewId)).ToList();
            foreach (Element element in doomed)
            {
                int index = elements.IndexOf(element);
                Modify(() => elements.Insert(Math.Min(index, elements.Count), element));
                elements.Remove(element);
            }
            return doomed.Select(e => e.Id).ToList();
        }

        /// <summary>
        /// Nothing is deferred in this in-memory model, so there is nothing to regenerate.
        /// </summary>
        public void Regenerate()
        {
        }

        /// <summary>
        /// Rendering is not rebuilt: each view of the set is written as a blank TIFF whose pixel size
        /// is the view's crop box on paper (model size / view scale) at the chosen DPI and zoom.
        /// </summary>
        public void ExportImage(ImageExportOptions options)
        {
            IList<ElementId> viewIds = options.GetViewsAndSheets();
            int dpi = int.Parse(options.ImageResolution.ToString().Substring(4));
            foreach (View view in viewIds.Select(GetElement).OfType<View>())
            {
                string path = viewIds.Count == 1 ? options.FilePath : options.FilePath + " - " + view.Name;
                if (!path.EndsWith(".tif", StringComparison.OrdinalIgnoreCase))
                {
                    path += ".tif";
                }
                double inchesPerFoot = 12.0 / view.Scale * options.Zoom / 100.0;
                int width = Math.Max(1, (int)Math.Round((view.CropBox.Max.X - view.CropBox.Min.X) * inchesPerFoot * dpi));
                int height = Math.Max(1, (int)Math.Round((view.CropBox.Max.Y - view.CropBox.Min.Y) * inchesPerFoot * dpi));
                WriteBlankTiff(path, width, height, dpi);
            }
        }

        private static void WriteBlankTiff(string path, int width, int height, int dpi)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (Tiff tiff = Tiff.Open(path, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                tiff.SetField(TiffTag.XRESOLUTION, (double)dpi);
                tiff.SetField(TiffTag.YRESOLUTION, (double)dpi);
                tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                byte[] row = Enumerable.Repeat((byte)255, width).ToArray();
                for (int y = 0; y < height; y++)
                {
                    tiff.WriteScanline(row, y);
                }
            }
        }

        /// <summary>
        /// Adds a new element and gives it the parameters bound to its category. Inside a
        /// transaction, rolling back removes it again.
        /// </summary>
        internal ElementId Add(Element element)
        {
            if (openTransaction != null)
            {
                Modify(() => elements.Remove(element));
            }
            element.Document = this;
            element.Id = new ElementId(nextId++);
            elements.Add(element);
            ParameterBindings.Apply(element);
            return element.Id;
        }

        /// <summary>
        /// Every change goes through here: like the host, the model can only change inside a
        /// transaction, which keeps the undo step.
        /// </summary>
        internal void Modify(Action undo)
        {
            if (openTransaction == null)
            {
                throw new InvalidOperationException("Attempt to modify the model outside of a transaction.");
            }
            openTransaction.undo.Add(undo);
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        internal readonly List<Action> undo = new List<Action>();

        public Transaction(Document document) : this(document, null) { }

        /// <summary>
        /// The name is what the host's undo list shows; there is none here.
        /// </summary>
        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public TransactionStatus Start(string name)
        {
            return Start();
        }

        /// <summary>
        /// Only one transaction may be open in a document at a time.
        /// </summary>
        public TransactionStatus Start()
        {
            if (document.openTransaction != null || status == TransactionStatus.Started)
            {
                throw new InvalidOperationException("A transaction is already open in this document.");
            }
            undo.Clear();
            document.openTransaction = this;
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            document.openTransaction = null;
            status = TransactionStatus.Committed;
            return status;
        }

        /// <summary>
        /// Undoes every change made since Start, newest first.
        /// </summary>
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            document.openTransaction = null;
            for (int i = undo.Count - 1; i >= 0; i--)
            {
                undo[i]();
            }
            status = TransactionStatus.RolledBack;
            return status;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;

        public ElementCategoryFilter(BuiltInCategory category) { categoryId = new ElementId(category); }

        internal override bool Passes(Element element) => element.Category != null && element.Category.Id == categoryId;
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type) { this.type = type; }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> query;

        public FilteredElementCollector(Document document)
        {
            query = document.Elements.ToList();
        }

        /// <summary>
        /// The elements a view shows: those it owns, and the model elements on its level.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            View view = (View)document.GetElement(viewId);
            ElementId levelId = view.GenLevel?.Id ?? ElementId.InvalidElementId;
            query = document.Elements
                .Where(e => e.OwnerViewId == viewId || (e.OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View) && e.LevelId == levelId && levelId != ElementId.InvalidElementId))
                .ToList();
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            query = query.Where(filter.Passes).ToList();
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            query = query.Where(e => !(e is ElementType)).ToList();
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            query = query.Where(e => e is ElementType).ToList();
            return this;
        }

        public IList<Element> ToElements() => query.ToList();
        public Element FirstElement() => query.FirstOrDefault();
        public int GetElementCount() => query.Count();

        public IEnumerator<Element> GetEnumerator() => query.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }

        public CategorySet Categories { get; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>
    /// The project's parameter bindings: a bound definition becomes a parameter of every element
    /// (not type) of the bound categories, present and future.
    /// </summary>
    public class BindingMap
    {
        private readonly Document document;
        private readonly List<KeyValuePair<Definition, ElementBinding>> bindings = new List<KeyValuePair<Definition, ElementBinding>>();

        internal BindingMap(Document document) { this.document = document; }

        public int Size => bindings.Count;

        /// <summary>
        /// Refuses a definition that is already bound; the new parameter starts without a value.
        /// </summary>
        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            if (key == null || bindings.Any(b => b.Key.Name == key.Name) || !(item is ElementBinding binding))
            {
                return false;
            }
            document.Modify(() => bindings.RemoveAll(b => b.Key.Name == key.Name));
            Definition definition = new InternalDefinition(key.Name, key.GetDataType(), groupTypeId);
            bindings.Add(new KeyValuePair<Definition, ElementBinding>(definition, binding));
            foreach (Element element in document.Elements.ToList())
            {
                Apply(element);
            }
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(bindings);

        internal void Apply(Element element)
        {
            if (element is ElementType || element.Category == null)
            {
                return;
            }
            foreach (KeyValuePair<Definition, ElementBinding> binding in bindings)
            {
                if (binding.Value.Categories.Contains(element.Category) && element.LookupParameter(binding.Key.Name) == null)
                {
                    Parameter parameter = element.AddParameter(binding.Key);
                    if (document.openTransaction != null)
                    {
                        document.Modify(() => element.parameters.Remove(parameter));
                    }
                }
            }
        }
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, ElementBinding>> bindings;
        private int index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, ElementBinding>> bindings)
        {
            this.bindings = bindings.ToList();
        }

        public bool MoveNext() => ++index < bindings.Count;
        public Definition Key => bindings[index].Key;
        public Binding Current => bindings[index].Value;
    }

    public class PhaseArray : IEnumerable
    {
        private readonly List<Phase> phases;

        internal PhaseArray(List<Phase> phases) { this.phases = phases; }

        public IEnumerator GetEnumerator() => phases.GetEnumerator();
    }

    public class ProjectLocation : Element
    {
        internal ProjectPosition position = new ProjectPosition(0);

        /// <summary>
        /// The shared position of a point; this stand-in keeps one position for the whole project.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => position;
    }

    /// <summary>
    /// Only the angle from project north to true north is kept.
    /// </summary>
    public class ProjectPosition
    {
        internal ProjectPosition(double angle) { Angle = angle; }

        public double Angle { get; }
    }
}
