using System.Windows;

namespace GalneRio
{
    /// <summary>
    /// The program's start: it opens the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
