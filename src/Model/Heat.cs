/*
 * Models one heat of a round: its number, label, final flags, finished flag and the HeatResult
 * entries of the teams swimming in it. AddHeatResult accepts one result per team identifier. The
 * HeatResults getter re-sorts by lane on each read, so both lookups and ToXmi see lane order.
 * ToXmi nests each result's XML inside a "Heat" element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;
using GalneRio.Helpers;

namespace GalneRio.Model
{
    /// <summary>
    /// Série pour une Épreuve
    /// </summary>
    public class Heat : INotifyPropertyChanged
    {
        /// <summary>
        /// Indique si la série est terminée
        /// </summary>
        bool _isFinished;
        /// <summary>
        /// Numero de la série
        /// </summary>
        int _number;
        /// <summary>
        /// Round auquel appartient la série
        /// </summary>
        Round _parentRound;
        /// <summary>
        /// Liste des résultats des nageurs ou équipes dans la série
        /// </summary>
        SortableObservableCollection<HeatResult> _heatResults;

        /// <summary>
        /// Number of teams running at the same time
        /// </summary>
        int _numberOfTeams = 1;

        string _label;
        /// <summary>
        /// Indique s'il s'agit d'une finale B
        /// </summary>
        bool _isFinalB;
        /// <summary>
        /// Indique s'il s'agit d'une finale A
        /// </summary>
        bool _isFinalA;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the check and the call cannot turn it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        public int NumberOfTeams
        {
            get
            {
                return _numberOfTeams;
            }
            set
            {
                _numberOfTeams = value;
            }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            set { _isFinished = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public Round ParentRound
        {
            get { return _parentRound; }
            set { _parentRound = value; }
        }

        /// <summary>
        /// Résultats ordonnés en fonction du "Lane"
        /// </summary>
        public SortableObservableCollection<HeatResult> HeatResults
        {
            get
            {
                // The collection is sorted in place on every read. For example, lanes 5, 2 and 7
                // come back as 2, 5 and 7. The getter assumes the field is non-null.
                _heatResults.Sort(hr => hr.Lane, ListSortDirection.Ascending);
                return _heatResults;
            }
            set
            {
                _heatResults = value;
            }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public bool IsFinalB
        {
            get { return _isFinalB; }
            set { _isFinalB = value; }
        }

        public bool IsFinalA
        {
            get { return _isFinalA; }
            set { _isFinalA = value; }
        }

        public Heat()
        {
            // Assigning through the setter in the constructor guarantees the getter's Sort has a
            // collection to work on.
            HeatResults = new SortableObservableCollection<HeatResult>(new List<HeatResult>());
            
        }

        public void AddHeatResult(HeatResult heatResult)
        {
            // A null result is ignored, so it never reaches the list.
            if (heatResult == null)
                return;

            // Duplicates are found by CurrentTeam.Id, not by instance. A later result for a team
            // already present is dropped and the first one is kept. CurrentTeam must be non-null
            // on both sides.
            HeatResult result = HeatResults.ToList().Find(hr => hr.CurrentTeam.Id == heatResult.CurrentTeam.Id);
            if (result == null)
            {
                HeatResults.Add(heatResult);
            }
        }

        public XElement ToXmi()
        {
            XElement heatResults = new XElement("HeatResults");

            foreach (HeatResult item in HeatResults)
            {
                // Null entries in the collection are skipped, so they produce no child element.
                if (item != null)
                    heatResults.Add(item.ToXmi());
            }

            // _label has no default, so a heat whose Label was never set makes XAttribute throw
            // ArgumentNullException. The booleans are written as "true" or "false".
            return new XElement("Heat", new XAttribute("Number", Number),
                                        new XAttribute("NumberOfTeams", NumberOfTeams),
                                        new XAttribute("IsFinished", IsFinished),
                                        new XAttribute("Label", Label),
                                        new XAttribute("IsFinalB", IsFinalB),
                                        new XAttribute("IsFinalA", IsFinalA), 
                                        heatResults);
        }
    }
}
