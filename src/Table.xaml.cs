/*
 * Shows the BookOrder table in a DataGrid and lets the user filter, edit and delete its rows. The
 * constructor loads every row. Releasing the mouse over the grid copies the first three columns of
 * the selection into text boxes. Update writes those boxes back, and delete removes rows by the
 * title box. Typing in any of the four search boxes reruns a LIKE query. Every method opens and
 * closes the one shared connection around its own command. adapter and Tab are replaced on each
 * load, and the grid is pointed at the new table's view.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Table.xaml
    /// </summary>
    public partial class Table : Page
    {
        /// <summary>
        /// Shared by every method. Opening it while it is already open throws, so each path closes
        /// it again, including in the catch blocks.
        /// </summary>
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);

        public Table()
        {
            InitializeComponent();
            VisibleDataBase();
        }
        /// <summary>
        /// TURN OFF APPLICATION
        /// </summary>
        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// GO BACK
        /// </summary>
        private void LeftBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        SqlDataAdapter adapter;
        /// <summary>
        /// Holds the rows now shown in the grid; Grid.ItemsSource is this table's DefaultView.
        /// </summary>
        DataTable Tab;
        /// <summary>
        /// Visible added SQL-databese in DataGrid
        /// </summary>
        private void VisibleDataBase()
        {
            SqlCommand command = new SqlCommand("SELECT * FROM BookOrder" , connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                Grid.ItemsSource = Tab.DefaultView;
                // Closed on both the success path and the error path, so the next Open can
                // succeed.
                connection.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }

        /// <summary>
        /// Isert of data with database in texboxes when clicked on the selected row in DataGrid
        /// </summary>
        private void DisplayText()
        {
            try
            {
                if (Grid.SelectedItems != null)
                {
                    // Each selected row overwrites the boxes in turn, so with several rows
                    // selected the last one wins.
                    for (int i = 0; i < Grid.SelectedItems.Count; i++)
                    {
                        DataRowView selectedRow = Grid.SelectedItems[i] as DataRowView;
                        if (selectedRow != null)
                        {
                            DataRow row = selectedRow.Row;
                            // Columns are read by position: 0, 1 and 2 are taken as Nazvanie,
                            // Avtor and God, the same order the update matches on. A NULL cell
                            // becomes an empty string.
                            Nazvanie.Text = row[0].ToString();
                            Avtor.Text = row[1].ToString();
                            God.Text = row[2].ToString();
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
        /// Update data in SQL-database
        /// </summary>
        private void RefrashData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text boxes show the last selected row (see DisplayText), so that row alone
                // receives them.
                if (Grid.SelectedItems.Count > 0)
                {
                    DataRowView selectedRow = Grid.SelectedItems[Grid.SelectedItems.Count - 1] as DataRowView;
                    if (selectedRow != null)
                    {
                        DataRow row = selectedRow.Row;
                        // The table has no key that the page reads, so the row is matched on all
                        // three of its old values, and one statement writes the new ones.
                        SqlCommand command = new SqlCommand("UPDATE BookOrder SET Nazvanie=@nazvanie, Avtor=@avtor, God=@god WHERE Nazvanie=@oldNazvanie AND Avtor=@oldAvtor AND God=@oldGod", connection);
                        command.Parameters.AddWithValue("@nazvanie", Nazvanie.Text);
                        command.Parameters.AddWithValue("@avtor", Avtor.Text);
                        command.Parameters.AddWithValue("@god", God.Text);
                        // The DataRow still holds the values as loaded, because the text boxes are
                        // not bound to it. If no row matches, nothing changes and no error is
                        // raised. If several identical rows match, all of them are updated.
                        command.Parameters.AddWithValue("@oldNazvanie", row[0].ToString());
                        command.Parameters.AddWithValue("@oldAvtor", row[1].ToString());
                        command.Parameters.AddWithValue("@oldGod", row[2].ToString());
                        connection.Open();
                        command.ExecuteNonQuery();
                        connection.Close();
                        // Reloads every row, so the grid no longer reflects any text still in the
                        // search boxes.
                        VisibleDataBase();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
                connection.Close();
            }
        }
        /// <summary>
        /// Delete data in SQL-database
        /// </summary>
        private void DeleteData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes every row whose title equals the box's text, not only the selected row.
                SqlCommand command = new SqlCommand("DELETE FROM BookOrder WHERE Nazvanie=@name", connection);
                command.Parameters.AddWithValue("@name", Nazvanie.Text);
                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
                VisibleDataBase();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
                connection.Close();
            }
        }
        /// <summary>
        /// Clicked on the DataGrid
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reads the selection as it stands when the button is released.
            DisplayText();
        }
        private void Display()
        {
            // Each box is wrapped in % on both sides, so an empty box matches any non-NULL value.
            // A row with NULL in any of the four columns is never returned. Example: Naz "war"
            // with the other boxes empty returns the rows whose titles contain "war". Age filters
            // the God column.
            SqlCommand command = new SqlCommand("SELECT * FROM BookOrder WHERE Nazvanie like '%' + @naz + '%' and Avtor like '%' + @avt + '%' and God like '%' + @age + '%' and StatusB like '%' + @status + '%'", connection);
            command.Parameters.AddWithValue("@naz", Naz.Text);
            command.Parameters.AddWithValue("@avt", Avt.Text);
            command.Parameters.AddWithValue("@age", Age.Text);
            command.Parameters.AddWithValue("@status", Status.Text);
            // A fresh adapter and table replace the previous ones, so the grid shows only this
            // query's result.
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Tab);
                Grid.ItemsSource = Tab.DefaultView;
                connection.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }

        /// <summary>
        /// Every keystroke in any of the four boxes reruns the whole query against the database.
        /// </summary>
        private void Naz_TextChanged(object sender, TextChangedEventArgs e)
        {
            Display();
        }

        private void Avt_TextChanged(object sender, TextChangedEventArgs e)
        {
            Display();
        }

        private void Age_TextChanged(object sender, TextChangedEventArgs e)
        {
            Display();
        }
        private void Status_TextChanged(object sender, TextChangedEventArgs e)
        {
            Display();
        }
    }
}
