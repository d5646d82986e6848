namespace Kursach
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для Start.xaml
    /// </summary>
    public partial class Start : Page
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Start"/> class.
        /// </summary>
        public Start()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// При нажатии на кнопку 'Войти'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // A new Login page is created on every click, so nothing from an earlier visit carries
            // over.
            this.NavigationService.Navigate(new Login());
        }

        /// <summary>
        /// При нажатии на кнопку 'Зарегистрироваться'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Registration_Click(object sender, RoutedEventArgs e)
        {
            // A new Registration page is likewise created each time, starting empty.
            this.NavigationService.Navigate(new Registration());
        }

        /// <summary>
        /// При нажатии на кнопку 'Выйти из приложения'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            // This ends the whole application, not only this page.
            Application.Current.Shutdown();
        }
    }
}
