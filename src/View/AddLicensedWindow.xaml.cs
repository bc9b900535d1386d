/*
 * Collects the details of a new licensed athlete in a modal dialog that binds to itself. The
 * constructor fills the gender choices and the club list, proposes the next free order number,
 * loads the XAML and makes the window its own data context. Each property raises PropertyChanged
 * only when its value actually changes, so bindings refresh without feeding back into themselves.
 * The Validate and Cancel commands close the dialog by setting DialogResult, and the entered
 * values stay readable on the properties afterwards.
 */
using GalneRio.Common;
using GalneRio.Model;
using GalneRio.Service;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for AddLicensedWindow.xaml
    /// </summary>
    public partial class AddLicensedWindow : Window, INotifyPropertyChanged
    {
        #region Properties
        private string _lastName="";
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (_lastName == value) return;
                _lastName = value;
                OnPropertyChanged(LastNamePropertyName);
            }
        }

        private string _firstName = "";
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (_firstName == value) return;
                _firstName = value;
                OnPropertyChanged(FirstNamePropertyName);
            }
        }

        /// <summary>
        /// Defaults to the moment the window is built, including the time of day, not to midnight.
        /// </summary>
        private DateTime _birthDate = DateTime.Now;
        public DateTime BirthDate
        {
            get { return _birthDate; }
            set
            {
                if (_birthDate == value) return;
                _birthDate = value;
                OnPropertyChanged(BirthDatePropertyName);
            }
        }

        public const string LastNamePropertyName = "LastName";
        public const string FirstNamePropertyName = "FirstName";
        public const string BirthDatePropertyName = "BirthDate";


        public const string GenderPropertyName = "Gender";
        /// <summary>
        /// Stays at the enum's default value until the user picks an entry from GenderList.
        /// </summary>
        private Gender _gender;
        public Gender Gender
        {
            get { return _gender; }
            set
            {
                if (_gender == value) return;
                _gender = value;
                OnPropertyChanged(GenderPropertyName);
            }
        }

        private string _licenceNumber = "";
        public string LicenceNumber
        {
            get { return _licenceNumber; }
            set
            {
                if (_licenceNumber == value) return;
                _licenceNumber = value;
                OnPropertyChanged(LicenceNumberPropertyName);
            }
        }

        public const string LicenceNumberPropertyName = "LicenceNumber";


        public const string OrderNumberPropertyName = "OrderNumber";
        private int _orderNumber;
        public int OrderNumber
        {
            get { return _orderNumber; }
            set
            {
                if (_orderNumber == value) return;
                _orderNumber = value;
                OnPropertyChanged(OrderNumberPropertyName);
            }
        }

        public const string GenderListPropertyName = "GenderList";
        private ObservableCollection<Gender> _genderList = new ObservableCollection<Gender>();
        public ObservableCollection<Gender> GenderList
        {
            get { return _genderList; }
            set
            {
                if (_genderList == value) return;
                _genderList = value;
                OnPropertyChanged(GenderListPropertyName);
            }
        }
        public const string ClubListPropertyName = "ClubList";
        private ObservableCollection<Club> _clubList=new ObservableCollection<Club>();
        public ObservableCollection<Club> ClubList
        {
            get { return _clubList; }
            set
            {
                if (_clubList == value) return;
                _clubList = value;
                OnPropertyChanged(ClubListPropertyName);
            }
        }
        public const string ClubPropertyName = "Club";
        private Club _club;
        public Club Club
        {
            get { return _club; }
            set
            {
                if (_club == value) return;
                _club = value;
                OnPropertyChanged(ClubPropertyName);
            }
        }
        
        #endregion

        #region Commands

        private RelayCommand _validateCommand;
        public System.Windows.Input.ICommand ValidateCommand
        {
            get
            {
                // Built on first read and reused after that, so every binding shares one command
                // instance.
                if (_validateCommand == null)
                {
                    _validateCommand = new RelayCommand(
                        param => this.Validate(),
                        param => this.CanValidate()
                    );
                }
                return _validateCommand;
            }

        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog. On a window shown without
        /// ShowDialog, WPF throws InvalidOperationException instead.
        /// </summary>
        public void Validate()
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Only the two names are required. Birth date, gender, licence number and club may be left
        /// at their defaults.
        /// </summary>
        public bool CanValidate()
        {
            return !string.IsNullOrEmpty(this.LastName) && !string.IsNullOrEmpty(this.FirstName);
        }

        private RelayCommand _cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(
                        param => this.Cancel()
                    );
                }
                return _cancelCommand;
            }

        }

        /// <summary>
        /// A false result closes the dialog in the same way as Validate but marks the entry as
        /// abandoned.
        /// </summary>
        public void Cancel()
        {
            this.DialogResult = false;
        }

        #endregion

        #region NotifyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        public AddLicensedWindow()
        {
            this.GenderList.Add(Gender.Femme);
            this.GenderList.Add(Gender.Homme);
            // ClubList takes whatever collection the service's Clubs returns, replacing the empty
            // one created with the field.
            this.ClubList = DataAccessService.Instance.Clubs;
            // Proposes one past the highest order number already stored: with 41 as the maximum,
            // the field starts at 42.
            this.OrderNumber = DataAccessService.Instance.GetMaxOrderNumber()+1;
            // The properties are filled before the XAML loads, so the first binding pass already
            // sees the genders, clubs and order number.
            this.InitializeComponent();
            this.DataContext = this;
        }
    }
}
