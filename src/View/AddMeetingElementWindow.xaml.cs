using System.Windows;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for AddMeetingElementWindow.xaml
    /// </summary>
    public partial class AddMeetingElementWindow : Window
    {
        public AddMeetingElementWindow()
        {
            // Holds only the XAML; all logic is in the markup.
            InitializeComponent();
        }
    }
}
