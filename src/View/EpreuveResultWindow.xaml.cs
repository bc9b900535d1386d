/*
 * Lists all races from the data service, sorted with Comparer.CompareEpreuveByName, and shows the
 * results of the one the user selects. Each time the selection changes to a race, a new
 * EpreuveResultDetailUC is built for it and placed in DetailResultContentControl, so its results
 * are computed afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalneRio.Service;
using System.ComponentModel;
using GalneRio.Model;
using GalneRio.Helpers;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for EpreuveResultWindow.xaml
    /// </summary>
    public partial class EpreuveResultWindow : INotifyPropertyChanged
    {
        public const string EpreuvesPropertyName = "Epreuves";
        private List<Epreuve> _epreuves = new List<Epreuve>();
        
        public const string SelectedEpreuvePropertyName = "SelectedEpreuve";
        private Epreuve _selectedEpreuve = null;

        public EpreuveResultWindow()
        {
            InitializeComponent();
            Epreuves = DataAccessService.Instance.Epreuves.ToList();
            // Sorted in place before DataContext is set, so the list is already in order when
            // bound. Being a plain List, it would not notify the view of later changes to its
            // contents.
            Epreuves.Sort(Comparer.CompareEpreuveByName);
            DataContext = this;
        }

        public List<Epreuve> Epreuves
        {
            get { return _epreuves; }
            set
            {
                if (_epreuves == value)
                    return;
                _epreuves = value;
                OnPropertyChanged(EpreuvesPropertyName);
            }
        }


        public Epreuve SelectedEpreuve
        {
            get { return _selectedEpreuve; }
            set
            {
                if (_selectedEpreuve == value)
                    return;
                _selectedEpreuve = value;
                // The detail is swapped before PropertyChanged is raised. A null selection leaves
                // the previous detail on screen.
                OnSelectedEpreuveChanged();
                OnPropertyChanged(SelectedEpreuvePropertyName);
            }
        }

        private void OnSelectedEpreuveChanged()
        {
            if (SelectedEpreuve != null)
            {
                EpreuveResultDetailUC uc = new EpreuveResultDetailUC(SelectedEpreuve);
                DetailResultContentControl.Content = uc;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            //Ensures subscribers are handled properly
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
