using System.Windows;

namespace Kursach
{
    public partial class App : Application
    {
    }
}
