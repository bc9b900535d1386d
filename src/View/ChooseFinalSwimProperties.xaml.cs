/*
 * Code-behind for a plain dialog whose constructor only loads its XAML.
 */
using GalneRio.Model;
using System.Windows;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for ChooseFinalSwimProperties.xaml
    /// </summary>
    public partial class ChooseFinalSwimProperties : Window
    {
        public ChooseFinalSwimProperties()
        {
            InitializeComponent();
        }
    }
}
