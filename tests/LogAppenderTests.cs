using System.Collections.Generic;
using log4net;
using log4net.Config;
using log4net.Layout;
using TormeLin;
using Xunit;

namespace ObdaLin.Tests
{
    public class LogAppenderTests
    {
        [Fact]
        public void LoggedMessageReachesTheCallbackThroughTheLayout()
        {
            var lines = new List<string>();
            LogAppender.Callback = lines.Add;
            var repository = LogManager.CreateRepository("LogAppenderTests");
            BasicConfigurator.Configure(repository, new LogAppender { Layout = new PatternLayout("%-5level %message") });

            LogManager.GetLogger("LogAppenderTests", "test").Info("Creating login window");

            Assert.Equal(new[] { "INFO  Creating login window" }, lines);
        }
    }
}
