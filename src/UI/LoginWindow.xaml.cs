/*
 * Startup window that checks for a Memu installation, shows release notes fetched over HTTP and
 * logs the user in against a web service with the stored credentials. The constructor starts the
 * release-notes request without waiting for it and disables the login button when Memu cannot be
 * found. Clicking login sends the user name, password and local IPv4 address in the request path.
 * On an accepted answer it sets LoggedIn and Config.User and closes the window; otherwise it shows
 * a message and re-enables the button.
 */
using TormeLin.Properties;
using System;
using System.Reflection;
using System.Windows;

namespace TormeLin.UI
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Stays false until the server accepts the login; it is set before Close, so it can be
        /// read after the window has closed.
        /// </summary>
        public bool LoggedIn { get; set; }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private readonly System.Net.Http.HttpClient _webclient = new System.Net.Http.HttpClient();

        public LoginWindow()
        {
            Log.Info("Creating login window");
            var uri = new Uri("pack://application:,,,/ObdaLin;component/assets/icon.png", UriKind.Absolute);
            Icon = new System.Windows.Media.Imaging.BitmapImage(uri);

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            Log.Info("Getting release notes");
            // Not awaited: the window finishes building while the notes load, and the text box is
            // filled when the request completes or fails.
            GetReleaseNotes();
            Log.Info("Checking memu installation");

            try
            {
                // A null or empty path means Memu is not installed; an exception while looking is
                // reported as an access problem instead.
                if (string.IsNullOrEmpty(Memu.GetMemuPath()))
                {
                    ErrorLbl.Content = "Please download and install Memu from https://memuplay.com\n\nAfter installing Memu please download and install the game from the Play Store and try again";
                    LoginBtn.IsEnabled = false;
                }

            }
            catch (Exception e)
            {
                Log.Info("Exception while trying to find memu location", e);
                ErrorLbl.Content = "Cannot access Memu - try running the bot as administrator";
                LoginBtn.IsEnabled = false;
            }
            Log.Info("Login window created successfully");
        }
        /// <summary>
        /// Returns the first IPv4 address in the DNS entry for this machine's host name, or the
        /// literal noipv4address when there is none or the lookup throws.
        /// </summary>
        public string GetLocalIPAddress()
        {
            try
            {
                Log.Info("Getting local ip address");
                var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());

                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        Log.Info("Found ip address " + ip.ToString());
                        return ip.ToString();                        
                    }
                }
            }
            catch(Exception e) 
            {
                Log.Error("Cannot retrieve ip address", e);
            }
            Log.Error("Can't get local ip address");
            return "noipv4address";
           
        }
        private async void Login_Click(object sender, RoutedEventArgs e)
        {
            Log.Info("Logging in...");
            LoginBtn.IsEnabled = false;
            ErrorLbl.Content = "Logging in...";
            try
            {
                var ipaddr = GetLocalIPAddress();
                var loginUrl =
                    "http://updates.example/bot/240225/"+"auth/"
                    +Settings.Default.user + "/" +Settings.Default.password + "/"
                    + ipaddr;
                var answer = await _webclient.GetStringAsync(loginUrl);
                Log.Info("Response string: " + answer);

                // Both answers count as success and close the window.
                if (answer == "OK" || answer == "Already in use")
                {
                    LoggedIn = true;
                    Config.User = "Free user";
                    Log.Info("Logged in successfully ");
                    Close();
                    return;
                }
                else
                {
                    LoggedIn = false;
                    switch (answer)
                    {
                        case "Invalid login": ErrorLbl.Content = "Invalid login or password"; break;
                        case "Missed payment": ErrorLbl.Content = "Subscription payment failed, please check your card balance"; break;
                        case "Wrong password": ErrorLbl.Content = "Invalid login or password"; break;
                        case "Already in use": ErrorLbl.Content = "This login is already in use on another PC"; break;
                        // Answers that are not recognised are shown to the user exactly as the
                        // server sent them.
                        default: ErrorLbl.Content = answer; break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception while trying to log in: "+ ex.Message, ex);
                ErrorLbl.Content = ex.Message;
            }
            // Reached on every failure path, whether a rejected answer or an exception, so the
            // button is enabled again for another try.
            Log.Error("Log in unsuccessful");
            LoginBtn.IsEnabled = true;
        }

        private async void GetReleaseNotes()
        {
            string rn = "Could not get release notes";
            try
            {
                string url = "http://updates.example/bot/releasenotes240225/en";
                rn = await _webclient.GetStringAsync(url);
            }
            catch (Exception ex)
            {
                Log.Error("Exception while trying to retrievE release notes: " + ex.Message, ex);
                Log.Error("Error retrieving release notes", ex);
            }
            // Dispatcher.Invoke writes to the text box on the UI thread whichever thread the
            // continuation runs on; on failure the fallback text is shown.
            this.Dispatcher.Invoke(() => ReleaseNotesTb.Text = rn);
        }
    }
}
