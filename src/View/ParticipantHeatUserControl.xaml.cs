using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace GalneRio.View
{
    /// <summary>
    /// One heat of a split: "Série N" and the number of teams in it, chosen from 0 to the maximum
    /// given. The owner listens to PropertyChanged and reads SelectedValue.
    /// </summary>
    public partial class ParticipantHeatUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The heat number, counting from 1.
        /// </summary>
        public int NbHeat { get; private set; }

        /// <summary>
        /// The choices, 0 to the maximum given to the constructor.
        /// </summary>
        public List<int> Values { get; private set; }

        public const string SelectedValuePropertyName = "SelectedValue";
        private int _selectedValue;
        public int SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                if (_selectedValue == value) return;
                _selectedValue = value;
                OnPropertyChanged(SelectedValuePropertyName);
            }
        }

        public ParticipantHeatUserControl(int nbHeat, int maxValue, int initialValue)
        {
            NbHeat = nbHeat;
            Values = Enumerable.Range(0, Math.Max(maxValue, 0) + 1).ToList();
            SelectedValue = initialValue;
            InitializeComponent();
            DataContext = this;
        }

        #region NotifyChanged

        public event PropertyChangedEventHandler PropertyChanged;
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
