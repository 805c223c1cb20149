/*
 * Collects filled regions drawn in plan views that carry a room GUID and an area class, using the
 * parameter names configured for the RoomGUID and PreviewAreaClass tags. Each call rebuilds
 * previewRegions from scratch, and the list stays empty unless both tags are in
 * ConfigurationManager.standardParameters. Each record keeps the region's id, computed area,
 * class, GUID and the phase of its owning view. Fi2RoomManager uses these records to match regions
 * to rooms by GUID and phase.
 */
using Autodesk.Revit.DB;
using Fi2NG.Model.Parameters;
using System.Collections.Generic;
using System.Linq;

namespace Fi2NG.Model.Classes
{
    public static class PreviewManager
    {
        public static IList<PreviewRegion> previewRegions = new List<PreviewRegion>();

        public static void Initialize()
        {
            GetPreviewRegions();
        }

        public static void GetPreviewRegions()
        {
            previewRegions = new List<PreviewRegion>();
            if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PreviewAreaClass") != null)
            {
                if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID") != null)
                {
                    FilteredElementCollector filteredElementCollector = new FilteredElementCollector(ConfigurationManager.doc);
                    // Select filled regions
                    IList<Element> filledRegions = filteredElementCollector.OfClass(typeof(FilledRegion)).ToElements();

                    // Iterate through each filled region
                    foreach (Element el in filledRegions)
                    {
                        // Only filled regions owned by plan views
                        if (ConfigurationManager.doc.GetElement(el.OwnerViewId) is Autodesk.Revit.DB.View v)
                        {
                            // Regions in other view types, such as sections or drafting views, are
                            // skipped.
                            if (v is ViewPlan)
                            {
                                // The names come from the configuration, so changing a tag's
                                // ParameterName changes which region parameters are read; a region
                                // lacking either parameter is skipped.
                                Parameter classParam = el.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PreviewAreaClass").ParameterName);
                                Parameter roomGUIDParam = el.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName);
                                if(classParam != null && roomGUIDParam != null)
                                {
                                    string room_GUID = roomGUIDParam.AsString();
                                    string class_designation = classParam.AsString();
                                    if (room_GUID != null && room_GUID.Length > 0)
                                    {
                                        if(class_designation != null && class_designation.Length > 0)
                                        {
                                            // The phase is taken from the view that owns the
                                            // region; regions whose view has no phase parameter
                                            // are skipped.
                                            Parameter phaseParam = v.get_Parameter(BuiltInParameter.VIEW_PHASE);
                                            if (phaseParam != null)
                                            {
                                                PreviewRegion newPreviewRegion = new PreviewRegion();
                                                newPreviewRegion.Id = el.Id;
                                                // Area is the computed host area in Revit's internal
                                                // units (square feet).
                                                newPreviewRegion.Area = el.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble();
                                                newPreviewRegion.AreaClass = classParam.AsString();
                                                newPreviewRegion.GUID = roomGUIDParam.AsString();
                                                newPreviewRegion.PhaseId = phaseParam.AsElementId();
                                                previewRegions.Add(newPreviewRegion);
                                            }
                                        }
                                    }
                                }                                
                            }
                        }
                    }
                }
            }
        }
    }
}
