/*
 * Holds the add-in's shared static state for one run: the Revit document handles, UI settings
 * backed by the application settings, and two parameter lists. The lists are the 18 standard
 * parameters and the custom room text parameters. Initialize must run first; it captures the
 * active document, narrows the selection to rooms, reloads settings, rebuilds the custom list and
 * then reads the stored configuration. That configuration is stored as JSON in a text parameter on
 * Project Information. The JSON is a two-element array, standard parameters then selected custom
 * ones, and the same shape is written back to the parameter or exported to a file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Fi2NG.Model.Parameters;
using System.Text.Json;
using System.IO;
using System.Reflection;

namespace Fi2NG.Model.Classes
{
    public static class ConfigurationManager
    {
        // WPF
        public static string regExFilter = Properties.Settings.Default.regexfilter;
        public static string regExMinusFilter = Properties.Settings.Default.regexminusfilter;
        public static bool hideNotVisible = Properties.Settings.Default.hide_not_visible;
        public static string fi2XmlLocationFilePath = Properties.Settings.Default.fi2xml_settings_file;
        public static string previous_property = Properties.Settings.Default.previous_property;
        public static string previous_building = Properties.Settings.Default.previous_building;
        public static string previous_plane = Properties.Settings.Default.previous_plane;



        // Standard Parameters
        public static IList<StandardParameter> standardParameters = new List<StandardParameter>();

        // Custom Parameters
        public static ObservableCollection<StandardParameter> customParameters = new ObservableCollection<StandardParameter>();

        // Fi2NG
        public const double convert_ft_to_mm = 304.8;
        /// <summary>
        /// Name of the Project Information parameter holding the configuration JSON;
        /// GetParameterDefinition also looks up a definition of this name in the shared parameter
        /// file when the parameter has to be created.
        /// </summary>
        public static string Fi2ConfigurationParameterName = "Fi2NG Configuration";
        /// <summary>
        /// File name that ExportConfigurationToJSON writes inside the chosen directory, overwriting
        /// any file already there.
        /// </summary>
        public static string Fi2NGConfigurationFileName = "Fi2NG Configuration.json";


        // Revit environment
        // Preselected Rooms
        public static IList<ElementId> preSelectedRoomIds = new List<ElementId>();

        // Revit document and properties
        public static Document doc;
        /// <summary>
        /// These handles are null until Initialize assigns them; the room and preview managers read
        /// doc from here, so Initialize has to run before them.
        /// </summary>
        public static UIApplication uiApp;
        public static UIDocument uiDoc;
        public static Autodesk.Revit.DB.View activeView;
        public static string documentTitle;

        public static void Initialize(ExternalCommandData data)
        {
            // Set revit environment instances
            uiApp = data.Application;
            uiDoc = uiApp.ActiveUIDocument;
            doc = uiDoc.Document;
            activeView = uiDoc.ActiveGraphicalView;

            //Clear standard parameters and reset
            standardParameters.Clear();

            // Filter Pre-selected Rooms
            FilterPreSelectedRooms(uiDoc.Selection.GetElementIds().ToList());

            // Load UI Settings, Parameter Configurations
            LoadUISettings();
            // RefreshCustomParameters must precede LoadParameterConfigurations: applying a stored
            // configuration only sets Selected on entries already in customParameters, so loading
            // first would mark nothing.
            RefreshCustomParameters();
            LoadParameterConfigurations();

            // Get Document Title
            documentTitle = doc.Title;
            // Falls back from the title to the file name of the saved model, e.g. a PathName
            // ending in Office.rvt gives Office; an unsaved model has no path, so the second check
            // ends at Untitled Project.
            if (documentTitle == "" || documentTitle == String.Empty || documentTitle == null)
            {
                documentTitle = Path.GetFileNameWithoutExtension(doc.PathName);
            }
            if (documentTitle == "" || documentTitle == String.Empty || documentTitle == null)
            {
                documentTitle = "Untitled Project";
            }
        }


        /// <summary>
        /// Replaces preSelectedRoomIds with the room ids found among the current selection; an
        /// empty result later makes Fi2RoomManager select every room.
        /// </summary>
        private static void FilterPreSelectedRooms(IList<ElementId> elementIds)
        {
            preSelectedRoomIds = new List<ElementId>();
            if (elementIds.Count == 0)
            {
                // With nothing selected, the Revit selection is left untouched and the list stays
                // empty.
                return;
            }
            IList<ElementId> roomIds = new List<ElementId>();
            foreach (ElementId id in elementIds)
            {
                Element e = doc.GetElement(id);
                if(e is Room)
                {
                    roomIds.Add(id);
                }
            }
            preSelectedRoomIds = roomIds;
            // Narrows the visible selection to the rooms only, so any other selected elements are
            // dropped from it; if no room was selected this clears the selection.
            uiDoc.Selection.SetElementIds(preSelectedRoomIds);
            uiDoc.RefreshActiveView();
        }

        /// <summary>
        /// Writes the UI settings before the parameter configuration; null arguments keep the
        /// stored previous values.
        /// </summary>
        public static void SaveAllConfigurations(string previous_property, string previous_building, string previous_plane)
        {

            SaveUISettings(previous_property, previous_building, previous_plane);

            SaveParameterConfigurations();
        }

        /// <summary>
        /// Re-reads the settings on each Initialize, since the field initializers above only read
        /// them once when the class is first used.
        /// </summary>
        private static void LoadUISettings()
        {

            fi2XmlLocationFilePath = Properties.Settings.Default.fi2xml_settings_file;
            hideNotVisible = Properties.Settings.Default.hide_not_visible;
            regExFilter = Properties.Settings.Default.regexfilter;
            regExMinusFilter = Properties.Settings.Default.regexminusfilter;
            previous_property = Properties.Settings.Default.previous_property;
            previous_building = Properties.Settings.Default.previous_building;
            previous_plane = Properties.Settings.Default.previous_plane;
        }

        /// <summary>
        /// The parameters shadow the static previous_* fields of the same names, so only the stored
        /// settings change, not those fields. Each null argument leaves its stored value as it was;
        /// Save persists the rest.
        /// </summary>
        public static void SaveUISettings(string previous_property, string previous_building, string previous_plane)
        {

            Properties.Settings.Default.fi2xml_settings_file = fi2XmlLocationFilePath;
            Properties.Settings.Default.hide_not_visible = hideNotVisible;

            if (previous_property != null)
            {
                Properties.Settings.Default.previous_property = previous_property;
            }
            if (previous_building != null)
            {
                Properties.Settings.Default.previous_building = previous_building;
            }
            if (previous_plane != null)
            {
                Properties.Settings.Default.previous_plane = previous_plane;
            }
            Properties.Settings.Default.regexfilter = regExFilter;
            Properties.Settings.Default.regexminusfilter = regExMinusFilter;
            Properties.Settings.Default.Save();
        }

        public static void SaveParameterConfigurations()
        {
            // Saves only when the list has exactly 18 entries, the count
            // CreateDefaultParameterConfigurations produces; an empty list, as left when no
            // Project Information element was found during loading, is refused.
            if(standardParameters.Count() == 18)
            {
                JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
                // Only selected custom parameters are written, which is why
                // ApplyParameterConfigurations marks every loaded custom entry as selected.
                var newFile = JsonSerializer.Serialize(
                    new List<IList<StandardParameter>>()
                {
                    standardParameters,
                    (customParameters.Where(p => p.Selected)).ToList()
                },
                    options);
                Parameter param = Utilities.getElements_of_category(BuiltInCategory.OST_ProjectInformation, doc).FirstOrDefault().LookupParameter(Fi2ConfigurationParameterName);

                if (param != null)
                {
                    using (Transaction trans = new Transaction(doc, "FI2NG - Save Configuration"))
                    {
                        trans.Start();
                        param.Set(newFile);
                        trans.Commit();
                    }
                }
                else
                {
                    TaskDialog.Show("Error", $"Failed to save parameter configurations. Parameter '{Fi2ConfigurationParameterName}' not found in Project Information.");
                }
            }
            else
            {
                TaskDialog.Show("Error", "There should be exactly 18 parameter configurations to save.\nConfiguration appears Corrupted!");
            }
        }

        /// <summary>
        /// Picks one of four outcomes. No Project Information element leaves standardParameters as
        /// it was (empty after Initialize). A missing parameter is created and defaults are used,
        /// and an empty value also gives defaults. Otherwise the JSON is applied, with defaults
        /// again if it fails to parse.
        /// </summary>
        public static void LoadParameterConfigurations()
        {

            Element projectInfoElement = Utilities.getElements_of_category(BuiltInCategory.OST_ProjectInformation, doc).FirstOrDefault();
            if (projectInfoElement == null)
            {
                return;
            }

            Parameter param = projectInfoElement.LookupParameter(Fi2ConfigurationParameterName);
            if (param == null)
            {
                // The newly bound parameter holds no value yet, so defaults are used rather than
                // reading it.
                CreateConfigurationParameter();
                CreateDefaultParameterConfigurations();
            }
            else
            {
                if (param.AsString() != null && param.AsString().Length > 0)
                {
                    try
                    {
                        ApplyParameterConfigurations(param.AsString());
                    }
                    catch
                    {
                        //Very First Installation ... and future installations with configuration save failure!
                        TaskDialog.Show("Syntax Error", $"Parameter Configuration Read but not Understood.\nPlease Verify or Delete the Configuration Parameter!\n\n");
                        // Any exception from parsing or indexing the JSON lands here, so a
                        // malformed value never stops loading but is replaced in memory by
                        // defaults until the next save overwrites it.
                        CreateDefaultParameterConfigurations();
                    }
                }
                else
                {
                    //Very First Installation!
                    CreateDefaultParameterConfigurations();
                }
            }
        }


        /// <summary>
        /// Applies both lists of a configuration in the form SaveParameterConfigurations and
        /// ExportConfigurationToJSON write; throws when the JSON is not understood.
        /// </summary>
        public static void ApplyParameterConfigurations(string json)
        {
            // Expects at least two inner lists; a shorter array throws on the index below and a
            // JSON null throws too, and LoadParameterConfigurations catches both.
            IList<IList<StandardParameter>> loadedConfigurations = JsonSerializer.Deserialize<IList<IList<StandardParameter>>>(json);

            standardParameters = loadedConfigurations[0];

            // Renames the first entry tagged LevelAtemp to LevelATemp, so a stored configuration
            // with that spelling matches the tag the defaults use.
            if (standardParameters.FirstOrDefault(p => p.Tag == "LevelAtemp") != null)
            {
                standardParameters.FirstOrDefault(p => p.Tag == "LevelAtemp").Tag = "LevelATemp";
            }

            // Loaded custom entries are all set selected, then UpdateCustomParameters selects the
            // current custom parameters with matching names and unselects every other one.
            if (loadedConfigurations[1] != null)
            {
                foreach (var customParameter in loadedConfigurations[1])
                {
                    customParameter.Selected = true;
                }
                UpdateCustomParameters(loadedConfigurations[1]);
            }
        }

        /// <summary>
        /// Copies the Selected flag, matched by ParameterName, from the given list onto
        /// customParameters. Entries with no match are unselected.
        /// </summary>
        public static void UpdateCustomParameters(IList<StandardParameter> customParamList)
        {
            // For example, customParameters A, B, C and a list holding A selected and C unselected
            // leave A selected, B and C unselected. With duplicate names the first match in the
            // list wins.
            foreach (var customParameter in customParameters)
            {
                if (customParamList.Any(cp => cp.ParameterName == customParameter.ParameterName))
                {
                    var savedParameter = customParamList.FirstOrDefault(cp => cp.ParameterName == customParameter.ParameterName);
                    customParameter.Selected = savedParameter.Selected;
                }
                else
                {
                    customParameter.Selected = false;
                }
            }
        }
        /// <summary>
        /// Rebuilds customParameters from the current room text parameters while keeping selection
        /// by name; parameters new to the model start unselected. A new collection instance is
        /// assigned, so anything still holding the old instance does not see the new entries.
        /// </summary>
        public static void RefreshCustomParameters()
        {
            // Keep the current custom parameters to restore their selection
            IList<StandardParameter> stickyCustomParams = customParameters.ToList();


            // Update customParameters with updated parameter list
            customParameters = new ObservableCollection<StandardParameter>();

            var suitableRoomParameters = GetSuitableRoomParameters();
            foreach (var param in suitableRoomParameters)
            {
                var customParameter = new StandardParameter("Custom", param.Definition.Name);
                // ParameterType holds the display label of the parameter's group, not its data
                // type.
                customParameter.ParameterType = LabelUtils.GetLabelForGroup(param.Definition.GetGroupTypeId());
                customParameters.Add(customParameter);
            }

            UpdateCustomParameters(stickyCustomParams);
        }

        /// <summary>
        /// Samples only the first room instance found and keeps its parameters whose data type is
        /// text, in the order GetOrderedParameters gives; with no rooms the list is empty.
        /// </summary>
        private static IList<Parameter> GetSuitableRoomParameters()
        {
            IList<Parameter> suitableRoomParameters = new List<Parameter>();
            // Get a room element
            ElementCategoryFilter roomCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Rooms);
            Element room = new FilteredElementCollector(doc)
                .WherePasses(roomCategoryFilter)
                .WhereElementIsNotElementType()
                .ToElements().FirstOrDefault();

            // If room element is null, then return
            if (room == null)
            {
                return suitableRoomParameters;
            }

            suitableRoomParameters = room.GetOrderedParameters().Where(p => p.Definition.GetDataType().Equals(SpecTypeId.String.Text)).ToList();

            return suitableRoomParameters;
        }

        /// <summary>
        /// Builds the 18 standard entries in a fixed order, each created from its tag alone; custom
        /// parameters are not touched.
        /// </summary>
        private static void CreateDefaultParameterConfigurations()
        {
            standardParameters = new List<StandardParameter>()
            {
                new StandardParameter("RoomGUID"),
                new StandardParameter("RoomZone"),
                new StandardParameter("RoomZoneArea"),
                new StandardParameter("RoomATemp"),
                new StandardParameter("RoomNTA"),
                new StandardParameter("RoomBRA"),
                new StandardParameter("RoomBTA"),
                new StandardParameter("PreviewAreaClass"),
                new StandardParameter("BuildingGUID"),
                new StandardParameter("BuildingDesignation"),
                new StandardParameter("BuildingName"),
                new StandardParameter("PropertyGUID"),
                new StandardParameter("PropertyDesignation"),
                new StandardParameter("PropertyName"),
                new StandardParameter("LevelGUID"),
                new StandardParameter("LevelDesignation"),
                new StandardParameter("LevelName"),
                new StandardParameter("LevelATemp")
            };
        }

        /// <summary>
        /// Binds the shared parameter to the Project Information category as an instance parameter
        /// in the Text group; when the definition cannot be found the transaction is rolled back so
        /// nothing is half created.
        /// </summary>
        private static void CreateConfigurationParameter()
        {
            using (Transaction trans = new Transaction(doc, "FI2NG - Create Fi2NG Configuration Parameter"))
            {
                trans.Start();

                CategorySet categorySet = new CategorySet();
                categorySet.Insert(Utilities.getElements_of_category(BuiltInCategory.OST_ProjectInformation, doc).FirstOrDefault().Category);

                InstanceBinding instanceBinding = doc.Application.Create.NewInstanceBinding(categorySet);

                Definition myDefinition = GetParameterDefinition(Fi2ConfigurationParameterName);

                if (myDefinition != null)
                {
                    doc.ParameterBindings.Insert(myDefinition, instanceBinding, GroupTypeId.Text);
                    trans.Commit();
                }
                else
                {
                    TaskDialog.Show("Error", $"Could not find parameter definition for {Fi2ConfigurationParameterName}");
                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// Points the application's shared parameter file setting at a fixed file beside the add-in
        /// assembly, replacing whatever file it named before, and looks up the definition in the
        /// given group.
        /// </summary>
        public static Definition GetParameterDefinition(string parameterName, string groupName = "Configuration")
        {
            // Get the DLL's file path
            var dllDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Construct the path to the file in the same folder
            string filePath = Path.Combine(dllDirectory, "Fi2NG Shared Parameter File.txt");

            if (File.Exists(filePath))
            {
                uiApp.Application.SharedParametersFilename = filePath;
                DefinitionFile sharedParameterFile = uiApp.Application.OpenSharedParameterFile();
                // Assumes the file has the named group. The indexers return null when the
                // group or definition is missing.
                return sharedParameterFile.Groups[groupName].Definitions[parameterName];
            }
            else
            {
                TaskDialog.Show("File Not Found", $"Parameter definition file not found at: {filePath}");
                return null;
            }
        }

        /// <summary>
        /// Writes the same two-list JSON as SaveParameterConfigurations but without the 18-entry
        /// check. The path is joined with a backslash, and write failures are caught and reported
        /// in a dialog instead of thrown.
        /// </summary>
        public static void ExportConfigurationToJSON(string configurationDirectory)
        {
            string filePath = $"{configurationDirectory}\\{Fi2NGConfigurationFileName}";

            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
            var newFile = JsonSerializer.Serialize(
                new List<IList<StandardParameter>>()
            {
                    standardParameters,
                    (customParameters.Where(p => p.Selected)).ToList()
            },
                options);

            try
            {
                File.WriteAllText(filePath, newFile);
            }
            catch(Exception ex)
            {
                // A path that is not rooted gets a hint to pick a valid location; otherwise the
                // exception message is shown.
                if (!Path.IsPathRooted(filePath))
                {
                    TaskDialog.Show("Failure", $"Unable to save Parameter Configuration!\nPath might not be suitable - Are you using ACC?\nPlease Save on a Valid Path.");
                }
                else
                {
                    TaskDialog.Show("Failure", $"Failed to Save Parameter Configuration. Sorry about that.\n{ex.Message}");
                }
            }
        }
    }
}
