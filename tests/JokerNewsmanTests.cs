using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TormeLin;
using Xunit;

namespace ObdaLin.Tests
{
    public class JokerNewsmanTests
    {
        /// <summary>
        /// Serves one page to every request on 127.0.0.1 and counts the requests.
        /// </summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public int Requests;

            public Server(string page)
            {
                Url = $"http://127.0.0.1:{FreePort()}/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        var context = _listener.GetContext();
                        Interlocked.Increment(ref Requests);
                        var bytes = Encoding.UTF8.GetBytes(page);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public string Url { get; }

            public void Dispose() => _listener.Close();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Joke(string text) =>
            "<html><div class=\"text\">" + text + "</div><div class=\"tags\"><a>tag</a></div></html>";

        [Fact]
        public void GetRandomJokeCutsTheJokeOutOfThePage()
        {
            using (var server = new Server(Joke("-Knock knock.<br>Who is there?")))
            {
                Joker.Url = server.Url;
                Assert.Equal("Knock knock.\\nWho is there?", Joker.GetRandomJoke());
            }
        }

        [Fact]
        public void GetRandomJokeGivesUpOnJokesThatStayTooLong()
        {
            using (var server = new Server(Joke(new string('a', 183))))
            {
                Joker.Url = server.Url;
                Assert.Equal("", Joker.GetRandomJoke());
                Assert.Equal(11, server.Requests);
            }
        }

        private static string Feed(string description) =>
            string.Join("\n", Enumerable.Repeat("<channel>", 11)) + "\n<item><title>Rain &quot;soon&quot;</title>\n<link/>\n<guid/>\n<pubDate/>\n" + description + "\n</item>";

        [Fact]
        public void GetRandomNewsJoinsTheFirstTitleAndDescription()
        {
            using (var server = new Server(Feed("<description>Take an umbrella</description>")))
            {
                Newsman.Url = server.Url;
                Assert.Equal("Rain 'soon'. Take an umbrella", Newsman.GetRandomNews());
            }
            using (var server = new Server(Feed("<category>Weather</category>")))
            {
                Newsman.Url = server.Url;
                Assert.Equal("Rain 'soon'. ", Newsman.GetRandomNews());
            }
        }

        [Fact]
        public void GetRandomNewsGivesNothingWhenTheFeedDoesNotAnswer()
        {
            Newsman.Url = $"http://127.0.0.1:{FreePort()}/";
            Assert.Equal("", Newsman.GetRandomNews());
        }
    }
}
