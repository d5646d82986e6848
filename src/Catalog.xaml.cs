/*
 * Builds the book catalog: it reads title, image path and author of every DataBook row and adds,
 * for each, an image button and two labels to the Stack panel, alternating left and right columns.
 * Clicking a tile navigates to a Books.Book page for that title. After the tiles are built,
 * whether or not loading succeeded, the constructor runs the UpdateOrderStatys stored procedure on
 * the same connection. The connection is opened and closed around each step, so both must close it
 * on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;


namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Catalog.xaml
    /// </summary>
    public partial class Catalog : Page
    {
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
        SqlDataAdapter adapter;
        DataTable Tab;

        public Catalog()
        {
            InitializeComponent();

            
            // If the resource is not a Style, the as cast yields null and the buttons keep their
            // default look.
            Style style = this.FindResource("ImageButtonStyle") as Style;
            SqlCommand command = new SqlCommand("SELECT Nazvanie, Pathimg, AvtorFIO FROM DataBook", connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            // Even rows go in the left column, odd rows in the right.
            int rowIndex = 0;
            // cellNumber counts the cells of a row from 1, in the SELECT order: 1 title, 2 image
            // path, 3 author.
            int cellNumber = 0;
            try
            {
                connection.Open();
                adapter.Fill(Tab);

                // Tiles are built inside the try, so a failure on one row, such as an image path
                // that is not a valid absolute URI, stops the loop but leaves the tiles already
                // added on the page.
                foreach (DataRow row in Tab.Rows)
                {
                    
                    ImageBrush image = new ImageBrush();
                    Button button = new Button();
                    Label titleLabel = new Label(),
                        authorLabel = new Label();
                    button.Height = 300;
                    button.Style = style;
                    foreach (var cell in row.ItemArray)
                    {
                        cellNumber++;
                        // The right-hand entries use negative top margins (-430, -90, -35) to pull
                        // them up beside the previous left entry, so the order in which children
                        // are added must stay button, titleLabel, authorLabel.
                        if (rowIndex % 2 == 0)
                        {
                            if (cellNumber == 1)
                            {
                                button.Margin = new Thickness(60, 40, 460, 0);
                                // The lambda captures the loop's cell, which C# makes a fresh
                                // variable each iteration, so each button navigates with its own
                                // row's title rather than the last value read.
                                button.Click += (o, e) =>
                                 {
                                     NavigationService.Navigate(new Books.Book(cell.ToString()));
                                 };                                
                                titleLabel.Content = cell.ToString();
                                titleLabel.Margin = new Thickness(15, 0, 400, 0);
                                titleLabel.VerticalContentAlignment = VerticalAlignment.Center;
                                titleLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                                titleLabel.FontSize = 20;
                                titleLabel.FontWeight = FontWeights.Light;
                                titleLabel.FontFamily = new FontFamily("Arial");
                                titleLabel.Height = 40;
                            }
                            else if(cellNumber == 2)
                            {
                                // new Uri(string) needs an absolute path or URI here; a relative
                                // one throws UriFormatException, which the catch below reports.
                                image.ImageSource = new BitmapImage(new Uri(cell.ToString()));
                                button.Background = image;
                            }
                            else
                            {
                                // Any cell after the second is treated as the author; the SELECT
                                // returns three columns, so only AvtorFIO reaches this branch.
                                authorLabel.Content = cell.ToString();
                                authorLabel.Margin = new Thickness(15, -10, 400, 0);
                                authorLabel.VerticalContentAlignment = VerticalAlignment.Center;
                                authorLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                                authorLabel.FontSize = 20;
                                authorLabel.FontWeight = FontWeights.Thin;
                                authorLabel.FontFamily = new FontFamily("Arial");
                                authorLabel.Height = 35;
                                authorLabel.Foreground = new SolidColorBrush(Colors.White);
                            }
                        }
                        else
                        {
                            if (cellNumber == 1)
                            {
                                // Odd rows mirror the left-column margins, 460 on the left and 60
                                // on the right instead of 60 and 460, so rowIndex 0, 2, 4 sit left
                                // and 1, 3, 5 sit right.
                                button.Margin = new Thickness(460, -430, 60, 0);
                                button.Click += (o, e) =>
                                {
                                    NavigationService.Navigate(new Books.Book(cell.ToString()));
                                };
                                titleLabel.Content = cell.ToString();
                                titleLabel.Margin = new Thickness(400, -90, 15, 0);
                                titleLabel.VerticalContentAlignment = VerticalAlignment.Center;
                                titleLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                                titleLabel.FontSize = 20;
                                titleLabel.FontWeight = FontWeights.Light;
                                titleLabel.FontFamily = new FontFamily("Arial");
                                titleLabel.Height = 40;
                            }
                            else if (cellNumber == 2)
                            {
                                image.ImageSource = new BitmapImage(new Uri(cell.ToString()));
                                button.Background = image;
                            }
                            else
                            {
                                authorLabel.Content = cell.ToString();
                                authorLabel.Margin = new Thickness(400,-35,15,0);
                                authorLabel.VerticalContentAlignment = VerticalAlignment.Center;
                                authorLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                                authorLabel.FontSize = 20;
                                authorLabel.FontWeight = FontWeights.Thin;
                                authorLabel.FontFamily = new FontFamily("Arial");
                                authorLabel.Height = 35;
                                authorLabel.Foreground = new SolidColorBrush(Colors.White);
                            }
                        }
                    }
                    // Resetting cellNumber for each row keeps the numbering from 1 to 3.
                    cellNumber = 0;
                    rowIndex++;
                    
                    // The three controls join the panel only after all of the row's cells are
                    // read, so the button already has its background and click handler.
                    Stack.Children.Add(button);
                    Stack.Children.Add(titleLabel);
                    Stack.Children.Add(authorLabel);
                }
                connection.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                connection.Close();
            }

            // Called after the catch, so the status update runs even when the catalog failed to
            // load.
            UpdateOrderStatys();
        }

        private void UpdateOrderStatys()
        {
            try
            {
                // ExecuteNonQuery runs the procedure for its effect on the database; any rows it
                // might return are not read.
                SqlCommand command = new SqlCommand("Exec UpdateOrderStatys", connection);
                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                connection.Close();
            }
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this page.
            Application.Current.Shutdown();
        }
    }
}
