/*
 * Small dialog holding one flag, IsFinalA, which starts true and raises PropertyChanged when it
 * changes; the OK button sets a true DialogResult, leaving the flag's final value to be read from
 * the window once it closes.
 */
using System;
using System.Windows;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour TypeFinalWindow.xaml
    /// </summary>
    public partial class TypeFinalWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members
        #region IsFinalA
        public const string IsFinalAPropertyName = "IsFinalA";

        /// <summary>
        /// Defaults to true, so confirming without touching the choice keeps IsFinalA set.
        /// </summary>
        private bool _isFinalA=true;
        public bool IsFinalA
        {
            get
            {
                return _isFinalA;
            }

            set
            {
                if (_isFinalA == value)
                {
                    return;
                }

                _isFinalA = value;
                OnPropertyChanged(IsFinalAPropertyName);
            }
        }
        #endregion
        #endregion

        #region Constructors
        public TypeFinalWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Event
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
            // The local copy keeps the null test and the call on the same delegate.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region EventHandler
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
        #endregion
        #endregion
    }
}
