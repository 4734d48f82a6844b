using log4net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using TormeLin.Properties;

namespace TormeLin.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MainWindow()
        {
            InitializeComponent();
            Content = new LogPage();
            Loaded += MainWindow_OnLoaded;
        }

        /// <summary>
        /// Nothing goes on until the login passes; without it the program shuts down.
        /// </summary>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var login = new LoginWindow { Owner = this };
            login.ShowDialog();
            if (!login.LoggedIn)
            {
                Application.Current.Shutdown();
                return;
            }

            Task.Run(() =>
            {
                if (Settings.Default.Jokes)
                    Log.Info(Joker.GetRandomJoke());
                if (Settings.Default.News)
                    Log.Info(Newsman.GetRandomNews());
            });
        }
    }
}
