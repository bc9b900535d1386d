namespace GalneRio.View
{
    /// <summary>
    /// One line of a club ranking sheet.
    /// </summary>
    public class ResultByClubData
    {
        public int Position { get; set; }

        /// <summary>
        /// Club name.
        /// </summary>
        public string Club { get; set; }

        public int Point { get; set; }
    }
}
