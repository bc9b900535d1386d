using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for SelectSendResultType.xaml
    /// </summary>
    public partial class SelectSendResultType : Window, INotifyPropertyChanged
    {
        #region IsTemporary

        /// <summary>
        /// The <see cref="IsTemporary" /> property's name.
        /// </summary>
        public const string IsTemporaryPropertyName = "IsTemporary";

        /// <summary>
        /// Set from the dialog's bindings; the caller reads it after ShowDialog to choose how
        /// results are sent.
        /// </summary>
        private bool _isTemporary;

        /// <summary>
        /// Sets and gets the IsTemporary property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsTemporary
        {
            get
            {
                return _isTemporary;
            }

            set
            {
                if (_isTemporary == value)
                {
                    return;
                }

                _isTemporary = value;
                OnPropertyChanged(IsTemporaryPropertyName);
            }
        }

        #endregion
        
        #region Contructors

        public SelectSendResultType()
        {
            InitializeComponent();
            
        }

        #endregion

        /// <summary>
        /// The only way this dialog returns true; the caller then reads IsTemporary.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="name">The property that has a new value.</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
