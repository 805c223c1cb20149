/*
 * Exports plan views to raster images and writes a .taf text file for each view giving where and
 * at what size its image should be placed. Execute first checks that the three Fi2BTA, Fi2BRA and
 * Fi2NTA floor plan types exist. GetCreateTiffViews then picks one area plan per level and phase,
 * and finds or makes a matching Fi2TIFF plan for each. A run that creates any view stops there so
 * the user can check the new views; a later run finds them and exports. Every helper reads the
 * model through ConfigurationManager.doc.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Fi2NG.Model.Classes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Fi2NG.Model;
using System.IO;
using Autodesk.Revit.UI.Selection;
using System.Windows.Controls;
using Fi2NG.Fi2NGClasses;

namespace Fi2NG.Export2Tiff
{
    /// <summary>
    /// Manual transaction mode lets GetCreateTiffViews open its own Transaction to duplicate view
    /// types and views.
    /// </summary>
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class Export2Tiff : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // Runs first because every step below reads ConfigurationManager.doc or
            // ConfigurationManager.documentTitle.
            ConfigurationManager.Initialize(commandData);

            // True only when all three area floor plan types exist. GetCreateTiffViews later calls
            // First on each of those names, which throws if one is missing.
            bool revitIsFi2 = AnyFi2NGFloorPlanTypes();
            if (!revitIsFi2)
            {
                TaskDialog.Show("Failure", "Please Create at least one Preview Region View (BTA, BRA or NTA) before starting this command!");
                // Every exit returns Succeeded, so failures reach the user only through dialogs.
                return Result.Succeeded;
            }

            bool createdNewViews = false;
            IList<Autodesk.Revit.DB.View> matchingOrNewViews = GetCreateTiffViews(out createdNewViews);

            // A run that creates views ends here, before export, so the views can be adjusted. On
            // the next run GetCreateTiffViews finds them by type, level and phase instead of
            // duplicating them again.
            if (createdNewViews)
            {
                string createdViews = string.Empty;
                foreach (var view in matchingOrNewViews)
                {
                    createdViews += view.Name + $"\n";
                }
                TaskDialog.Show("Information", "Created New Views to be Exported:\n" + createdViews + "\n\nVerify, Adjust Graphics, (optionally, place on Sheets) and Start This Command again to Export!");
                return Result.Succeeded;
            }

            // The list is empty either when no area plan matched or when the view transaction did
            // not start or commit.
            if (matchingOrNewViews.Count < 1)
            {
                TaskDialog.Show("Failure", "Could Not Create or find Views to Export!");
                return Result.Succeeded;
            }

            string modelFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Fi2NG" + "\\" + ConfigurationManager.documentTitle + "\\";
            Directory.CreateDirectory(modelFolder);
            string viewsExported = string.Empty;
            foreach (var view in matchingOrNewViews)
            {
                viewsExported += view.Name + $"\n";
            }
            TaskDialog.Show("Information", "This is an experimental feature.\n\nThese Views will be exported to .tiff:\n" + viewsExported + "\n\nSave Location:\n" + modelFolder);

            // The images and the .taf files go to the same folder, and ExportTaf names each file
            // after the document title and the view name.
            Export2Tiff_Utilities.Export(modelFolder, matchingOrNewViews, "150", 1, ConfigurationManager.doc);
            ExportTaf(modelFolder, matchingOrNewViews, "150", 1);

            return Result.Succeeded;
        }

        /// <summary>
        /// Writes one .taf file per view as key=value lines under a [RasterDrawingParams] header,
        /// with sizes and positions converted from feet to millimetres. XResolution and YResolution
        /// take the scale argument, which Execute passes as 1.
        /// </summary>
        private void ExportTaf(string savePath, IList<Autodesk.Revit.DB.View> views, string resolution, int scale)
        {
            // Loaded once so each view can look up whether it is placed on a sheet.
            IList<Viewport> viewports = Fi2NG.Model.Utilities.getElements_of_category(BuiltInCategory.OST_Viewports, ConfigurationManager.doc).Cast<Viewport>().ToList();

            foreach (var view in views)
            {
                // convert_ft_to_mm converts Revit internal feet to millimetres, e.g. a crop box
                // 10 ft wide gives Length=3048.
                double length = Math.Round((view.CropBox.Max.X - view.CropBox.Min.X) * ConfigurationManager.convert_ft_to_mm);
                // Example: a crop box 6.5 ft tall gives 6.5 × 304.8 = 1981.2, which is written as
                // Width=1981.
                double width = Math.Round((view.CropBox.Max.Y - view.CropBox.Min.Y) * ConfigurationManager.convert_ft_to_mm);

                // This is the insertion point for a view that is not on a sheet: the crop box
                // minimum corner in millimetres, unrounded. For example, a Min.X of 1.5 ft gives
                // 457.2.
                string positionX = (view.CropBox.Min.X * ConfigurationManager.convert_ft_to_mm).ToString();
                string positionY = (view.CropBox.Min.Y * ConfigurationManager.convert_ft_to_mm).ToString();

                // Revit places a view on at most one sheet, so the first viewport with this ViewId
                // is the view's placement.
                Viewport vp = viewports.FirstOrDefault(x => x.ViewId == view.Id);
                if (vp != null)
                {
                    positionX = (Math.Round(vp.GetBoxOutline().MinimumPoint.X * ConfigurationManager.convert_ft_to_mm)).ToString();
                    positionY = (Math.Round(vp.GetBoxOutline().MinimumPoint.Y * ConfigurationManager.convert_ft_to_mm)).ToString();

                    Transform t = vp.GetProjectionToSheetTransform();

                    // Applying the projection-to-sheet transform to the origin gives the point
                    // where the model origin lands on the sheet, rounded to whole millimetres.
                    positionX = (Math.Round(t.OfPoint(XYZ.Zero).X * ConfigurationManager.convert_ft_to_mm)).ToString();
                    positionY = (Math.Round(t.OfPoint(XYZ.Zero).Y * ConfigurationManager.convert_ft_to_mm)).ToString();
                }

                // XScale and YScale get the view's scale denominator, for example 100 for a 1:100
                // view.
                string[] lines = new string[]
                {
                    "[RasterDrawingParams]",
                    "Color=7",
                    "Orientation=1",
                    "XInsertionPoint="+positionX,
                    "YInsertionPoint="+positionY,
                    "XScale=" +view.Scale.ToString(),
                    "YScale=" +view.Scale.ToString(),
                    "XResolution="+scale.ToString(),
                    "YResolution=" +scale.ToString(),
                    "Length="+length.ToString(),
                    "Width="+width.ToString(),
                    "Units=5",
                    "Comment=Telsatra Fi2NG (Experimental)"
                };

                // Writing 
                string tafFileName = ConfigurationManager.documentTitle + " " + view.Name + ".taf";
                // Constructing a StreamWriter from a path overwrites any existing file of that
                // name, so running the export again replaces each .taf.
                using (StreamWriter outputFile = new StreamWriter(Path.Combine(savePath, tafFileName)))
                {
                    foreach (string line in lines)
                        outputFile.WriteLine(line);
                }
            }

        }

        /// <summary>
        /// Collects source area plans, then, inside one transaction, finds or creates a Fi2TIFF
        /// plan for each source and returns those plans. createdNewViews is set to true if any view
        /// was duplicated. The returned list is empty if the transaction does not start or commit.
        /// </summary>
        private IList<Autodesk.Revit.DB.View> GetCreateTiffViews(out bool createdNewViews)
        {
            var viewFamilyTypes = new FilteredElementCollector(ConfigurationManager.doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().Where(f => f.ViewFamily.Equals(ViewFamily.FloorPlan)).ToList();
            var areaTypeNames = new List<string>() { "Fi2BTA", "Fi2BRA", "Fi2NTA" };

            // Sets keep each level and each phase once, even when several plans share them.
            HashSet<ElementId> matchingLevelIDs = new HashSet<ElementId>();
            HashSet<ElementId> matchingPhaseIDs = new HashSet<ElementId>();

            foreach (var areatyp in areaTypeNames)
            {
                if (!viewFamilyTypes.Any(x => x.Name == areatyp))
                    continue;

                foreach (var viewPlan in GetFloorPlansOfType(viewFamilyTypes.First(t => t.Name == areatyp)))
                {
                    matchingLevelIDs.Add(viewPlan.GenLevel.Id);
                    matchingPhaseIDs.Add(viewPlan.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId());
                }
            }

            var matchingViewPlans = new HashSet<ElementId>();

            // Every phase is paired with every level. For each pair the area types are tried in
            // the order BTA, BRA, NTA, and the first type with a plan at that level and phase
            // wins. Example: with phase P, a BTA plan only on Level 1 and a BRA plan only on Level
            // 2, the result is the Level 1 BTA plan and the Level 2 BRA plan. A pair with no plan
            // of any type adds nothing.
            foreach (var phaseId in matchingPhaseIDs)
            {
                foreach (var levelId in matchingLevelIDs)
                {
                    foreach (var areatyp in areaTypeNames)
                    {
                        var matchingViewPlan = GetMatchingViewPlan(viewFamilyTypes.First(t => t.Name == areatyp), levelId, phaseId);
                        if (matchingViewPlan != null)
                        {
                            matchingViewPlans.Add(matchingViewPlan.Id);
                            break;
                        }
                    }
                }
            }

            // Sections, volumes of interest, callouts and elevation marks are hidden in each new
            // view wherever the view allows it.
            var hideCategoryList = new List<ElementId>
            {
                ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_Sections].Id,
                ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_VolumeOfInterest].Id,
                ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_Callouts].Id,
                ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_ElevationMarks].Id,
            };

            IList<Autodesk.Revit.DB.View> matchingAndNew = new List<Autodesk.Revit.DB.View>();
            createdNewViews = false;

            using (Transaction transaction = new Transaction(ConfigurationManager.doc))
            {
                if (transaction.Start("Fi2NG - Create Tiff Plan Views") == TransactionStatus.Started)
                {
                    // Called inside the transaction because it may duplicate a view family type,
                    // which changes the document.
                    ViewFamilyType viewFamilyType = GetCreateFi2TiffFloorPlanType();
                    foreach (var matchingViewPlanID in matchingViewPlans)
                    {
                        Autodesk.Revit.DB.View aMatchedView = ConfigurationManager.doc.GetElement(matchingViewPlanID) as Autodesk.Revit.DB.View;
                        // An existing Fi2TIFF plan at the same level and phase is reused, so
                        // repeated runs do not create more views.
                        ViewPlan matchingOrNewView = GetMatchingViewPlan(viewFamilyType, aMatchedView.GenLevel.Id, aMatchedView.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId());
                        if (matchingOrNewView == null)
                        {
                            // ViewDuplicateOption.Duplicate copies the source plan without its
                            // detailing. The copy starts with the source's view type and is
                            // switched to Fi2TIFF below.
                            matchingOrNewView = ConfigurationManager.doc.GetElement(aMatchedView.Duplicate(ViewDuplicateOption.Duplicate)) as ViewPlan;
                            createdNewViews = true;
                            matchingOrNewView.CropBoxActive = true;
                            matchingOrNewView.CropBoxVisible = true;

                            // Switching the type to Fi2TIFF is what lets later runs find this view
                            // through GetMatchingViewPlan.
                            matchingOrNewView.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).Set(viewFamilyType.Id);
                            foreach (var categoryId in hideCategoryList)
                            {
                                if (matchingOrNewView.CanCategoryBeHidden(categoryId))
                                {
                                    matchingOrNewView.SetCategoryHidden(categoryId, true);
                                }
                            }
                            string viewName = "Fi2TIFF " + matchingOrNewView.GenLevel.Name;
                            // Two phases on one level would both produce a name like "Fi2TIFF
                            // Level 1", and Revit rejects duplicate view names, so the name is
                            // made unique.
                            matchingOrNewView.Name = Fi2NG.Model.Utilities.GetUniqueViewName(ConfigurationManager.doc, viewName);
                            matchingAndNew.Add(matchingOrNewView);
                        }
                        else
                        {
                            matchingAndNew.Add(matchingOrNewView);
                        }
                    }
                    // A failed commit rolls the new views back; the list is emptied so the caller
                    // reports the failure and exports nothing.
                    if (transaction.Commit() != TransactionStatus.Committed)
                    {
                        Autodesk.Revit.UI.TaskDialog.Show("Failure", "Could Not Create Plan View!");
                        matchingAndNew.Clear();
                        createdNewViews = false;
                    }
                }
            }
            return matchingAndNew;
        }

        /// <summary>
        /// Returns the floor plans of the given type that have an associated level; plans without a
        /// level are skipped so GenLevel can be read safely.
        /// </summary>
        private IList<ViewPlan> GetFloorPlansOfType(ViewFamilyType viewFamilyType)
        {
            var floorPlanCollector = new FilteredElementCollector(ConfigurationManager.doc);
            var viewElementFilter = new ElementClassFilter(typeof(ViewPlan));
            return floorPlanCollector.WherePasses(viewElementFilter).Cast<ViewPlan>()
                .Where(x => x.GenLevel != null && x.GetTypeId() == viewFamilyType.Id).ToList();
        }

        /// <summary>
        /// Returns the first plan of the given type that has both this level and this phase, or
        /// null when there is none. Callers treat null as "no such view yet".
        /// </summary>
        private ViewPlan GetMatchingViewPlan(ViewFamilyType viewFamilyType, ElementId levelId, ElementId phaseId)
        {
            var floorPlanCollector = new FilteredElementCollector(ConfigurationManager.doc);
            var viewElementFilter = new ElementClassFilter(typeof(ViewPlan));
            List<ViewPlan> viewPlanCollection = floorPlanCollector.WherePasses(viewElementFilter).Cast<ViewPlan>()
                .Where(x => x.GenLevel != null && x.GenLevel.Id == levelId
                    && x.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId() == phaseId
                    && x.GetTypeId() == viewFamilyType.Id).ToList();
            return viewPlanCollection.FirstOrDefault();
        }


        /// <summary>
        /// Returns the floor plan type named Fi2TIFF. When it is absent, the type is created by
        /// duplicating the first floor plan type found, so the caller must have a transaction open.
        /// </summary>
        private ViewFamilyType GetCreateFi2TiffFloorPlanType()
        {
            var viewFamilyTypeCollector = new FilteredElementCollector(ConfigurationManager.doc);
            var viewFamilyTypes = viewFamilyTypeCollector.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .Where(f => f.ViewFamily.Equals(ViewFamily.FloorPlan)).ToList();

            if (viewFamilyTypes.Any(x => x.Name == "Fi2TIFF"))
            {
                return viewFamilyTypes.Where(x => x.Name == "Fi2TIFF").First();
            }
            else
                return viewFamilyTypes[0].Duplicate("Fi2TIFF") as ViewFamilyType;
        }

        /// <summary>
        /// True only when all three area type names appear among the floor plan view family types.
        /// </summary>
        private bool AnyFi2NGFloorPlanTypes()
        {
            var viewFamilyTypeCollector = new FilteredElementCollector(ConfigurationManager.doc);
            var viewFamilyTypes = viewFamilyTypeCollector.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .Where(f => f.ViewFamily.Equals(ViewFamily.FloorPlan)).ToList();

            if (!viewFamilyTypes.Any(x => x.Name == "Fi2BTA"))
                return false;
            if (!viewFamilyTypes.Any(x => x.Name == "Fi2BRA"))
                return false;
            if (!viewFamilyTypes.Any(x => x.Name == "Fi2NTA"))
                return false;
            return true;
        }
    }
}
