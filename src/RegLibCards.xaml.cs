namespace Kursach
{
    using System;
    using System.Data.SqlClient;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Логика взаимодействия для RegLibCards.xaml
    /// </summary>
    public partial class RegLibCards : Page
    {
        /// <summary>
        /// Определние подключения после запуска.
        /// </summary>
        private SqlConnection connection = new SqlConnection(Properties.Settings.Default.KursachConnectionString);

        /// <summary>
        /// Initializes a new instance of the <see cref="RegLibCards"/> class.
        /// </summary>
        public RegLibCards()
        {
            this.InitializeComponent();
            this.GetNumber();
        }

        /// <summary>
        /// Событие при нажатии на поле Имя.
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
        /// Событие при нажатии на поле Фамилия.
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
        /// Событие при нажатии на поле Отчество.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Patronymic_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Patronymic.Text == "Отчество")
            {
                this.Patronymic.Text = "";
            }
        }

        /// <summary>
        /// При нажатии на кнопку 'Зарегистрировать'.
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

                if (this.Patronymic.Text == "Отчество" || this.Patronymic.Text == "")
                {
                    throw new Exception("Введите отчество!");
                }

                if (char.IsUpper(this.Patronymic.Text[0]) == false)
                {
                    throw new Exception("Ошибка! Отчёство с маленькой буквы!");
                }

                try
                {
                    SqlCommand command = new SqlCommand("Exec InsertNewLibCard @name, @surname, @patronymic, @number", this.connection);
                    command.Parameters.AddWithValue("@name", this.Name.Text);
                    command.Parameters.AddWithValue("@surname", this.SurName.Text);
                    command.Parameters.AddWithValue("@patronymic", this.Patronymic.Text);
                    command.Parameters.AddWithValue("@number", this.Number.Text);
                    this.connection.Open();

                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    this.connection.Close();
                    // 2627: the unique number or full name refused a second card.
                    MessageBox.Show(ex is SqlException sqlEx && sqlEx.Number == 2627 ? "Такой билет уже зарегистрирован в системе!" : ex.Message);
                    return;
                }

                this.connection.Close();

                MessageBox.Show("Вы успешно зарегистрировали билет!");

                this.Name.Text = "Имя";
                this.SurName.Text = "Фамилия";
                this.Patronymic.Text = "Отчество";
                this.GetNumber();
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
        /// При потере фокуса Имя.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Name_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Name.Text == "" || this.Name.Text == " ")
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
            if (this.SurName.Text == "" || this.SurName.Text == " ")
            {
                this.SurName.Text = "Фамилия";
            }
        }

        /// <summary>
        /// При потере фокуса Отчество.
        /// </summary>
        /// <param name="sender">Объект, вызывающий событие.</param>
        /// <param name="e">Объект события.</param>
        private void Patronymic_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Patronymic.Text == "" || this.Patronymic.Text == " ")
            {
                this.Patronymic.Text = "Отчество";
            }
        }

        /// <summary>
        /// Получение уникального номера, при его повторении билет будет не создан.
        /// </summary>
        private void GetNumber()
        {
            SqlCommand command = new SqlCommand("SELECT TOP 1 CardNumber FROM DataCards ORDER BY IDCards DESC", this.connection);
            try
            {
                this.connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                reader.Read();
                if (!reader.HasRows)
                {
                    this.Number.Text = "10001";
                }
                else
                {
                    this.Number.Text = (Convert.ToInt32((string)reader["CardNumber"]) + 1).ToString();
                }

                this.connection.Close();
            }
            catch (Exception mess)
            {
                this.connection.Close();
                MessageBox.Show(mess.Message);
            }
        }
    }
}
