// Stand-in for the CAD host's API (Autodesk.Revit.DB): the enumerations the add-in names.
// Not the host's code; written from the add-in's calls. Values carry no meaning beyond their names.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Rooms = -2000160,
        OST_Walls = -2000011,
        OST_Levels = -2000240,
        OST_Grids = -2000220,
        OST_Sections = -2000200,
        OST_ElevationMarks = -2000535,
        OST_Callouts = -2000537,
        OST_VolumeOfInterest = -2006000,
        OST_Viewports = -2000510,
        OST_ProjectInformation = -2003101,
        OST_DetailComponents = -2002000,
        OST_Views = -2000279,
        OST_Phases = -2000100,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ROOM_NAME,
        ROOM_NUMBER,
        ROOM_PHASE,
        ALL_MODEL_INSTANCE_COMMENTS,
        HOST_AREA_COMPUTED,
        VIEW_PHASE,
        VIEW_PHASE_FILTER,
        VIEW_DISCIPLINE,
        ELEM_TYPE_PARAM,
        WALL_KEY_REF_PARAM,
    }

    /// <summary>
    /// Unlike the host's StorageType, this one has no None member.
    /// </summary>
    public enum StorageType { Integer, Double, String, ElementId }

    /// <summary>
    /// The host's TransactionStatus also has Pending, Error and Proceed.
    /// </summary>
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public enum SpatialElementBoundaryLocation { Finish, Center }

    public enum ElementOnPhaseStatus { Existing, Demolished, New, Future }

    public enum PhaseStatusPresentation { DontShow, ShowByCategory }

    public enum ViewFamily { FloorPlan, CeilingPlan }

    public enum ViewDuplicateOption { Duplicate }

    public enum ImageFileType { PNG, TIFF }

    public enum ImageResolution { DPI_72, DPI_150, DPI_300, DPI_600 }

    public enum ExportRange { CurrentView, SetOfViews }

    public enum ZoomFitType { FitToPage, Zoom }
}
