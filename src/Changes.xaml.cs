/*
 * A menu page: one button navigates to ChangesBooks, another to ChangesLibCards, and a third shuts
 * the application down; the page holds no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Data.SqlClient;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Changes.xaml
    /// </summary>
    public partial class Changes : Page
    {
        

        public Changes()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new ChangesBooks());
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new ChangesLibCards());
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            // Exits the whole application rather than navigating back.
            Application.Current.Shutdown();
        }
    }
}
