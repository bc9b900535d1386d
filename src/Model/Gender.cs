namespace GalneRio.Model
{
    /// <summary>
    /// Genre d'un licencié ou d'une épreuve. The web service sends the names, which are also sent
    /// back with the results; the event file holds the numbers.
    /// </summary>
    public enum Gender
    {
        Homme,
        Femme,
        /// <summary>
        /// Épreuve mixte: labelled neither "Dames" nor "Messieurs".
        /// </summary>
        Mixte
    }
}
