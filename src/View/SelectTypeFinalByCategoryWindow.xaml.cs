using GalneRio.Common;
using GalneRio.Model;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for SelectTypeFinalByCategoryWindow.xaml
    /// </summary>
    public partial class SelectTypeFinalByCategoryWindow : Window, INotifyPropertyChanged
    {

        #region Round

        /// <summary>
        /// The <see cref="Round" /> property's name.
        /// </summary>
        public const string RoundPropertyName = "Round";

        private Round _round = null;

        /// <summary>
        /// Sets and gets the Round property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Round Round
        {
            get
            {
                return _round;
            }

            set
            {
                if (_round == value)
                {
                    return;
                }

                _round = value;
                OnPropertyChanged(RoundPropertyName);
            }
        }

        #endregion

        #region TypeFinalByCategories

        /// <summary>
        /// The <see cref="TypeFinalByCategories" /> property's name.
        /// </summary>
        public const string TypeFinalByCategoriesPropertyName = "TypeFinalByCategories";

        private ObservableCollection<TypeFinalByCategoryData> _typeFinalByCategories = new ObservableCollection<TypeFinalByCategoryData>();

        /// <summary>
        /// Sets and gets the TypeFinalByCategories property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ObservableCollection<TypeFinalByCategoryData> TypeFinalByCategories
        {
            get { return _typeFinalByCategories; }

            set
            {
                if (_typeFinalByCategories == value)
                {
                    return;
                }

                _typeFinalByCategories = value;
                OnPropertyChanged(TypeFinalByCategoriesPropertyName);
            }
        }

        #endregion

        #region ValidateCommand

        private RelayCommand _validateCommand;

        /// <summary>
        /// Gets the ValidateCommand.
        /// </summary>
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    _validateCommand = new RelayCommand((param) => Validate());
                }

                return _validateCommand;
            }
        }

        public void Validate()
        {
            DialogResult = true;
        }

        #endregion
        
        #region Contructors

        /// <summary>
        /// ComputeDatas must run before the sort is set up, since the view sorts
        /// TypeFinalByCategories.
        /// </summary>
        public SelectTypeFinalByCategoryWindow(Round round)
        {
            InitializeComponent();
            Round = round;
            ComputeDatas();

            GetListCollectionView().SortDescriptions.Clear();
            // Categories are sorted by Category.MinBirth in descending order. The path is resolved
            // by name at runtime, so renaming that property breaks the sort without a compile
            // error.
            GetListCollectionView().SortDescriptions.Add(new SortDescription("Category.MinBirth", ListSortDirection.Descending));

            DataContext = this;
        }

        #region Utils

        /// <summary>
        /// Returns the shared default view of the collection, so sorting set here also applies to
        /// the list bound in the XAML.
        /// </summary>
        ListCollectionView GetListCollectionView()
        {
            return CollectionViewSource.GetDefaultView(TypeFinalByCategories) as ListCollectionView;
        }

        #endregion

        #endregion

        #region Privates

        private void ComputeDatas()
        {
        }
        #endregion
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

    /// <summary>
    /// One row per category, holding its licensed count and whether it goes to an A final and a B
    /// final. Only IsFinalA and IsFinalB notify the UI when they change.
    /// </summary>
    public class TypeFinalByCategoryData: INotifyPropertyChanged
    {

        #region Category

        private Category _category;

        public Category Category
        {
            get { return _category; }

            set { _category = value; }
        }

        #endregion

        #region NbLicensed

        private int _nbLicensed;

        public int NbLicensed
        {
            get { return _nbLicensed; }

            set { _nbLicensed = value; }
        }

        #endregion

        #region IsFinalA

        /// <summary>
        /// The <see cref="IsFinalA" /> property's name.
        /// </summary>
        public const string IsFinalAPropertyName = "IsFinalA";

        private bool _isFinalA = false;

        /// <summary>
        /// Sets and gets the IsFinalA property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        #region IsFinalB

        /// <summary>
        /// The <see cref="IsFinalB" /> property's name.
        /// </summary>
        public const string IsFinalBPropertyName = "IsFinalB";

        private bool _isFinalB = false;

        /// <summary>
        /// Sets and gets the IsFinalB property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsFinalB
        {
            get
            {
                return _isFinalB;
            }

            set
            {
                if (_isFinalB == value)
                {
                    return;
                }

                _isFinalB = value;
                OnPropertyChanged(IsFinalBPropertyName);
            }
        }

        #endregion

        #region Contructors

        public TypeFinalByCategoryData(Category cat, int nbLicensed, bool isFinalA = false, bool isFinalB = false)
        {
            Category = cat;
            NbLicensed = nbLicensed;
            IsFinalA = isFinalA;
            IsFinalB = isFinalB;
        }

        #endregion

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
