/*
 * Builds a page for placing a book order. On load, each combo box is filled from the database:
 * titles and authors from DataBook, reader names and card numbers from DataCards. Choosing a value
 * in one box fills its partner: title to author and copies left, author to title, reader name to
 * card number, and card number to reader name. The add button passes the four chosen values and
 * today's date to the OrderNewBook stored procedure with status "Открыт". All handlers share one
 * SqlConnection and reuse the adapter and table fields, opening and closing the connection around
 * each query.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SqlClient;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для OrderBooks.xaml
    /// </summary>
    public partial class OrderBooks : Page
    {
        /// <summary>
        /// One connection is shared by every handler. Each opens it just before a query and closes
        /// it right after, and the selection handlers close it first in case an earlier call left
        /// it open.
        /// </summary>
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        /// <summary>
        /// The adapter and table are rebuilt by each query and hold only the latest result. No
        /// handler reads them after it returns.
        /// </summary>
        SqlDataAdapter adapter;
        DataTable Tab;
        public OrderBooks()
        {
            InitializeComponent();
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            //Закрытие приложения.
            Application.Current.Shutdown();
        }

        private void Reg_Click(object sender, RoutedEventArgs e) //Событие добавления заказа
        {
            // Amount holds the copy count as "[n]", so trimming the brackets turns "[3]" into 3.
            // Zero means no copies are left, and the order is refused.
            if (System.Convert.ToInt32(Amount.Text.Trim('[', ']')) != 0)
            {
                try
                {
                    try
                    {
                        SqlCommand command = new SqlCommand("Exec OrderNewBook @Nazvanie, @Avtor, @Fio, @Number, @Date, 'Открыт'", connection);
                        // ComboBoxItem.ToString() returns "System.Windows.Controls.ComboBoxItem: "
                        // followed by the content, a 38-character prefix, so Remove(0, 38) leaves
                        // only the shown value. If a box has no selection, SelectedItem is null
                        // and this throws NullReferenceException, caught by the outer handler.
                        command.Parameters.AddWithValue("@Nazvanie", BoxItem.SelectedItem.ToString().Remove(0, 38));
                        command.Parameters.AddWithValue("@Avtor", BoxAvtor.SelectedItem.ToString().Remove(0, 38));
                        command.Parameters.AddWithValue("@Fio", BoxFio.SelectedItem.ToString().Remove(0, 38));
                        command.Parameters.AddWithValue("@Number", BoxNumber.SelectedItem.ToString().Remove(0, 38));
                        // The date is passed as text in the current culture's short date format
                        // ("d").
                        command.Parameters.AddWithValue("@Date", System.DateTime.Now.ToString("d"));
                        connection.Open();
                        command.ExecuteNonQuery();
                        MessageBox.Show("Книга добавлена в список заказов!");
                        // After a successful order the amount label is hidden and the boxes show
                        // their placeholder texts again.
                        Amount.Visibility = Visibility.Hidden;
                        BoxItem.Text = "Название книги";
                        BoxAvtor.Text = "Автор";
                        BoxFio.Text = "ФИО читателя";
                        BoxNumber.Text = "Номер билета";
                        connection.Close();
                    }
                    catch (SqlException ex)
                    {
                        connection.Close();
                        // OrderNewBook's own message says when the book is already ordered.
                        MessageBox.Show(ex.Message);
                    }
                }
                catch (System.NullReferenceException)
                {
                    // Reached when a box has no selected item. The parameters are built before
                    // Open, so the connection is still closed here.
                    MessageBox.Show("Введены некорректные данные, либо не были введены вообще");
                }
                catch (System.Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    connection.Close();
                }
            }
            else
            {
                MessageBox.Show("Копии книги кончились");
            }
        }

        private void BoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            SqlCommand command = new SqlCommand("SELECT Nazvanie FROM DataBook", connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                // Each row holds one column, so each title becomes one ComboBoxItem, and a title
                // stored in several rows appears several times.
                foreach (DataRow row in Tab.Rows)
                {
                    foreach (var cell in row.ItemArray)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = cell.ToString();
                        BoxItem.Items.Add(item);
                    }
                }
                connection.Close();
            }
            catch(System.Exception exp)
            {
                MessageBox.Show(exp.Message);
                connection.Close();
            }
        }

        private void BoxNumber_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the card-number box the same way, one item per card number.
            SqlCommand command = new SqlCommand("SELECT CardNumber FROM DataCards", connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                foreach (DataRow row in Tab.Rows)
                {
                    foreach (var cell in row.ItemArray)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = cell.ToString();
                        BoxNumber.Items.Add(item);
                    }
                }
                connection.Close();
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(exp.Message);
                connection.Close();
            }
        }

        private void BoxAvtor_Loaded(object sender, RoutedEventArgs e)
        {
            // Authors are listed once per book row, so an author of several books appears several
            // times.
            SqlCommand command = new SqlCommand("Select AvtorFIO From DataBook", connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                foreach (DataRow row in Tab.Rows)
                {
                    foreach (var cell in row.ItemArray)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = cell.ToString();
                        BoxAvtor.Items.Add(item);
                    }
                }
                connection.Close();
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(exp.Message);
                connection.Close();
            }
        }

        private void BoxItem_SelectionChanged(object sender, SelectionChangedEventArgs e) //Автоматическое заполнение ячеек автора и количества книг в наличии
        {
            // Closing first ensures the shared connection is not still open from an earlier
            // handler. Open on an open connection throws, while Close on a closed one does
            // nothing.
            connection.Close();
            if (BoxItem.SelectedItem != null)
            {
                // Fills the author box from the chosen title. If several rows share the title, the
                // last row's author stays.
                SqlCommand command = new SqlCommand("Select AvtorFIO From DataBook Where Nazvanie = @Nazvanie", connection);
                command.Parameters.AddWithValue("@Nazvanie", BoxItem.SelectedItem.ToString().Remove(0, 38));
                adapter = new SqlDataAdapter(command);
                Tab = new DataTable();
                try
                {
                    connection.Open();
                    adapter.Fill(Tab);
                    foreach (DataRow row in Tab.Rows)
                    {
                        foreach (var cell in row.ItemArray)
                        {
                            BoxAvtor.Text = cell.ToString();
                        }
                    }
                    connection.Close();
                }
                catch (System.Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    connection.Close();
                }

                // The amount label is made visible before the count query runs, so it stays
                // visible even if that lookup fails.
                Amount.Visibility = Visibility.Visible;
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.Connection = connection;
                try
                {
                    connection.Open();
                    sqlCommand.CommandText = "Select Amount From DataBook Where Nazvanie = @Nazvanie";
                    sqlCommand.Parameters.AddWithValue("@Nazvanie", BoxItem.SelectedItem.ToString().Remove(0, 38));
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    // Only the first row is read; if no book matches, reader["Amount"] throws and
                    // the message box shows the error. The reader is released when the connection
                    // closes.
                    reader.Read();
                    // The count is wrapped in brackets, so 3 becomes "[3]", the form Reg_Click
                    // trims.
                    Amount.Text = "[" + reader["Amount"].ToString() + "]";
                    connection.Close();
                }
                catch (System.Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    connection.Close();
                }
            }
        }

        private void BoxFio_SelectionChanged(object sender, SelectionChangedEventArgs e) //Автоматическое заполнение ячейки номера читательского билета
        {
            connection.Close();
            if (BoxFio.SelectedItem != null)
            {
                // After the prefix is cut, the text is "name surname patronymic" as built by
                // BoxFio_Loaded. Splitting "A B C" gives parts[0]="A", parts[1]="B" and
                // parts[2]="C".
                var parts = BoxFio.SelectedItem.ToString().Remove(0, 38).Split(' ');
                SqlCommand command = new SqlCommand("Select CardNumber From DataCards Where CardName = @CardName and CardSurname = @CardSurname and CardPatronymic = @CardPatronymic", connection);
                command.Parameters.AddWithValue("@CardName", parts[0]);
                command.Parameters.AddWithValue("@CardSurname", parts[1]);
                command.Parameters.AddWithValue("@CardPatronymic", parts[2]);
                adapter = new SqlDataAdapter(command);
                Tab = new DataTable();
                try
                {
                    connection.Open();
                    adapter.Fill(Tab);
                    foreach (DataRow row in Tab.Rows)
                    {
                        foreach (var cell in row.ItemArray)
                        {
                            // If several readers share the full name, the last matching card
                            // number stays in the box.
                            BoxNumber.Text = cell.ToString();
                        }
                    }
                    connection.Close();
                }
                catch (System.Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    connection.Close();
                }
            }
        }

        private void BoxNumber_SelectionChanged(object sender, SelectionChangedEventArgs e) //Автоматическое заполнение ячейки ФИО
        {
            connection.Close();
            if (BoxNumber.SelectedItem != null)
            {
                // The columns come in the same name, surname, patronymic order used by
                // BoxFio_Loaded, so the built text matches that box's items.
                SqlCommand command = new SqlCommand("Select CardName, CardSurname, CardPatronymic From DataCards Where CardNumber = @CardNumber", connection);
                command.Parameters.AddWithValue("@CardNumber", BoxNumber.SelectedItem.ToString().Remove(0, 38));
                adapter = new SqlDataAdapter(command);
                Tab = new DataTable();
                try
                {
                    connection.Open();
                    adapter.Fill(Tab);
                    foreach (DataRow row in Tab.Rows)
                    {
                        string fio = "";
                        foreach (var cell in row.ItemArray)
                        {
                            fio += cell.ToString() + " ";
                        }
                        // Drops the space added after the last cell, so "A B C " becomes "A B C".
                        BoxFio.Text = fio.Remove(fio.Length - 1);
                    }
                    connection.Close();
                }
                catch (System.Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    connection.Close();
                }
            }
        }

        private void BoxAvtor_SelectionChanged(object sender, SelectionChangedEventArgs e) //Автоматическое заполнение ячейки названия книги
        {
            connection.Close();
            if (BoxAvtor.SelectedItem != null)
            {
                // For an author with several books, the last title returned is the one left in the
                // box.
                SqlCommand command = new SqlCommand("Select Nazvanie From DataBook Where AvtorFIO = @AvtorFIO", connection);
                command.Parameters.AddWithValue("@AvtorFIO", BoxAvtor.SelectedItem.ToString().Remove(0, 38));
                adapter = new SqlDataAdapter(command);
                Tab = new DataTable();
                try
                {
                    connection.Open();
                    adapter.Fill(Tab);
                    foreach (DataRow row in Tab.Rows)
                    {
                        foreach (var cell in row.ItemArray)
                        {
                            BoxItem.Text = cell.ToString();
                        }
                    }
                    connection.Close();
                }
                catch (System.Exception exp)
                {
                    MessageBox.Show(exp.Message);
                    connection.Close();
                }
            }
        }

        private void BoxFio_Loaded(object sender, RoutedEventArgs e)
        {
            SqlCommand command = new SqlCommand("Select CardName, CardSurname, CardPatronymic From DataCards", connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                foreach (DataRow row in Tab.Rows)
                {
                    // Makes one item per reader by concatenating the three name columns with a
                    // space after each. Content starts as null, and null plus a string gives just
                    // the string.
                    ComboBoxItem item = new ComboBoxItem();
                    foreach (var cell in row.ItemArray)
                    {
                        item.Content += cell.ToString() + " ";
                    }
                    // Strips the final space so "A B C " is stored as "A B C", the form
                    // BoxFio_SelectionChanged splits.
                    item.Content = item.Content.ToString().Remove(item.Content.ToString().Length - 1);
                    BoxFio.Items.Add(item);
                }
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
