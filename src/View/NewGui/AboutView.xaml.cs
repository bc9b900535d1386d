/*
 * Shows an about box whose texts are five string properties of the window itself. The constructor
 * fills those properties, builds the markup with InitializeComponent and then makes the window its
 * own DataContext, so bindings in the XAML read these values. Each setter ignores an unchanged
 * value and otherwise raises PropertyChanged through OnPropertyChanged with the matching name
 * constant, so any later change reaches the screen.
 */
using GalneRio.Properties;
using System.Windows;
using System.Windows.Controls;

namespace GalneRio.View.NewGui
{
    /// <summary>
    /// Logique d'interaction pour AboutView.xaml
    /// </summary>
    public partial class AboutView : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members

        #region ApplicationName
        /// <summary>
        /// The constant is the string handed to PropertyChanged; it must match the property name
        /// exactly, or a binding to ApplicationName is never told to refresh.
        /// </summary>
        public const string ApplicationNamePropertyName = "ApplicationName";

        /// <summary>
        /// Starts as an empty string rather than null, and the setter's equality test treats
        /// assigning "" as no change.
        /// </summary>
        private string _applicationName = "";
        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }

            set
            {
                // String == compares content, so assigning equal text raises no event; only a real
                // change notifies bindings.
                if (_applicationName == value)
                {
                    return;
                }

                _applicationName = value;
                OnPropertyChanged(ApplicationNamePropertyName);
            }
        }
        #endregion

        #region ApplicationVersion
        public const string ApplicationVersionPropertyName = "ApplicationVersion";

        private string _applicationVersion = "";
        public string ApplicationVersion
        {
            get
            {
                return _applicationVersion;
            }

            set
            {
                if (_applicationVersion == value)
                {
                    return;
                }

                _applicationVersion = value;
                OnPropertyChanged(ApplicationVersionPropertyName);
            }
        }
        #endregion

        #region ApplicationExplaining
        public const string ApplicationExplainingPropertyName = "ApplicationExplaining";

        private string _applicationExplaining = "";
        public string ApplicationExplaining
        {
            get
            {
                return _applicationExplaining;
            }

            set
            {
                if (_applicationExplaining == value)
                {
                    return;
                }

                _applicationExplaining = value;
                OnPropertyChanged(ApplicationExplainingPropertyName);
            }
        }
        #endregion

        #region ApplicationMailContactLabel
        public const string ApplicationMailContactLabelPropertyName = "ApplicationMailContactLabel";

        private string _applicationMailContactLabel = "";
        public string ApplicationMailContactLabel
        {
            get
            {
                return _applicationMailContactLabel;
            }

            set
            {
                if (_applicationMailContactLabel == value)
                {
                    return;
                }

                _applicationMailContactLabel = value;
                OnPropertyChanged(ApplicationMailContactLabelPropertyName);
            }
        }
        #endregion

        #region ApplicationMailContact
        public const string ApplicationMailContactPropertyName = "ApplicationMailContact";

        private string _applicationMailContact = "";
        public string ApplicationMailContact
        {
            get
            {
                return _applicationMailContact;
            }

            set
            {
                if (_applicationMailContact == value)
                {
                    return;
                }

                _applicationMailContact = value;
                OnPropertyChanged(ApplicationMailContactPropertyName);
            }
        }
        #endregion

        #endregion
        #region Constructor
        /// <summary>
        /// Constructor of the window. Intialize component and data provider
        /// <see cref="InitializeComponent"/>
        /// </summary>

        public AboutView()
        {
            // These assignments run before InitializeComponent and before DataContext is set, so
            // nothing has subscribed to PropertyChanged yet and OnPropertyChanged finds no
            // handler; the bindings pick the values up when they attach.
            ApplicationName = "WELDAREN-Competition";
            ApplicationVersion = "2.2.4";
            ApplicationExplaining = "WELDAREN-Competition est un logiciel qui permet de gérer le déroulement d'une compétition";
            ApplicationMailContactLabel = "Contact : ";
            ApplicationMailContact = "webmaster@federation.example";

            InitializeComponent();
            // Set after InitializeComponent so the elements exist; every binding path in the
            // markup, such as ApplicationName, then resolves against this window's own properties.
            this.DataContext = this;
        }
        #endregion

        #region Events
        #region OnPropertyChanged
        /// <summary>
        /// Property changed event
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to fire the <see cref="PropertyChanged"/> event
        /// </summary>
        /// <param name="name">name of the property which as changed</param>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the null test and
            // the call cannot turn the invocation into a call on null.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The sender is the window and the argument carries the property name, so WPF
                // refreshes only bindings to that one property.
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
        #endregion
    }
}
