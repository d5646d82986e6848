/*
 * Lets a user pick a card from the ChangesCard list, edit or delete it, view that card's orders
 * and filter the list by name and number. One shared connection is opened and closed around each
 * query. The adapter and Table fields are rebuilt on every load, so they hold only the latest
 * result. A grid click copies the row into the edit boxes, which the update, delete and order
 * actions then read. After an update or delete the full list is reloaded, which drops any search
 * filter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media;

namespace Kursach
{
    public partial class ChangesLibCards : Page
    {
        /// <summary>
        /// Each query method opens this connection just before its command and closes it
        /// afterwards, also in its catch block, so a failed command leaves it closed for the next
        /// call.
        /// </summary>
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        private SqlDataAdapter adapter;
        /// <summary>
        /// A fresh table replaces this one on each load. A grid that is already bound keeps showing
        /// the view of the table it was given.
        /// </summary>
        private DataTable Table;
        public ChangesLibCards()
        {
            InitializeComponent();
            VisibleDataBase();
        }
        /// <summary>
        /// Replaces whatever list or search result the main grid showed with every ChangesCard row.
        /// On failure the message is shown and the grid keeps its previous source.
        /// </summary>
        private void VisibleDataBase()
        {
            SqlCommand command = new SqlCommand("SELECT * FROM ChangesCard", connection);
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
        /// Fills the boxes by column position: 0 goes to ID, 1 to Name, 2 to SurName, 3 to
        /// Patronumic and 4 to Number, so it relies on the column order ChangesCard returns. With
        /// several rows selected, each pass overwrites the boxes and the last one stays.
        /// </summary>
        private void DisplayText()
        {
            try
            {
                if (Grid.SelectedItems != null)
                {
                    for (int i = 0; i < Grid.SelectedItems.Count; i++)
                    {
                        System.Data.DataRowView selectedRow = Grid.SelectedItems[i] as System.Data.DataRowView;
                        if (selectedRow != null)
                        {
                            System.Data.DataRow row = selectedRow.Row;
                            Name.Text = row[1].ToString();
                            SurName.Text = row[2].ToString();
                            Patronumic.Text = row[3].ToString();
                            Number.Text = row[4].ToString();
                            ID.Text = row[0].ToString();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
            }
        }

        /// <summary>
        /// The last selected row, the one DisplayText shows in the boxes, receives them in one
        /// statement on its ID, and the grid is then reloaded from the database.
        /// </summary>
        private void RefrashData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Grid.SelectedItems.Count > 0)
                {
                    System.Data.DataRowView selectedRow = Grid.SelectedItems[Grid.SelectedItems.Count - 1] as System.Data.DataRowView;
                    if (selectedRow != null)
                    {
                        System.Data.DataRow row = selectedRow.Row;
                        // The new values come from the edit boxes and only the key comes from the
                        // row, so whatever the user typed is what gets written.
                        SqlCommand command = new SqlCommand("UPDATE DataCards SET CardName=@name, CardSurname=@surname, CardPatronymic=@patronymic, CardNumber=@number WHERE IDCards=@id", connection);
                        command.Parameters.AddWithValue("@name", Name.Text);
                        command.Parameters.AddWithValue("@surname", SurName.Text);
                        command.Parameters.AddWithValue("@patronymic", Patronumic.Text);
                        command.Parameters.AddWithValue("@number", Number.Text);
                        command.Parameters.AddWithValue("@id", row[0].ToString());
                        connection.Open();
                        command.ExecuteNonQuery();
                        connection.Close();
                        // The reload shows the stored result and discards any search filter in
                        // effect.
                        VisibleDataBase();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
                connection.Close();
            }
        }

        /// <summary>
        /// Takes the key from the ID box, which DisplayText fills on a grid click. If the box is
        /// empty, an empty string is passed to the procedure.
        /// </summary>
        private void DeleteData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SqlCommand command = new SqlCommand("Exec DeleteCardFromDataBase @id", connection);
                command.Parameters.AddWithValue("@id", ID.Text);
                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
                VisibleDataBase();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
                connection.Close();
            }
        }

        /// <summary>
        /// The boxes follow the grid only through this handler, that is, on a mouse release over
        /// it.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayText();
        }

        /// <summary>
        /// Ends the whole application, not just this page.
        /// </summary>
        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void LeftBack_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// Does nothing while the ID box is empty. Opening the panel raises the main grid's bottom
        /// margin from 10 to 275 to make room for the order grid and then loads the orders. Closing
        /// it restores the margin. Orders are fetched only when the panel opens, so picking another
        /// card leaves the old list in place until the panel is reopened.
        /// </summary>
        private void ListOrderBook_Click(object sender, RoutedEventArgs e)
        {
            if (ID.Text != "")
            {
                if (OrderGrid.Visibility == System.Windows.Visibility.Hidden)
                {
                    Grid.Margin = new System.Windows.Thickness(5, 15, 207, 275);
                    OrderGrid.Visibility = System.Windows.Visibility.Visible;
                    DisplayOrderGrid();
                }
                else
                {
                    Grid.Margin = new System.Windows.Thickness(5, 15, 207, 10);
                    OrderGrid.Visibility = System.Windows.Visibility.Hidden;
                }
            }


        }
        private void DisplayOrderGrid()
        {
            // Binds the result to the order grid only and leaves the main grid as it is.
            SqlCommand command = new SqlCommand("Exec PersonlOrderBook @id", connection);
            command.Parameters.AddWithValue("@id", ID.Text);
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Table);
                OrderGrid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // The border thickness stands in for the toggle state. Zero means the normal panel is
            // showing, so the click switches to the search panel and draws a yellow border. Any
            // other thickness switches back.
            if (SearchButton.BorderThickness == new System.Windows.Thickness(0))
            {
                SearchButton.BorderThickness = new System.Windows.Thickness(2);
                SearchButton.BorderBrush = new SolidColorBrush(Colors.Yellow);
                Stack.Visibility = System.Windows.Visibility.Hidden;
                StackSearch.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SearchButton.BorderThickness = new System.Windows.Thickness(0);
                SearchButton.BorderBrush = new SolidColorBrush(Colors.Transparent);
                Stack.Visibility = System.Windows.Visibility.Visible;
                StackSearch.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each call runs the whole search query against the database again.
        /// </summary>
        private void TextChanged(object sender, RoutedEventArgs e)
        {
            DisplaySearch();
        }

        /// <summary>
        /// All four fields are passed every time, empty ones included, and the procedure decides
        /// how empty values filter. A database error is shown and the connection closed.
        /// </summary>
        private void DisplaySearch()
        {
            SqlCommand command = new SqlCommand("Exec ChangesCardSearch @name, @surname, @patronymic, @number", connection);
            command.Parameters.AddWithValue("@name", NameSearch.Text);
            command.Parameters.AddWithValue("@surname", SurNameSearch.Text);
            command.Parameters.AddWithValue("@patronymic", PatronumicSearch.Text);
            command.Parameters.AddWithValue("@number", NumberSearch.Text);
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Table);
                // Closing the search panel does not reload the grid, so the filtered rows stay
                // until the next reload.
                Grid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }
    }
}
