/*
 * Loads one book's record from DataBook by its title, fills the page's fields and colours the
 * stock count, then places two child pages into frames. The constructor does all database work on
 * the page's own connection and closes it in finally. Any error, including a missing row or a bad
 * image path, is shown in a message box and leaves the rest of the fields as they were. The title
 * is kept in _name so that fr and fr1 can each be given it when they load.
 */
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Kursach.Books
{
    /// <summary>
    /// Логика взаимодействия для Book.xaml
    /// </summary>
    public partial class Book : Page
    {
        /// <summary>
        /// Set once in the constructor and read again only by the two Loaded handlers.
        /// </summary>
        public string _name;
        
        /// <summary>
        /// One connection per page instance; it is opened and closed only within the constructor.
        /// </summary>
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);

        public Book(string name)
        {
            _name = name;
            try
            {
                // InitializeComponent runs inside the try, so a failure while loading the XAML is
                // also caught and shown.
                InitializeComponent();
                SqlCommand command = new SqlCommand();
                command.Connection = connection;
                connection.Open();
                command.CommandText = "Select * From DataBook Where Nazvanie=@name";
                // The title is passed as a parameter and never pasted into the SQL text.
                command.Parameters.AddWithValue("@name", name);
                SqlDataReader reader = command.ExecuteReader();
                // The result of Read is ignored; if no row has this title, the next field access
                // throws, and the catch shows the error over whatever was filled so far.
                reader.Read();

                // Pathimg must hold an absolute URI; a relative path makes the Uri constructor
                // throw, which skips every field below and shows the error.
                ImageBook.Source = new BitmapImage(new System.Uri(System.Convert.ToString(reader["Pathimg"])));
                TitleBook.Content = System.Convert.ToString(reader["Nazvanie"]);
                Avtor.Text = System.Convert.ToString(reader["AvtorFIO"]);
                Seria.Text = System.Convert.ToString(reader["Seria"]);
                Section.Text = System.Convert.ToString(reader["Section"]);
                Izdatel.Text = System.Convert.ToString(reader["Izdatelstvo"]);
                Isbn.Text = System.Convert.ToString(reader["ISBN"]);
                Artikyl.Text = System.Convert.ToString(reader["Artikyl"]);
                Age.Text = System.Convert.ToString(reader["Vozrast"]);
                Year.Text = System.Convert.ToString(reader["GodIzdaniya"]);
                Pages.Text = System.Convert.ToString(reader["Kol_vo_str"]);
                Pereplet.Text = System.Convert.ToString(reader["Pereplet"]);
                Format.Text = System.Convert.ToString(reader["Formatk"]);
                Weight.Text = System.Convert.ToString(reader["Ves"]);
                Abz1.Text = System.Convert.ToString(reader["Abz1"]);
                Abz2.Text = System.Convert.ToString(reader["Abz2"]);
                Abz3.Text = System.Convert.ToString(reader["Abz3"]);
                // Amount must parse as an integer; otherwise ToInt32 throws and the catch shows
                // the error. Thresholds: 7 gets the first brush, 30 the second, 80 the third.
                Amount.Text = System.Convert.ToString(reader["Amount"]);
                if (System.Convert.ToInt32(Amount.Text) <= 10)
                {
                    Amount.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CD5C5C"));
                }
                else if(System.Convert.ToInt32(Amount.Text) > 10 && System.Convert.ToInt32(Amount.Text) <= 50)
                {
                    Amount.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F0E68C"));
                }
                else
                {
                    Amount.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ADFF2F"));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs on success and on error alike, so the connection is closed by the time the
                // constructor returns.
                connection.Close();
            }
        }
        private void LeftBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        private void fr_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds a new AddQueue page with the same title each time the frame raises Loaded.
            fr.NavigationService.Navigate(new AddQueue(_name));
        }

        private void Expander_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Gives fr1 a new Queue page for this title when the expander loads.
            fr1.NavigationService.Navigate(new Queue(_name));
        }
    }
}
