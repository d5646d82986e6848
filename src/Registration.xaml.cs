/*
 * Registers a new user. Each of the three text boxes is cleared and turned black on click. The
 * register button checks that the name and surname are filled and start with a capital letter, and
 * that the password is filled. It then inserts the name, the surname and PasswordHash.Hash of the
 * password into DataUsers, the table the login window reads back with PasswordHash.Verify.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для Registration.xaml
    /// </summary>
    public partial class Registration : Page
    {
        SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);

        public Registration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the login window, this clears on any click, including text the user has already
        /// typed.
        /// </summary>
        private void Name_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Name.Text = "";
            Name.Foreground = System.Windows.Media.Brushes.Black;
        }

        private void SurName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SurName.Text = "";
            SurName.Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// The password is entered in a plain TextBox, so it is read from Text and shown unmasked.
        /// </summary>
        private void Password_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Password.Text = "";
            Password.Foreground = System.Windows.Media.Brushes.Black;
        }

        private void Reg_Click(object sender, RoutedEventArgs e) //Добавление пользователя при регистрации
        {
            try
            {
                if (Name.Text == "Имя" || Name.Text == "") throw new Exception("Введите имя!");
                // Text[0] is reached only after the line above has rejected an empty name, so the
                // string has at least one character. char.IsUpper is false for digits, so a name
                // starting with "1" is refused.
                if (!char.IsUpper(Name.Text[0])) throw new Exception("Ошибка! Имя с маленикой буквы!");
                if (SurName.Text == "Фамилия" || SurName.Text == "") throw new Exception("Введите фамилию!");
                if (!char.IsUpper(SurName.Text[0])) throw new Exception("Ошибка! Фамилия с маленькой буквы!");
                if (Password.Text == "Пароль" || Password.Text == "") throw new Exception("Введите пароль!");

                // Validation errors thrown above go to the outer catch. Database errors go to the
                // inner catch, which returns so the success message never follows a failed insert.
                try
                {
                    SqlCommand command = new SqlCommand("INSERT INTO DataUsers (UserName, UserSurname, UserPassword) VALUES (@UserName, @UserSurname, @UserPassword)", connection);
                    command.Parameters.AddWithValue("@UserName", Name.Text);
                    command.Parameters.AddWithValue("@UserSurname", SurName.Text);
                    // Only the hash of the password is stored, never the typed text.
                    command.Parameters.AddWithValue("@UserPassword", PasswordHash.Hash(Password.Text));
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    connection.Close();
                    // 2627: the primary key on the name and surname refused a second row.
                    MessageBox.Show(ex is SqlException sqlEx && sqlEx.Number == 2627 ? "Такой пользователь уже зарегистрирован!" : ex.Message);
                    return;
                }
                // Reached only after ExecuteNonQuery has returned, so the row has been written.
                connection.Close();
                MessageBox.Show("Вы успешно зарегистрировались!");
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // Navigates this page's host to a new Start page; nothing typed here is kept.
            this.NavigationService.Navigate(new Start());
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            //Закрытие приложения.
            Application.Current.Shutdown();
        }
    }
}
