/*
 * Runs the sign-in window. Each of the three input fields shows a placeholder word until it is
 * clicked: a click clears the placeholder, and leaving the field blank puts it back. The sign-in
 * button rejects any field that is empty or still holds its placeholder. Otherwise it looks up the
 * user by name and surname and checks the typed password against the stored hash with
 * PasswordHash.Verify, opening MainWindow and closing this window on a match. The other buttons
 * open the registration page in the embedded frame or shut the application down.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Data.SqlClient;

namespace Kursach
{
    /// <summary>
    /// Логика взаимодействия для LoginTest.xaml
    /// </summary>
    public partial class LoginTest : Window
    {
        public LoginTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears only the placeholder, so clicking a field that already holds typed text keeps
        /// that text.
        /// </summary>
        private void Name_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Name.Text == "Имя")
            {
                Name.Text = "";
            }
        }
        private void SurName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SurName.Text == "Фамилия")
            {
                SurName.Text = "";
            }
        }

        /// <summary>
        /// The PasswordBox shows the placeholder masked, but its Password still equals "Пароль".
        /// This handler and Log_Click both compare against that value.
        /// </summary>
        private void Password_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(Pass.Password == "Пароль")
            {
                Pass.Password = "";
            }
        }

        //Событие при нажатии кнопки "Войти"
        private void Log_Click(object sender, RoutedEventArgs e)
        {
            //Если ячейки пусты - выводим соответствующее сообщение
            if (Name.Text == "Имя" || Name.Text == "")
            {
                MessageBox.Show("Введите имя пользователя");
            }
            else if (SurName.Text == "Фамилия" || SurName.Text == "")
            {
                MessageBox.Show("Введите фамилию пользователя");
            }
            else if (Pass.Password == "Пароль" || Pass.Password == "")
            {
                MessageBox.Show("Введите пароль");
            }
            else
            {
                //Создаем соединение с базой данных
                SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);
                SqlCommand sqlCommand = new SqlCommand();
                
                sqlCommand.Connection = connection;
                try
                {
                    connection.Open();
                    //Находим пользователя и сравниваем введённый пароль с хешем из базы
                    sqlCommand.CommandText = "Select * From DataUsers Where UserName=@UserName AND UserSurname=@UserSurname";
                    // Both lookup values are sent as parameters rather than joined into the SQL
                    // text.
                    sqlCommand.Parameters.AddWithValue("@UserName", Name.Text);
                    sqlCommand.Parameters.AddWithValue("@UserSurname", SurName.Text);
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    // Only the first matching row is read. If none exists, reading UserPassword
                    // throws, and the bare catch below reports the user as not found.
                    reader.Read();
                    //Если сравнение совпало, то создаём новое окно и закрываем текущее
                    if (PasswordHash.Verify(Pass.Password, (string)reader["UserPassword"]))
                    {
                        MainWindow mw = new MainWindow();
                        connection.Close();
                        mw.Show();
                        // The new main window is shown before this window closes.
                        Close();
                    }
                    else
                    {
                        connection.Close();
                        MessageBox.Show("Такого пользователя не найденно, проверьте введённые данные");
                    }
                }
                catch (SqlException ex)
                {
                    connection.Close();
                    MessageBox.Show(ex.Message);
                }
                catch
                {
                    connection.Close();
                    MessageBox.Show("Такого пользователя не найденно, проверьте введённые данные");
                }
            }
        }

        private void Reg_Click(object sender, RoutedEventArgs e)
        {
            // Frame is a frame control inside this window, so the registration page appears in it
            // while the window stays open.
            Frame.NavigationService.Navigate(new RegistrationTest());
        }

        private void Shutdown_Click(object sender, RoutedEventArgs e)
        {
            //Закрытие приложения.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Replace removes only spaces, so "   " restores the placeholder, while text made of tabs
        /// stays as it is.
        /// </summary>
        private void Name_LostFocus(object sender, RoutedEventArgs e)
        {
            if(Name.Text.Replace(" ", "") == "")
            {
                Name.Text = "Имя";
            }
        }

        private void SurName_LostFocus(object sender, RoutedEventArgs e)
        {
            if(SurName.Text.Replace(" ", "") == "")
            {
                SurName.Text = "Фамилия";
            }
        }

        private void Pass_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the password box blank puts the placeholder back, so Log_Click treats it as
            // not entered.
            if(Pass.Password.Replace(" ", "") == "")
            {
                Pass.Password = "Пароль";
            }
        }
    }
}
