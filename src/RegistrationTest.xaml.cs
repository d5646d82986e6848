namespace Kursach
{
    using System;
    using System.Data.SqlClient;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Логика взаимодействия для RegistrationTest.xaml
    /// </summary>
    public partial class RegistrationTest : Page
    {
        /// <summary>
        /// Подключение к базе данных.
        /// </summary>
        private SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationTest"/> class.
        /// </summary>
        public RegistrationTest()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Событие при нажатии на поле(Имя).
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Name_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Name.Text == "Имя")
            {
                this.Name.Text = "";
            }
        }

        /// <summary>
        /// Событие при нажатии на поле(Фамилия).
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void SurName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.SurName.Text == "Фамилия")
            {
                this.SurName.Text = "";
            }
        }

        /// <summary>
        /// Событие при нажатии на поле(Пароль).
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Password_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Pass.Password == "Пароль")
            {
                this.Pass.Password = "";
            }
        }

        /// <summary>
        /// Событие при нажатии на поле(Пароль).
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void PassTwo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.TwoPass.Password == "Пароль")
            {
                this.TwoPass.Password = "";
            }
        }

        /// <summary>
        /// При нажатии на кнопку 'Зарегистрироваться'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Reg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.Name.Text == "Имя" || this.Name.Text == "")
                {
                    throw new Exception("Введите имя!");
                }

                if (char.IsUpper(this.Name.Text[0]) == false)
                {
                    throw new Exception("Ошибка! Имя с маленикой буквы!");
                }

                if (this.SurName.Text == "Фамилия" || this.SurName.Text == "")
                {
                    throw new Exception("Введите фамилию!");
                }

                if (char.IsUpper(this.SurName.Text[0]) == false)
                {
                    throw new Exception("Ошибка! Фамилия с маленькой буквы!");
                }

                if (this.Pass.Password == "Пароль" || this.Pass.Password == "")
                {
                    throw new Exception("Введите пароль!");
                }

                if (this.TwoPass.Password == "Пароль" || this.TwoPass.Password == "")
                {
                    throw new Exception("Введите пароль!");
                }

                if (this.Pass.Password != this.TwoPass.Password)
                {
                    throw new Exception("Пароли не совпадают!");
                }

                // Добавление пользователя в базу
                try
                {
                    SqlCommand command = new SqlCommand("INSERT INTO DataUsers (UserName, UserSurname, UserPassword) VALUES (@name, @surname, @password)", this.connection);
                    command.Parameters.AddWithValue("@name", this.Name.Text);
                    command.Parameters.AddWithValue("@surname", this.SurName.Text);
                    command.Parameters.AddWithValue("@password", PasswordHash.Hash(this.Pass.Password));
                    this.connection.Open();
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    this.connection.Close();
                    // 2627: the primary key on the name and surname refused a second row.
                    MessageBox.Show(ex is SqlException sqlEx && sqlEx.Number == 2627 ? "Такой пользователь уже зарегистрирован!" : ex.Message);
                    return;
                }

                this.connection.Close();

                MessageBox.Show("Вы успешно зарегистрировались!");

                LoginTest loginTest = new LoginTest();
                loginTest.Show();
                Application.Current.Windows[0].Close();
            }
            catch (Exception ms)
            {
                MessageBox.Show(ms.Message);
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

        /// <summary>
        /// При нажатии на кнопку 'Назад'.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            LoginTest loginTest = new LoginTest();
            loginTest.Show();
            Application.Current.Windows[0].Close();
        }

        /// <summary>
        /// При потере фокуса Имя.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Name_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Name.Text.Replace(" ", "") == "")
            {
                this.Name.Text = "Имя";
            }
        }

        /// <summary>
        /// При потере фокуса Фамилия.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void SurName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.SurName.Text.Replace(" ", "") == "")
            {
                this.SurName.Text = "Фамилия";
            }
        }

        /// <summary>
        /// При потере фокуса Пароль.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Pass_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Pass.Password.Replace(" ", "") == "")
            {
                this.Pass.Password = "Пароль";
            }
        }

        /// <summary>
        /// При потере фокуса Пароль.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void TwoPass_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.TwoPass.Password.Replace(" ", "") == "")
            {
                this.TwoPass.Password = "Пароль";
            }
        }
    }
}
