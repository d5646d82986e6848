namespace Kursach
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Kursach.Books;

    /// <summary>
    /// Логика взаимодействия для Search.xaml
    /// </summary>
    public partial class Search : Page
    {
        /// <summary>
        /// Определение подключения к базе при запуске.
        /// </summary>
        private SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);

        /// <summary>
        /// Определение адаптера.
        /// </summary>
        private SqlDataAdapter adapter;

        /// <summary>
        /// Определение таблице для принятия запроса с помощью адаптера.
        /// </summary>
        private DataTable Table;

        /// <summary>
        /// Initializes a new instance of the <see cref="Search"/> class.
        /// </summary>
        public Search()
        {
            this.InitializeComponent();
            // The data is loaded in the constructor, so a failing connection shows its message
            // before the page is displayed.
            this.VisibleDataBase();
        }

        /// <summary>
        /// Показать базу данных при загрузке страницы.
        /// </summary>
        private void VisibleDataBase()
        {
            SqlCommand command = new SqlCommand("SELECT * FROM ChangesBook", this.connection);
            this.adapter = new SqlDataAdapter(command);
            this.Table = new DataTable();
            try
            {
                this.connection.Open();
                this.adapter.Fill(this.Table);
                this.Grid.ItemsSource = this.Table.DefaultView;
                this.connection.Close();
            }
            catch (Exception mes)
            {
                MessageBox.Show(mes.Message);
                this.connection.Close();
            }
        }

        /// <summary>
        /// При нажатии на кнопку 'Выйти из приложения'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Метод для отображения данных.
        /// </summary>
        private void Display()
        {
            // This runs on every keystroke. All three fields are always sent, empty ones as empty
            // strings, and god is passed as text rather than a number.
            SqlCommand command = new SqlCommand("Exec SearchInSearch @nazvanie, @avtor, @god", this.connection);
            command.Parameters.AddWithValue("@nazvanie", this.Nazvanie.Text);
            command.Parameters.AddWithValue("@avtor", this.Avtor.Text);
            command.Parameters.AddWithValue("@god", this.God.Text);
            this.adapter = new SqlDataAdapter(command);
            this.Table = new DataTable();
            try
            {
                this.connection.Open();
                this.adapter.Fill(this.Table);
                this.Grid.ItemsSource = this.Table.DefaultView;
                this.connection.Close();
            }
            catch (Exception mes)
            {
                MessageBox.Show(mes.Message);
                this.connection.Close();
            }
        }

        /// <summary>
        /// При изменении текста в поиске.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Display();
        }

        /// <summary>
        /// Событие при двойном нажатии во вкладку товаров.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.Grid.SelectedItems != null)
                {
                    for (int i = 0; i < this.Grid.SelectedItems.Count; i++)
                    {
                        DataRowView dataRowView = this.Grid.SelectedItems[i] as DataRowView;
                        if (dataRowView != null)
                        {
                            DataRow dataRow = dataRowView.Row;

                            // Column 1 of the clicked row is passed to Book. With several rows
                            // selected, this navigates once per row, and the last navigation is
                            // the one that stays.
                            this.NavigationService.Navigate(new Book(dataRow[1].ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
            }
        }
    }
}
