/*
 * A WPF page for viewing and editing book records in SQL Server. It fills a grid from ChangesBook,
 * copies the clicked row into edit boxes, and writes those boxes back to DataBook as per-column
 * UPDATEs inside one transaction. Inserts, deletes and searches go through stored procedures.
 * Every operation shares one connection field that it opens just before use and closes on both the
 * success and the error path. After each successful write, VisibleDataBase reloads the grid.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Kursach
{
    public partial class ChangesBooks : Page
    {
        /// <summary>
        /// Shared by every method. SqlConnection.Open throws if the connection is already open, so
        /// any path that left it open would make the next operation fail; this is why each catch
        /// block also closes it.
        /// </summary>
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        /// <summary>
        /// Each load or search replaces adapter and Table, then points the grid at the new table's
        /// DefaultView.
        /// </summary>
        SqlDataAdapter adapter;
        DataTable Table;
        public ChangesBooks()
        {
            // InitializeComponent must run first so that Grid exists before VisibleDataBase binds
            // to it.
            InitializeComponent();
            VisibleDataBase();

        }
        private void VisibleDataBase()
        {
            // DisplayText reads these columns by position (0 is the ID, 1 the title, and so on up
            // to 18), so the column order of ChangesBook decides which box gets which value.
            SqlCommand command = new SqlCommand("SELECT * FROM ChangesBook", connection);
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Table);
                Grid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (Exception ex)
            {
                // If Fill throws, the ItemsSource assignment is skipped, so the grid keeps showing
                // its previous view.
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }
        private void DisplayText()
        {
            try
            {
                if (Grid.SelectedItems != null)
                {
                    // Each pass overwrites the same boxes. With nothing selected the count is 0
                    // and the boxes keep their old text.
                    for (int i = 0; i < Grid.SelectedItems.Count; i++)
                    {
                        // The as-cast gives null for any item that is not a DataRowView, and that
                        // item is skipped rather than throwing.
                        DataRowView selectedRow = Grid.SelectedItems[i] as DataRowView;
                        if (selectedRow != null)
                        {
                            DataRow row = selectedRow.Row;

                            // A row with fewer than 19 columns throws IndexOutOfRangeException
                            // partway through. The catch shows it, and the boxes before that
                            // column are already overwritten.
                            ID.Text = row[0].ToString();
                            Nazvanie.Text = row[1].ToString();
                            Avtor.Text = row[2].ToString();
                            Seria.Text = row[3].ToString();
                            Section.Text = row[4].ToString();
                            Izdatelsttvo.Text = row[5].ToString();
                            Isbn.Text = row[6].ToString();
                            Artikyl.Text = row[7].ToString();
                            Vozrast.Text = row[8].ToString();
                            God.Text = row[9].ToString();
                            Str.Text = row[10].ToString();
                            Pereplet.Text = row[11].ToString();
                            Paper.Text = row[12].ToString();
                            Format.Text = row[13].ToString();
                            Ves.Text = row[14].ToString();
                            Img.Text = row[15].ToString();
                            Abz1.Text = row[16].ToString();
                            Abz2.Text = row[17].ToString();
                            Abz3.Text = row[18].ToString();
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
        /// The boxes are refreshed on mouse-up, not on a selection-change event, so moving the
        /// selection with the keyboard leaves them as they were.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayText();
        }

        private void DeleteData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                   // The key is the ID box text, which was last set by DisplayText, not the
                   // current grid selection. It is sent as a string parameter exactly as typed.
                   SqlCommand command = new SqlCommand("Exec DeleteBookFromDataBase @id", connection);
                   command.Parameters.AddWithValue("@id", ID.Text);
                    connection.Open();
                    command.ExecuteNonQuery();
                    connection.Close();

                // The reload runs only after the delete succeeds. On failure the catch closes the
                // connection and the grid is left as it was.
                VisibleDataBase();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Messenge");
                connection.Close();
            }
        }

        private SqlCommand CreateUpdateCommand(string column, string value, string id, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand("UPDATE DataBook SET " + column + "=@value WHERE IDBook=@id", connection, transaction);
            command.Parameters.AddWithValue("@value", value);
            command.Parameters.AddWithValue("@id", id);
            return command;
        }

        private SqlCommand CreateExecCommand(string procedure, params string[] values)
        {
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            StringBuilder text = new StringBuilder("Exec " + procedure);
            for (int i = 0; i < values.Length; i++)
            {
                text.Append(i == 0 ? " " : ", ").Append("@p" + i);
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            command.CommandText = text.ToString();
            return command;
        }

        private void RefrashData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The boxes show the last selected row (see DisplayText), so that row alone
                // receives them.
                if (Grid.SelectedItems.Count > 0)
                {
                    // The key comes from cell 0 of the selected row, not the ID box, so typing in
                    // the ID box does not change which record is updated.
                    DataRowView selectedRow = Grid.SelectedItems[Grid.SelectedItems.Count - 1] as DataRowView;
                    if (selectedRow != null)
                    {
                        DataRow row = selectedRow.Row;

                        // Each field is written by its own UPDATE inside one transaction. If a
                        // statement fails, closing the connection in the catch rolls back the ones
                        // before it.
                        connection.Open();
                        SqlTransaction transaction = connection.BeginTransaction();
                        // Here each box is mapped to its DataBook column by name, such as AvtorFIO
                        // or GodIzdaniya, while DisplayText fills the boxes by position from
                        // ChangesBook. Both mappings must change together.
                        SqlCommand command = CreateUpdateCommand("Nazvanie", Nazvanie.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("AvtorFIO", Avtor.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Seria", Seria.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Section", Section.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Izdatelstvo", Izdatelsttvo.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("ISBN", Isbn.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Artikyl", Artikyl.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Vozrast", Vozrast.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("GodIzdaniya", God.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Kol_vo_str", Str.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Pereplet", Pereplet.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Paper", Paper.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Formatk", Format.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Ves", Ves.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Pathimg", Img.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Abz1", Abz1.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Abz2", Abz2.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        command = CreateUpdateCommand("Abz3", Abz3.Text, row[0].ToString(), transaction);
                        command.ExecuteNonQuery();
                        // Eighteen UPDATE statements have run by this point; none of them is
                        // visible to other connections until this commit succeeds.
                        transaction.Commit();
                        connection.Close();

                        // This reloads the grid after the row is written, which replaces the table
                        // that the grid is bound to.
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
        /// This ends the whole application, not just this page.
        /// </summary>
        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void LeftBack_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous entry in the navigation journal of the host that shows this
            // page.
            NavigationService.GoBack();
        }

        private void AddData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sixteen boxes must be non-empty; Abz2 and Abz3 may be blank, and the ID box is
                // not sent at all. A box that holds only spaces counts as filled.
                if(Nazvanie.Text != "" && 
                   Avtor.Text != "" &&
                   Seria.Text != "" &&
                   Section.Text != "" &&
                   Izdatelsttvo.Text != "" &&
                   Isbn.Text != "" &&
                   Artikyl.Text != "" &&
                   Vozrast.Text != "" &&
                   God.Text != "" &&
                   Str.Text != "" &&
                   Pereplet.Text != "" &&
                   Paper.Text != "" &&
                   Format.Text != "" &&
                   Ves.Text != "" &&
                   Img.Text != "" &&
                   Abz1.Text != "")
                {
                    // The eighteen values become @p0 to @p17 in exactly this order, which must
                    // match InsertNewBook's parameter list.
                    SqlCommand command = CreateExecCommand("InsertNewBook", Nazvanie.Text,
                                                                           Avtor.Text,
                                                                           Seria.Text,
                                                                           Section.Text,
                                                                           Izdatelsttvo.Text,
                                                                           Isbn.Text,
                                                                           Artikyl.Text,
                                                                           Vozrast.Text,
                                                                           God.Text,
                                                                           Str.Text,
                                                                           Pereplet.Text,
                                                                           Paper.Text,
                                                                           Format.Text,
                                                                           Ves.Text,
                                                                           Img.Text,
                                                                           Abz1.Text,
                                                                           Abz2.Text,
                                                                           Abz3.Text);
                    connection.Open();
                    command.ExecuteNonQuery();
                    connection.Close();
                    // The grid reloads only after a successful insert, so the new book appears
                    // only once the procedure has committed it.
                    VisibleDataBase();
                }
                else
                {
                    MessageBox.Show("Внесены не полные данные");
                }
            }
            catch (Exception ex)
            {
                // 2627: the unique title refused a second book of the same name.
                MessageBox.Show(ex is SqlException sqlEx && sqlEx.Number == 2627 ? "Книга уже есть в библиотеке" : ex.Message, "Message");
                connection.Close();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's border thickness doubles as the toggle state: 0 means the edit panel
            // shows, and any other thickness means the search panel shows. Hidden keeps each
            // panel's layout space while it is not shown.
            if(SearchButton.BorderThickness == new Thickness(0))
            {
                SearchButton.BorderThickness = new Thickness(2);
                SearchButton.BorderBrush = new SolidColorBrush(Colors.Yellow);
                DataStack.Visibility = Visibility.Hidden;
                SearchData.Visibility = Visibility.Visible;
               
            }
            else
            {
                SearchButton.BorderThickness = new Thickness(0);
                SearchButton.BorderBrush = new SolidColorBrush(Colors.Transparent);
                DataStack.Visibility = Visibility.Visible;
                SearchData.Visibility = Visibility.Hidden;
            }
        }
        private void DisplaySearch()
        {
            SqlCommand command = CreateExecCommand("ChangesBookSearch", NazvanieSearch.Text,
                                                                   AvtorSearch.Text,
                                                                   SeriaSearch.Text,
                                                                   SectionSearch.Text,
                                                                   IzdatelsttvoSearch.Text,
                                                                   IsbnSearch.Text,
                                                                   ArtikylSearch.Text,
                                                                   VozrastSearch.Text,
                                                                   GodSearch.Text,
                                                                   StrSearch.Text,
                                                                   PerepletSearch.Text,
                                                                   PaperSearch.Text,
                                                                   FormatSearch.Text,
                                                                   VesSearch.Text,
                                                                   ImgSearch.Text,
                                                                   Abz1Search.Text,
                                                                   Abz2Search.Text,
                                                                   Abz3Search.Text);
            // Building the command and adapter does not touch the database, so only the open, fill
            // and bind steps need the try.
            adapter = new SqlDataAdapter(command);
            Table = new DataTable();
            try
            {
                connection.Open();
                adapter.Fill(Table);
                Grid.ItemsSource = Table.DefaultView;
                connection.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                connection.Close();
            }
        }

        /// <summary>
        /// Each firing runs a full database search, so the grid follows the search boxes as they
        /// are typed in.
        /// </summary>
        private void TextChanged(object sender, RoutedEventArgs e)
        {
            DisplaySearch();
        }
    }
}
