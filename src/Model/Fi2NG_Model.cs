/*
 * Drives a Revit room-export tool. It filters the rooms held by Fi2RoomManager into the visible
 * fi2rooms list, draws filled-region previews of three area classes (BTA, BRA, NTA) in dedicated
 * floor plan views, writes areas, GUIDs and location data back to room and level parameters, and
 * exports chosen levels through Export2Fi2XML. Location records read from an XML file feed three
 * cascading combo lists (property, then building, then plan), whose selected indices are plain
 * public fields. Each method that changes the model opens its own Revit transaction, and many
 * public actions end by calling RefreshUI, which re-applies the name, level, phase and visibility
 * filters and recomputes whether export is enabled. Static managers (ConfigurationManager,
 * WindowManager, PreviewManager, Fi2RoomManager) hold the document, the parameter mapping and the
 * UI choices, and the constructor initializes them before its first RefreshUI.
 */
#pragma warning disable CS8602 // Dereference of a possibly null reference.

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Fi2NG.Model.Classes;
using Fi2NG.Model.Parameters;
using Fi2NG.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;
using ExportOptions = Fi2NG.Model.Classes.ExportOptions;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace Fi2NG.Model
{
    /// <summary>
    /// Listeners learn of changes only through the string names passed to RaisePropertyChanged,
    /// such as "Fi2Rooms", "Combos" and "ExportEnabled". The state fields themselves are public, so
    /// writing one of them notifies nobody until a matching name is raised.
    /// </summary>
    public class Fi2NG_Model : INotifyPropertyChanged
    {
        /// <summary>
        /// Indices into comboproperties, combobuildings and comboplanes. UpdateXmlCombos and
        /// LoadXml set them, while AddXmlToRooms and CloseApplication read them. A value of -1
        /// means no selection; it is reset to 0 before it is used as an index and skipped when
        /// names are saved.
        /// </summary>
        public int selectedpropertyindex;
        public int selectedbuildingindex;
        public int selectedplaneindex;
        /// <summary>
        /// Computed only by ExportEnableDisable, which first resets it to false and then sets it
        /// true when every export condition holds.
        /// </summary>
        public bool exportEnabled;
        public double currentprogress = 0;
        /// <summary>
        /// Remembered between export dialogs. GetExportConfiguration passes the current value in as
        /// the dialog's starting choice and stores the user's pick, so the next phase or round
        /// starts from the last choice.
        /// </summary>
        private ExportOptions.ExportOrientation exportOrientation = ExportOptions.ExportOrientation.Internal;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler OnRequestClose;
        /// <summary>
        /// The null check lets this be called before any view has subscribed without throwing.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The filtered subset of Fi2RoomManager.AllFi2Rooms shown in the list. RefreshUI clears it
        /// and refills it with the same Fi2Room objects, so Selected flags, GUIDs and cached XLA
        /// geometry on those objects survive every refresh.
        /// </summary>
        public ObservableCollection<Fi2Room> fi2rooms = new ObservableCollection<Fi2Room>();
        /// <summary>
        /// Holds one record per plan element of the location XML. UpdateXmlCombos rebuilds the
        /// three combo lists from these records, grouping them by property, building and plan GUID.
        /// </summary>
        private IList<XMLPlan> xml_plans = new List<XMLPlan>();

        /// <summary>
        /// UpdateXmlCombos replaces each of these collections with a sorted copy. Code must
        /// therefore read the fields again after that call instead of keeping a reference to an
        /// older instance, because the older instance is left cleared.
        /// </summary>
        public ObservableCollection<ComboItem> comboproperties = new ObservableCollection<ComboItem>();
        public ObservableCollection<ComboItem> combobuildings = new ObservableCollection<ComboItem>();
        public ObservableCollection<ComboItem> comboplanes = new ObservableCollection<ComboItem>();

        /// <summary>
        /// Like exportOrientation, this is passed into the export dialog as the default and
        /// overwritten by the user's choice.
        /// </summary>
        private ExportOptions.ExportFormat exportFormat = ExportOptions.ExportFormat.Fi2XMLv131Telsatra;

        /// <summary>
        /// ConfigurationManager and WindowManager are initialized first because later steps read
        /// what they hold: the location file path, document, parameter mapping and filter combos.
        /// </summary>
        public Fi2NG_Model(ExternalCommandData commandData)
        {
            ConfigurationManager.Initialize(commandData);
            WindowManager.Initialize();
            if (File.Exists(ConfigurationManager.fi2XmlLocationFilePath))
            {
                //load data from the location xml and set GUI too.
                FillXmlPlans(ConfigurationManager.fi2XmlLocationFilePath);
                // FillXmlPlans already rebuilds the combos when the file has plans, so this call
                // runs the same rebuild a second time. When the file holds no plans, both calls
                // leave the combos untouched.
                UpdateXmlCombos(true, true, true);
            }
            PreviewManager.Initialize();
            Fi2RoomManager.Initialize();
            // Runs last because it reads Fi2RoomManager.AllFi2Rooms and
            // PreviewManager.previewRegions, which the two calls above set up.
            RefreshUI();
        }

        /// <summary>
        /// Replaces xml_plans with the plan child elements of the file's root. The explicit string
        /// conversion turns a missing child element into a null field. A file without plan elements
        /// empties xml_plans but leaves the combo lists and indices as they were.
        /// </summary>
        public void FillXmlPlans(string filename)
        {
            xml_plans.Clear();
            // XElement.Load throws on a missing or malformed file, and the exception reaches the
            // caller.
            List<XElement> plans = XElement.Load(filename).Elements("plan").ToList();
            foreach (XElement e in plans)
            {
                XMLPlan plan = new XMLPlan();
                plan.Fastighetsbeteckning = (string)e.Element("Fastighetsbeteckning");
                plan.Fastighetsbeskrivning = (string)e.Element("Fastighetsbeskrivning");
                plan.Fastighets_GUID = (string)e.Element("Fastighets_GUID");
                plan.Byggnadsbeteckning = (string)e.Element("Byggnadsbeteckning");
                plan.Byggnadsbeskrivning = (string)e.Element("Byggnadsbeskrivning");
                plan.Byggnads_GUID = (string)e.Element("Byggnads_GUID");
                plan.Planbeteckning = (string)e.Element("Planbeteckning");
                plan.Planbenämning = (string)e.Element("Planbenämning");
                plan.Plan_GUID = (string)e.Element("Plan_GUID");
                xml_plans.Add(plan);
            }
            // Indices go back to 0 before the rebuild so that an index left from a longer, earlier
            // list cannot point past the end of the new property list, which UpdateXmlCombos
            // indexes directly.
            if (xml_plans.Count > 0)
            {
                selectedpropertyindex = 0;
                selectedbuildingindex = 0;
                selectedplaneindex = 0;
                UpdateXmlCombos(true, true, true);
            }
        }

        /// <summary>
        /// Rebuilds the cascading combos: properties from all plans, buildings from the plans of
        /// the selected property, and plans from the plans of the selected property and building.
        /// Each flag picks which levels are rebuilt, and each lower level reads the index chosen by
        /// the level above it. With no plans loaded, the method does nothing, not even raising
        /// "Combos".
        /// </summary>
        public void UpdateXmlCombos(bool fastighet, bool byggnad, bool planer)
        {
            if (xml_plans.Count > 0)
            {
                //update property names
                if (fastighet)
                {
                    // Grouping by property GUID gives one entry per distinct GUID, with
                    // designation and description taken from the first plan in the group. Two
                    // plans that share a GUID but carry different texts show only the first text,
                    // and a null GUID forms a group of its own.
                    comboproperties.Clear();
                    foreach (IList<XMLPlan> item in xml_plans.GroupBy(x => x.Fastighets_GUID).ToList())
                    {
                        ComboItem tmp = new ComboItem();
                        tmp.Text = item.First().Fastighetsbeteckning;
                        tmp.Name = item.First().Fastighetsbeskrivning;
                        tmp.GUID = item.First().Fastighets_GUID;
                        comboproperties.Add(tmp);
                    }
                    // Sorting by Text replaces the collection instance, so the search below runs
                    // over the sorted order. previous_property therefore selects by text, not by
                    // position in the file.
                    comboproperties = new ObservableCollection<ComboItem>(comboproperties.OrderBy(o => o.Text));
                    // Searches for the property text saved from the last session. Example: sorted
                    // texts [A, B, C] and saved text B give index 1. With no match, the loop ends
                    // with index equal to the count, and selectedpropertyindex keeps the value it
                    // had before this call unless that value was -1.
                    int index = 0;
                    foreach (ComboItem item in comboproperties)
                    {
                        if (ConfigurationManager.previous_property == item.Text)
                        {
                            selectedpropertyindex = index;
                            break;
                        }
                        index++;
                    }
                    if (index == 0 || selectedpropertyindex == -1)
                    {
                        selectedpropertyindex = 0;
                    }
                }

                //update building names
                if (byggnad && comboproperties.Any())
                {
                    // This step is skipped when no property exists, because the filter below
                    // indexes comboproperties with selectedpropertyindex.
                    combobuildings.Clear();
                    // Only plans whose property GUID equals the selected property's GUID
                    // contribute. Grouping them by building GUID lists each building of that
                    // property once.
                    foreach (IList<XMLPlan> item in xml_plans.Where(p => p.Fastighets_GUID == comboproperties[selectedpropertyindex].GUID).GroupBy(x => x.Byggnads_GUID).ToList())
                    {
                        ComboItem tmp = new ComboItem();
                        tmp.Text = item.First().Byggnadsbeteckning;
                        tmp.Name = item.First().Byggnadsbeskrivning;
                        tmp.GUID = item.First().Byggnads_GUID;
                        combobuildings.Add(tmp);
                    }
                    combobuildings = new ObservableCollection<ComboItem>(combobuildings.OrderBy(o => o.Text));
                    // Unlike the property step, this step resets the building index to 0 first. A
                    // saved building text that is absent from the new list therefore selects the
                    // first building in sorted order.
                    selectedbuildingindex = 0;
                    int index = 0;
                    foreach (ComboItem item in combobuildings)
                    {
                        if (ConfigurationManager.previous_building == item.Text)
                        {
                            selectedbuildingindex = index;
                            break;
                        }
                        index++;
                    }
                    if (index == 0 || selectedbuildingindex == -1)
                    {
                        selectedbuildingindex = 0;
                    }
                }

                //update plan names
                if (planer && comboproperties.Any() && combobuildings.Any())
                {
                    // Both lists must be non-empty because the filter below indexes each of them
                    // with its selected index. The -1 checks that follow guard those same indices.
                    comboplanes.Clear();
                    if (selectedpropertyindex == -1)
                    {
                        selectedpropertyindex = 0;
                    }
                    if (selectedbuildingindex == -1)
                    {
                        selectedbuildingindex = 0;
                    }
                    // Plans are matched on both property GUID and building GUID, so the same plan
                    // GUID under another building or property does not appear.
                    foreach (IList<XMLPlan> item in xml_plans.Where(p => p.Fastighets_GUID == comboproperties[selectedpropertyindex].GUID && p.Byggnads_GUID == combobuildings[selectedbuildingindex].GUID).GroupBy(x => x.Plan_GUID).ToList())
                    {
                        ComboItem tmp = new ComboItem();
                        tmp.Text = item.First().Planbeteckning;
                        tmp.Name = item.First().Planbenämning;
                        tmp.GUID = item.First().Plan_GUID;
                        comboplanes.Add(tmp);
                    }
                    comboplanes = new ObservableCollection<ComboItem>(comboplanes.OrderBy(o => o.Text));
                    selectedplaneindex = 0;
                    int index = 0;
                    foreach (ComboItem item in comboplanes)
                    {
                        if (ConfigurationManager.previous_plane == item.Text)
                        {
                            selectedplaneindex = index;
                            break;
                        }
                        index++;
                    }
                    if (index == 0 || selectedplaneindex == -1)
                    {
                        selectedplaneindex = 0;
                    }
                }
                // Raised once for all three lists, after any of them may have been replaced by a
                // sorted copy.
                RaisePropertyChanged("Combos");
                return;
            }
        }

        /// <summary>
        /// Shows a warning, but does not stop the caller, when any of the five room parameters
        /// mapped by tag is missing on the first room of fi2rooms; other rooms are not checked.
        /// CreatePreviews calls this only after finding a selected room, so fi2rooms is non-empty
        /// here.
        /// </summary>
        private void check_room_params()
        {
            Element first_room = ConfigurationManager.doc.GetElement(fi2rooms.First().Id);
            Parameter guid = first_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName);
            Parameter zone = first_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZone").ParameterName);
            Parameter bta = first_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomBTA").ParameterName);
            Parameter bra = first_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomBRA").ParameterName);
            Parameter nta = first_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomNTA").ParameterName);
            // Collects one line per missing parameter. Example: a missing zone and NTA parameter
            // give "Room Zone Parameter\nRoom NTA Parameter\n" after the dialog's heading.
            string fails = "";
            if (guid == null)
            {
                fails += "Room GUID Parameter\n";
            }
            if (zone == null)
            {
                fails += "Room Zone Parameter\n";
            }
            if (bra == null)
            {
                fails += "Room BRA Parameter\n";
            }
            if (bta == null)
            {
                fails += "Room BTA Parameter\n";
            }
            if (nta == null)
            {
                fails += "Room NTA Parameter\n";
            }
            if (fails.Length > 0)
            {
                TaskDialog.Show("Failure", "Parameters are missing on Rooms:\n" + fails);
            }
        }

        /// <summary>
        /// Writes preview-region areas back into the model in one transaction. It sets each room's
        /// BTA, BRA and NTA, then writes each zone's summed BRA to every room in that zone, then
        /// writes the summed BRA of ATemp rooms to each level. It walks Fi2RoomManager.AllFi2Rooms
        /// rather than the filtered list, so rooms hidden by the filters are updated too.
        /// </summary>
        public void update_areas_in_model()
        {
            RefreshUI();
            using (Transaction t2 = new Transaction(ConfigurationManager.doc))
            {
                if (t2.Start("Fi2NG - Update Area Information") == TransactionStatus.Started)
                {
                    foreach (Fi2Room item in Fi2RoomManager.AllFi2Rooms)
                    {
                        // Rooms without a GUID get no area values of their own, although their BRA
                        // still counts toward the zone and level sums below.
                        if (item.GUID != null && item.GUID != string.Empty)
                        {
                            Element revit_room = ConfigurationManager.doc.GetElement(item.Id);
                            Parameter btaparam = revit_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomBTA").ParameterName);
                            Parameter braparam = revit_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomBRA").ParameterName);
                            Parameter ntaparam = revit_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomNTA").ParameterName);
                            // A class without a preview region writes 0 rather than keeping an
                            // earlier value, so deleting a preview and updating again clears that
                            // area. The region's Area is written as given, with no unit conversion
                            // here.
                            if (!object.ReferenceEquals(btaparam, null))
                            {
                                if (item.bta_region != null)
                                {
                                    btaparam.Set(item.bta_region.Area);
                                }
                                else
                                {
                                    btaparam.Set(0);
                                }
                            }
                            if (!object.ReferenceEquals(braparam, null))
                            {
                                if (item.bra_region != null)
                                {
                                    braparam.Set(item.bra_region.Area);
                                }
                                else
                                {
                                    braparam.Set(0);
                                }
                            }
                            if (!object.ReferenceEquals(ntaparam, null))
                            {
                                if (item.nta_region != null)
                                {
                                    ntaparam.Set(item.nta_region.Area);
                                }
                                else
                                {
                                    ntaparam.Set(0);
                                }
                            }
                        }
                    }
                    // Zone sums run only when both the RoomZone and RoomZoneArea tags are mapped.
                    if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZone") != null)
                    {
                        if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZoneArea") != null)
                        {
                            foreach (IGrouping<string, Fi2Room> zonerooms in Fi2RoomManager.AllFi2Rooms.GroupBy(r => r.Zone).ToList())
                            {
                                // Every room in a zone receives the same total. Example: a zone
                                // holding rooms with BRA 20.5 and 14.5 writes 35.0 to both rooms.
                                // Rooms whose Zone is null form one group of their own and share a
                                // total as well.
                                double zonearea = zonerooms.Sum(r => r.BRA);
                                foreach (Fi2Room r in zonerooms)
                                {
                                    Element revit_room = ConfigurationManager.doc.GetElement(r.Id);
                                    Parameter parameter = revit_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZoneArea").ParameterName);
                                    if (!object.ReferenceEquals(parameter, null))
                                    {
                                        parameter.Set(zonearea);
                                    }
                                }
                            }
                        }
                    }
                    // Level sums need both the RoomATemp and LevelATemp tags. The RoomATemp tag
                    // only enables this step; its parameter is not read here, and the ATemp flag
                    // comes from the Fi2Room object.
                    if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomATemp") != null)
                    {
                        if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "LevelATemp") != null)
                        {
                            // Rooms are grouped by their Level name, and each group's total is
                            // written to the level element of the first room in that group.
                            foreach (IGrouping<string, Fi2Room> levelrooms in Fi2RoomManager.AllFi2Rooms.GroupBy(r => r.Level).ToList())
                            {
                                // Only rooms flagged ATemp add their BRA. Example: rooms with BRA
                                // 40 (ATemp), 25 (not ATemp) and 10 (ATemp) on one level give 50.
                                // A level whose rooms are all unflagged gets 0.
                                double levelarea = levelrooms.ToList().Where(r => r.ATemp).Sum(r => r.BRA);
                                Element level = ConfigurationManager.doc.GetElement(levelrooms.First().LevelId);
                                Parameter parameter = level.LookupParameter(ConfigurationManager.standardParameters
                                    .FirstOrDefault(x => x.Tag == "LevelATemp").ParameterName);
                                if (!object.ReferenceEquals(parameter, null))
                                {
                                    parameter.Set(levelarea);
                                }
                            }
                        }
                    }
                    // A commit failure only shows a dialog; nothing is retried.
                    if (t2.Commit() != TransactionStatus.Committed)
                    {
                        TaskDialog.Show("Failure", "Could Not Copy Area Information!");
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a floor-plan view type by exact name. First throws when no such type exists, so
        /// callers run CreateFloorPlanByAreaTypeTypes beforehand, as CreatePreviews does.
        /// </summary>
        private ViewFamilyType GetViewFamilyTypeByAreaName(string areaname)
        {
            FilteredElementCollector viewtypes_collector = new FilteredElementCollector(ConfigurationManager.doc);
            IList<Element> viewtypeslist = viewtypes_collector.OfClass(typeof(ViewFamilyType)).ToElements();
            IList<ViewFamilyType> viewfamilytypes = new List<ViewFamilyType>();
            foreach (Element e in viewtypeslist)
            {
                if ((e as ViewFamilyType).ViewFamily.Equals(ViewFamily.FloorPlan))
                {
                    viewfamilytypes.Add(e as ViewFamilyType);
                }
            }

            return viewfamilytypes.Where(x => x.Name == areaname).First();
        }

        /// <summary>
        /// Draws one filled region for one room and area class in the first matching plan view on
        /// the room's level and phase. It returns null when no such view exists, and callers treat
        /// that as nothing created. Outlines from Albenix_Utilities are in the scale multiplied by
        /// convert_ft_to_mm; they are trimmed for BRA and divided back to internal units before
        /// becoming curve loops. If no usable loop results, or FilledRegion.Create throws, the
        /// room's own boundary is used through try_with_NTA_instead.
        /// </summary>
        private FilledRegion CreatePreview(Fi2Room fi2Room, ViewFamilyType view_family_type, Albenix_Utilities.XmlAreaType areaclass)
        {
            IList<ViewPlan> floorplansbyareatypelist = this.GetFloorPlansByAreaType(view_family_type, fi2Room.LevelId, fi2Room.PhaseId);
            FilledRegion filledRegion = null;
            if (floorplansbyareatypelist.Count() > 0)
            {
                Autodesk.Revit.DB.Architecture.Room revit_room = ConfigurationManager.doc.GetElement(fi2Room.Id) as Autodesk.Revit.DB.Architecture.Room;

                //create the curveloop for the region
                IList<CurveLoop> curveloops = new List<CurveLoop>();

                //the room geometry for the fi2Room object in Revit Units in 3D
                PathGeometry rm_pg = Albenix_Utilities.GetRoomSolids(ConfigurationManager.doc, fi2Room, areaclass);

                //foreach item in the pathgeometry, create pointlist
                if (rm_pg != null)
                {
                    if (areaclass == Albenix_Utilities.XmlAreaType.BRA)
                    {
                        // Only BRA is trimmed. The trim uses the walls seen in the first plan view
                        // of the list, which is the same view the region is later drawn in.
                        rm_pg = cut_away_BRA(rm_pg, fi2Room, floorplansbyareatypelist.First());
                    }
                    foreach (PathFigure item in rm_pg.Figures)
                    {
                        // The elevation is passed in the same multiplied scale as the outline, so
                        // dividing every point by the factor below brings all three coordinates
                        // back to internal units together.
                        List<Autodesk.Revit.DB.XYZ> pointlist = Albenix_Utilities.CreatePointList(item, fi2Room.Location.Z * ConfigurationManager.convert_ft_to_mm);

                        // Figures with two points or fewer cannot bound an area and are skipped.
                        // If every figure is skipped, the list stays empty and the boundary
                        // fallback below runs.
                        if (pointlist.Count > 2)
                        {
                            for (int i = 0; i < pointlist.Count; i++)
                            {
                                pointlist[i] = pointlist[i] / ConfigurationManager.convert_ft_to_mm;
                            }

                            //convert to curveloop and add to list
                            CurveLoop cl = new CurveLoop();
                            List<Autodesk.Revit.DB.Curve> curvelist = Albenix_Utilities.CreateCurveListClosed(pointlist);
                            foreach (Curve curve in curvelist)
                            {
                                cl.Append(curve);
                            }
                            curveloops.Add(cl);
                        }
                    }
                }
                // FilledRegion.Create throws for loops it cannot use. The catch turns any such
                // failure into the boundary-based fallback instead of letting it abort the whole
                // preview transaction.
                if (curveloops.Count > 0)
                {
                    try
                    {
                        //create the filled region in revit
                        filledRegion = FilledRegion.Create(ConfigurationManager.doc, get_hatch_type().Id, floorplansbyareatypelist.First().Id, curveloops);
                    }
                    catch
                    {
                        //just try again with NTA
                        filledRegion = try_with_NTA_instead(revit_room, floorplansbyareatypelist.First(), areaclass);
                    }
                }
                else
                {
                    //we have a problem trying to create it as closed region
                    //try with NTA instead!
                    filledRegion = try_with_NTA_instead(revit_room, floorplansbyareatypelist.First(), areaclass);
                }
            }
            return filledRegion;
        }

        /// <summary>
        /// Builds a region from the room's boundary measured at wall centres, using only the first
        /// loop returned by GetBoundarySegments; any further loops are ignored. A closed loop is
        /// drawn as it is. An open loop is closed with a straight segment when the gap exceeds the
        /// short-curve tolerance. Anything still open, or rejected by FilledRegion.Create, becomes
        /// a circle marker.
        /// </summary>
        private FilledRegion try_with_NTA_instead(Autodesk.Revit.DB.Architecture.Room revit_room, Autodesk.Revit.DB.View view, Albenix_Utilities.XmlAreaType areaclass)
        {
            FilledRegion filledRegion = null;
            //create the curveloop for the region
            IList<CurveLoop> curveloops = new List<CurveLoop>();
            CurveLoop cl = new CurveLoop();
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions();
            opt.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center;
            IList<IList<BoundarySegment>> sl = revit_room.GetBoundarySegments(opt);
            IList<Autodesk.Revit.DB.Curve> curvelist = SDK_CurveUtils.GetContiguousCurvesFromSelectedCurveElements(ConfigurationManager.doc, sl[0], false);
            // Append throws once a curve does not connect to the previous one. The empty catch
            // keeps the curves appended so far, and the gap check below then works on that partial
            // loop.
            try
            {
                foreach (Curve curve in curvelist)
                {
                    cl.Append(curve);
                }
            }
            catch { }
            // cl is the same object that sits inside curveloops, so the closing line appended
            // below also changes the loop that FilledRegion.Create receives.
            curveloops.Add(cl);
            //check that the created curve loop is closed
            if (!curveloops.First().IsOpen())
            {
                try
                {
                    //create the filled region in revit
                    filledRegion = FilledRegion.Create(ConfigurationManager.doc, get_hatch_type().Id, view.Id, curveloops);
                }
                catch
                {
                    // fall back to a circle marker showing that the loop could not be created from the revit room
                    return create_circle_instead(revit_room, view);
                }
                // Only non-NTA classes are flagged. They get the text "Failed - Replaced with NTA"
                // in WALL_KEY_REF_PARAM and an orange (255, 125, 0) line override in that view,
                // which sets them apart from regular previews.
                if (areaclass != Albenix_Utilities.XmlAreaType.NTA)
                {
                    filledRegion.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM).Set("Failed - Replaced with NTA");
                    OverrideGraphicSettings gs = new OverrideGraphicSettings();
                    gs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(255, 125, 0));
                    view.SetElementOverrides(filledRegion.Id, gs);
                }

            }
            else
            {
                // Example of the gap check: if the last curve ends 0.5 internal units from where
                // the first begins, and 0.5 exceeds ShortCurveTolerance, a line of length 0.5
                // joins them. A shorter gap gets no line, because Line.CreateBound rejects lines
                // below that tolerance.
                XYZ start_of_first_curve_in_loop = cl.First().GetEndPoint(0);
                XYZ end_of_last_curve_in_loop = cl.Last().GetEndPoint(1);
                //create a new line from endpoint of last curve in curveloop to the start
                //point of the first curve in the curveloop to make it a closed loop if gap exists
                if (end_of_last_curve_in_loop.DistanceTo(start_of_first_curve_in_loop) > Fi2NG.Model.Classes.ConfigurationManager.uiApp.Application.ShortCurveTolerance)
                {
                    Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(end_of_last_curve_in_loop, start_of_first_curve_in_loop);
                    cl.Append(line);
                }

                if (!cl.IsOpen())
                {
                    try
                    {
                        //create the filled region in revit
                        filledRegion = FilledRegion.Create(ConfigurationManager.doc, get_hatch_type().Id, view.Id, curveloops);

                    }
                    catch
                    {
                        // fall back to a circle marker showing that the loop could not be created from the revit room
                        return create_circle_instead(revit_room, view);
                    }
                    if (areaclass != Albenix_Utilities.XmlAreaType.NTA)
                    {
                        filledRegion.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM).Set("Failed - Replaced with NTA");
                        OverrideGraphicSettings gs = new OverrideGraphicSettings();
                        gs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(255, 125, 0));
                        view.SetElementOverrides(filledRegion.Id, gs);
                    }
                }
                else
                {
                    // fall back to a circle marker showing that the loop could not be created from the revit room
                    filledRegion = create_circle_instead(revit_room, view);
                }

            }
            return filledRegion;
        }

        /// <summary>
        /// Last-resort marker: a closed circle of radius 2.0 internal units around the room's
        /// location point, built from two half arcs. It is labelled "Failed - Replaced with
        /// Circle!" and outlined red. The room must have a LocationPoint, and no catch surrounds
        /// this code, so a failure here reaches the caller's transaction.
        /// </summary>
        private FilledRegion create_circle_instead(Autodesk.Revit.DB.Architecture.Room revit_room, Autodesk.Revit.DB.View view)
        {
            IList<CurveLoop> curveloops = new List<CurveLoop>();
            CurveLoop cl = new CurveLoop();
            Arc c1 = Autodesk.Revit.DB.Arc.Create(((revit_room.Location as LocationPoint).Point), 2.0, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
            Arc c2 = Autodesk.Revit.DB.Arc.Create(((revit_room.Location as LocationPoint).Point), 2.0, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            cl.Append(c1);
            cl.Append(c2);
            curveloops.Add(cl);
            FilledRegion filledRegion = FilledRegion.Create(ConfigurationManager.doc, get_hatch_type().Id, view.Id, curveloops);
            filledRegion.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM).Set("Failed - Replaced with Circle!");
            OverrideGraphicSettings gs = new OverrideGraphicSettings();
            gs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(255, 0, 0));
            view.SetElementOverrides(filledRegion.Id, gs);
            return filledRegion;
        }

        /// <summary>
        /// Trims a room's BRA outline in two ways. First it removes strips inside walls thicker
        /// than 300 mm that are found in the given plan. Then it removes the union of XLA outlines
        /// of rooms on the same level that belong to another zone. All shapes use the scale
        /// multiplied by convert_ft_to_mm, with Z set to 0 for the wall shapes.
        /// </summary>
        private PathGeometry cut_away_BRA(PathGeometry room_pg, Fi2Room fi2Room, ViewPlan viewplan)
        {
            //foreach other fi2room, get the line geometry of it
            PathGeometry combined = new PathGeometry();
            // Candidate rooms come from fi2rooms, the filtered list, so rooms hidden by the name,
            // level, phase or visibility filters do not cut the outline. Each room's XLA geometry
            // is computed once and cached on its Fi2Room object, which persists across refreshes.
            foreach (Fi2Room room in fi2rooms.Where(r => r.Zone != fi2Room.Zone && r.LevelId == fi2Room.LevelId))
            {
                if (room.XLAPathGeometry == null)
                {
                    room.XLAPathGeometry = Albenix_Utilities.GetRoomSolids(ConfigurationManager.doc, room, Albenix_Utilities.XmlAreaType.XLA);
                }
                combined = Geometry.Combine(combined, room.XLAPathGeometry, GeometryCombineMode.Union, null);
            }

            List<Autodesk.Revit.DB.Wall> walls = Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Walls, viewplan, ConfigurationManager.doc)
                .OfType<Autodesk.Revit.DB.Wall>().ToList();
            // Walls must be strictly wider than 300 mm. Dividing 300 by convert_ft_to_mm turns the
            // limit into internal units so it can be compared with Wall.Width.
            List<Autodesk.Revit.DB.Wall> thickwalls = walls.Where(w => w.Width > 300.0 / ConfigurationManager.convert_ft_to_mm).ToList();

            foreach (Autodesk.Revit.DB.Wall wall in thickwalls)
            {
                IList<XYZ> pointlist = new List<XYZ>();
                const double cutback_wall_width_with = 150.0;
                // Half the width minus 150 mm gives the strip's offset on each side of the wall's
                // location line. Example: a 500 mm wall gives 250 - 150 = 100 mm per side, so a
                // 200 mm strip is removed. A 320 mm wall gives only 10 mm per side.
                double width = wall.Width / 2.0 - (cutback_wall_width_with / ConfigurationManager.convert_ft_to_mm);
                Autodesk.Revit.DB.Curve c = (wall.Location as LocationCurve).Curve;

                //start and end point of the wall
                XYZ line_start_orig = c.GetEndPoint(0);
                XYZ line_end_orig = c.GetEndPoint(1);

                if ((wall.Location as LocationCurve).Curve is Autodesk.Revit.DB.Line)
                {
                    Autodesk.Revit.DB.Line line = (c as Autodesk.Revit.DB.Line);
                    // Direction × BasisZ is the horizontal normal of the wall line. Offsetting
                    // both ends by +width and -width gives four corners listed as start, start2,
                    // end2, end, which trace the rectangle in order instead of crossing it.
                    XYZ start = Autodesk.Revit.DB.Transform.CreateTranslation(line.Direction.CrossProduct(XYZ.BasisZ) * width).OfPoint(line_start_orig);
                    XYZ start2 = Autodesk.Revit.DB.Transform.CreateTranslation(line.Direction.CrossProduct(XYZ.BasisZ).Negate() * width).OfPoint(line_start_orig);
                    XYZ end2 = Autodesk.Revit.DB.Transform.CreateTranslation(line.Direction.CrossProduct(XYZ.BasisZ).Negate() * width).OfPoint(line_end_orig);
                    XYZ end = Autodesk.Revit.DB.Transform.CreateTranslation(line.Direction.CrossProduct(XYZ.BasisZ) * width).OfPoint(line_end_orig);

                    //create rectangular wall shape and cut the room_pg geometry
                    pointlist.Add(new XYZ(start.X * ConfigurationManager.convert_ft_to_mm, start.Y * ConfigurationManager.convert_ft_to_mm, 0.0));
                    pointlist.Add(new XYZ(start2.X * ConfigurationManager.convert_ft_to_mm, start2.Y * ConfigurationManager.convert_ft_to_mm, 0.0));
                    pointlist.Add(new XYZ(end2.X * ConfigurationManager.convert_ft_to_mm, end2.Y * ConfigurationManager.convert_ft_to_mm, 0.0));
                    pointlist.Add(new XYZ(end.X * ConfigurationManager.convert_ft_to_mm, end.Y * ConfigurationManager.convert_ft_to_mm, 0.0));
                }
                else if ((wall.Location as LocationCurve).Curve is Autodesk.Revit.DB.Arc)
                {
                    Autodesk.Revit.DB.Arc arc = (c as Autodesk.Revit.DB.Arc);
                    // For curved walls, the two offset arcs are tessellated. Outer points in order
                    // followed by inner points in reverse join end to end into one closed ring.
                    // Walls whose location is neither a line nor an arc leave the point list empty
                    // and are skipped.
                    Autodesk.Revit.DB.Curve outter = arc.CreateOffset(width, XYZ.BasisZ);
                    Autodesk.Revit.DB.Curve inner = arc.CreateOffset(-width, XYZ.BasisZ);
                    IList<XYZ> outterpoints = outter.Tessellate();
                    IList<XYZ> innerpoints = inner.Tessellate();

                    //create a shape for cutting by traversing the outter and inner tessellated outer and innerloops points

                    foreach (XYZ pnt in outterpoints)
                    {
                        pointlist.Add(new XYZ(pnt.X * ConfigurationManager.convert_ft_to_mm, pnt.Y * ConfigurationManager.convert_ft_to_mm, 0.0));
                    }
                    foreach (XYZ pnt in innerpoints.Reverse())
                    {
                        pointlist.Add(new XYZ(pnt.X * ConfigurationManager.convert_ft_to_mm, pnt.Y * ConfigurationManager.convert_ft_to_mm, 0.0));
                    }
                }

                // A shape needs at least three points. Exclude subtracts each thick wall's shape
                // from the running outline in turn.
                if (pointlist.Count > 2)
                {
                    room_pg = Geometry.Combine(room_pg, Albenix_Utilities.CreateGeometry(pointlist, new List<IList<XYZ>>()), GeometryCombineMode.Exclude, null);
                }
            }

            // Subtracting the other zones last removes any part of the outline that overlaps their
            // XLA outlines.
            room_pg = Geometry.Combine(room_pg, combined, GeometryCombineMode.Exclude, null);

            return room_pg;
        }

        /// <summary>
        /// Tags a new region with the room's GUID and the area class text "BTA", "BRA" or "NTA".
        /// CreatePreviews and DeletePreviews compare preview regions by a GUID and an AreaClass
        /// holding these same strings. No null check guards the lookups; the test transaction in
        /// CreatePreviews confirms beforehand that both parameters exist on a filled region.
        /// </summary>
        private void set_region_parameters(FilledRegion filledRegion, Fi2Room fi2Room, string areaclass)
        {
            //set fi2room revit id
            filledRegion.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName).Set(fi2Room.GUID);
            //set area type from arg
            filledRegion.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PreviewAreaClass").ParameterName).Set(areaclass);
        }

        /// <summary>
        /// Returns the filled region type named "FI2 Preview Region". On first use it creates that
        /// type as a copy of the first filled region type, with a green (0, 255, 0) foreground and
        /// masking off. Creating it changes the document, so a transaction must be open. The copy
        /// made during the rolled-back test in CreatePreviews is undone and then made again in the
        /// real transaction.
        /// </summary>
        private FilledRegionType get_hatch_type()
        {
            //create a FilledRegionType to return for setting using a specific fill pattern
            FilteredElementCollector flt_reg_tp_collector = new FilteredElementCollector(ConfigurationManager.doc);
            IList<Element> flt_reg_types = flt_reg_tp_collector.OfClass(typeof(FilledRegionType)).ToElements();
            FilledRegionType hatch_type = flt_reg_types.FirstOrDefault(x => x.Name == "FI2 Preview Region") as FilledRegionType;

            if (object.ReferenceEquals(hatch_type, null))
            {
                hatch_type = (flt_reg_types.First() as FilledRegionType).Duplicate("FI2 Preview Region") as FilledRegionType;
                hatch_type.ForegroundPatternColor = new Autodesk.Revit.DB.Color(0, 255, 0);
                hatch_type.IsMasking = false;
            }
            return hatch_type;
        }

        /// <summary>
        /// Makes sure the three floor-plan view types Fi2BTA, Fi2BRA and Fi2NTA exist, duplicating
        /// the first floor-plan type found for each missing one. A transaction opens only when at
        /// least one type is missing, so repeated runs change nothing.
        /// </summary>
        private void CreateFloorPlanByAreaTypeTypes()
        {
            FilteredElementCollector viewtypes_collector = new FilteredElementCollector(ConfigurationManager.doc);
            IList<Element> viewtypeslist = viewtypes_collector.OfClass(typeof(ViewFamilyType)).ToElements();
            IList<ViewFamilyType> viewfamilytypes = new List<ViewFamilyType>();
            foreach (Element e in viewtypeslist)
            {
                if ((e as ViewFamilyType).ViewFamily.Equals(ViewFamily.FloorPlan))
                {
                    viewfamilytypes.Add(e as ViewFamilyType);
                }
            }
            //create the floor plan by view area type types Fi2BTA Fi2BRA and Fi2NTA
            if (viewfamilytypes.Where(x => x.Name == "Fi2BTA").Count() == 0 ||
                viewfamilytypes.Where(x => x.Name == "Fi2BRA").Count() == 0 ||
                viewfamilytypes.Where(x => x.Name == "Fi2NTA").Count() == 0)
            {
                using (Transaction t1 = new Transaction(ConfigurationManager.doc))
                {
                    if (t1.Start("Fi2NG - Create Plan Types") == TransactionStatus.Started)
                    {
                        if (viewfamilytypes.Where(x => x.Name == "Fi2BTA").Count() == 0)
                        {
                            var nbta = (viewfamilytypes[0]).Duplicate("Fi2BTA");
                            nbta.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).Set(ElementId.InvalidElementId);
                        }
                        if (viewfamilytypes.Where(x => x.Name == "Fi2BRA").Count() == 0)
                        {
                            var nbra = (viewfamilytypes[0]).Duplicate("Fi2BRA");
                            nbra.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).Set(ElementId.InvalidElementId);
                        }
                        if (viewfamilytypes.Where(x => x.Name == "Fi2NTA").Count() == 0)
                        {
                            var nnta = (viewfamilytypes[0]).Duplicate("Fi2NTA");
                            nnta.get_Parameter(BuiltInParameter.VIEW_DISCIPLINE).Set(ElementId.InvalidElementId);
                        }

                        if (t1.Commit() != TransactionStatus.Committed)
                        {
                            TaskDialog.Show("Failure", "Could Not Create Plan Views!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds plan views of the given type on one level and phase. Views without a generating
        /// level are dropped before their level is read. An empty result is how CreatePreview and
        /// CreateFloorPlanByAreaTypes tell that a view still has to be made.
        /// </summary>
        private IList<ViewPlan> GetFloorPlansByAreaType(ViewFamilyType area_type, ElementId levelid, ElementId phaseid)
        {
            FilteredElementCollector viewplan_collector = new FilteredElementCollector(ConfigurationManager.doc);
            ElementClassFilter filter = new ElementClassFilter(typeof(ViewPlan));
            return viewplan_collector.WherePasses(filter).Cast<ViewPlan>()
                .Where(x => x.GenLevel != null)
                .Where(y => y.GenLevel.Id == levelid)
                .Where(p => p.get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId() == phaseid)
                .Where(z => z.GetTypeId() == area_type.Id).ToList();
        }

        /// <summary>
        /// Returns the phase filter named "Fi2", creating it when absent. The new filter shows new
        /// and existing elements by category and hides demolished and future ones. It is called
        /// inside the plan-view transaction, which creation requires.
        /// </summary>
        private ElementId GetCreatePhaseFilter()
        {
            PhaseFilter pf = Utilities.get_elements_of_class(typeof(PhaseFilter), ConfigurationManager.doc)
                .Where(p => p.Name == "Fi2").FirstOrDefault() as PhaseFilter;
            if (pf == null)
            {
                //if not exist, create it
                pf = PhaseFilter.Create(ConfigurationManager.doc, "Fi2");
                pf.SetPhaseStatusPresentation(ElementOnPhaseStatus.New, PhaseStatusPresentation.ShowByCategory);
                pf.SetPhaseStatusPresentation(ElementOnPhaseStatus.Existing, PhaseStatusPresentation.ShowByCategory);
                pf.SetPhaseStatusPresentation(ElementOnPhaseStatus.Demolished, PhaseStatusPresentation.DontShow);
                pf.SetPhaseStatusPresentation(ElementOnPhaseStatus.Future, PhaseStatusPresentation.DontShow);
            }
            return pf.Id;
        }

        /// <summary>
        /// Creates a plan of the given type on a level, names it after the type and level, and
        /// assigns the phase and phase filter. Example: type Fi2BRA on a level named 02 gives the
        /// base name "Fi2BRA 02", which is passed through Utilities.GetUniqueViewName before being
        /// assigned.
        /// </summary>
        private void CreateFloorPlanByAreaType(ElementId viewFamilyTypeId, ElementId levelId, ElementId phaseId, ElementId phaseFilterId)
        {
            //we have to create the floorplan view
            ViewPlan floorplan = ViewPlan.Create(ConfigurationManager.doc, viewFamilyTypeId, levelId);
            Element areatype = ConfigurationManager.doc.GetElement(viewFamilyTypeId);
            Element level = ConfigurationManager.doc.GetElement(levelId);
            floorplan.Name = Utilities.GetUniqueViewName(ConfigurationManager.doc, areatype.Name + " " + level.Name);
            floorplan.get_Parameter(BuiltInParameter.VIEW_PHASE).Set(phaseId);
            floorplan.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER).Set(phaseFilterId);
            //set category visibility to off
            List<ElementId> categorylist = new List<ElementId>();
            categorylist.Add(ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_Grids].Id); //OST_Grids
            categorylist.Add(ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_Levels].Id); //OST_Levels
            categorylist.Add(ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_Sections].Id); //OST_Sections
            categorylist.Add(ConfigurationManager.doc.Settings.Categories[BuiltInCategory.OST_ElevationMarks].Id); //OST_ElevationMarks
            // Grids, levels, sections and elevation marks are hidden only where the view allows
            // it, so a category that cannot be hidden is skipped instead of raising an error.
            foreach (ElementId catId in categorylist)
            {
                if (floorplan.CanCategoryBeHidden(catId))
                {
                    floorplan.SetCategoryHidden(catId, true);
                }
            }
        }

        /// <summary>
        /// Creates any missing Fi2BTA, Fi2BRA and Fi2NTA plans for each phase of the selected
        /// rooms, all in one transaction. A level choice at index 0 or 1 covers every level that
        /// holds a selected room; any other index covers only the level picked in
        /// WindowManager.combolevels. The three types must already exist, which
        /// CreateFloorPlanByAreaTypeTypes ensures when it runs first.
        /// </summary>
        private void CreateFloorPlanByAreaTypes()
        {
            FilteredElementCollector viewtypes_collector = new FilteredElementCollector(ConfigurationManager.doc);
            IList<Element> viewtypeslist = viewtypes_collector.OfClass(typeof(ViewFamilyType)).ToElements();
            IList<ViewFamilyType> viewfamilytypes = new List<ViewFamilyType>();
            foreach (Element e in viewtypeslist)
            {
                if ((e as ViewFamilyType).ViewFamily.Equals(ViewFamily.FloorPlan))
                {
                    viewfamilytypes.Add(e as ViewFamilyType);
                }
            }
            //create loops for creating area type floorplans in selected level range
            using (Transaction t2 = new Transaction(ConfigurationManager.doc))
            {
                if (t2.Start("Fi2NG - Create Plan Views") == TransactionStatus.Started)
                {
                    ViewFamilyType bta_type = viewfamilytypes.Where(x => x.Name == "Fi2BTA").First();
                    ViewFamilyType bra_type = viewfamilytypes.Where(x => x.Name == "Fi2BRA").First();
                    ViewFamilyType nta_type = viewfamilytypes.Where(x => x.Name == "Fi2NTA").First();

                    // Levels and phases are collected separately and then crossed. Example:
                    // selected rooms on L1 in phase P1 and on L2 in phase P2 give four level-phase
                    // pairs, so up to twelve views. That includes L1/P2 and L2/P1, where no
                    // selected room sits.
                    HashSet<ElementId> levelids = new HashSet<ElementId>();
                    foreach (Fi2Room item in fi2rooms.Where(r => r.Selected))
                    {
                        levelids.Add(item.LevelId);
                    }

                    HashSet<ElementId> phaseids = new HashSet<ElementId>();
                    foreach (Fi2Room item in fi2rooms.Where(r => r.Selected))
                    {
                        phaseids.Add(item.PhaseId);
                    }

                    ElementId phasefilterId = GetCreatePhaseFilter();

                    if ((WindowManager.selectedlevelindex == 0) || (WindowManager.selectedlevelindex == 1))
                    {
                        foreach (ElementId phaseid in phaseids)
                        {
                            foreach (ElementId levelid in levelids)
                            {
                                // InvalidElementId cannot serve as a view's level, so such entries
                                // are skipped.
                                if (levelid != ElementId.InvalidElementId)
                                {
                                    if (GetFloorPlansByAreaType(bta_type, levelid, phaseid).Count() == 0)
                                    {
                                        CreateFloorPlanByAreaType(bta_type.Id, levelid, phaseid, phasefilterId);
                                    }
                                    if (GetFloorPlansByAreaType(bra_type, levelid, phaseid).Count() == 0)
                                    {
                                        CreateFloorPlanByAreaType(bra_type.Id, levelid, phaseid, phasefilterId);
                                    }
                                    if (GetFloorPlansByAreaType(nta_type, levelid, phaseid).Count() == 0)
                                    {
                                        CreateFloorPlanByAreaType(nta_type.Id, levelid, phaseid, phasefilterId);
                                    }
                                    ConfigurationManager.doc.Regenerate();
                                }

                            }
                        }
                    }
                    else
                    {
                        foreach (ElementId phaseid in phaseids)
                        {
                            // Here the level comes from the combo even when no selected room lies
                            // on it, so views are made for it in every phase that a selected room
                            // has.
                            ElementId levelid = WindowManager.combolevels[WindowManager.selectedlevelindex].Id;
                            if (GetFloorPlansByAreaType(bta_type, WindowManager.combolevels[WindowManager.selectedlevelindex].Id, phaseid).Count() == 0)
                            {
                                CreateFloorPlanByAreaType(bta_type.Id, levelid, phaseid, phasefilterId);
                            }
                            if (GetFloorPlansByAreaType(bra_type, WindowManager.combolevels[WindowManager.selectedlevelindex].Id, phaseid).Count() == 0)
                            {
                                CreateFloorPlanByAreaType(bra_type.Id, levelid, phaseid, phasefilterId);
                            }
                            if (GetFloorPlansByAreaType(nta_type, WindowManager.combolevels[WindowManager.selectedlevelindex].Id, phaseid).Count() == 0)
                            {
                                CreateFloorPlanByAreaType(nta_type.Id, levelid, phaseid, phasefilterId);
                            }

                            ConfigurationManager.doc.Regenerate();

                        }
                    }

                    if (t2.Commit() != TransactionStatus.Committed)
                    {
                        TaskDialog.Show("Failure", "Could Not Create Plan Views!");
                    }
                }
            }
        }

        //This will set a string value to a parameter if parameter exists
        public void SetStringParameter(Element element, string parametername, string value)
        {
            // A null value becomes an empty string. A parameter that stores anything other than
            // text is left unchanged without notice. Callers must already hold an open transaction
            // for the write.
            if (value == null)
            {
                value = "";
            }
            Parameter param = element.LookupParameter(parametername);
            if (!object.ReferenceEquals(param, null))
            {
                if (param.StorageType.Equals(StorageType.String))
                {
                    param.Set(value);
                }
            }
        }

        /// <summary>
        /// Marks every room in the filtered list as selected and makes exactly those rooms the
        /// Revit selection. Rooms hidden by the filters keep whatever flag they had.
        /// </summary>
        public void selectall()
        {
            if (fi2rooms != null)
            {
                HashSet<ElementId> els = new HashSet<ElementId>();
                foreach (Fi2Room item in fi2rooms)
                {
                    item.Selected = true;
                    els.Add(item.Id);
                }
                ConfigurationManager.uiDoc.Selection.SetElementIds(els);
                RefreshUI();
            }
        }

        /// <summary>
        /// Clears the flag on the listed rooms and empties the Revit selection completely,
        /// including any non-room elements. Flags on rooms hidden by the filters stay as they were.
        /// </summary>
        public void selectnone()
        {
            if (fi2rooms != null)
            {
                foreach (Fi2Room item in fi2rooms)
                {
                    item.Selected = false;
                }
                HashSet<ElementId> els = new HashSet<ElementId>();
                ConfigurationManager.uiDoc.Selection.SetElementIds(els);
                RefreshUI();
            }
        }

        /// <summary>
        /// Rebuilds fi2rooms from all rooms. A room is kept only if its name matches the include
        /// pattern, does not match the exclude pattern, passes the level choice and belongs to the
        /// chosen phase (phase index 0 keeps every phase). When hideNotVisible is on, it must also
        /// be among the room ids in the active view. The method then recomputes the export flag and
        /// raises "Fi2Rooms".
        /// </summary>
        public void RefreshUI()
        {
            fi2rooms.Clear();
            IList<ElementId> viewvisible = new List<ElementId>();
            if (ConfigurationManager.hideNotVisible)
            {
                // The visible-room ids are fetched only when the option is on, and only once per
                // refresh.
                viewvisible = Utilities.getElement_ids_in_view(BuiltInCategory.OST_Rooms, ConfigurationManager.doc, ConfigurationManager.activeView);
            }
            foreach (Fi2Room room in Fi2RoomManager.AllFi2Rooms)
            {
                if (check_filter(room.Name))
                {
                    if (check_minus_filter(room.Name))
                    {
                        if (check_level_filter(room))
                        {
                            if (room.Phase == WindowManager.combophases[WindowManager.selectedphaseindex].Text || WindowManager.selectedphaseindex == 0)
                            {
                                if (ConfigurationManager.hideNotVisible)
                                {
                                    if (viewvisible.Contains(room.Id))
                                    {
                                        fi2rooms.Add(room);
                                    }
                                }
                                else
                                {
                                    fi2rooms.Add(room);
                                }
                            }
                        }
                    }
                }
            }
            ExportEnableDisable();
            RaisePropertyChanged("Fi2Rooms");
        }

        /// <summary>
        /// Copies the Selected flags of the listed rooms into the Revit selection, replacing it,
        /// and then recomputes the export flag. It does not rebuild the list.
        /// </summary>
        public void SelectUnselectRoom()
        {
            HashSet<ElementId> els = new HashSet<ElementId>();
            foreach (Fi2Room item in fi2rooms.Where(r => r.Selected))
            {
                els.Add(item.Id);
            }
            ConfigurationManager.uiDoc.Selection.SetElementIds(els);
            ExportEnableDisable();
        }

        /// <summary>
        /// Export is enabled only when the document has at least one preview region, at least one
        /// listed room is selected, and every selected listed room has a preview plus non-null
        /// property, building and plan GUIDs. Example: three selected rooms, one of them lacking a
        /// plan GUID, disable export. An empty-string GUID still counts as present.
        /// </summary>
        public void ExportEnableDisable()
        {
            exportEnabled = false;
            if (PreviewManager.previewRegions.Any())
            {
                if (fi2rooms.Any(r => r.Selected))
                {
                    if (fi2rooms.Where(r => r.Selected).All(r => r.PreviewRegions.Count() > 0 && r.XMLPlan.Byggnads_GUID != null && r.XMLPlan.Fastighets_GUID != null && r.XMLPlan.Plan_GUID != null))
                    {
                        exportEnabled = true;
                    }
                }
            }
            RaisePropertyChanged("ExportEnabled");
        }

        /// <summary>
        /// Index 0 accepts every room. Index 1 accepts rooms whose level name matches any combo
        /// item ticked as Selected. Any other index accepts only the level whose text sits at that
        /// index. Matching is by level name, not by id.
        /// </summary>
        private bool check_level_filter(Fi2Room fi2Room)
        {
            if (WindowManager.selectedlevelindex == 0)
            {
                return true;
            }
            if (WindowManager.selectedlevelindex == 1)
            {
                foreach (ComboItem item in WindowManager.combolevels)
                {
                    if (fi2Room.Level == item.Text && item.Selected)
                    {
                        return true;
                    }
                }
                return false;
            }
            if (fi2Room.Level == WindowManager.combolevels[WindowManager.selectedlevelindex].Text)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Include filter: an empty or invalid pattern lets every name through. Otherwise the name
        /// needs a case-insensitive match anywhere in it. Example: the pattern "lab|office" keeps
        /// "Lab 2" and drops "Store".
        /// </summary>
        private bool check_filter(string name)
        {
            // The parentheses wrap the user's pattern as one group. The wrapped string is never
            // empty, so it is the Length check on the raw pattern that makes an empty filter mean
            // no filter.
            string filter = "(" + ConfigurationManager.regExFilter + ")";
            if (IsValidRegex(filter) && ConfigurationManager.regExFilter.Length > 0)
            {
                Regex regex = new Regex(filter, RegexOptions.IgnoreCase);
                if (regex.Match(name).Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Exclude filter: a name that matches the pattern is dropped, and an empty or invalid
        /// pattern drops nothing. Example: "wc" drops both "WC 1" and "Hall WC", since case is
        /// ignored.
        /// </summary>
        private bool check_minus_filter(string name)
        {
            string filter = "(" + ConfigurationManager.regExMinusFilter + ")";
            if (IsValidRegex(filter) && ConfigurationManager.regExMinusFilter.Length > 0)
            {
                Regex regex = new Regex(filter, RegexOptions.IgnoreCase);
                if (regex.Match(name).Success)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Tests a pattern by running it once against the empty string. Regex raises
        /// ArgumentException for bad syntax, so an unbalanced pattern such as "a(" returns false
        /// here instead of throwing inside the filters.
        /// </summary>
        private static bool IsValidRegex(string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) return false;

            try
            {
                Regex.Match("", pattern);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the export dialog modally, owned by the Revit main window. It passes in the
        /// candidate levels, their room counts, the output path and the remembered orientation and
        /// format. Afterwards it stores the chosen orientation and format in the fields and returns
        /// the chosen levels; an empty list tells the caller to stop.
        /// </summary>
        private IList<Autodesk.Revit.DB.Level> GetExportConfiguration(IList<Autodesk.Revit.DB.Level> levels, string phasename, IList<int> roomCounts, string path)
        {
            Fi2NG_ExportSelection_ViewModel export_selection_vm = new Fi2NG_ExportSelection_ViewModel();
            export_selection_vm.Fi2NG_ExportSelection_Model = new Fi2NG_ExportSelection_Model(roomCounts, path, levels, phasename, exportOrientation, exportFormat);
            export_selection_vm.Fi2NG_ExportSelection_Model.PropertyChanged += export_selection_vm.Model_PropertyChanged;
            using (var exportselection_wpf_window = new global::Fi2NG.View.Fi2NG_ExportSelection_View())
            {
                WindowInteropHelper helper = new WindowInteropHelper(exportselection_wpf_window);
                helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                exportselection_wpf_window.DataContext = export_selection_vm;
                // The dialog's model requests closing through OnRequestClose, and this handler
                // disposes the window.
                export_selection_vm.Fi2NG_ExportSelection_Model.OnRequestClose += (s, e) => exportselection_wpf_window.Dispose();
                exportselection_wpf_window.ShowDialog();
            }
            IList<Autodesk.Revit.DB.Level> selectedlevels = export_selection_vm.SelectedLevels;
            // Flags are checked in order, so ProjectNorth wins over ByRegionView, and Internal
            // applies when neither is set. The format likewise falls back to Fi2XMLv131Telsatra
            // when neither 122 nor 131 is set.
            if (export_selection_vm.OrientationProjectNorth)
            {
                exportOrientation = ExportOptions.ExportOrientation.ProjectNorth;
            }
            else if (export_selection_vm.OrientationByRegionView)
            {
                exportOrientation = ExportOptions.ExportOrientation.ByRegionView;
            }
            else
            {
                exportOrientation = ExportOptions.ExportOrientation.Internal;
            }
            if (export_selection_vm.Export122)
            {
                this.exportFormat = ExportOptions.ExportFormat.Fi2XMLv122;
            }
            else if (export_selection_vm.Export131)
            {
                this.exportFormat = ExportOptions.ExportFormat.Fi2XMLv131;
            }
            else
            {
                this.exportFormat = ExportOptions.ExportFormat.Fi2XMLv131Telsatra;
            }
            return selectedlevels;
        }

        /// <summary>
        /// Acts only when at least one room is selected. It ensures the view types and plan views
        /// exist and warns about missing room parameters. A rolled-back transaction then proves the
        /// needed parameters exist on a filled region and a room, and only then are missing
        /// previews drawn in one transaction. Whether or not anything was drawn, the method reloads
        /// preview regions, updates the rooms' preview areas and refreshes the list.
        /// </summary>
        public void CreatePreviews()
        {
            if (fi2rooms.Any(r => r.Selected))
            {
                // These two calls commit their own transactions before the test runs, so the
                // Fi2NTA plan the test needs is in place. They are not undone if the test fails.
                CreateFloorPlanByAreaTypeTypes();
                CreateFloorPlanByAreaTypes();

                check_room_params();

                //test if all parameters for the preview creation is not null
                //double check if all are filled, then execute transaction - otherwise return with exception message.
                bool fillidparameter_success = false;
                string format_fail_message = "";
                // The test region is a circle of radius 5 internal units at the origin. Nothing
                // from this transaction persists, because it is rolled back on both the success
                // and the failure path.
                using (Transaction t1 = new Transaction(ConfigurationManager.doc, "Fi2NG - Temporary Transaction"))
                {
                    t1.Start();
                    try
                    {
                        List<CurveLoop> curveloops = new List<CurveLoop>();
                        CurveLoop cl = new CurveLoop();
                        Arc c1 = Autodesk.Revit.DB.Arc.Create(XYZ.Zero, 5.0, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                        Arc c2 = Autodesk.Revit.DB.Arc.Create(XYZ.Zero, 5.0, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                        cl.Append(c1);
                        cl.Append(c2);
                        curveloops.Add(cl);
                        // The test uses the first selected room's level and phase, for which
                        // CreateFloorPlanByAreaTypes made an Fi2NTA plan; an empty list throws in
                        // First() and lands in the general failure message.
                        IList<ViewPlan> floorplanplanlist = GetFloorPlansByAreaType(GetViewFamilyTypeByAreaName("Fi2NTA"), fi2rooms.First(r => r.Selected).LevelId, fi2rooms.First(r => r.Selected).PhaseId);
                        FilledRegion filledRegion = FilledRegion.Create(ConfigurationManager.doc, get_hatch_type().Id, floorplanplanlist.First().Id, curveloops);
                        Parameter idparameter = filledRegion.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName);
                        Parameter areatype = filledRegion.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PreviewAreaClass").ParameterName);

                        // The room parameters are read from the first listed room, while the test
                        // region was drawn on the first selected room's level and phase. Both
                        // lists are known to be non-empty here.
                        Element room = ConfigurationManager.doc.GetElement(fi2rooms.First().Id);
                        Parameter roomidparameter = room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName);
                        Parameter roomzone = room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZone").ParameterName);
                        Parameter roombta = room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomBTA").ParameterName);
                        Parameter roombra = room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomBRA").ParameterName);
                        Parameter roomnta = room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomNTA").ParameterName);

                        if (!object.ReferenceEquals(idparameter, null) &&
                            !object.ReferenceEquals(areatype, null) &&
                            !object.ReferenceEquals(roomidparameter, null) &&
                            !object.ReferenceEquals(roomzone, null) &&
                            !object.ReferenceEquals(roombta, null) &&
                            !object.ReferenceEquals(roombra, null) &&
                            !object.ReferenceEquals(roomnta, null))
                        {
                            fillidparameter_success = true;
                        }
                        else
                        {
                            // The message lists each missing parameter on its own line. It is
                            // shown after the rollback, in the final else branch.
                            format_fail_message += "\nMissing Required Parameters!\n\nParameter failures:\n";
                            if (idparameter == null)
                            {
                                format_fail_message += "Region GUID\n";
                            }
                            if (areatype == null)
                            {
                                format_fail_message += "Region Areaclass\n";
                            }
                            if (roomidparameter == null)
                            {
                                format_fail_message += "Room GUID\n";
                            }
                            if (roomzone == null)
                            {
                                format_fail_message += "Room Zone\n";
                            }
                            if (roombta == null)
                            {
                                format_fail_message += "Room BTA\n";
                            }
                            if (roombra == null)
                            {
                                format_fail_message += "Room BRA\n";
                            }
                            if (roomnta == null)
                            {
                                format_fail_message += "Room NTA\n";
                            }
                        }
                    }

                    catch
                    {
                        // Any exception in the test, such as a missing tag in standardParameters
                        // or no Fi2NTA plan, produces the general failure text and leaves
                        // fillidparameter_success false.
                        fillidparameter_success = false;
                        format_fail_message += "\nGeneral Failure testing parameters..\n";
                    }
                    t1.RollBack();
                }

                if (fillidparameter_success)
                {
                    //create transaction for regions in Revit API terms
                    using (Transaction t1 = new Transaction(ConfigurationManager.doc))
                    {
                        if (t1.Start("Fi2NG - Create Previews") == TransactionStatus.Started)
                        {
                            //foreach fi2
                            foreach (Fi2Room fi2Room in fi2rooms)
                            {
                                //if fi2 has guid
                                if (fi2Room.GUID != null && fi2Room.GUID != string.Empty && fi2Room.Selected)
                                {
                                    //if Bta the find level plan for the BTA view type, etc, etc.
                                    if (WindowManager.comboCreateAreaTypes[0].Selected)
                                    {
                                        // Only selected rooms with a GUID are drawn, since
                                        // previews are matched to rooms by GUID. Positions 0, 1
                                        // and 2 of comboCreateAreaTypes stand for BTA, BRA and
                                        // NTA. A class is drawn only when no preview with the same
                                        // GUID, class and phase is already listed, so running
                                        // again adds only what is missing.
                                        if (!PreviewManager.previewRegions.Where(r => r.GUID == fi2Room.GUID && r.AreaClass == "BTA" && r.PhaseId == fi2Room.PhaseId).Any())
                                        {
                                            FilledRegion filledRegion = CreatePreview(fi2Room, GetViewFamilyTypeByAreaName("Fi2BTA"), Albenix_Utilities.XmlAreaType.BTA);
                                            // A null region means no plan view of that type exists
                                            // on the room's level and phase; the room then simply
                                            // lacks that preview.
                                            if (!object.ReferenceEquals(filledRegion, null))
                                            {
                                                set_region_parameters(filledRegion, fi2Room, "BTA");
                                            }
                                        }
                                    }
                                    if (WindowManager.comboCreateAreaTypes[1].Selected)
                                    {
                                        if (!PreviewManager.previewRegions.Where(r => r.GUID == fi2Room.GUID && r.AreaClass == "BRA" && r.PhaseId == fi2Room.PhaseId).Any())
                                        {
                                            FilledRegion filledRegion = CreatePreview(fi2Room, GetViewFamilyTypeByAreaName("Fi2BRA"), Albenix_Utilities.XmlAreaType.BRA);
                                            if (!object.ReferenceEquals(filledRegion, null))
                                            {
                                                set_region_parameters(filledRegion, fi2Room, "BRA");
                                            }
                                        }
                                    }
                                    if (WindowManager.comboCreateAreaTypes[2].Selected)
                                    {
                                        if (!PreviewManager.previewRegions.Where(r => r.GUID == fi2Room.GUID && r.AreaClass == "NTA" && r.PhaseId == fi2Room.PhaseId).Any())
                                        {
                                            FilledRegion filledRegion = CreatePreview(fi2Room, GetViewFamilyTypeByAreaName("Fi2NTA"), Albenix_Utilities.XmlAreaType.NTA);
                                            if (!object.ReferenceEquals(filledRegion, null))
                                            {
                                                set_region_parameters(filledRegion, fi2Room, "NTA");
                                            }
                                        }
                                    }
                                }
                            }

                            //do the transaction Commit, and show error if something is wrong, or if ALL is well do nothing
                            if (t1.Commit() != TransactionStatus.Committed)
                            {
                                TaskDialog.Show("Failure", "Could Not Create Previews!");
                            }
                        }
                    }
                }
                else
                {
                    TaskDialog.Show("Failure", "Failed to Create Regions!" + format_fail_message);
                }
            }
            // PreviewManager and Fi2RoomManager are refreshed here even when no room was selected,
            // so the method also works as a plain reload.
            PreviewManager.GetPreviewRegions();
            Fi2RoomManager.UpdateAllRoomsPreviewAreas();
            RefreshUI();
        }

        /// <summary>
        /// Exports selected rooms that have previews, one phase at a time. It runs only when the
        /// RoomGUID, PreviewAreaClass and LevelATemp tags are mapped, and otherwise returns without
        /// a message. For each phase it copies the chosen custom parameter values onto the rooms,
        /// then repeatedly asks which levels to export and writes them under Desktop\Fi2NG\
        /// followed by the project title, until the dialog returns no levels.
        /// </summary>
        public void ExportToFi2Xml()
        {
            if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID") != null)
            {
                if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PreviewAreaClass") != null)
                {
                    if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "LevelATemp") != null)
                    {
                        //stop if the title is empty because the export path is built from it - ask the user to save the project.
                        if (ConfigurationManager.doc.Title == "")
                        {
                            TaskDialog.Show("Error", "The active project has no Title - please Save the project and try again!");
                            return;
                        }
                        //group rooms by phase and loop through that selecting only the relevant rooms from selected and counting them and asking for export on each phase
                        foreach (IGrouping<string, Fi2Room> phaseitem in fi2rooms.Where(y => y.Previews > 0 && y.Selected).GroupBy(r => r.Phase))
                        {
                            //add custom parameters if any
                            if (ConfigurationManager.customParameters.Where(p => p.Selected).Count() > 0)
                            {
                                // Rooms are grouped by phase name, so each phase gets its own
                                // series of dialogs and exports. Custom values are rebuilt for
                                // every room on each export, so parameters deselected since the
                                // last export are dropped.
                                foreach (Fi2Room room in phaseitem)
                                {
                                    // A custom parameter missing on a room is left out for that
                                    // room only.
                                    IList<StandardParameter> customparams = new List<StandardParameter>();
                                    Element revit_room = ConfigurationManager.doc.GetElement(room.Id);
                                    foreach (StandardParameter item in ConfigurationManager.customParameters.Where(p => p.Selected))
                                    {
                                        if (!object.ReferenceEquals(revit_room.LookupParameter(item.ParameterName), null))
                                        {
                                            StandardParameter param = new StandardParameter("Custom", item.ParameterName);
                                            param.Value = revit_room.LookupParameter(item.ParameterName).AsString();
                                            customparams.Add(param);
                                        }
                                    }
                                    room.CustomParameters = customparams;
                                }
                            }

                            //ask for levels to export until no level is selected
                            while (true)
                            {
                                // This loop lets the user export several level sets for the same
                                // phase. Only an empty level selection ends it and moves on to the
                                // next phase.
                                string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Fi2NG\\" + ConfigurationManager.doc.Title;
                                IList<int> roomCounts = new List<int>();
                                IList<Autodesk.Revit.DB.Level> possiblelevels = new List<Autodesk.Revit.DB.Level>();
                                // Levels and counts are built side by side, so each count lines up
                                // with its level by position. Example: three rooms on L1 and two
                                // on L2 give levels [L1, L2] and counts [3, 2].
                                foreach (ElementId levelid in phaseitem.Select(r => r.LevelId).Distinct())
                                {
                                    possiblelevels.Add(ConfigurationManager.doc.GetElement(levelid) as Autodesk.Revit.DB.Level);
                                    roomCounts.Add(phaseitem.Where(r => r.LevelId == levelid).Count());
                                }

                                //count rooms per level, set is sent as levels with list of counts 
                                IList<Autodesk.Revit.DB.Level> selectedlevels = GetExportConfiguration(possiblelevels, phaseitem.First().Phase, roomCounts, path);

                                if (selectedlevels.Count > 0)
                                {
                                    // The exporter receives every room of the phase together with
                                    // the chosen levels, the path, the current format and
                                    // orientation, and the parameter name mapped to LevelATemp.
                                    Export2Fi2XML.ExportRooms2Fi2XML_NG(ConfigurationManager.doc, selectedlevels, path, phaseitem.ToList(), phaseitem.First().Phase, exportFormat, ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "LevelATemp").ParameterName, this.exportOrientation);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }//end of export fi2 xml

        /// <summary>
        /// Lets the user choose property, building and plan from the location file. It asks for a
        /// file when the stored path is missing and opens the LocationData window. It then turns
        /// the chosen texts back into indices one level at a time, rebuilding buildings after the
        /// property is found and plans after the building is found. read_only is passed to the
        /// window unchanged.
        /// </summary>
        public void LoadXml(bool read_only)
        {
            string filepath = ConfigurationManager.fi2XmlLocationFilePath;
            if (filepath == "" || filepath == null || !File.Exists(filepath))
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Title = "Please Locate a Fi2 Location File";
                openFileDialog.DefaultExt = ".xml";
                openFileDialog.Filter = "XML documents (.xml)|*.xml";
                Nullable<bool> result = openFileDialog.ShowDialog();
                // The chosen file is loaded before its path is remembered, and the path is stored
                // only when the file yields at least one plan. A file with none still empties
                // xml_plans, and a cancelled dialog leaves filepath unusable, so nothing further
                // runs.
                if (result == true)
                {
                    string filename = openFileDialog.FileName;
                    FillXmlPlans(filename);
                    if (xml_plans.Count > 0)
                    {
                        filepath = filename;
                        ConfigurationManager.fi2XmlLocationFilePath = filename;
                    }
                }
            }
            if (File.Exists(filepath))
            {
                string resultprop = "";
                string resultbuild = "";
                string resultplan = "";

                LocationData window = new LocationData(ConfigurationManager.doc, filepath, read_only, selectedpropertyindex, selectedbuildingindex);
                window.ShowDialog();
                resultprop = window.selected_prop;
                resultbuild = window.selected_building;
                resultplan = window.selected_plane;

                // When CQDataStore names an existing file after the window closes, plans are
                // reloaded from that file, and its path is stored if it holds plans. This reload
                // rebuilds the combos before the chosen texts are matched below.
                if (CQDataStore.ConfigFilePath != null)
                {
                    if (File.Exists(CQDataStore.ConfigFilePath))
                    {
                        filepath = CQDataStore.ConfigFilePath;
                        FillXmlPlans(filepath);
                        if (xml_plans.Count > 0)
                        {
                            ConfigurationManager.fi2XmlLocationFilePath = filepath;
                        }
                    }
                }
                // Matching is by text in the sorted list. A text that is not found leaves the
                // property index as it was, and leaves the building and plan indices at what
                // UpdateXmlCombos picked from the saved session texts, or 0.
                int counting = 0;
                foreach (ComboItem item in comboproperties)
                {
                    if (item.Text == resultprop)
                    {
                        selectedpropertyindex = counting;
                        break;
                    }
                    counting++;
                }
                selectedbuildingindex = 0;
                selectedplaneindex = 0;
                // Buildings are rebuilt for the chosen property before they are searched, and
                // plans are rebuilt again once the building is chosen, because each list depends
                // on the index above it.
                UpdateXmlCombos(false, true, true);
                counting = 0;
                foreach (ComboItem item in combobuildings)
                {
                    if (item.Text == resultbuild)
                    {
                        selectedbuildingindex = counting;
                        break;
                    }
                    counting++;
                }
                UpdateXmlCombos(false, false, true);
                counting = 0;
                foreach (ComboItem item in comboplanes)
                {
                    if (item.Text == resultplan)
                    {
                        selectedplaneindex = counting;
                        break;
                    }
                    counting++;
                }
                RaisePropertyChanged("Combos");
            }
        }

        /// <summary>
        /// Deletes, in one transaction, the preview regions of the selected listed rooms for every
        /// class ticked in comboDeleteAreaTypes (positions 0, 1 and 2 for BTA, BRA and NTA). Unlike
        /// creation, matching ignores phase, so a room's previews of that class go in every phase.
        /// No transaction opens when nothing matches, but previews and the list are reloaded either
        /// way.
        /// </summary>
        public void DeletePreviews()
        {
            IList<ElementId> elements = new List<ElementId>();
            foreach (Fi2Room fi2room in fi2rooms.Where(room => room.GUID != null && room.GUID != string.Empty && room.Selected))
            {
                if (WindowManager.comboDeleteAreaTypes[0].Selected)
                {
                    foreach (PreviewRegion item in PreviewManager.previewRegions.Where(r => r.GUID == fi2room.GUID && r.AreaClass == "BTA"))
                    {
                        elements.Add(item.Id);
                    }
                }
                if (WindowManager.comboDeleteAreaTypes[1].Selected)
                {
                    foreach (PreviewRegion item in PreviewManager.previewRegions.Where(r => r.GUID == fi2room.GUID && r.AreaClass == "BRA"))
                    {
                        elements.Add(item.Id);
                    }
                }
                if (WindowManager.comboDeleteAreaTypes[2].Selected)
                {
                    foreach (PreviewRegion item in PreviewManager.previewRegions.Where(r => r.GUID == fi2room.GUID && r.AreaClass == "NTA"))
                    {
                        elements.Add(item.Id);
                    }
                }
            }
            if (elements.Count > 0)
            {
                using (Transaction t1 = new Transaction(ConfigurationManager.doc))
                {
                    if (t1.Start("Fi2NG - Delete Preview Regions") == TransactionStatus.Started)
                    {
                        ConfigurationManager.doc.Delete(elements);
                        if (t1.Commit() != TransactionStatus.Committed)
                        {
                            TaskDialog.Show("Failure", "Could Not Delete Preview Regions!");
                        }
                    }
                }
            }
            PreviewManager.GetPreviewRegions();
            Fi2RoomManager.UpdateAllRoomsPreviewAreas();
            RefreshUI();
        }


        /// <summary>
        /// Gives each selected listed room that lacks a GUID a new random one. It then writes the
        /// GUID of every selected listed room into its RoomGUID parameter, provided that tag maps
        /// to a non-empty parameter name. Rooms whose parameter is missing or not text-typed are
        /// not written.
        /// </summary>
        public void AddGuidsToRooms()
        {
            //rooms with no guids get guids
            foreach (Fi2Room r in fi2rooms)
            {
                if (r.GUID == null || r.GUID == string.Empty)
                {
                    if (r.Selected)
                    {
                        // Existing GUIDs are not replaced here, so a room keeps the identity its
                        // previews are matched by.
                        r.GUID = Guid.NewGuid().ToString();
                    }
                }
            }
            //if guid parameter exists - use it - otherwise - dont
            if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID") != null)
            {
                // Together with the checks around it, this stops a missing tag, a null name or an
                // empty name from reaching LookupParameter.
                if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName != null)
                {
                    if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName != "")
                    {
                        using (Transaction t1 = new Transaction(ConfigurationManager.doc))
                        {
                            if (t1.Start("Fi2NG - Add GUIDs") == TransactionStatus.Started)
                            {
                                //write the guid of each selected fi2 room to its revit room
                                foreach (Fi2Room fi2Room in fi2rooms)
                                {
                                    if (fi2Room.Selected)
                                    {
                                        Element revit_room = ConfigurationManager.doc.GetElement(fi2Room.Id);
                                        Parameter parameter = revit_room.LookupParameter(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomGUID").ParameterName);
                                        if (!object.ReferenceEquals(parameter, null))
                                        {
                                            if (parameter.StorageType.Equals(StorageType.String))
                                            {
                                                parameter.Set(fi2Room.GUID);
                                            }
                                        }
                                    }
                                }
                                if (t1.Commit() != TransactionStatus.Committed)
                                {
                                    TaskDialog.Show("Failure", "Could Not Add GUIDs!");
                                }
                            }
                        }
                    }
                }
            }
            Fi2RoomManager.UpdateAllRoomsXMLParameters();
            RefreshUI();
        }

        //Add Xml to rooms - only add XML rooms to rooms with existing guids
        public void AddXmlToRooms()
        {
            // Every combo must hold items, because the values below index each one with its
            // selected index. With no listed rooms, nothing is written, but the room data and list
            // are still refreshed afterwards.
            if (this.fi2rooms.Count > 0 && combobuildings.Any() && comboproperties.Any() && comboplanes.Any()) //collection changed exception occurs when double click row code runs through here
            {
                using (Transaction t1 = new Transaction(ConfigurationManager.doc))
                {
                    if (t1.Start("Fi2NG - Add XML to Rooms") == TransactionStatus.Started)
                    {
                        foreach (Fi2Room fi2Room in fi2rooms)
                        {
                            if (fi2Room.GUID != null && fi2Room.GUID != string.Empty)
                            {
                                if (fi2Room.Selected)
                                {
                                    Element revit_room = ConfigurationManager.doc.GetElement(fi2Room.Id);
                                    //if exists add or else dont do it...
                                    List<string> parametersnames = new List<string>();
                                    // Names and values are paired by position, nine of each:
                                    // building GUID, designation and name; property GUID,
                                    // designation and name; then the three Level tags, which take
                                    // the selected plan's GUID, text and name. Example: position 6
                                    // writes comboplanes[selectedplaneindex].GUID into the
                                    // parameter mapped to LevelGUID.
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "BuildingGUID").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "BuildingDesignation").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "BuildingName").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PropertyGUID").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PropertyDesignation").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "PropertyName").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "LevelGUID").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "LevelDesignation").ParameterName);
                                    parametersnames.Add(ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "LevelName").ParameterName);
                                    IList<string> parametervalues = new List<string>()
                                    {
                                        combobuildings[selectedbuildingindex].GUID, combobuildings[selectedbuildingindex].Text, combobuildings[selectedbuildingindex].Name,
                                        comboproperties[selectedpropertyindex].GUID, comboproperties[selectedpropertyindex].Text, comboproperties[selectedpropertyindex].Name,
                                        comboplanes[selectedplaneindex].GUID, comboplanes[selectedplaneindex].Text, comboplanes[selectedplaneindex].Name
                                    };
                                    int counter = 0;
                                    foreach (string item in parametersnames)
                                    {
                                        // SetStringParameter skips names that are missing on the
                                        // room or not text-typed, so a partly set up project gets
                                        // only the parameters it has.
                                        SetStringParameter(revit_room, item, parametervalues[counter]);
                                        counter++;
                                    }
                                }
                            }
                        }
                        if (t1.Commit() != TransactionStatus.Committed)
                        {
                            TaskDialog.Show("Failure", "Could Not Add XML!");
                        }
                    }
                }
            }
            Fi2RoomManager.UpdateAllRoomsXMLParameters();
            RefreshUI();
        }

        /// <summary>
        /// Opens the configuration dialog modally, owned by the Revit main window. Afterwards it
        /// reloads preview regions, re-initializes the room manager and refreshes, so the list is
        /// rebuilt from freshly loaded rooms and previews.
        /// </summary>
        public void Configure()
        {
            Fi2NG_Configuration_ViewModel configuration_vm = new Fi2NG_Configuration_ViewModel();
            configuration_vm.Fi2NG_Configuration_Model = new Fi2NG_Configuration_Model();
            configuration_vm.Fi2NG_Configuration_Model.PropertyChanged += configuration_vm.Model_PropertyChanged;
            using (var configure_wpf_window = new global::Fi2NG.View.Fi2NG_Configuration_View())
            {
                WindowInteropHelper helper = new WindowInteropHelper(configure_wpf_window);
                helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                configure_wpf_window.DataContext = configuration_vm;
                configuration_vm.Fi2NG_Configuration_Model.OnRequestClose += (s, e) => configure_wpf_window.Dispose();
                configure_wpf_window.ShowDialog();
            }
            PreviewManager.GetPreviewRegions();
            Fi2RoomManager.Initialize();
            RefreshUI();
        }

        /// <summary>
        /// Does nothing when the filter is already empty. Otherwise it clears the filter, raises
        /// "RegExFilter" and rebuilds the list without the include filter.
        /// </summary>
        public void button_clearregexfilter()
        {
            if (ConfigurationManager.regExFilter != "")
            {
                ConfigurationManager.regExFilter = "";
                RaisePropertyChanged("RegExFilter");
                RefreshUI();
            }
        }

        /// <summary>
        /// Same steps as the include filter, applied to the exclude pattern and "RegExMinusFilter".
        /// </summary>
        public void button_clearregexminusfilter()
        {
            if (ConfigurationManager.regExMinusFilter != "")
            {
                ConfigurationManager.regExMinusFilter = "";
                RaisePropertyChanged("RegExMinusFilter");
                RefreshUI();
            }
        }

        /// <summary>
        /// If the first close option is ticked, areas are written to the model before closing.
        /// </summary>
        public void CloseApplication()
        {
            if (WindowManager.combocloseoptions.First().Selected)
            {
                update_areas_in_model();
            }
            string fastname = null;
            string buildingname = null;
            string planename = null;
            // The texts of the selected property, building and plan are handed to
            // SaveAllConfigurations, or null for an empty list or an index of -1. UpdateXmlCombos
            // later matches ConfigurationManager.previous_property and its siblings against these
            // same texts.
            if (comboproperties.Count > 0 && selectedpropertyindex != -1)
            {
                fastname = comboproperties[selectedpropertyindex].Text;
            }
            if (combobuildings.Count > 0 && selectedbuildingindex != -1)
            {
                buildingname = combobuildings[selectedbuildingindex].Text;
            }
            if (comboplanes.Count > 0 && selectedplaneindex != -1)
            {
                planename = comboplanes[selectedplaneindex].Text;
            }

            ConfigurationManager.SaveAllConfigurations(fastname, buildingname, planename);
            // OnRequestClose is raised without a null check, so a subscriber must be attached
            // before this method runs.
            OnRequestClose(this, new EventArgs());
        }
    }
}
#pragma warning restore CS8602 // Dereference of a possibly null reference.
