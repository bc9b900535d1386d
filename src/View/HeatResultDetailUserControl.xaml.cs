/*
 * Shows and edits one heat result. The constructor takes a HeatResult, turns its stored time into
 * the masked text PerfValue, copies its disqualification text, then binds the control to itself.
 * On load, it fills the time box and the disqualified box, and writes the lane, club, names, birth
 * years and entry time from the team's engagements into text blocks. Edits come back through the
 * PerfValue and DisqDescription setters and the checkbox handler. Each of these updates the
 * HeatResult and then calls XMIDataAccessService.Instance.WriteXmi, so HeatResult must be set
 * before any of them runs.
 */
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour HeatResultDetailUserControl.xaml
    /// </summary>
    public partial class HeatResultDetailUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for HeatResult; every setter and handler below edits this same object in
        /// place.
        /// </summary>
        private GalneRio.Model.HeatResult _heatResult;

        /// <summary>
        /// Plain property with no change notification, so replacing the result does not refresh
        /// bindings.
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

        #region bind properties
        public const string PerfValuePropertyName = "PerfValue";

        /// <summary>
        /// Starts empty, so the constructor's first assignment gets past the equality check and
        /// runs the setter, unless the formatted time is itself empty.
        /// </summary>
        private string _perfValue = "";
        public string PerfValue
        {
            get
            {
                return _perfValue;
            }

            set
            {
                // Returning on equal text means an unchanged value is neither parsed nor written
                // again.
                if (_perfValue == value)
                {
                    return;
                }

                _perfValue = value;
                // The text is converted back to a time with the same helper class that formatted
                // it in the constructor, and stored on the result before the write.
                HeatResult.Perf = DateUtil.ParseMaskedStringToTime(_perfValue);
                // Every accepted change is written, including each keystroke that changes the
                // masked text.
                XMIDataAccessService.Instance.WriteXmi();
                // Update bindings, no broadcast
                OnPropertyChanged(PerfValuePropertyName);
            }
        }

        public const string DisqDescriptionPropertyName = "DisqDescription";

        private string _disqDescription = "";
        public string DisqDescription
        {
            get
            {
                return _disqDescription;
            }

            set
            {
                // Same guard as PerfValue: equal text neither touches HeatResult nor triggers a
                // write.
                if (_disqDescription == value)
                {
                    return;
                }

                _disqDescription = value;
                HeatResult.DisqDescription = _disqDescription;
                XMIDataAccessService.Instance.WriteXmi();
                // Update bindings, no broadcast
                OnPropertyChanged(DisqDescriptionPropertyName);
            }
        }
        #endregion

        #region NotifyChange
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        public HeatResultDetailUserControl(HeatResult heatResult)
        {
            InitializeComponent();
            HeatResult = heatResult;
            // Goes through the PerfValue setter, so the formatted text is parsed back into
            // HeatResult.Perf and written whenever it is not empty.
            PerfValue = Helpers.DateUtil.FormatTime(HeatResult.Perf);           
            DisqDescription = HeatResult.DisqDescription;
            // Set last, so the first binding pass reads the values already computed above.
            this.DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The stored time, so typing edits it; TextChanged then hands back the same text and
            // PerfValue ignores it.
            maskedTextBoxPerf.Text = PerfValue;
            DisqualifiedCheckBox.IsChecked = HeatResult.IsDisqualified;
            #region detail display
            // A copied list, so Count and ElementAt below work on one fixed snapshot.
            List<Engagement> engagements = HeatResult.CurrentTeam.Engagements.ToList();

            string club = string.Empty;
            string firstName = string.Empty;
            string lastName = string.Empty;
            string year = string.Empty;
            string perfEng = string.Empty;
            string lane = string.Empty;
            Engagement engagement = null;
            // Only an exact count of one takes this branch; zero engagements fall through to the
            // loop below.
            if (engagements.Count == 1)
            {
                engagement = engagements.First();
                club = engagement.Licensed.Club.Name;
                firstName = engagement.Licensed.FirstName;
                lastName = engagement.Licensed.LastName;
                year = engagement.Licensed.BirthDate.Year.ToString();

                perfEng = Helpers.DateUtil.FormatTime(HeatResult.EngPerf);
                lane = HeatResult.Lane.ToString();
            }
            else
            {
                string sep = string.Empty;
                // With no engagements this loop does not run, and every text block is set to an
                // empty string.
                for (int i = 0; i < engagements.Count; i++)
                {
                    engagement = engagements.ElementAt(i);
                    // Every engagement but the last is followed by "/". With two swimmers born
                    // 2008 and 2009, year becomes "2008/2009".
                    if (i != engagements.Count - 1)
                    {
                        sep = "/";
                    }
                    else
                    {
                        sep = string.Empty;
                    }
                    lane = HeatResult.Lane.ToString();
                    // Club and lane are overwritten on each pass rather than joined, so the club
                    // of the last engagement is the one shown.
                    club = engagement.Licensed.Club.Name;
                    firstName = firstName + engagement.Licensed.FirstName + sep;
                    lastName = lastName + engagement.Licensed.LastName + sep;
                    year = year + engagement.Licensed.BirthDate.Year.ToString() + sep;
                    // Also overwritten on each pass. On the last pass sep is empty, so the shown
                    // entry time has no trailing slash.
                    perfEng = Helpers.DateUtil.FormatTime(HeatResult.EngPerf) + sep;
                }
            }
            LaneTextBlock.Text = lane;
            ClubTextBlock.Text = club;
            FirstNameTextBlock.Text = firstName;
            LastNameTextBlock.Text = lastName;
            YearTextBlock.Text = year;
            PerfEngTextBlock.Text = perfEng;
            #endregion
        }

        private void DisqualifiedCheckBox_Checked(object sender, RoutedEventArgs e)
        {            
            // Copies the box state onto the result and writes the store.
            HeatResult.IsDisqualified = DisqualifiedCheckBox.IsChecked.Value;
            XMIDataAccessService.Instance.WriteXmi();
        }

        private void PerfResultTextBox_LostFocus(object sender, RoutedEventArgs e)
        {            
        }

        private void maskedTextBoxPerf_TextChanged(object sender, EventArgs e)
        {            
            // Setting the Mask in InitializeComponent can raise this before HeatResult is set.
            if (HeatResult == null) return;
            // Goes through the PerfValue setter, which ignores unchanged text and otherwise parses
            // and writes it.
            PerfValue = maskedTextBoxPerf.Text;
        }
    }
}
