using System.Windows;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Opens the Home page inside the frame as the window's first content.
            Log.NavigationService.Navigate(new Home());
        }
    }
}
