using System.Windows;

namespace Europe25D
{
    public partial class App : Application
    {
    }
}
