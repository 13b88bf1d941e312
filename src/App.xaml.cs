using System.Windows;

namespace WP_Auto_Links
{
    public partial class App : Application
    {
    }
}
