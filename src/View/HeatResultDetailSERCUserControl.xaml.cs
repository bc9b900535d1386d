/*
 * Displays one heat result: lane, club, names and birth years of the team's licensed members, plus
 * a disqualified flag and description. The constructor stores the HeatResult and makes the control
 * its own DataContext. Loaded then fills the text blocks from the team's engagements. Changes to
 * the checkbox or DisqDescription are copied into the HeatResult and saved immediately through
 * XMIDataAccessService.WriteXmi.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using GalneRio.Service;
using GalneRio.Model;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for HeatResultDetailSERCUserControl.xaml
    /// </summary>
    public partial class HeatResultDetailSERCUserControl : UserControl, INotifyPropertyChanged
    {
        private HeatResult _heatResult = null;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Raises no change notification, and the text blocks are filled only in Loaded, so setting
        /// it later does not refresh them.
        /// </summary>
        public HeatResult HeatResult
        {
            get
            {
                return _heatResult;
            }

            set
            {
                _heatResult = value;
            }
        }

        #region DisqDescription
        /// <summary>
        /// The <see cref="DisqDescription" /> property's name.
        /// </summary>
        public const string DisqDescriptionPropertyName = "DisqDescription";

        private string _disqDescription = "";

        /// <summary>
        /// Sets and gets the DisqDescription property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string DisqDescription
        {
            get
            {
                return _disqDescription;
            }

            set
            {
                if (_disqDescription == value)
                {
                    return;
                }

                // The result is updated and saved before PropertyChanged fires. Because the
                // constructor assigns through this setter, a stored description that differs from
                // the empty default, such as any non-empty text, triggers a WriteXmi call while
                // the control is being built.
                _disqDescription = value;
                this.HeatResult.DisqDescription = _disqDescription;
                XMIDataAccessService.Instance.WriteXmi();
                OnPropertyChanged(DisqDescriptionPropertyName);
            }
        }
        #endregion DisqDescription

        public HeatResultDetailSERCUserControl(HeatResult heatResult)
            : base()
        {
            this.InitializeComponent();
            this.HeatResult = heatResult;
            // HeatResult must already be set on the previous line, because the setter writes into
            // it.
            this.DisqDescription = this.HeatResult.DisqDescription;
            // Set after InitializeComponent, so XAML bindings resolve against this control.
            this.DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DisqualifiedCheckBox.IsChecked = this.HeatResult.IsDisqualified;

            string club = string.Empty;
            string firstname = string.Empty;
            string lastname = string.Empty;
            string year = string.Empty;
            string position = string.Empty;
            string lane = string.Empty;


            // Copying the engagements to a list gives a fixed Count and index for the loop below.
            System.Collections.Generic.List<Engagement> engagementList = this.HeatResult.CurrentTeam.Engagements.ToList();

            // With exactly one engagement, that member is shown directly. Any other count takes
            // the joining branch; with zero the loop never runs, so lane and every name field stay
            // empty.
            if (engagementList.Count == 1)
            {
                Engagement eng = engagementList.First();
                club = eng.Licensed.Club.Name;
                firstname = eng.Licensed.FirstName;
                lastname = eng.Licensed.LastName;
                year = eng.Licensed.BirthDate.Year.ToString();

                position = this.HeatResult.Position.ToString();
                lane = this.HeatResult.Lane.ToString();

            }
            else
            {
                string sep = string.Empty;
                for (int i = 0; i < engagementList.Count; i++)
                {
                    Engagement eng = engagementList.ElementAt(i);
                    // No separator follows the last member, so three engagements give "A/B/C"
                    // rather than "A/B/C/".
                    sep = (i != engagementList.Count - 1) ? "/" : string.Empty;
                    lane = this.HeatResult.Lane.ToString();
                    // Overwritten on each pass, so the club shown is the last engagement's.
                    club = eng.Licensed.Club.Name;
                    firstname = firstname + eng.Licensed.FirstName + sep;
                    lastname = lastname + eng.Licensed.LastName + sep;
                    year = year + eng.Licensed.BirthDate.Year.ToString() + sep;
                }

            }

            LaneTextBlock.Text = lane;
            ClubTextBlock.Text = club;
            FirstNameTextBlock.Text = firstname;
            LastNameTextBlock.Text = lastname;
            YearTextBlock.Text = year;
            PerfEngTextBlock.Text = this.HeatResult.Position.ToString();
        }

        /// <summary>
        /// Copies the checkbox state into the result, then saves the whole model through WriteXmi.
        /// </summary>
        private void DisqualifiedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.HeatResult.IsDisqualified = DisqualifiedCheckBox.IsChecked.Value;
            XMIDataAccessService.Instance.WriteXmi();
        }
    }
}
