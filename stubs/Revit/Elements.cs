// Stand-in for the CAD host's API (Autodesk.Revit.DB and .DB.Architecture): the element classes
// the add-in reads and creates, in memory. Not the host's code; only the members the add-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        /// <summary>
        /// Elevation can be set only inside this stub; the host's Level.Elevation also has a public
        /// setter.
        /// </summary>
        public double Elevation { get; internal set; }
    }

    public class Phase : Element
    {
    }

    public class ProjectInfo : Element
    {
    }

    public abstract class Location
    {
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point) { Point = point; }

        public XYZ Point { get; }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; }
    }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;
    }

    /// <summary>
    /// Each segment here holds only its curve; the host's BoundarySegment also gives the ElementId
    /// of the element that makes that piece of the boundary.
    /// </summary>
    public class BoundarySegment
    {
        private readonly Curve curve;

        internal BoundarySegment(Curve curve)
        {
            this.curve = curve;
        }

        public Curve GetCurve() => curve;
    }

    public abstract class SpatialElement : Element
    {
        /// <summary>
        /// The outline loops (first the outer loop, then holes) for each boundary location; a
        /// location the model does not give uses the centre-line loops.
        /// </summary>
        internal Dictionary<SpatialElementBoundaryLocation, List<List<XYZ>>> loops = new Dictionary<SpatialElementBoundaryLocation, List<List<XYZ>>>();

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
        {
            return LoopsAt(options.SpatialElementBoundaryLocation)
                .Select(loop => (IList<BoundarySegment>)loop.Select((p, i) => new BoundarySegment(Line.CreateBound(p, loop[(i + 1) % loop.Count]))).ToList())
                .ToList();
        }

        internal List<List<XYZ>> LoopsAt(SpatialElementBoundaryLocation location)
        {
            if (loops.TryGetValue(location, out List<List<XYZ>> found)) return found;
            return loops.TryGetValue(SpatialElementBoundaryLocation.Center, out found) ? found : new List<List<XYZ>>();
        }

        /// <summary>
        /// Area inside the finish-face outline, holes taken off.
        /// </summary>
        public double Area
        {
            get
            {
                List<double> areas = LoopsAt(SpatialElementBoundaryLocation.Finish).Select(l => Math.Abs(CurveLoop.Create(l.Select((p, i) => (Curve)Line.CreateBound(p, l[(i + 1) % l.Count])).ToList()).SignedArea())).ToList();
                return areas.Count == 0 ? 0.0 : areas[0] - areas.Skip(1).Sum();
            }
        }
    }

    public class Wall : Element
    {
        public double Width { get; internal set; }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class FilledRegionType : ElementType
    {
        private Color foregroundPatternColor = new Color(0, 0, 0);
        private bool isMasking;

        public Color ForegroundPatternColor
        {
            get { return foregroundPatternColor; }
            set
            {
                Color old = foregroundPatternColor;
                Document.Modify(() => foregroundPatternColor = old);
                foregroundPatternColor = value;
            }
        }

        public bool IsMasking
        {
            get { return isMasking; }
            set
            {
                bool old = isMasking;
                Document.Modify(() => isMasking = old);
                isMasking = value;
            }
        }
    }

    /// <summary>
    /// Nothing is drawn here, so colours and line overrides carry no data.
    /// </summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
        }
    }

    public class OverrideGraphicSettings
    {
        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            return this;
        }
    }

    public class View : Element
    {
        internal readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        internal readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public Level GenLevel { get; internal set; }
        public int Scale { get; set; } = 100;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public XYZ RightDirection => CropBox.Transform.BasisX;

        /// <summary>
        /// View names are unique in a project, as in the host.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document.Elements.OfType<View>().Any(v => v != this && v.Name == value))
                {
                    throw new ArgumentException($"The name '{value}' is already in use.");
                }
                base.Name = value;
            }
        }

        public bool CanCategoryBeHidden(ElementId categoryId) => Document.Settings.Categories.Any(c => c.Id == categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            bool wasHidden = hiddenCategories.Contains(categoryId);
            Document.Modify(() => { if (wasHidden) hiddenCategories.Add(categoryId); else hiddenCategories.Remove(categoryId); });
            if (hide) hiddenCategories.Add(categoryId); else hiddenCategories.Remove(categoryId);
        }

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            overrides.TryGetValue(elementId, out OverrideGraphicSettings old);
            Document.Modify(() => { if (old == null) overrides.Remove(elementId); else overrides[elementId] = old; });
            overrides[elementId] = overrideGraphicSettings;
        }

        /// <summary>
        /// Copies the view with its type, level, phase, scale, crop box and hidden categories, but
        /// not the detail elements it owns; the copy is named "&lt;name&gt; Copy n".
        /// </summary>
        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            View copy = (View)Activator.CreateInstance(GetType(), true);
            copy.Category = Category;
            copy.LevelId = LevelId;
            copy.Scale = Scale;
            copy.CropBox = new BoundingBoxXYZ { Min = CropBox.Min, Max = CropBox.Max, Transform = new Transform(CropBox.Transform) };
            copy.CropBoxActive = CropBoxActive;
            copy.CropBoxVisible = CropBoxVisible;
            copy.hiddenCategories.UnionWith(hiddenCategories);
            copy.GenLevel = GenLevel;
            copy.CopyParametersFrom(this);
            int n = 1;
            while (Document.Elements.OfType<View>().Any(v => v.Name == $"{Name} Copy {n}")) n++;
            copy.SetNameRaw($"{Name} Copy {n}");
            return Document.Add(copy);
        }
    }

    public class ViewPlan : View
    {

        /// <summary>
        /// A new plan of the given type on the level, in the last phase, named after the level, its
        /// crop box around the rooms on that level (or 100 ft square when there are none).
        /// </summary>
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            // A levelId that is not a level gives an InvalidCastException here, or a
            // NullReferenceException at the naming step when no element is found; the host throws
            // ArgumentException instead.
            Level level = (Level)document.GetElement(levelId);
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType))
            {
                throw new ArgumentException("viewFamilyTypeId is not a view family type.");
            }
            ViewPlan plan = new ViewPlan { GenLevel = level, LevelId = ElementId.InvalidElementId };
            plan.Category = document.Settings.Categories[BuiltInCategory.OST_Views];
            List<XYZ> points = document.Elements.OfType<SpatialElement>().Where(r => r.LevelId == levelId)
                .SelectMany(r => r.LoopsAt(SpatialElementBoundaryLocation.Center).SelectMany(l => l)).ToList();
            XYZ margin = new XYZ(5, 5, 0);
            plan.CropBox = points.Count == 0
                ? new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(100, 100, 0) }
                : new BoundingBoxXYZ { Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), 0) - margin, Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), 0) + margin };
            plan.AddViewParameters(viewFamilyTypeId, document.Phases.Cast<Phase>().LastOrDefault()?.Id ?? ElementId.InvalidElementId);
            int n = 0;
            while (document.Elements.OfType<View>().Any(v => v.Name == (n == 0 ? level.Name : $"{level.Name} ({n})"))) n++;
            plan.SetNameRaw(n == 0 ? level.Name : $"{level.Name} ({n})");
            document.Add(plan);
            return plan;
        }

        internal void AddViewParameters(ElementId typeId, ElementId phaseId)
        {
            AddBuiltInParameter(BuiltInParameter.ELEM_TYPE_PARAM, "Type", SpecTypeId.Reference, typeId);
            AddBuiltInParameter(BuiltInParameter.VIEW_PHASE, "Phase", SpecTypeId.Reference, phaseId);
            AddBuiltInParameter(BuiltInParameter.VIEW_PHASE_FILTER, "Phase Filter", SpecTypeId.Reference, ElementId.InvalidElementId);
            AddBuiltInParameter(BuiltInParameter.VIEW_DISCIPLINE, "Discipline", SpecTypeId.Reference, ElementId.InvalidElementId);
        }
    }

    public class Viewport : Element
    {
        internal XYZ boxCenter;

        public ElementId ViewId { get; internal set; }

        private View View => (View)Document.GetElement(ViewId);
        private XYZ CropCenter => (View.CropBox.Min + View.CropBox.Max) / 2;

        /// <summary>
        /// The viewport's box on the sheet: the view's crop box at the view's scale, around the
        /// viewport's centre.
        /// </summary>
        public Outline GetBoxOutline()
        {
            XYZ half = (View.CropBox.Max - View.CropBox.Min) / (2.0 * View.Scale);
            return new Outline(boxCenter - half, boxCenter + half);
        }

        /// <summary>
        /// Model points to sheet points: scaled down by the view's scale, the crop box centre on
        /// the viewport centre.
        /// </summary>
        public Transform GetProjectionToSheetTransform()
        {
            Transform t = Transform.Identity.ScaleBasis(1.0 / View.Scale);
            t.Origin = boxCenter - CropCenter / View.Scale;
            return t;
        }
    }

    public class FilledRegion : Element
    {
        private List<CurveLoop> boundaries;

        /// <summary>
        /// Like the host, refuses open loops and a view that is not a view; the region's area is
        /// computed from its loops (the largest is the outline, the others holes).
        /// </summary>
        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            if (!(document.GetElement(viewId) is View))
            {
                throw new ArgumentException("viewId is not a view.");
            }
            if (!(document.GetElement(typeId) is FilledRegionType))
            {
                throw new ArgumentException("typeId is not a filled region type.");
            }
            if (boundaries == null || boundaries.Count == 0 || boundaries.Any(l => l.IsOpen()))
            {
                throw new ArgumentException("The boundaries are not closed loops.");
            }
            FilledRegion region = new FilledRegion { boundaries = boundaries.ToList(), OwnerViewId = viewId };
            region.Category = document.Settings.Categories[BuiltInCategory.OST_DetailComponents];
            List<double> areas = boundaries.Select(l => Math.Abs(l.SignedArea())).OrderByDescending(a => a).ToList();
            region.AddBuiltInParameter(BuiltInParameter.ELEM_TYPE_PARAM, "Type", SpecTypeId.Reference, typeId);
            region.AddBuiltInParameter(BuiltInParameter.HOST_AREA_COMPUTED, "Area", SpecTypeId.Area, areas[0] - areas.Skip(1).Sum());
            region.AddBuiltInParameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", SpecTypeId.String.Text, null);
            region.AddBuiltInParameter(BuiltInParameter.WALL_KEY_REF_PARAM, "Key Ref", SpecTypeId.String.Text, null);
            region.SetNameRaw("Filled region");
            document.Add(region);
            return region;
        }

        public IList<CurveLoop> GetBoundaries() => boundaries.ToList();
    }

    public class PhaseFilter : Element
    {
        private readonly Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation> presentations = new Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation>();

        public static PhaseFilter Create(Document document, string name)
        {
            PhaseFilter filter = new PhaseFilter();
            filter.SetNameRaw(name);
            document.Add(filter);
            return filter;
        }

        public void SetPhaseStatusPresentation(ElementOnPhaseStatus status, PhaseStatusPresentation presentation)
        {
            bool had = presentations.TryGetValue(status, out PhaseStatusPresentation old);
            Document.Modify(() => { if (had) presentations[status] = old; else presentations.Remove(status); });
            presentations[status] = presentation;
        }
    }

    public class ImageExportOptions
    {
        private IList<ElementId> viewsAndSheets = new List<ElementId>();

        public ExportRange ExportRange { get; set; } = ExportRange.CurrentView;
        public string FilePath { get; set; } = string.Empty;
        public ImageFileType HLRandWFViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageFileType ShadowViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageResolution ImageResolution { get; set; } = ImageResolution.DPI_72;
        public ZoomFitType ZoomType { get; set; } = ZoomFitType.FitToPage;
        public int Zoom { get; set; } = 100;

        public void SetViewsAndSheets(IList<ElementId> viewIds) { viewsAndSheets = viewIds.ToList(); }
        public IList<ElementId> GetViewsAndSheets() => viewsAndSheets.ToList();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
    }
}
