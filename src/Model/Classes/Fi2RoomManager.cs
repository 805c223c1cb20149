/*
 * Keeps the in-memory list of Fi2Room wrappers for the model's rooms and fills in data that
 * depends on other rooms or on PreviewManager. Initialize rebuilds the list and then links preview
 * regions before summing zone areas. The preview step reads PreviewManager.previewRegions, so
 * GetPreviewRegions should have run for the links to be current.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Fi2NG.Model.Parameters;
using System.Collections.Generic;
using System.Linq;

namespace Fi2NG.Model.Classes
{
    public static class Fi2RoomManager
    {
        public static IList<Fi2Room> AllFi2Rooms = new List<Fi2Room>();

        public static void Initialize()
        {
            GetAllRooms();
            UpdateAllRoomsPreviewAreas();
        }


        public static void UpdateAllRoomsPreviewAreas()
        {
            UpdateAllRoomsPreviewRegions();
            UpdateAllRoomsZoneAreas();
        }

        public static void GetAllRooms()
        {
            AllFi2Rooms = new List<Fi2Room>();
            // Rooms with zero area, such as unplaced or unenclosed ones, are left out.
            var filteredRooms = Utilities.getElements_of_category(BuiltInCategory.OST_Rooms, ConfigurationManager.doc).ToList().Where(r => (r as Room).Area > 0).ToList();
            foreach (var el in filteredRooms)
            {
                Fi2Room newRoom = new Fi2Room(ConfigurationManager.doc, el);

                // An empty preselection selects every room; otherwise only the preselected rooms
                // start selected.
                if (ConfigurationManager.preSelectedRoomIds.Contains(newRoom.Id) || ConfigurationManager.preSelectedRoomIds.Count == 0)
                {
                    newRoom.Selected = true;
                }
                else
                {
                    newRoom.Selected = false;
                }

                AllFi2Rooms.Add(newRoom);
            }
        }
        
        public static void UpdateAllRoomsXMLParameters()
        {
            foreach (var fi2Room in AllFi2Rooms)
            {
                fi2Room.UpdateXMLParameters();
                fi2Room.Selectable = true;
            }
        }

        public static void UpdateAllRoomsPreviewRegions()
        {
            foreach (var fi2Room in AllFi2Rooms.Where(r => r.GUID != null || r.GUID != ""))
            {
                // Rooms with no region matching both GUID and phase end up with an empty list, and
                // UpdatePreviewRegions still runs for them.
                fi2Room.PreviewRegions.Clear();

                if (PreviewManager.previewRegions.Any(x => x.GUID == fi2Room.GUID && x.PhaseId.Equals(fi2Room.PhaseId)))
                {
                    fi2Room.PreviewRegions = PreviewManager.previewRegions.Where(x => x.GUID == fi2Room.GUID && x.PhaseId.Equals(fi2Room.PhaseId)).ToList();
                }
                fi2Room.UpdatePreviewRegions();
            }
        }

        public static void UpdateAllRoomsZoneAreas()
        {
            if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZone") != null)
            {
                if (ConfigurationManager.standardParameters.FirstOrDefault(x => x.Tag == "RoomZoneArea") != null)
                {
                    // Rooms sharing a Zone value share the summed BRA: zone rooms with BRA 10 and
                    // 15 both get ZoneArea 25, and _ZoneArea gets that sum converted by
                    // Utilities.convert_area. Runs only when both RoomZone and RoomZoneArea are
                    // configured.
                    var allZoneGroups = AllFi2Rooms.GroupBy(r => r.Zone).ToList();
                    foreach (var zoneGroup in allZoneGroups)
                    {
                        var groupArea = zoneGroup.Sum(r => r.BRA);
                        foreach (var room in zoneGroup)
                        {
                            room.ZoneArea = groupArea;
                            room._ZoneArea = Utilities.convert_area(ConfigurationManager.doc, groupArea);
                        }
                    }
                }
            }
        }
    }
}
