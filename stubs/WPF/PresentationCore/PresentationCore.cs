// Stand-in for WPF's PresentationCore under Mono, which has no WPF: only what the program's logic
// touches on the paths the tests run (the wait cursor of the Excel exports). Copied beside the
// tests off Windows; on Windows the real assembly is always the one loaded.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
