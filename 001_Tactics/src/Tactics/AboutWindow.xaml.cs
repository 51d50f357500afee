/*
 * Shows the About window, centred on screen once its components are initialised.
 */
using System.Windows;

namespace Tactics
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
