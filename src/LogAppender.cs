using System;
using log4net.Core;
using log4net.Appender;

namespace TormeLin
{
    public class LogAppender : AppenderSkeleton
    {
        /// <summary>
        /// Static, so every instance forwards to the same callback; while it is null, messages are
        /// dropped.
        /// </summary>
        public static Action<string> Callback { get; set; }

        protected override void Append(LoggingEvent loggingEvent)
        {
            var result = RenderLoggingEvent(loggingEvent);
            Callback?.Invoke(result);
        }
    }
}
