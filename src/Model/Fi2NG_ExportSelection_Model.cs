/*
 * Backs a level-selection export dialog. The constructor builds one Level2Export row per Revit
 * level, flags rows whose target XML file already exists, and turns the main window's orientation
 * and format enums into exclusive boolean flags. Row selection decides whether export is enabled.
 * The caller's level list is kept as selectedlevels and edited in place: it is emptied on close
 * and refilled with the checked levels on export, so the caller reads the result from it after
 * OnRequestClose fires.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Fi2NG.Model.Classes;
using OMNIA_MaterialDesignThemes2.Wpf;

namespace Fi2NG.Model
{
    partial class Fi2NG_ExportSelection_Model : INotifyPropertyChanged
    {
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
		    {
			    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		    }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler OnRequestClose;
        /// <summary>
        /// One row per level in the order given, rebuilt by fill_levels2export.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Level2Export> levels2export = new System.Collections.ObjectModel.ObservableCollection<Level2Export>();
        public IList<Level> selectedlevels = new List<Level>();
        public string gridtitle = "";
        public string xmlrotation = "";

        /// <summary>
        /// After construction exactly one of these three orientation flags is true.
        /// </summary>
        public bool orientation_projectnorth;
        public bool orientation_byregionview;
        public bool orientation_internal = true;

        public bool button_exportenabled = true;

        /// <summary>
        /// After construction exactly one of export122, export131 and export131symetri is true.
        /// </summary>
        public bool export122;
        public bool export131;
        public bool export131symetri = true;
        public bool export131enabled = true;

        public Fi2NG_ExportSelection_Model(IList<int> roomCounts, string path, IList<Level> _levels, string _phasename, 
            ExportOptions.ExportOrientation exportOrientation, ExportOptions.ExportFormat exportFormat)
        {
            // export path from main window
            string xmlpath = path + @"\" + ConfigurationManager.documentTitle;

            // selectedlevels will be updated in export window 
            selectedlevels = _levels;

            // roomCounts is read by position, so it must line up with _levels and be at least as
            // long.
            fill_levels2export(_levels, roomCounts, xmlpath, _phasename);

            // options from main window
            switch (exportOrientation)
            {
                case ExportOptions.ExportOrientation.ProjectNorth:
                    orientation_internal = false;
                    orientation_projectnorth = true;
                    orientation_byregionview = false;
                    break;
                case ExportOptions.ExportOrientation.ByRegionView:
                    orientation_internal = false;
                    orientation_projectnorth = false;
                    orientation_byregionview = true;
                    break;
                // Any other orientation value falls back to the internal orientation.
                default:
                    orientation_internal = true;
                    orientation_projectnorth = false;
                    orientation_byregionview = false;
                    break;
            }

            // options from main window
            switch (exportFormat)
            {
                case ExportOptions.ExportFormat.Fi2XMLv122:
                    export122 = true;
                    export131 = false;
                    export131symetri = false;
                    break;
                case ExportOptions.ExportFormat.Fi2XMLv131:
                    export122 = false;
                    export131 = true;
                    export131symetri = false;
                    break;
                // Any other format value falls back to the symmetric 1.3.1 flag.
                default:
                    export122 = false;
                    export131 = false;
                    export131symetri = true;
                    break;
            }
            update_rotation();
            gridtitle = "Select Levels to Export (Phase: " + _phasename + ")";
        }

        private void fill_levels2export(IList<Level> levels, IList<int> roomCounts, string path, string _phasename)
        {
            levels2export.Clear();
            int i = 0;
            foreach (Level l in levels)
            {
                Level2Export newentry = new Level2Export();
                newentry.Selected = true;
                string levelname = l.Name;

                // Each invalid file name character in the phase and level names becomes '-'. For
                // example, a level named "A:B" maps to "A-B". _phasename is a parameter, so the
                // caller's string is unchanged.
                foreach( char c in System.IO.Path.GetInvalidFileNameChars() )
                {
                    _phasename = _phasename.Replace(c, '-');
                    levelname = levelname.Replace(c, '-');
                }
                
                newentry.Name = levelname;
                newentry.Level = l;
                newentry.Count = roomCounts[i++].ToString() + " Rooms";
                // The name is the export path plus document title, then a space, the level name, a
                // space, the phase and ".xml". For level "L1" and phase "P" this gives
                // "<path>\<title> L1 P.xml".
                string filename = path + @" " + levelname + @" " + _phasename + ".xml";
                // A row whose file already exists gets a warning icon and starts unchecked, so it
                // is not overwritten unless the user checks it. The file's last write time is
                // shown as well.
                if (File.Exists(filename))
                {
                    newentry.Status = PackIconKind.ExclamationThick;
                    newentry.Selected = false;
                    newentry.FileDate = System.IO.File.GetLastWriteTime(filename).ToString("yyyy-MM-dd HH:mm");
                }
                else newentry.Status = PackIconKind.Check;
                levels2export.Add(newentry);
            }
            // Recomputes the button state for the freshly built rows.
            exportEnableDisable();
        }

        public void exportEnableDisable()
        {
            // Starts disabled and turns on only when at least one row is checked. An empty list
            // leaves it off.
            button_exportenabled = false;
            if (levels2export.Count > 0)
            {
                if ((from l in levels2export where l.Selected select l).Count() > 0)
                {
                    button_exportenabled = true;
                }
            }
            // Raised on every call, even when the value did not change.
            RaisePropertyChanged("ButtonExportEnabled");
        }

        public void button_close()
        {
            // An emptied list tells the caller, who holds the same list, that nothing should be
            // exported.
            selectedlevels.Clear();   // nothing is selected
            OnRequestClose(this, new EventArgs());
        }

        public void button_export()
        {
            // fill back new selectedlevels list
            selectedlevels.Clear();
            if ((from level in levels2export where level.Selected == true select level).Any())
            {
                // Copies the Level of each checked row in grid order into the caller's list before
                // the dialog closes.
                foreach (Level2Export l in (from level in levels2export where level.Selected select level))
                {
                    selectedlevels.Add(l.Level);
                }
            }
            OnRequestClose(this, new EventArgs());
        }
    }
}
