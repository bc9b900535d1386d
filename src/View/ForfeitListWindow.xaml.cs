/*
 * Lists every competitor engagement of every race, except the two official races whose ids come
 * from the settings, as one ForfeitData row per engagement. The user filters rows by name prefix,
 * replaces a team member, or sets a team's time through dialogs. Each change updates both the
 * engagements and the rows, re-applies the filter, refreshes the grid and calls WriteXmi.
 * SaveCommand calls WriteXmi on its own, and ValidateCommand is always enabled and sets a true
 * dialog result.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using GalneRio.Common;
using System.Collections.ObjectModel;
using GalneRio.Model;
using GalneRio.Service;
using GalneRio.Helpers;
using System.Windows.Data;
using Xceed.Wpf.DataGrid;
using GalneRio.Properties;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for ForfeitListWindow.xaml
    /// </summary>
    public partial class ForfeitListWindow : INotifyPropertyChanged
    {

        public const string ForfeitDatasPropertyName = "ForfeitDatas";
        private ObservableCollection<ForfeitData> _forfeitDatas = new ObservableCollection<ForfeitData>();

        public const string SearchTextPropertyName = "SearchText";
        /// <summary>
        /// Starts empty, so once the filter is applied it lets every row through until text is
        /// entered.
        /// </summary>
        private string _searchText = "";

        /// <summary>
        /// RaisePropertyChanged property.
        /// </summary>
        public ObservableCollection<ForfeitData> ForfeitDatas
        {
            get
            {
                return _forfeitDatas;
            }
            set
            {
                if (_forfeitDatas == value)
                {
                    return;
                }
                _forfeitDatas = value;
                OnPropertyChanged(ForfeitDatasPropertyName);
            }
        }

        public ForfeitListWindow()
        {
            // The query yields one row per engagement, so a team with four engagements gives four
            // rows sharing that team. Rows are ordered by race name, then the competitor's club
            // name, then Perf. That order is set once here and is not reapplied after later edits.
            ObservableCollection<ForfeitData> forfeitDatas = new ObservableCollection<ForfeitData>(
                from ep in DataAccessService.Instance.Epreuves
                from team in ep.Teams
                from eng in team.Engagements
                where ep.Id != Settings.Default.EpreuveOfficialId && ep.Id != Settings.Default.EpreuveOfficialBeachId
                select new ForfeitData(ep, team, eng.Licensed, eng.Perf) into data
                orderby data.Epreuve.Name, data.Licensed.Club.Name, data.Perf
                select data); 
            // Filled before InitializeComponent, so the collection already exists when the XAML
            // loads and binds.
            ForfeitDatas = forfeitDatas;
            InitializeComponent();
            DataContext = this;

        }

        /// <summary>
        /// RaisePropertyChanged property.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                if (_searchText == value)
                {
                    return;
                }

                _searchText = value;
                OnPropertyChanged(SearchTextPropertyName);
            }
        }


        public const string SelectedItemPropertyName = "SelectedItem";
        private ForfeitData _selectedItem = null;

        public ForfeitData SelectedItem
        {
            get { return _selectedItem; }

            set
            {
                if (_selectedItem == value)
                    return;
                _selectedItem = value;
                OnPropertyChanged(SelectedItemPropertyName);
            }
        }

        #region Save
        public ICommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    this._saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }
        private RelayCommand _saveCommand = null;
        public void Save()
        {
            // Save calls WriteXmi with no other change; each edit command below also calls it
            // after applying its change.
            XMIDataAccessService.Instance.WriteXmi();
        }

        #endregion

        #region OkSearch
        public ICommand OkSearchCommand
        {
            get
            {
                if (this._okSearchCommand == null)
                {
                    this._okSearchCommand = new RelayCommand(param => this.OkSearch());
                }
                return _okSearchCommand;
            }
        }
        private RelayCommand _okSearchCommand = null;
        public void OkSearch()
        {
            // The filter is set on the default view of ForfeitDatas, and the grid's source view is
            // refreshed so that rows are re-tested against the current SearchText.
            GetListCollectionView().Filter = new Predicate<object>(FilterByFullName);
            CollectionViewSource.GetDefaultView(DataGrid.ItemsSource).Refresh();
        }

        #endregion

        #region ChangeTeamMember
        public ICommand ChangeTeamMemberCommand
        {
            get
            {
                if (this._changeTeamMemberCommand == null)
                {
                    this._changeTeamMemberCommand = new RelayCommand(param => this.ChangeTeamMember(), param => this.CanChangeTeamMember());
                }
                return _changeTeamMemberCommand;
            }
        }
        private RelayCommand _changeTeamMemberCommand = null;
        public void ChangeTeamMember()
        {
            // SelectedItem is non-null here because CanChangeTeamMember requires it. The dialog
            // receives the current competitor and the race.
            ChangeTeamWindow window = new ChangeTeamWindow(SelectedItem.Licensed, SelectedItem.Epreuve);
            bool? dialogResult = window.ShowDialog();
            // Only a true dialog result applies the change; a cancelled or closed dialog leaves
            // engagements and rows untouched.
            if (dialogResult != null && dialogResult == true)
            {

                // ToList picks the rows before any is changed: the selected row is one of them,
                // and once it holds the new competitor the later rows would no longer match.
                foreach (ForfeitData data in ForfeitDatas.Where(d => d.Licensed.Number == SelectedItem.Licensed.Number && d.Epreuve.Id == SelectedItem.Epreuve.Id).ToList())
                {
                    // Engagements are matched by reference to the old competitor, so this must run
                    // before data.Licensed is replaced below. Each competitor's own list follows, as
                    // when the file is loaded, so a later forfeit reaches the right team.
                    foreach (var engagement in data.Team.Engagements.Where(eng => eng.Licensed == data.Licensed))
                    {
                        data.Licensed.Engagements.Remove(engagement);
                        window.SelectedLicensed.AddEngagement(engagement);
                        engagement.Licensed = window.SelectedLicensed;
                    }
                    // After the swap, the re-applied filter tests the new competitor's name, so
                    // the row disappears if that name does not start with SearchText.
                    data.Licensed = window.SelectedLicensed;
                }
                GetListCollectionView().Filter = new Predicate<object>(FilterByFullName);
                CollectionViewSource.GetDefaultView(DataGrid.ItemsSource).Refresh();
                // WriteXmi runs after all in-memory changes, so what it writes includes the new
                // member.
                XMIDataAccessService.Instance.WriteXmi();
            }
        }
        public bool CanChangeTeamMember()
        {
            // Only rows whose team has more than one engagement qualify, so an entry with a single
            // engagement cannot have its member replaced here.
            return SelectedItem != null && SelectedItem.Team.Engagements.Count > 1;
        }

        #endregion

        #region ChangeTeamEng
        public ICommand ChangeTeamEngCommand
        {
            get
            {
                if (this._changeTeamEngCommand == null)
                {
                    this._changeTeamEngCommand = new RelayCommand(param => this.ChangeTeamEng(), param => this.CanChangeTeamEng());
                }
                return _changeTeamEngCommand;
            }
        }
        private RelayCommand _changeTeamEngCommand = null;
        public void ChangeTeamEng()
        {
            ChangeTimeWindow window = new ChangeTimeWindow(SelectedItem.Team);
            bool? dialogResult = window.ShowDialog();
            if (dialogResult != null && dialogResult == true)
            {
                // All rows of the selected team, matched by Team.Id, take the time chosen in the
                // dialog. So do all engagements of that team, which keeps the rows and the
                // engagements equal.
                foreach (ForfeitData data in ForfeitDatas.Where(d => d.Team.Id == SelectedItem.Team.Id))
                {
                    foreach (var engagement in data.Team.Engagements)
                    {
                        engagement.Perf = window.Perf;
                    }
                    data.Perf = window.Perf;
                }
                GetListCollectionView().Filter = new Predicate<object>(FilterByFullName);
                CollectionViewSource.GetDefaultView(DataGrid.ItemsSource).Refresh();
                XMIDataAccessService.Instance.WriteXmi();
            }
        }
        public bool CanChangeTeamEng()
        {
            // Setting a team time is offered only for EauPlate races.
            return SelectedItem != null && SelectedItem.Epreuve.Type == SpecialityType.EauPlate;
        }

        #endregion

        #region Validate
        public ICommand ValidateCommand
        {
            get
            {
                if (this._validateCommand == null)
                {
                    this._validateCommand = new RelayCommand(param => this.Validate(), param => this.CanValidate());
                }
                return _validateCommand;
            }
        }
        private RelayCommand _validateCommand = null;
        public void Validate()
        {
            // Setting DialogResult to true closes the window when it was opened with ShowDialog.
            this.DialogResult = true;
        }
        public bool CanValidate()
        {
            return true;
        }

        #endregion

        #region INotifyPropertyChanged
        private ListCollectionView GetListCollectionView()
        {
            // This is the same view that OkSearch and the edit commands set Filter on.
            return CollectionViewSource.GetDefaultView(ForfeitDatas) as ListCollectionView;
        }

        private bool FilterByFullName(object obj)
        {
            bool result = false;
            ForfeitData data = obj as ForfeitData;
            // Any item that is not a ForfeitData is rejected.
            if (data != null)
            {
                // Builds "LastName FirstName" in lower case and tests the lower-cased search text
                // as a prefix. For LastName "Ab" and FirstName "Cd" the key is "ab cd", so "ab c"
                // matches but "cd" does not. An empty or null search text matches every row.
                result = (data.Licensed.LastName + " " + data.Licensed.FirstName).ToLower().StartsWith((SearchText ?? "").ToLower());
            }
            return result;
        }

        private void ForfeitViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Lets a CollectionViewSource Filter event apply the same name test as the view
            // filter.
            e.Accepted = FilterByFullName(e.Item);
        }

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        protected void OnPropertyChanged(String name)
        {
            //Ensures subscribers are handled properly
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
