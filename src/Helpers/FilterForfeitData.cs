/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace GalneRio.Helpers
{
    internal class FilterForfeitData
    {
        public FilterForfeitData()
        {
        }
    }
}
