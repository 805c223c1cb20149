/*
 * Backs a WPF window: it exposes commands and bindable properties that mostly read and write state
 * held by the Fi2NG_Model instance, the WindowManager combo lists and indexes, and the
 * ConfigurationManager filter settings. A button press runs a RelayCommand that calls straight
 * into the model. Changing the level, phase, hide flag or either regex filter stores the value and
 * then asks the model to refresh. Changes that start in the model come back through
 * Model_PropertyChanged, which re-raises them under the names the bindings use. Fi2NG_Model has to
 * be assigned before any command runs or any model-backed property is read, or those accessors
 * throw NullReferenceException.
 */
using Fi2NG.Model;
using Fi2NG.Model.Classes;
using Fi2NG.View;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.XPath;

namespace Fi2NG.ViewModel
{
    public class Fi2NG_ViewModel: INotifyPropertyChanged
    {

        #region RelayCommand

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. The lambda reads Fi2NG_Model
        /// when it runs, not when it is built, so a model assigned after binding is still the one
        /// that gets called.
        /// </summary>
        public ICommand ButtonClose
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.CloseApplication());
            }
        }



        public ICommand ButtonSelectAll
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.selectall());
            }
        }
        public ICommand ButtonSelectNone
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.selectnone());
            }
        }

        public ICommand ButtonConfigure
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.Configure());
            }
        }
        public ICommand ButtonAddGUIDS
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.AddGuidsToRooms());
            }
        }

        public ICommand ButtonAddXML
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.AddXmlToRooms());
            }
        }

        public ICommand ButtonCreatePreviews
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.CreatePreviews());
            }
        }

        public ICommand ButtonDeletePreviews
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.DeletePreviews());
            }
        }


        
        public ICommand ButtonUpdateAreas
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.update_areas_in_model());
            }
        }

        public ICommand ButtonLoadXML
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.LoadXml(true));
            }
        }

        public ICommand ButtonExport2Fi2XML
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.ExportToFi2Xml());
            }
        }

        public ICommand ButtonClearRegExFilter
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.button_clearregexfilter());
            }
        }

        public ICommand ButtonClearRegExMinusFilter
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.button_clearregexminusfilter());
            }
        }

        public ICommand HideNotVisibleToggle
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => hide_not_visible_toggle());
            }
        }

        /// <summary>
        /// The next action depends on SelectToggleChecked and then flips it. It starts false, so
        /// the first press selects none and sets it true, and the second press selects all.
        /// </summary>
        public ICommand ButtonSelectToggle
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => select_toggle());
            }
        }
        /// <summary>
        /// This is a plain field, not a property, so it raises no PropertyChanged and the view is
        /// never told it changed. Only select_toggle reads or writes it here.
        /// </summary>
        public bool SelectToggleChecked;
        

        public ICommand CheckCommand
        {
            get
            {
                return new ViewModel.Classes.RelayCommand(o => Fi2NG_Model.SelectUnselectRoom());
            }
        }


        #endregion


        public event PropertyChangedEventHandler PropertyChanged;

		public string ApplicationTitle
        {
			get
            {
				Assembly assembly = Assembly.GetExecutingAssembly();
				string productName = FileVersionInfo.GetVersionInfo(assembly.Location).ProductName;
				Version assemblyVersion = assembly.GetName().Version;
				return productName + string.Format(" v{0}.{1}.{2}", assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);
			}
        }

        

		/// <summary>
		/// The setter only swaps the model's collection and raises no notification, so the bindings
		/// keep the old instance until something raises "Fi2Rooms".
		/// </summary>
		public ObservableCollection<Fi2Room> Fi2Rooms
		{
			get { return Fi2NG_Model.fi2rooms; }
			set { Fi2NG_Model.fi2rooms = value; }
		}

		public ObservableCollection<ComboItem> ComboLevels
		{
			get { return WindowManager.combolevels; }
			set { WindowManager.combolevels = value; }
		}

		public ObservableCollection<ComboItem> ComboCreateAreaTypes
        {
			get { return WindowManager.comboCreateAreaTypes; }
			set { WindowManager.comboCreateAreaTypes = value; }
		}
		public ObservableCollection<ComboItem> ComboDeleteAreaTypes
        {
			get { return WindowManager.comboDeleteAreaTypes; }
			set { WindowManager.comboDeleteAreaTypes = value; }
		}

		public ObservableCollection<ComboItem> ComboCloseOptions
		{
			get { return WindowManager.combocloseoptions; }
			set { WindowManager.combocloseoptions = value; }
		}

		public ObservableCollection<ComboItem> ComboPhases
		{
			get { return WindowManager.combophases; }
			set { WindowManager.combophases = value; }
		}


		/// <summary>
		/// The setter is private, so the view cannot write this value. Progress reaches the UI only
		/// when the model raises "CurrentProgress", which Model_PropertyChanged passes on.
		/// </summary>
		public double CurrentProgress
        {
            get { return Fi2NG_Model.currentprogress; }
            private set { Fi2NG_Model.currentprogress = value; }
        }



        public bool AllChecked
        {
            get
            {
                return true;
            }
            set
            {

            }
        }



        public bool ExportEnabled
        {
            get { return Fi2NG_Model.exportEnabled; }
            set { Fi2NG_Model.exportEnabled = value; }
        }


        /// <summary>
        /// The flag is stored before RefreshUI is called, so that call runs after the new value is
        /// already in ConfigurationManager.
        /// </summary>
        public bool HideNotVisible
        {
            get { return ConfigurationManager.hideNotVisible; }
            set 
            { 
                ConfigurationManager.hideNotVisible = value;
                Fi2NG_Model.RefreshUI();
            }
        }
        /// <summary>
        /// Writes back the value HideNotVisible already holds and does not call RefreshUI. A
        /// refresh happens only through the HideNotVisible setter.
        /// </summary>
        private void hide_not_visible_toggle()
        {
            if (HideNotVisible)
            {
                ConfigurationManager.hideNotVisible = true;
            }
            else
            {
                ConfigurationManager.hideNotVisible = false;
            }

        }

        private void select_toggle()
        {
            if (SelectToggleChecked)
            {
                Fi2NG_Model.selectall();
                SelectToggleChecked = false;
            }
            else
            {
                Fi2NG_Model.selectnone();
                SelectToggleChecked = true;
            }
        }




		/// <summary>
		/// The level and phase indexes live in WindowManager. Each setter stores the index first
		/// and then refreshes the model, one call per change.
		/// </summary>
		public int SelectedLevelIndex
		{
			get { return WindowManager.selectedlevelindex; }
			set 
			{ 
				WindowManager.selectedlevelindex = value;
				Fi2NG_Model.RefreshUI();
			}
		}

		public int SelectedPhaseIndex
		{
			get { return WindowManager.selectedphaseindex; }
			set 
			{ 
				WindowManager.selectedphaseindex = value;
				Fi2NG_Model.RefreshUI();
			}
		}



		public ObservableCollection<ComboItem> ComboProperties
        {
            get {return Fi2NG_Model.comboproperties;}
            set{Fi2NG_Model.comboproperties = value;}
        }
        /// <summary>
        /// Changing the property index rebuilds the building and plane combos but not the property
        /// list itself. Changing the building rebuilds only the planes, and changing the plane
        /// rebuilds nothing. This is how each selection cascades down to the lists below it.
        /// </summary>
        public int SelectedPropertyIndex
        {
            get { return Fi2NG_Model.selectedpropertyindex; }
            set
            {
                Fi2NG_Model.selectedpropertyindex = value;                

                Fi2NG_Model.UpdateXmlCombos(false, true, true); // properties, building, plane
            }
        }





        public ObservableCollection<ComboItem> ComboBuildings
        {
            get { return Fi2NG_Model.combobuildings; }
            set { Fi2NG_Model.combobuildings = value; }
        }
        public int SelectedBuildingIndex
        {
            get { return Fi2NG_Model.selectedbuildingindex; }
            set
            {
                Fi2NG_Model.selectedbuildingindex = value;               
                Fi2NG_Model.UpdateXmlCombos(false, false, true); // properties, building, plane
            }
        }



        public ObservableCollection<ComboItem> ComboPlanes
        {
            get { return Fi2NG_Model.comboplanes; }
            set { Fi2NG_Model.comboplanes = value; }
        }
        /// <summary>
        /// Setting the plane index only stores it: it triggers no combo rebuild and no refresh.
        /// </summary>
        public int SelectedPlaneIndex
        {
            get { return Fi2NG_Model.selectedplaneindex; }
            set
            {
                Fi2NG_Model.selectedplaneindex = value;
            }
        }



        

        
        

        /// <summary>
        /// Both filter setters store the text and then call check_filter, which returns at its
        /// first await without waiting for the refresh.
        /// </summary>
        public string RegExFilter
        {
            get { return ConfigurationManager.regExFilter; }
            set 
            {
                ConfigurationManager.regExFilter = value;
                check_filter();
            }
        }
        /// <summary>
        /// Each call waits 500 ms and then refreshes, and earlier calls are never cancelled. Typing
        /// three characters quickly therefore causes three refreshes, each about 500 ms after its
        /// own keystroke. Because the method is async void, an exception from RefreshUI cannot be
        /// caught by the caller. When called on the UI thread, the code after the await resumes on
        /// that thread.
        /// </summary>
        private async void check_filter()
        {
            await Task.Delay(500);
            Fi2NG_Model.RefreshUI();
            
        }
        public string RegExMinusFilter
        {
            get { return ConfigurationManager.regExMinusFilter; }
            set { 
                ConfigurationManager.regExMinusFilter = value;
                check_filter();
            }
        }

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed yet.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }




        internal Fi2NG_Model Fi2NG_Model { get => _Fi2NG_Model; set => _Fi2NG_Model = value; }

        private Fi2NG_Model _Fi2NG_Model;



        /// <summary>
        /// Turns model notification names into the view-model names the bindings watch. A name not
        /// listed here is ignored. For "Combos", the three item collections are announced before
        /// the three selected indexes, so each combo box gets its new list before it reads its
        /// index again.
        /// </summary>
        public void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Combos")
            {
                RaisePropertyChanged("ComboProperties");
                RaisePropertyChanged("ComboBuildings");
                RaisePropertyChanged("ComboPlanes");

                
                RaisePropertyChanged("SelectedPropertyIndex");
                RaisePropertyChanged("SelectedBuildingIndex");
                RaisePropertyChanged("SelectedPlaneIndex");

            }

            if (e.PropertyName == "RegExFilter")
            {
                RaisePropertyChanged("RegExFilter");
            }

            if (e.PropertyName == "RegExMinusFilter")
            {
                RaisePropertyChanged("RegExMinusFilter");
            }

            if (e.PropertyName == "ExportEnabled")
            {
                RaisePropertyChanged("ExportEnabled");
            }

            if (e.PropertyName == "CurrentProgress")
            {
                RaisePropertyChanged("CurrentProgress");
            }



        }
    }
}
