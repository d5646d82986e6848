/*
 * A page with no data logic, whose only handler ends the whole application instead of leaving the
 * page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Help.xaml
    /// </summary>
    public partial class Help : Page
    {
        public Help()
        {
            InitializeComponent();
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
