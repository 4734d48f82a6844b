/*
 * Shows log4net messages in a list box under a statistics label, and opens the log folder on
 * request. The constructor hands Log2MsgBox to LogAppender, which App registers with log4net for
 * Info and above, so each such message arrives here from whatever thread logged it.
 */
using log4net;
using log4net.Core;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace TormeLin.UI
{
    /// <summary>
    /// Interaction logic for LogPage.xaml
    /// </summary>
    public partial class LogPage : UserControl
    {


        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        public LogPage()
        {
            InitializeComponent();
            // The callback is static, so the most recently constructed LogPage receives all
            // messages.
            LogAppender.Callback = Log2MsgBox;
        }

        private void Log2MsgBox(string str)
        {
            Action update = () =>
            {
                Stats.Content = $"Scans {Config.TotalScans}, Avg.Cont {Config.AvgContention}, Avg.Proc. {Config.AvgImageProcessingTime}, Avg.Scan {Config.AvgRecognitionTime}";
                LogBox.Items.Add(DateTime.Now.ToString("T") + ": " + str.Replace("\r\n", ""));
                
                // Keeps at most 500 lines: the 501st line pushes out the oldest one.
                if (LogBox.Items.Count > 500)
                    LogBox.Items.RemoveAt(0);

                LogBox.SelectedIndex = LogBox.Items.Count - 1;
                LogBox.ScrollIntoView(LogBox.SelectedItem);
            };

            // Messages from worker threads are queued onto the UI thread instead of touching the
            // controls directly.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(update);
                return;
            }
            update();
        }

        private void LogsBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string temp = Environment.GetEnvironmentVariable("TEMP");
                var processInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = temp + "\\TormeLin\\",
                    UseShellExecute = true,
                    Verb = "open"
                };
                System.Diagnostics.Process.Start(processInfo);
            }
            catch { }
        }
    }
}
