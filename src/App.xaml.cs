using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using System;
using System.IO;
using System.Windows;
using TormeLin.Properties;

namespace TormeLin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Carries the user's settings over from the previous version once.
            if (Settings.Default.NeedsUpgrade)
            {
                // Upgrade runs before the flag is cleared and saved, so the next start skips it.
                Settings.Default.Upgrade();
                Settings.Default.NeedsUpgrade = false;
                Settings.Default.Save();
            }

            // Everything goes to a file in %TEMP%\TormeLin\, which LogPage's Logs button opens;
            // Info and above also reach LogPage through LogAppender.
            var file = new FileAppender
            {
                File = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "TormeLin", "log.txt"),
                AppendToFile = true,
                Layout = new PatternLayout("%date %-5level %logger - %message%newline")
            };
            // Appenders built in code only take effect after ActivateOptions, so each one must be
            // activated before it is handed to BasicConfigurator.
            file.ActivateOptions();
            var page = new LogAppender { Layout = new PatternLayout("%-5level %message%newline") };
            page.AddFilter(new LevelRangeFilter { LevelMin = Level.Info });
            page.ActivateOptions();
            // Both appenders go on the root logger, so every named logger (LogPage, LoginWindow
            // and the rest) writes to the file and the page.
            BasicConfigurator.Configure(file, page);
            base.OnStartup(e);
        }
    }
}
