/*
 * Wraps one MeetingElement with a tick flag so a list row can show and change whether that race is
 * kept; both properties raise PropertyChanged only when their value changes, so bound controls
 * follow the row's state.
 */
using GalneRio.Model;
using System;
using System.ComponentModel;

namespace GalneRio.View.NewGui
{
    public class RaceData : INotifyPropertyChanged
    {
        #region Members

        #region IsSelected
        public const string IsSelectedPropertyName = "IsSelected";

        /// <summary>
        /// In AddRaceView a ticked row is one that Validate keeps, and the only kind MoveUp and
        /// MoveDown will move or swap with.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged(IsSelectedPropertyName);
            }
        }
        #endregion

        #region MeetingElement
        public const string MeetingElementPropertyName = "MeetingElement";

        /// <summary>
        /// The element is held by reference, so Order changes made through the row reach the same
        /// MeetingElement object the meeting may already hold.
        /// </summary>
        private MeetingElement _meetingElement;
        public MeetingElement MeetingElement
        {
            get
            {
                return _meetingElement;
            }

            set
            {
                // Reference comparison: assigning the same object raises no event.
                if (_meetingElement == value)
                {
                    return;
                }

                _meetingElement = value;
                OnPropertyChanged(MeetingElementPropertyName);
            }
        }
        #endregion

        #endregion

        #region EventHandler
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
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
        #endregion
    }
}
