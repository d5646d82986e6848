/*
 * Shows the Debtor list in a grid and narrows it with a search procedure that reads six filter
 * boxes. The constructor loads the unfiltered list once. After that, each text change reruns the
 * search and replaces the grid's rows. Every query opens and closes the one shared connection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.Data;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для DebtorList.xaml
    /// </summary>
    public partial class DebtorList : Page
    {
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        private SqlDataAdapter adapter;
        private DataTable Table;
        public DebtorList()
        {
            InitializeComponent();
            VisibleDataBase();
        }
        /// <summary>
        /// Loads every Debtor row. On failure the message is shown, the connection is closed and
        /// the grid stays as it was, which is empty at construction.
        /// </summary>
        private void VisibleDataBase()
        {
            SqlCommand command = new SqlCommand("Select * From Debtor", connection);
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Table);
                Grid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// All six filter boxes are passed on every call, empty ones included. The procedure
        /// decides how empty values filter. A failure is shown and the connection closed.
        /// </summary>
        private void Display()
        {
            SqlCommand command = new SqlCommand("Exec DebtorSearch @nazv, @avtor, @fio, @number, @dateorder, @statys", connection);
            command.Parameters.AddWithValue("@nazv", Nazv.Text);
            command.Parameters.AddWithValue("@avtor", Avtor.Text);
            command.Parameters.AddWithValue("@fio", Fio.Text);
            command.Parameters.AddWithValue("@number", Number.Text);
            command.Parameters.AddWithValue("@dateorder", Dateorder.Text);
            command.Parameters.AddWithValue("@statys", Statys.Text);
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Table);
                Grid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }

        /// <summary>
        /// Runs the search again on every text change. Clearing all the boxes does not call
        /// VisibleDataBase, so the grid then shows whatever the procedure returns for empty
        /// filters.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            Display();
        }
    }
}
