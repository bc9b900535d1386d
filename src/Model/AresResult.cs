using System;

namespace GalneRio.Model
{
    /// <summary>
    /// Résultats utilisés en Nage en Eau Libre
    /// Permet de faire le lien entre une "heat" et l'épreuve associée 
    /// </summary>
    public class AresResult
    {
        /// <summary>
        /// Links a timed open-water performance to its event through EpreuveId, with the heat
        /// number and lane where it was swum.
        /// </summary>
        int _epreuveId;
        int _lane;
        int _heatNumber;
        int _distance;
        /// <summary>
        /// Perf holds the time as a DateTime.
        /// </summary>
        DateTime _perf;

        public int EpreuveId
        {
            get { return _epreuveId; }
            set { _epreuveId = value; }
        }

        public int Lane
        {
            get { return _lane; }
            set { _lane = value; }
        }

        public int HeatNumber
        {
            get { return _heatNumber; }
            set { _heatNumber = value; }
        }

        public int Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public DateTime Perf
        {
            get { return _perf; }
            set { _perf = value; }
        }

    }
}
