/*
 * Lets a librarian return a borrowed book. Two combo boxes list library cards by full name and by
 * number, and picking in either one looks up the other and fills the order grid from the
 * PersonalReturnBook procedure. A click on a grid row stores that book's title and author, and the
 * Return button sends them, with the card and today's date, to InsertNewReturnBook. All queries
 * share one connection that each handler opens and closes around its own work. Each query replaces
 * the adapter and table fields. Selected combo items are read through their ToString text with a
 * fixed prefix cut off.
 */
namespace Kursach
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Логика взаимодействия для ReturnBook.xaml
    /// </summary>
    public partial class ReturnBook : Page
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
        private DataTable Tab;

        /// <summary>
        /// Выбранное название книги.
        /// </summary>
        private string nazv;

        /// <summary>
        /// Выбранное имя автора.
        /// </summary>
        private string avtor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReturnBook"/> class.
        /// </summary>
        public ReturnBook()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Загрузка выпадающего списка с ФИО в окно.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void BoxFio_Loaded(object sender, RoutedEventArgs e)
        {
            // The column order here sets the word order of each item (name, surname, patronymic),
            // and BoxFio_SelectionChanged relies on that order when it splits the text.
            SqlCommand com = new SqlCommand("Select CardName, CardSurname, CardPatronymic From DataCards", this.connection);
            this.adapter = new SqlDataAdapter(com);
            this.Tab = new DataTable();
            try
            {
                this.connection.Open();
                this.adapter.Fill(this.Tab);
                foreach (DataRow dataRow in this.Tab.Rows)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    foreach (var cell in dataRow.ItemArray)
                    {
                        // item.Content starts as null, so the ?. call gives an empty string on the
                        // first pass; each cell is followed by a space, so cells "A", "B", "C"
                        // give "A B C ".
                        item.Content = item.Content?.ToString() + cell.ToString() + " ";
                    }

                    // Drops the trailing space left by the loop, so "A B C " becomes "A B C".
                    item.Content = item.Content.ToString().Remove(item.Content.ToString().Length - 1);

                    this.BoxFio.Items.Add(item);
                }

                this.connection.Close();
            }
            catch (Exception mes)
            {
                MessageBox.Show(mes.Message);
                this.connection.Close();
            }
        }

        /// <summary>
        /// Загрузка выпадающего списка с Номерами в окно.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void BoxNumber_Loaded(object sender, RoutedEventArgs e)
        {
            SqlCommand com = new SqlCommand("SELECT CardNumber FROM DataCards", this.connection);
            this.adapter = new SqlDataAdapter(com);
            this.Tab = new DataTable();
            try
            {
                this.connection.Open();
                this.adapter.Fill(this.Tab);
                foreach (DataRow dataRow in this.Tab.Rows)
                {
                    foreach (var cell in dataRow.ItemArray)
                    {
                        // The query returns one column, so this inner loop runs once per row and
                        // each card number becomes its own item.
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = cell.ToString();

                        this.BoxNumber.Items.Add(item);
                    }
                }

                this.connection.Close();
            }
            catch (Exception mes)
            {
                MessageBox.Show(mes.Message);
                this.connection.Close();
            }
        }

        /// <summary>
        /// Событие при выборе ФИО в выпадающем списке.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void BoxFio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Closing first means the Open below does not fail if the connection was left open by
            // an earlier step.
            this.connection.Close();
            if (this.BoxFio.SelectedItem != null)
            {
                // ToString of a ComboBoxItem returns "System.Windows.Controls.ComboBoxItem: "
                // followed by its content, and that prefix is 38 characters. So
                // "System.Windows.Controls.ComboBoxItem: A B C" becomes "A B C", which splits into
                // name, surname and patronymic in that order.
                string[] fio = this.BoxFio.SelectedItem.ToString().Remove(0, 38).Split(' ');
                SqlCommand com = new SqlCommand("Select CardNumber From DataCards Where CardName = @name and CardSurname = @surname and CardPatronymic = @patronymic", this.connection);
                com.Parameters.AddWithValue("@name", fio[0]);
                com.Parameters.AddWithValue("@surname", fio[1]);
                com.Parameters.AddWithValue("@patronymic", fio[2]);
                this.adapter = new SqlDataAdapter(com);
                this.Tab = new DataTable();
                try
                {
                    this.connection.Open();
                    this.adapter.Fill(this.Tab);
                    foreach (DataRow dataRow in this.Tab.Rows)
                    {
                        foreach (var cell in dataRow.ItemArray)
                        {
                            // If several cards share the same full name, the number from the last
                            // row read is the one shown.
                            this.BoxNumber.Text = cell.ToString();
                        }
                    }

                    this.connection.Close();
                }
                catch (Exception mes)
                {
                    MessageBox.Show(mes.Message);
                    this.connection.Close();
                }
            }

            // The grid and Return button appear even when nothing is selected; DisplayOrderBook
            // then reports the missing selection itself.
            this.OrderGrid.Visibility = Visibility.Visible;
            this.Return.Visibility = Visibility.Visible;
            this.DisplayOrderBook();
        }

        /// <summary>
        /// Событие при выборе Номера в выпадающем меню.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void BoxNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.connection.Close();

            if (this.BoxNumber.SelectedItem != null)
            {
                SqlCommand com = new SqlCommand("Select CardName, CardSurname, CardPatronymic From DataCards Where CardNumber = @number", this.connection);
                // Uses the same 38-character prefix cut as BoxFio_SelectionChanged, which leaves
                // only the card number text.
                com.Parameters.AddWithValue("@number", this.BoxNumber.SelectedItem.ToString().Remove(0, 38));
                this.adapter = new SqlDataAdapter(com);
                this.Tab = new DataTable();
                try
                {
                    this.connection.Open();
                    this.adapter.Fill(this.Tab);
                    foreach (DataRow dataRow in this.Tab.Rows)
                    {
                        var fio = string.Empty;
                        foreach (var cell in dataRow.ItemArray)
                        {
                            fio += cell.ToString() + " ";
                        }

                        // Rebuilds the "name surname patronymic" text with single spaces, in the
                        // same form BoxFio_Loaded gives its items.
                        this.BoxFio.Text = fio.Remove(fio.Length - 1);
                    }

                    this.connection.Close();
                }
                catch (Exception mes)
                {
                    MessageBox.Show(mes.Message);
                    this.connection.Close();
                }
            }

            this.OrderGrid.Visibility = Visibility.Visible;
            this.Return.Visibility = Visibility.Visible;
            this.DisplayOrderBook();
        }

        /// <summary>
        /// Вывод истории заказов пользователя.
        /// </summary>
        private void DisplayOrderBook()
        {
            SqlCommand com = new SqlCommand("Exec PersonalReturnBook @number", this.connection);
            this.adapter = new SqlDataAdapter(com);
            this.Tab = new DataTable();
            try
            {
                // This reads BoxNumber.SelectedItem, not BoxFio, even after a name was picked. The
                // parameter is added inside the try, so a null selection throws
                // NullReferenceException before the connection opens, and the first catch only has
                // to show the message.
                com.Parameters.AddWithValue("@number", this.BoxNumber.SelectedItem.ToString().Remove(0, 38));
                this.connection.Open();
                this.adapter.Fill(this.Tab);

                // Binding the table's default view lets the grid show whatever columns the
                // procedure returns.
                this.OrderGrid.ItemsSource = this.Tab.DefaultView;
                this.connection.Close();
            }
            catch (NullReferenceException)
            {
                MessageBox.Show("Выбран некорректные данные, либо не были выбраны вообще");
            }
            catch (Exception mes)
            {
                MessageBox.Show(mes.Message);
                this.connection.Close();
            }
        }

        /// <summary>
        /// При нажатии на кнопку 'Вернуть'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Return_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SqlCommand command = new SqlCommand("Exec InsertNewReturnBook @fio, @number, @nazv, @avtor, @date", this.connection);
                // Both combo boxes need a selected item; if either is null, a
                // NullReferenceException is thrown here, before Open, and is caught below.
                command.Parameters.AddWithValue("@fio", this.BoxFio.SelectedItem.ToString().Remove(0, 38));
                command.Parameters.AddWithValue("@number", this.BoxNumber.SelectedItem.ToString().Remove(0, 38));
                // If no grid row was clicked, title and author are sent as empty strings instead
                // of null.
                command.Parameters.AddWithValue("@nazv", this.nazv ?? string.Empty);
                command.Parameters.AddWithValue("@avtor", this.avtor ?? string.Empty);
                // "d" is the short date pattern of the current culture, so the date reaches the
                // procedure as text in that format.
                command.Parameters.AddWithValue("@date", DateTime.Now.ToString("d"));
                this.connection.Open();
                command.ExecuteNonQuery();
                this.connection.Close();

                MessageBox.Show("Книга успешно возвращена");
            }
            catch (NullReferenceException)
            {
                MessageBox.Show("Выбран некорректные данные, либо не были выбраны вообще");
            }
            catch (Exception mes)
            {
                MessageBox.Show(mes.Message);
                this.connection.Close();
            }

            // Runs whether or not the return succeeded, so the grid is reloaded from the database
            // after every attempt.
            this.DisplayOrderBook();
        }

        /// <summary>
        /// При нажатии мыши на какую либо строку в таблице.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void OrderGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.OrderGrid.SelectedItems != null)
                {
                    // Each selected row overwrites nazv and avtor, so with several rows selected,
                    // the values of the last one in SelectedItems are kept.
                    for (int i = 0; i < this.OrderGrid.SelectedItems.Count; i++)
                    {
                        DataRowView dataRowView = this.OrderGrid.SelectedItems[i] as DataRowView;
                        if (dataRowView != null)
                        {
                            DataRow dataRow = dataRowView.Row;

                            // Columns 1 and 2 are taken by position from the PersonalReturnBook
                            // result, so a change in that procedure's column order changes which
                            // values Return_Click sends.
                            this.nazv = dataRow[1].ToString();
                            this.avtor = dataRow[2].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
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
    }
}
