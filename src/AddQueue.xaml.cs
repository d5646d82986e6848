/*
 * Puts a reader into the waiting queue for one book, whose title arrives through the constructor
 * and is kept in _name. Two combo boxes list readers by full name and by card number from
 * DataCards. Choosing in either box looks up the matching value and writes it into the other box's
 * text. Reg_Click checks QueBook for an existing entry for that reader and title before calling
 * the InsertNewQue procedure. All handlers share one SqlConnection field and open and close it
 * around each query, so each must leave it closed for the next Open to succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для AddQueue.xaml
    /// </summary>
    public partial class AddQueue : Page
    {
        /// <summary>
        /// Every handler shares this one connection, and SqlConnection.Open throws if it is already
        /// open, so each handler closes it on every exit path, including the catch blocks.
        /// </summary>
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        SqlDataAdapter adapter;
        DataTable Tab;
        public string _name;

        public AddQueue(string name)
        {
            InitializeComponent();
            _name = name;
        }
        /// <summary>
        /// Adds the selected reader to the waiting queue for this page's book, but only after
        /// checking that no queue row already links that reader to that title.
        /// </summary>
        private void Reg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SqlCommand command = new SqlCommand();
                // The selected item's text, less its first 38 characters, is split on spaces into
                // name, surname and patronymic in that order, matching the column order
                // BoxFio_Loaded joins them in; no selection or fewer than three parts throws and
                // lands in the catch below.
                string[] fio = BoxFio.SelectedItem.ToString().Remove(0, 38).Split(' ');
                
                command.Connection = connection;
                connection.Open();
                command.CommandText = "Select * From QueBook join DataBook on DataBook.IDBook = QueBook.IDBookInQue"
                    + " join DataCards on DataCards.IDCards = QueBook.IDCardInQue"
                    + " Where IDCards = (Select IDCards From DataCards Where CardName = @name And CardSurname = @surname And CardPatronymic = @patronymic) And IDBook = (Select IDBook From DataBook Where Nazvanie = @book)";
                command.Parameters.AddWithValue("@name", fio[0]);
                command.Parameters.AddWithValue("@surname", fio[1]);
                command.Parameters.AddWithValue("@patronymic", fio[2]);
                // A null title is sent as an empty string so the parameter always carries a value.
                command.Parameters.AddWithValue("@book", _name ?? "");
                SqlDataReader sqlDataReader = command.ExecuteReader();
                sqlDataReader.Read();
                // HasRows tells whether the duplicate check matched any row, whatever the
                // preceding Read returned.
                if (!sqlDataReader.HasRows)
                {
                    // Closing the connection also closes the reader still open on it; without this
                    // the insert could not run on the same connection.
                    connection.Close();
                    SqlCommand insertCommand = new SqlCommand();
                    insertCommand.Connection = connection;
                    connection.Open();
                    insertCommand.CommandText = "Exec InsertNewQue @name, @surname, @patronymic, @number, @book ";
                    insertCommand.Parameters.AddWithValue("@name", fio[0]);
                    insertCommand.Parameters.AddWithValue("@surname", fio[1]);
                    insertCommand.Parameters.AddWithValue("@patronymic", fio[2]);
                    // The card number comes from BoxNumber's selected item with the same
                    // 38-character trim, not from the box's typed text.
                    insertCommand.Parameters.AddWithValue("@number", BoxNumber.SelectedItem.ToString().Remove(0, 38));
                    insertCommand.Parameters.AddWithValue("@book", _name ?? "");
                    insertCommand.ExecuteReader();
                    connection.Close();
                    MessageBox.Show("Читатель добавлен в очередь!");
                }
                else
                {
                    connection.Close();
                    MessageBox.Show("Читатель уже находится в очереди на эту книгу!");
                }
                
            }
            catch (Exception ec)
            {
                // Any failure, such as no selection in either box, is shown as a message, and the
                // connection is closed so later handlers can open it again.
                connection.Close();
                MessageBox.Show(ec.Message);
            }
        }

        private void BoxFio_Loaded(object sender, RoutedEventArgs e)
        {
            SqlCommand com = new SqlCommand("Select CardName, CardSurname, CardPatronymic From DataCards", connection);
            adapter = new SqlDataAdapter(com);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                ComboBoxItem item;
                foreach (DataRow row in Tab.Rows)
                {
                    item = new ComboBoxItem();
                    foreach (var cell in row.ItemArray)
                        item.Content += cell.ToString() + " ";
                    // Each row's three cells are joined with single spaces and the trailing space
                    // is cut, so cells A, B, C give "A B C"; a name part that itself contains a
                    // space would shift the split in Reg_Click.
                    item.Content = item.Content.ToString().Remove(item.Content.ToString().Length - 1);
                    BoxFio.Items.Add(item);
                }
                connection.Close();
            }
            catch (Exception ec)
            {
                MessageBox.Show(ec.Message);
                connection.Close();
            }
        }

        private void BoxNumber_Loaded(object sender, RoutedEventArgs e)
        {
            SqlCommand com = new SqlCommand("SELECT CardNumber FROM DataCards", connection);
            adapter = new SqlDataAdapter(com);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                ComboBoxItem item;
                foreach (DataRow row in Tab.Rows)
                    foreach (var cell in row.ItemArray)
                    {
                        item = new ComboBoxItem();
                        item.Content = cell.ToString();
                        BoxNumber.Items.Add(item);
                    }
                connection.Close();
            }
            catch (Exception ec)
            {
                MessageBox.Show(ec.Message);
                connection.Close();
            }
        }

        private void BoxFio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Closing first keeps the Open below from throwing if the connection was left open.
            connection.Close();
            if(BoxFio.SelectedItem != null) {
                string[] fio = BoxFio.SelectedItem.ToString().Remove(0, 38).Split(' ');
                SqlCommand com = new SqlCommand("Select CardNumber From DataCards Where CardName = @name and CardSurname = @surname and CardPatronymic = @patronymic", connection);
                com.Parameters.AddWithValue("@name", fio[0]);
                com.Parameters.AddWithValue("@surname", fio[1]);
                com.Parameters.AddWithValue("@patronymic", fio[2]);
                adapter = new SqlDataAdapter(com);
                Tab = new DataTable();
                try
                {
                    connection.Open();
                    adapter.Fill(Tab);
                    foreach (DataRow row in Tab.Rows)
                        foreach (var cell in row.ItemArray)
                        {
                            // If several cards share the same full name, each row overwrites the
                            // text and the last one returned stays; with no match the text is left
                            // unchanged.
                            BoxNumber.Text = cell.ToString();
                        }
                    connection.Close();
                }
                catch (Exception ec)
                {
                    MessageBox.Show(ec.Message);
                    connection.Close();
                }
            }
        }

        private void BoxNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            connection.Close();
            if(BoxNumber.SelectedItem != null)
            {
                SqlCommand com = new SqlCommand("Select CardName, CardSurname, CardPatronymic From DataCards Where CardNumber = @number", connection);
                com.Parameters.AddWithValue("@number", BoxNumber.SelectedItem.ToString().Remove(0, 38));
                adapter = new SqlDataAdapter(com);
                Tab = new DataTable();
                try
                {
                    connection.Open();
                    adapter.Fill(Tab);
                    foreach (DataRow row in Tab.Rows)
                    {
                        string FIO = "";
                        foreach (var cell in row.ItemArray)
                        {
                            FIO += cell.ToString() + " ";
                        }
                        // Same rule as the name lookup: the last matching row's joined name is
                        // what stays in BoxFio.
                        BoxFio.Text = FIO.Remove(FIO.Length - 1);
                    }
                    connection.Close();
                }
                catch (Exception ec)
                {
                    MessageBox.Show(ec.Message);
                    connection.Close();
                }
            }
        }
    }
}
