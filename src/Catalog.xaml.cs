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

        /// <summary>
        /// Builds one cover button plus two labels per DataBook row and stacks them, then refreshes
        /// order statuses once loading has ended.
        /// </summary>
        public Catalog()
        {
            InitializeComponent();

            
            Style style = this.FindResource("ImageButtonStyle") as Style;
            SqlCommand command = new SqlCommand("SELECT Nazvanie, Pathimg, AvtorFIO FROM DataBook", connection);
            adapter = new SqlDataAdapter(command);
            Tab = new DataTable();
            // count is the row index; even rows go in the left column, odd rows in the right.
            int count = 0;
            // count2 is the 1-based column within a row, matching the SELECT order: 1 title, 2
            // image path, 3 author.
            int count2 = 0;
            try
            {
                connection.Open();
                adapter.Fill(Tab);

                foreach (DataRow row in Tab.Rows)
                {
                    
                    ImageBrush image = new ImageBrush();
                    Button button = new Button();
                    Label label = new Label(),
                        label1 = new Label();
                    button.Height = 300;
                    button.Style = style;
                    foreach (var cell in row.ItemArray)
                    {
                        count2++;
                        // The right-hand entries use negative top margins (-430, -90, -35) to pull
                        // them up beside the previous left entry, so the order in which children
                        // are added must stay button, label, label1.
                        if (count % 2 == 0)
                        {
                            if (count2 == 1)
                            {
                                button.Margin = new Thickness(60, 40, 460, 0);
                                // The lambda captures cell, which is the foreach variable, and the
                                // title cell is the one in scope here, so each button opens the
                                // page for its own title.
                                button.Click += (o, e) =>
                                 {
                                     NavigationService.Navigate(new Books.Book(cell.ToString()));
                                 };                                
                                label.Content = cell.ToString();
                                label.Margin = new Thickness(15, 0, 400, 0);
                                label.VerticalContentAlignment = VerticalAlignment.Center;
                                label.HorizontalContentAlignment = HorizontalAlignment.Center;
                                label.FontSize = 20;
                                label.FontWeight = FontWeights.Light;
                                label.FontFamily = new FontFamily("Arial");
                                label.Height = 40;
                            }
                            else if(count2 == 2)
                            {
                                // Pathimg must be an absolute URI; a relative or malformed path
                                // throws and the catch stops all remaining covers from loading.
                                image.ImageSource = new BitmapImage(new Uri(cell.ToString()));
                                button.Background = image;
                            }
                            else
                            {
                                label1.Content = cell.ToString();
                                label1.Margin = new Thickness(15, -10, 400, 0);
                                label1.VerticalContentAlignment = VerticalAlignment.Center;
                                label1.HorizontalContentAlignment = HorizontalAlignment.Center;
                                label1.FontSize = 20;
                                label1.FontWeight = FontWeights.Thin;
                                label1.FontFamily = new FontFamily("Arial");
                                label1.Height = 35;
                                label1.Foreground = new SolidColorBrush(Colors.White);
                            }
                        }
                        else
                        {
                            if (count2 == 1)
                            {
                                button.Margin = new Thickness(460, -430, 60, 0);
                                button.Click += (o, e) =>
                                {
                                    NavigationService.Navigate(new Books.Book(cell.ToString()));
                                };
                                label.Content = cell.ToString();
                                label.Margin = new Thickness(400, -90, 15, 0);
                                label.VerticalContentAlignment = VerticalAlignment.Center;
                                label.HorizontalContentAlignment = HorizontalAlignment.Center;
                                label.FontSize = 20;
                                label.FontWeight = FontWeights.Light;
                                label.FontFamily = new FontFamily("Arial");
                                label.Height = 40;
                            }
                            else if (count2 == 2)
                            {
                                image.ImageSource = new BitmapImage(new Uri(cell.ToString()));
                                button.Background = image;
                            }
                            else
                            {
                                label1.Content = cell.ToString();
                                label1.Margin = new Thickness(400,-35,15,0);
                                label1.VerticalContentAlignment = VerticalAlignment.Center;
                                label1.HorizontalContentAlignment = HorizontalAlignment.Center;
                                label1.FontSize = 20;
                                label1.FontWeight = FontWeights.Thin;
                                label1.FontFamily = new FontFamily("Arial");
                                label1.Height = 35;
                                label1.Foreground = new SolidColorBrush(Colors.White);
                            }
                        }
                    }
                    // Resetting count2 for each row keeps the column numbering from 1 to 3.
                    count2 = 0;
                    count++;
                    
                    Stack.Children.Add(button);
                    Stack.Children.Add(label);
                    Stack.Children.Add(label1);
                }
                connection.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                connection.Close();
            }

            // Called after the catch, so statuses refresh even if the catalogue failed to load.
            UpdateOrderStatys();
        }

        /// <summary>
        /// Runs the UpdateOrderStatys stored procedure; errors are only shown, never rethrown.
        /// </summary>
        private void UpdateOrderStatys()
        {
            try
            {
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
            Application.Current.Shutdown();
        }
    }
}
