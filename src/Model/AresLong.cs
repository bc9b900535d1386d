/*
 * Holds one open-water distance entry: an identifier, a numeric value, a label and a relay count.
 * Every property is a plain get/set over its field, with no checks.
 */
namespace GalneRio.Model
{
    /// <summary>
    /// Utilisé pour les courses de type "Nage en eau libre"
    /// </summary>
   public class AresLong
    {
        int _idLong;
        int _longValue = 0;
        string _longLabel = "";
        /// <summary>
        /// The relay count starts at 1, while the value starts at 0 and the label at empty text.
        /// </summary>
        int _longRelais = 1;

        public int IdLong
        {
            get { return _idLong; }
            set { _idLong = value; }
        }

        public string LongLabel
        {
            get { return _longLabel; }
            set { _longLabel = value; }
        }

        public int LongValue
        {
            get { return _longValue; }
            set { _longValue = value; }
        }

        public int LongRelais
        {
            get { return _longRelais; }
            set { _longRelais = value; }
        }
    }
}
