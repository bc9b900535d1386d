namespace GalneRio.Model
{
    /// <summary>
    /// Représentation d'un résultat
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Point and Position start at 0 until scoring assigns them.
        /// </summary>
        int _point;
        int _position;
        HeatResult _heatResult;

        /// <summary>
        /// Forfeit and disqualification are separate flags; both default to false.
        /// </summary>
        bool _isForfeit;

        bool _isDisqualified;

        /// <summary>
        /// Points obtenus par le résultat
        /// </summary>
        public int Point
        {
            get { return _point; }
            set { _point = value; }
        }

        /// <summary>
        /// Position à l'arrivée
        /// </summary>
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Le résultat
        /// </summary>
        public HeatResult HeatResult
        {
            // This result may have no HeatResult until one is assigned, so readers must handle
            // null.
            get { return _heatResult; }
            set { _heatResult = value; }
        }

        public bool IsForfeit
        {
            get { return _isForfeit; }
            set { _isForfeit = value; }
        }

        public bool IsDisqualified
        {
            get { return _isDisqualified; }
            set { _isDisqualified = value; }
        }
    }
}
