/*
 * A login dialog that binds to itself. Typing a user name raises PropertyChanged and enables the
 * Ok command. Ok sends the name and the password box's text to
 * WSIDataAccessService.Instance.Login, closes the dialog on success, and otherwise keeps it open
 * with a message.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalneRio.Common;
using GalneRio.Service;

namespace GalneRio.View.NewGui
{
    /// <summary>
    /// Logs in to the federation's web service. It closes only once the login succeeded, which
    /// leaves WSIDataAccessService connected; a refusal or an unreachable server leaves it not.
    /// </summary>
    public partial class LoginView : Window, INotifyPropertyChanged
    {
        #region UserName
        public const string UserNamePropertyName = "UserName";

        private string _userName = "";
        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                if (_userName == value)
                {
                    return;
                }

                _userName = value;
                OnPropertyChanged(UserNamePropertyName);
            }
        }
        #endregion

        public LoginView()
        {
            InitializeComponent();
            // The window is its own binding source, so the XAML bindings reach UserName and
            // OkCommand on this instance.
            this.DataContext = this;
        }

        #region Ok
        public ICommand OkCommand
        {
            get
            {
                if (this._okCommand == null)
                {
                    // Created on first read and then kept, so every binding shares one command.
                    // CanOk decides whether it can run.
                    this._okCommand = new RelayCommand(param => this.Ok(), param => this.CanOk());
                }
                return _okCommand;
            }
        }
        private RelayCommand _okCommand = null;

        /// <summary>
        /// The password box isn't bindable, so its text is read here.
        /// </summary>
        public void Ok()
        {
            try
            {
                if (WSIDataAccessService.Instance.Login(UserName, PasswordBox.Password))
                {
                    // Setting DialogResult on a window opened with ShowDialog closes it, and
                    // ShowDialog returns true.
                    this.DialogResult = true;
                }
                else
                {
                    MessageBox.Show("Identifiant ou mot de passe incorrect.");
                }
            }
            catch (Exception)
            {
                // Any exception from Login is reported as an unreachable server. The dialog stays
                // open, so the user can try again.
                MessageBox.Show("Le serveur de la fédération ne répond pas.");
            }
        }

        public bool CanOk()
        {
            // Only the user name is checked, so an empty password still enables Ok.
            return !string.IsNullOrEmpty(UserName);
        }
        #endregion

        protected void OnPropertyChanged(String name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
