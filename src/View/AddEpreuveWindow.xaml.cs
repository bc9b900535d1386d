/*
 * A modal dialog that edits a meeting's ordered list of meeting elements, each pairing an epreuve
 * with a round type and an optional category. The window is its own DataContext and raises
 * PropertyChanged so that XAML bindings follow its properties. Its commands add, delete and move
 * elements, and their Can predicates switch the buttons on or off. The constructor copies the
 * meeting's list and records each element's Order. Window_Loaded then fills the epreuve, round
 * type and category choices from the shared DataAccessService. Validate hands the edited list to
 * the meeting, and any other way of closing the window puts the recorded Order values back.
 */
using ClosedXML.Excel;
using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour AddEpreuveWindow.xaml
    /// </summary>
    public partial class AddEpreuveWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Reads the singleton on every access, so the window holds no reference of its own to the
        /// service.
        /// </summary>
        public DataAccessService DataService { get { return DataAccessService.Instance; } }

        /// <summary>
        /// Each property below follows one pattern. The setter returns early when the new value
        /// equals the old one, so a binding that writes back the same value raises nothing.
        /// Otherwise it stores the value and raises PropertyChanged with the matching name
        /// constant.
        /// </summary>
        public const string EpreuvesPropertyName = "Epreuves";
        /// <summary>
        /// A plain List, so bindings are told only when the whole list is replaced through the
        /// setter, not when items are added to it in place.
        /// </summary>
        private List<Epreuve> _epreuves = new List<Epreuve>();
        public List<Epreuve> Epreuves
        {
            get
            {
                return _epreuves;
            }

            set
            {
                if (_epreuves == value)
                {
                    return;
                }

                _epreuves = value;
                OnPropertyChanged(EpreuvesPropertyName);
            }
        }

        public const string SelectedEpreuvePropertyName = "SelectedEpreuve";
        private Epreuve _selectedEpreuve = null;
        public Epreuve SelectedEpreuve
        {
            get
            {
                return _selectedEpreuve;
            }

            set
            {
                if (_selectedEpreuve == value)
                {
                    return;
                }

                _selectedEpreuve = value;
                OnPropertyChanged(SelectedEpreuvePropertyName);
            }
        }

        public const string RoundTypesPropertyName = "RoundTypes";
        private ObservableCollection<RoundType> _roundTypes = new ObservableCollection<RoundType>();
        public ObservableCollection<RoundType> RoundTypes
        {
            get
            {
                return _roundTypes;
            }

            set
            {
                if (_roundTypes == value)
                {
                    return;
                }

                _roundTypes = value;
                OnPropertyChanged(RoundTypesPropertyName);
            }
        }

        public const string SelectedRoundTypePropertyName = "SelectedRoundType";
        /// <summary>
        /// Starts at Series, which is also the first entry Window_Loaded puts into RoundTypes.
        /// </summary>
        private RoundType _selectedRoundType = RoundType.Series;
        public RoundType SelectedRoundType
        {
            get
            {
                return _selectedRoundType;
            }

            set
            {
                if (_selectedRoundType == value)
                {
                    return;
                }

                _selectedRoundType = value;
                OnPropertyChanged(SelectedRoundTypePropertyName);
            }
        }

        public const string CategoriesPropertyName = "Categories";
        /// <summary>
        /// Stays null until Window_Loaded assigns the service's collection.
        /// </summary>
        private ObservableCollection<Category> _categories;
        public ObservableCollection<Category> Categories
        {
            get
            {
                return _categories;
            }

            set
            {
                if (_categories == value)
                {
                    return;
                }

                _categories = value;
                OnPropertyChanged(CategoriesPropertyName);
            }
        }

        public const string SelectedCategoryPropertyName = "SelectedCategory";
        private Category _selectedCategory;
        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }

            set
            {
                if (_selectedCategory == value)
                {
                    return;
                }

                _selectedCategory = value;
                OnPropertyChanged(SelectedCategoryPropertyName);
            }
        }

        public const string OrdersPropertyName = "Orders";
        private ObservableCollection<int> _orders = new ObservableCollection<int>();
        public ObservableCollection<int> Orders
        {
            get
            {
                return _orders;
            }

            set
            {
                if (_orders == value)
                {
                    return;
                }

                _orders = value;
                OnPropertyChanged(OrdersPropertyName);
            }
        }

        public const string SelectedOrderPropertyName = "SelectedOrder";
        /// <summary>
        /// Starts at 1 because positions in the edited list are numbered from 1.
        /// </summary>
        private int _selectedOrder = 1;
        public int SelectedOrder
        {
            get
            {
                return _selectedOrder;
            }

            set
            {
                if (_selectedOrder == value)
                {
                    return;
                }

                _selectedOrder = value;
                OnPropertyChanged(SelectedOrderPropertyName);
            }
        }

        public const string MeetingElementsPropertyName = "MeetingElements";
        /// <summary>
        /// The edited copy of the meeting's elements. Add, delete and move keep their Order values
        /// at 1..Count, and each change is followed by a sort on Order so that the displayed order
        /// matches.
        /// </summary>
        SortableObservableCollection<MeetingElement> _meetingElements;
        public SortableObservableCollection<MeetingElement> MeetingElements
        {
            get
            {
                return _meetingElements;
            }

            set
            {
                if (_meetingElements == value)
                {
                    return;
                }

                _meetingElements = value;
                OnPropertyChanged(MeetingElementsPropertyName);
            }
        }

        public const string SelectedMeetingElementPropertyName = "SelectedMeetingElement";
        private MeetingElement _selectedMeetingElement = null;

        public MeetingElement SelectedMeetingElement
        {
            get
            {
                return _selectedMeetingElement;
            }

            set
            {
                if (_selectedMeetingElement == value)
                {
                    return;
                }

                _selectedMeetingElement = value;
                OnPropertyChanged(SelectedMeetingElementPropertyName);
            }
        }

        public const string MeetingPropertyName = "Meeting";
        /// <summary>
        /// The meeting passed to the constructor. Its element list is replaced only in Validate.
        /// </summary>
        private Meeting _meeting;

        public Meeting Meeting
        {
            get
            {
                return _meeting;
            }

            set
            {
                if (_meeting == value)
                {
                    return;
                }

                _meeting = value;
                OnPropertyChanged(MeetingPropertyName);
            }
        }

        private RelayCommand _addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    // Built on first access and then cached. The second lambda is CanExecute, so
                    // the Add button is enabled only while CanAddElement returns true.
                    _addCommand = new RelayCommand(
                    (param) =>
                    {
                        AddElement();
                    },
                    (param) =>
                    {
                        return CanAddElement();
                    });
                }
                return _addCommand;
            }
        }

        /// <summary>
        /// Takes Order from the list's current Count, which grows after each Add. In the
        /// per-category case with 3 existing elements and two categories that have teams, the new
        /// elements get Orders 4 and 5.
        /// </summary>
        public void AddElement()
        {
            // CurrentEvent and SelectedEpreuve must be non-null here; CanAddElement refuses a null
            // SelectedEpreuve, which an empty race list leaves.
            if ((DataAccessService.Instance.CurrentEvent.IsRankedByCategories || DataAccessService.Instance.CurrentEvent.IsRelayRankedByCategories) && SelectedEpreuve.Number == 1 && SelectedEpreuve.Type == SpecialityType.Cotier)
            {
                // One element is created for each category of the epreuve, and each element
                // carries that category.
                foreach (Category category in SelectedEpreuve.Categories)
                {
                    // Skips a category that has no available team, so this branch can add nothing
                    // at all.
                    if (this.SelectedEpreuve.GetAvailableTeamsByCategoryAndEngagements(category).Count > 0)
                    {
                        MeetingElement meetingElement = new MeetingElement
                        {
                            Epreuve = SelectedEpreuve,
                            Order = MeetingElements.Count + 1,
                            Meeting = Meeting,
                            RoundType = SelectedRoundType,
                            Category = category
                        };

                        MeetingElements.Add(meetingElement);
                    }
                }
            }
            else
            {
                // Any other epreuve gets a single element with no category, placed last.
                MeetingElement meetingElement = new MeetingElement
                {
                    Epreuve = SelectedEpreuve,
                    Order = MeetingElements.Count + 1,
                    Meeting = Meeting,
                    RoundType = SelectedRoundType,
                    Category = null
                };

                MeetingElements.Add(meetingElement);
            }

            // New elements already hold the highest Orders, so after the sort they stay at the
            // end.
            MeetingElements.Sort(me => me.Order, System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// An epreuve and round pair already in the edited list is refused.
        /// </summary>
        public bool CanAddElement()
        {
            // Searches a ToList snapshot and compares Epreuve by reference. Category plays no part
            // in the check, so once a per-category add has taken place, the same epreuve and round
            // cannot be added again. For example, epreuve X already added with Series blocks X
            // with Series, but allows X with Finales when Finales is offered.
            return this.SelectedEpreuve != null && this.MeetingElements.ToList().Find(me => me.Epreuve == this.SelectedEpreuve && me.RoundType == this.SelectedRoundType) == null;
        }

        private RelayCommand _deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    // Has no CanExecute predicate, so the delete button is always enabled.
                    _deleteCommand = new RelayCommand(
                    (param) =>
                    {
                        DeleteMeetingElement(param);
                    });
                }
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Param is the row bound through CommandParameter, so it is a MeetingElement. The epreuve
        /// goes back into the selectable list, and the element comes out of the edited list; the
        /// meeting loses it on Validate.
        /// </summary>
        public void DeleteMeetingElement(object param)
        {
            MeetingElement meetingElement = param as MeetingElement;

            Epreuves.Add(meetingElement.Epreuve);
            MeetingElements.Remove(meetingElement);

            // Renumbers in collection order, which is already sorted by Order. Removing the
            // element with Order 2 from Orders 1,2,3,4 leaves the other three numbered 1,2,3, in
            // the same relative order.
            int order = 1;
            foreach (MeetingElement me in MeetingElements)
            {
                me.Order = order;
                order++;
            }
            MeetingElements.Sort(me => me.Order, System.ComponentModel.ListSortDirection.Ascending);
        }

        private RelayCommand _moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(
                    (param) =>
                    {
                        MoveUp();
                    },
                    (param) =>
                    {
                        return CanMoveUp();
                    });
                }
                return _moveUpCommand;
            }
        }

        /// <summary>
        /// The swap changes only the Order values, so the sort is what moves the row on screen.
        /// </summary>
        public void MoveUp()
        {
            MoveUpElement(SelectedMeetingElement);
            MeetingElements.Sort(me => me.Order, System.ComponentModel.ListSortDirection.Ascending);
        }

        public bool CanMoveUp()
        {
            // The element at the top, with Order 1, has no place above it.
            return SelectedMeetingElement != null && SelectedMeetingElement.Order > 1;
        }

        private RelayCommand _moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(
                    (param) =>
                    {
                        MoveDown();
                    },
                    (param) =>
                    {
                        return CanMoveDown();
                    });
                }
                return _moveDownCommand;
            }
        }

        public void MoveDown()
        {
            MoveDownElement(SelectedMeetingElement);
            MeetingElements.Sort(me => me.Order, System.ComponentModel.ListSortDirection.Ascending);
        }

        public bool CanMoveDown()
        {
            // Comparing with Count works because Orders run from 1 to Count with no gaps.
            return SelectedMeetingElement != null && SelectedMeetingElement.Order < MeetingElements.Count;
        }

        private RelayCommand _validateCommand;
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    _validateCommand = new RelayCommand(
                    (param) =>
                    {
                        Validate();
                    });
                }
                return _validateCommand;
            }
        }

        public void Validate()
        {
            // Hands over the edited collection itself rather than a copy, so the meeting now
            // shares this instance.
            Meeting.MeetingElements = MeetingElements;

            // Setting DialogResult closes a window opened with ShowDialog. Because the value is
            // true, the Closed handler leaves the new Orders in place.
            DialogResult = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local so that an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        
        /// <summary>
        /// Works on a copy of the meeting's element list, so adding, removing and reordering leave
        /// the meeting's list untouched until Validate. The elements themselves are shared, so
        /// closing without Validate puts their places back.
        /// </summary>
        public AddEpreuveWindow(Meeting meeting)
        {
            InitializeComponent();

            Meeting = meeting;
            MeetingElements = new SortableObservableCollection<MeetingElement>(Meeting.MeetingElements);
            // Records Orders before any edit, keyed by element reference. Elements added in this
            // window are not recorded, and they are dropped on cancel in any case because the
            // meeting keeps its old list.
            Dictionary<MeetingElement, int> orders = Meeting.MeetingElements.ToDictionary(me => me, me => me.Order);
            Closed += (sender, e) =>
            {
                // The test is != true, so a DialogResult of false and of null (closing from the
                // title bar) both restore the recorded Orders.
                if (DialogResult != true)
                {
                    foreach (KeyValuePair<MeetingElement, int> order in orders)
                    {
                        order.Key.Order = order.Value;
                    }
                }
            };

            // Points the XAML bindings at this window's own properties and commands.
            this.DataContext = this;
        }

        /// <summary>
        /// Reads Meeting, so it depends on the constructor having run first. It fills the choices
        /// only after the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the epreuves of the meeting's speciality and drops the two official epreuves
            // named in settings.
            Epreuves = DataService.Epreuves.ToList().FindAll(ep => ep.Type == Meeting.SpecialityType && ep.Id != Properties.Settings.Default.EpreuveOfficialId && ep.Id != Properties.Settings.Default.EpreuveOfficialBeachId);
            // The list is sorted before the first item is selected, so the default choice is the
            // first epreuve in that sorted order.
            Epreuves.Sort(Comparer.CompareEpreuveByName);
            SelectedEpreuve = Epreuves.FirstOrDefault();

            RoundTypes.Add(RoundType.Series);
            // Finales is offered only when the current event is ranked by final, for individual
            // races or for relays.
            if (DataService.CurrentEvent.IsRoundByFinal || DataService.CurrentEvent.IsRelayRoundByFinal)
            {
                RoundTypes.Add(RoundType.Finales);
            }
            // First() cannot fail here because Series has always been added just above.
            SelectedRoundType = RoundTypes.First();

            // Shares the service's collection instead of copying it.
            Categories = DataService.Categories;
            // With no categories in the service the selection stays null.
            SelectedCategory = Categories.FirstOrDefault();
            
        }

        /// <summary>
        /// Swaps Order with the element one place above in the edited list.
        /// </summary>
        private void MoveUpElement(MeetingElement mElement)
        {
            // For example, with the element at Order 3, the neighbour at Order 2 becomes 3 and the
            // element becomes 2. If no neighbour is found, nothing changes.
            MeetingElement otherMeetingElement = MeetingElements.ToList().Find(me => me.Order == mElement.Order - 1);

            if (otherMeetingElement != null)
            {
                otherMeetingElement.Order = mElement.Order;
                mElement.Order--;
            }
        }

        private void MoveDownElement(MeetingElement mElement)
        {
            // The mirror of MoveUpElement: with the element at Order 2, the neighbour at Order 3
            // becomes 2 and the element becomes 3.
            MeetingElement otherMeetingElement = MeetingElements.ToList().Find(me => me.Order == mElement.Order + 1);
            
            if (otherMeetingElement != null)
            {
                otherMeetingElement.Order = mElement.Order;
                mElement.Order++;
            }
        }
    }
}
