using System.Windows;

namespace Europe25d
{
    public partial class App : Application
    {
    }
}
