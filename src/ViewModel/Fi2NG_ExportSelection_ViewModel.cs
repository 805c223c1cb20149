using Galberix2Express;
using Autodesk.Revit.DB;
using Fi2NG.Model;
using Fi2NG.Model.Classes;
using Fi2NG.ViewModel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;

namespace Fi2NG.ViewModel
{
    /// <summary>
    /// Exposes the export selection model to the window; every member forwards to
    /// Fi2NG_ExportSelection_Model, which must be set first.
    /// </summary>
    public class Fi2NG_ExportSelection_ViewModel : INotifyPropertyChanged
    {
        #region Public Members
        public ICommand ButtonClose
        {
            get
            {
                return new RelayCommand(o =>
                {
                    Fi2NG_ExportSelection_Model.button_close();
                });
            }
        }

        public ICommand ButtonExport
        {
            get
            {
                return new RelayCommand(o =>
                {
                    Fi2NG_ExportSelection_Model.button_export();
                });
            }
        }
        #endregion

        ///<summary>
        ///Interface with the ViewModel
        ///</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        ///<summary>
        ///Setter and Getter for collection of levels that should be configured and made available for export.
        ///</summary>
        public ObservableCollection<Level2Export> Levels2Export
        {
            get { return Fi2NG_ExportSelection_Model.levels2export; }
            set { Fi2NG_ExportSelection_Model.levels2export = value; }
        }

        ///<summary>
        ///Getter for the command when levels to export is checked.  Updates the export button.
        ///</summary>
        public ICommand CheckCommand
        {
            // Rechecks whether export is allowed each time a level's check state changes.
            get { return new RelayCommand(o => Fi2NG_ExportSelection_Model.exportEnableDisable()); }
        }

        ///<summary>
        ///Setter and Getter for the selected levels in the list of levels to export.
        ///</summary>
        public IList<Level> SelectedLevels
        {
            // Shares the model's list, so changes made through either side are seen by both.
            get { return Fi2NG_ExportSelection_Model.selectedlevels; }
            set { Fi2NG_ExportSelection_Model.selectedlevels = value; }
        }

        ///<summary>
        ///Setter and Getter for when the button for exporting is enabled.
        ///</summary>
        public bool ButtonExportEnabled
        {
            get { return Fi2NG_ExportSelection_Model.button_exportenabled; }
            set { Fi2NG_ExportSelection_Model.button_exportenabled = value; }
        }

        ///<summary>
        ///Setter and Getter for when the export should be performed using regionsv2 (1.2.2 standard).
        ///</summary>
            public bool Export122
            {
                get { return Fi2NG_ExportSelection_Model.export122; }
                set { Fi2NG_ExportSelection_Model.export122 = value; }
            }

        ///<summary>
        ///Setter and Getter for when the export should be performed with the Galberix plugin.
        ///</summary>
        public bool Export131
        {
            get { return Fi2NG_ExportSelection_Model.export131; }
            set { Fi2NG_ExportSelection_Model.export131 = value; }
        }

        ///<summary>
        ///Setter and Getter for when the export should be performed with the Symetri plugin.
        ///</summary>
        public bool Export131Symetri
        {
            get { return Fi2NG_ExportSelection_Model.export131symetri; }
            set { Fi2NG_ExportSelection_Model.export131symetri = value; }
        }

        ///<summary>
        ///Setter and Getter for when the export should be performed with the Galberix plugin is available.
        ///</summary>
            public bool Export131Enabled
            {
                get { return Fi2NG_ExportSelection_Model.export131enabled; }
                set { Fi2NG_ExportSelection_Model.export131enabled = value; }
            }

        ///<summary>
        ///Setter and Getter for which rotation platform on should be used for file export.
        ///</summary>
        public bool OrientationInternal
        {
            // Each orientation setter stores its flag and then calls update_rotation, so the
            // rotation is recalculated whenever any one of the three options changes.
            get { return Fi2NG_ExportSelection_Model.orientation_internal; }
            set 
            { 
                Fi2NG_ExportSelection_Model.orientation_internal = value;
                // The flag must be stored before update_rotation runs, or the update would work
                // from the old value.
                Fi2NG_ExportSelection_Model.update_rotation();
            }
        }

        ///<summary>
        ///Setter and Getter for which rotation platform on should be used for file export.
        ///</summary>
        public bool OrientationProjectNorth
        {
            get { return Fi2NG_ExportSelection_Model.orientation_projectnorth; }
            set 
            { 
                Fi2NG_ExportSelection_Model.orientation_projectnorth = value;
                Fi2NG_ExportSelection_Model.update_rotation();
            }
        }

        ///<summary>
        ///Setter and Getter for which rotation platform on should be used for file export.
        ///</summary>
        public bool OrientationByRegionView
        {
            get { return Fi2NG_ExportSelection_Model.orientation_byregionview; }
            set 
            { 
                Fi2NG_ExportSelection_Model.orientation_byregionview = value;
                Fi2NG_ExportSelection_Model.update_rotation();
            }
        }

        /// <summary>
        /// Unlike the orientation setters, setting this does not call update_rotation.
        /// </summary>
        public string XMLRotation
        {
            get { return Fi2NG_ExportSelection_Model.xmlrotation; }
            set {  Fi2NG_ExportSelection_Model.xmlrotation = value; }
        }

        ///<summary>
        ///Getter for Region grid title.
        ///</summary>
        public string GridTitle
        {
            // Read-only; the title comes from the model.
            get { return Fi2NG_ExportSelection_Model.gridtitle; }
        }

        ///<summary>
        ///Getter for the title of the window.
        ///</summary>
        public string ApplicationTitle
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                System.Version version = assembly.GetName().Version;
                return "Export Selection" + string.Format(" v{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }
        }

        #region Protected Methods

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        ///<summary>
        ///Method for when a parameter in our model is updated.
        /// Invokes the notification method.
        ///</summary>
        public void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Relays model changes to the view under the same property names, so the two must stay
            // in step.
            RaisePropertyChanged(e.PropertyName);
        }

        #endregion

        #region Internals

        ///<summary>
        ///Getter for the model.
        ///</summary>
        internal Fi2NG_ExportSelection_Model Fi2NG_ExportSelection_Model { get; set; }

        #endregion



    }

}
