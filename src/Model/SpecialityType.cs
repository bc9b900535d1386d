namespace GalneRio.Model
{
    /// <summary>
    /// Spécialité d'une compétition ou d'une épreuve. The numbers are the federation's codes
    /// (the web service sends them as ints) and are written as ints in the event file.
    /// </summary>
    public enum SpecialityType
    {
        EauPlate = 1,
        Cotier = 2
    }
}
