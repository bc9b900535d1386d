namespace GalneRio.Model
{
    /// <summary>
    /// Type of a round. Round.ToXmi writes the name, so the names are part of the event file.
    /// </summary>
    public enum RoundType
    {
        Series,
        Finales
    }
}
