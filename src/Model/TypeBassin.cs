namespace GalneRio.Model
{
    /// <summary>
    /// Type de bassin of an event. The value is the federation's code, parsed from the web
    /// service's int and stored as it came; the program reads no particular value.
    /// </summary>
    public enum TypeBassin
    {
    }
}
