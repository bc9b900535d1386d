/*
 * A modal dialog that collects a chosen epreuve, a licensed order number and a performance text.
 * The window is its own DataContext, so each bound field is written straight into its public
 * properties. Validate is enabled only once an order number has been typed and an epreuve is
 * selected. Validate and Cancel then close the dialog through DialogResult, and the entered values
 * stay readable in the properties after it closes.
 */
using ClosedXML.Excel;
using System.Linq;
using System.Data.Common;
using GalneRio.Common;
using GalneRio.Service;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using GalneRio.Model;
using System.Collections.ObjectModel;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour AddLicensedToEpreuveWindow.xaml
    /// </summary>
    public partial class AddLicensedToEpreuveWindow : Window, INotifyPropertyChanged
    {
        public const string EpreuvePropertyName = "Epreuve";
        private Epreuve _epreuve;
        public Epreuve Epreuve
        {
            get
            {
                return _epreuve;
            }

            set
            {
                if (_epreuve == value)
                {
                    return;
                }

                _epreuve = value;
                OnPropertyChanged(EpreuvePropertyName);
            }
        }

        public const string EpreuveListPropertyName = "EpreuveList";
        /// <summary>
        /// Replaced in the constructor by the service's collection.
        /// </summary>
        private ObservableCollection<Epreuve> _epreuveList = new ObservableCollection<Epreuve>();
        public ObservableCollection<Epreuve> EpreuveList
        {
            get
            {
                return _epreuveList;
            }

            set
            {
                if (_epreuveList == value)
                {
                    return;
                }

                _epreuveList = value;
                OnPropertyChanged(EpreuveListPropertyName);
            }
        }

        public const string LicensedOrderNumberPropertyName = "LicensedOrderNumber";
        /// <summary>
        /// Starts empty, which keeps Validate disabled until the user types a number.
        /// </summary>
        private string _licensedOrderNumber = "";

        public string LicensedOrderNumber
        {
            get
            {
                return _licensedOrderNumber;
            }

            set
            {
                if (_licensedOrderNumber == value)
                {
                    return;
                }

                _licensedOrderNumber = value;
                OnPropertyChanged(LicensedOrderNumberPropertyName);
            }
        }

        public const string PerfPropertyName = "Perf";
        /// <summary>
        /// Kept as text and never parsed in this window, so any string the binding writes is
        /// accepted.
        /// </summary>
        private string _perf = "00:00:00";

        public string Perf
        {
            get
            {
                return _perf;
            }

            set
            {
                if (_perf == value)
                {
                    return;
                }

                _perf = value;
                OnPropertyChanged(PerfPropertyName);
            }
        }

        private RelayCommand _validateCommand;
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    // The second lambda is CanExecute, so the Validate button follows CanValidate.
                    _validateCommand = new RelayCommand(
                    (param) =>
                    {
                        Validate();
                    },
                    (param) =>
                    {
                        return CanValidate();
                    });
                }
                return _validateCommand;
            }
        }

        public void Validate()
        {
            // Makes no further checks and relies on CanValidate having gated the command. A true
            // DialogResult closes a window opened with ShowDialog.
            this.DialogResult = true;
        }

        public bool CanValidate()
        {
            // IsNullOrEmpty lets an order number made only of spaces pass. The Perf text is not
            // checked.
            return !string.IsNullOrEmpty(LicensedOrderNumber) && Epreuve != null;
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // Has no CanExecute predicate, so Cancel is always enabled.
                    _cancelCommand = new RelayCommand(
                    (param) =>
                    {
                        Cancel();
                    });
                }
                return _cancelCommand;
            }
        }

        public void Cancel()
        {
            // A false DialogResult closes the modal window and signals that the user cancelled.
            this.DialogResult = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local so that an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The list and selection are set before InitializeComponent, and DataContext is set after
        /// it. With no epreuves in the service the selection stays null and Validate stays off. The
        /// list is the service's own collection, not a copy.
        /// </summary>
        public AddLicensedToEpreuveWindow()
        {
            EpreuveList = DataAccessService.Instance.Epreuves;
            Epreuve = EpreuveList.FirstOrDefault();
            InitializeComponent();

            this.DataContext = this;
        }
    }
}
