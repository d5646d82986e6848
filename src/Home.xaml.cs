/*
 * Serves as the program's shell: the Space frame hosts the section pages and a row of buttons
 * switches between them. Each handler makes exactly one of eight RedMet markers visible, the one
 * for its section, and hides the other seven. It then navigates Space to a newly built page, so
 * that page's constructor runs again and reloads its data. Adding a section means adding its
 * marker line to every handler, so that only one marker stays visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;

namespace Kursach
{
    public partial class Home : Page
    {
        /// <summary>
        /// Opens the catalog at start-up. This constructor sets no marker, so the markers start out
        /// as the page markup defines them.
        /// </summary>
        public Home()
        {
            InitializeComponent();
            Space.NavigationService.Navigate(new Catalog());
        }
        /// <summary>
        /// RedMet_RegLibCard goes with the RegLibCards page. Every handler below follows the same
        /// pattern, each with its own marker and page.
        /// </summary>
        private void RegLibCard_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Visible;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new RegLibCards());
        }
        /// <summary>
        /// The catalog uses the plain RedMet marker and is the same page the constructor opens
        /// first.
        /// </summary>
        private void Catalog_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Visible;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new Catalog());
        }

        /// <summary>
        /// Builds a new Search page on each click, so nothing from an earlier instance carries
        /// over.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Visible;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new Search());
        }

        /// <summary>
        /// A new DebtorList runs its unfiltered query in its constructor, so each click shows the
        /// current list.
        /// </summary>
        private void Debtor_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Visible;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new DebtorList());
        }

        /// <summary>
        /// RedMet_Order goes with the OrderBooks page.
        /// </summary>
        private void Order_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Visible;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new OrderBooks());
        }
        /// <summary>
        /// This button pairs RedMet_Change with the Changes page, not with ChangesLibCards.
        /// </summary>
        private void Change_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Visible;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new Changes());
        }


        /// <summary>
        /// Opens the Help page, whose only action shuts the application down.
        /// </summary>
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Info.Visibility = System.Windows.Visibility.Visible;
            Space.NavigationService.Navigate(new Help());
        }

        /// <summary>
        /// RedMet_Return goes with ReturnBook. All eight markers are set explicitly here, as in
        /// every handler, so no earlier marker state carries through.
        /// </summary>
        private void Return_Click(object sender, RoutedEventArgs e)
        {
            RedMet.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Search.Visibility = System.Windows.Visibility.Hidden;
            RedMet_RegLibCard.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Debtor.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Change.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Order.Visibility = System.Windows.Visibility.Hidden;
            RedMet_Return.Visibility = System.Windows.Visibility.Visible;
            RedMet_Info.Visibility = System.Windows.Visibility.Hidden;
            Space.NavigationService.Navigate(new ReturnBook());
        }

    }
}
