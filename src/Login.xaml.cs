using System.Windows;
using System.Windows.Controls;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Login.xaml
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Only sets up the XAML content.
        /// </summary>
        public Login()
        {
            InitializeComponent();
        }
    }
}
