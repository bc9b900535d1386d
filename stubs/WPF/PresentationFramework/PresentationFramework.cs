// Stand-in for WPF's PresentationFramework under Mono, which has no WPF: only what the program's
// logic touches on the paths the tests run (the web-service import's error message, written to the
// console). Copied beside the tests off Windows; on Windows the real assembly is always the one loaded.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
