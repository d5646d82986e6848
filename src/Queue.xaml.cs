/*
 * Shows the order queue for one book. The constructor stores the title and at once fills the grid
 * with every QueBook row joined to its book and its library card, keeping only rows whose book
 * title matches.
 */
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Data.SqlClient;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Queue.xaml
    /// </summary>
    public partial class Queue : Page
    {
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        SqlDataAdapter adapter;
        DataTable Table;

        /// <summary>
        /// Holds the book title passed to the constructor and used as the query filter.
        /// </summary>
        public string _name;

        public Queue(string name) //Конструктор страницы с заказами
        {
            _name = name;
            InitializeComponent();
            VisibleDataBase(_name);
        }

        private void VisibleDataBase(string name)
        {
            SqlCommand command = new SqlCommand("Select * From QueBook join DataBook on DataBook.IDBook = QueBook.IDBookInQue join DataCards on DataCards.IDCards = QueBook.IDCardInQue Where Nazvanie = @Nazvanie", connection);
            // A null title is sent as DBNull, so the query still runs with a SQL NULL instead of
            // failing over a parameter with no value.
            command.Parameters.AddWithValue("@Nazvanie", (object)name ?? System.DBNull.Value);
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();

            try
            {
                connection.Open();
                adapter.Fill(Table);
                // The grid binds to the table's default view, so it shows every joined column of
                // the result.
                Grid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(exp.Message);
                connection.Close();
            }
        }
    }
}
