/*
 * Tests of WmeBroadcastTranscoder, built on the example's host and a settings file that each test
 * writes, with the WMEncoderLib stand-in serving the stream on a free port of localhost. The log
 * is read from the console, which each test captures and gives back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Transcode360.Example;
using Transcode360.Interface;
using Xunit;

namespace Transcode360.Tests
{
    public class WmeBroadcastTranscoderTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the real console back after the log capture.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _log = new StringWriter();
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string _profiles = Path.Combine(AppContext.BaseDirectory, "profiles");
        private readonly int _port = 0;
        private readonly byte[] _video = new byte[50000];
        private WmeBroadcastTranscoder.WmeBroadcastTranscoder _transcoder = null;
        /// <summary>
        /// Non-null while a stream may still be running, which tells Dispose to stop it.
        /// </summary>
        private FileSource _source = null;

        public WmeBroadcastTranscoderTests()
        {
            Console.SetOut(_log);
            // Binding port 0 lets the system pick a free port, and stopping releases it for the
            // encoder's HttpListener.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The fixed seed gives the same bytes on every run.
            new Random(1).NextBytes(_video);
            File.WriteAllBytes(Path.Combine(_folder, "video.wmv"), _video);
        }

        public void Dispose()
        {
            if (_source != null)
            {
                Stop();
            }
            // Restored before the folder is deleted, so a failing delete still leaves the console
            // working.
            Console.SetOut(_console);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Loading_LoadsTheThreeProfiles_AndThrowsWithoutThem()
        {
            CreateTranscoder(_profiles);
            string log = _log.ToString();
            foreach (string name in new string[] { "Transcode360", "Transcode360 4by3", "Transcode360 16by9" })
            {
                Assert.Contains(String.Format("Loaded encoder profile: {0}{1}", name, Environment.NewLine), log);
            }

            // The temp folder holds only the video and settings files, so no profiles load and
            // construction throws.
            Assert.ThrowsAny<Exception>(() => CreateTranscoder(_folder));
        }

        [Fact]
        public void Transcode_ReturnsTheAddress_ThatServesTheFile()
        {
            // 640×480 is 307200 pixels, below the threshold of 921600.
            string address = Transcode("video.wmv", 640, 480, 921600);

            // The expected address has no trailing slash.
            Assert.Equal(String.Format("http://localhost:{0}", _port), address);
            Assert.Equal(_video, Get(address));
        }

        [Fact]
        public void Transcode_ChoosesTheProfile_ByThresholdAndRatio()
        {
            (int Width, int Height, int Threshold, string Profile)[] cases =
            {
                (1920, 1080, 1920 * 1080, "Transcode360"),
                (1920, 1080, 921600, "Transcode360 16by9"),
                (1440, 1080, 921600, "Transcode360 4by3"),
            };
            // 1920×1080 is 2073600 pixels, not above a threshold of 2073600, so the default
            // profile is used. Above 921600, a ratio of 1.78 picks 16by9, and 1440×1080, with a
            // ratio of 1.33, picks 4by3.
            foreach ((int Width, int Height, int Threshold, string Profile) c in cases)
            {
                // Clearing the log makes each assertion see only its own case's lines.
                _log.GetStringBuilder().Clear();
                Transcode("video.wmv", c.Width, c.Height, c.Threshold);
                // Stopping before the next case frees the port for the next listener.
                Stop();

                Assert.Contains(String.Format("using profile: {0}{1}", c.Profile, Environment.NewLine), _log.ToString());
            }
        }

        [Fact]
        public void Transcode_OfAMissingFile_Throws()
        {
            string path = Path.Combine(_folder, "missing.wmv");

            // Assert.Throws needs the exact type Exception, so a subclass such as
            // FileNotFoundException would fail.
            Exception ex = Assert.Throws<Exception>(() => Transcode("missing.wmv", 640, 480, 921600));

            Assert.Equal(String.Format("WmeBroadcastTranscoder failed to transcode {0}", path), ex.Message);
            Assert.Equal("Windows Media Encoder could not decode the file.", ex.InnerException.Message);
        }

        [Fact]
        public void IsTranscoding_IsRunning_UntilStopTranscodingStopsTheStream()
        {
            string address = Transcode("video.wmv", 640, 480, 921600);
            Assert.Equal(TranscoderStatus.Running, _transcoder.IsTranscoding());

            Stop();

            Assert.Equal(TranscoderStatus.Stopped, _transcoder.IsTranscoding());
            // The closed listener refuses the request, and Get rethrows it as
            // HttpRequestException.
            Assert.ThrowsAny<HttpRequestException>(() => Get(address));
        }

        private void CreateTranscoder(string profilesPath)
        {
            string settings = Path.Combine(_folder, "settings.txt");
            // The keys carry the transcoder's name because the host prefixes transcoder-scope keys
            // with it.
            File.WriteAllLines(settings, new string[]
            {
                String.Format("WmeBroadcastTranscoder.Path={0}", profilesPath),
                "WmeBroadcastTranscoder.BroadcastHost=localhost",
                String.Format("WmeBroadcastTranscoder.BroadcastPort={0}", _port),
            });
            _transcoder = new WmeBroadcastTranscoder.WmeBroadcastTranscoder(new ConsoleHost(settings, "WmeBroadcastTranscoder"));
        }

        /// <summary>
        /// Fills a source through the example and transcodes it; Dispose stops it.
        /// </summary>
        private string Transcode(string fileName, int width, int height, int pixelThreshold)
        {
            // The transcoder is built with the real profiles only if the test hasn't built one.
            if (_transcoder == null)
            {
                CreateTranscoder(_profiles);
            }
            FileSource source = Program.CreateSource(Path.Combine(_folder, fileName), width, height, pixelThreshold);
            // Recorded before transcoding, so Dispose still stops the source if the assertion
            // below fails.
            _source = source;

            string address;
            Assert.True(_transcoder.Transcode(source, _folder, out address));
            return address;
        }

        /// <summary>
        /// Stops the stream; an encoder that never stops fails the test rather than hanging it.
        /// </summary>
        private void Stop()
        {
            FileSource source = _source;
            // Cleared first, so Dispose won't stop the same source a second time.
            _source = null;
            // Wait returns false after ten seconds, which fails the assertion while the task keeps
            // running.
            Assert.True(Task.Run(() => _transcoder.StopTranscoding(source)).Wait(TimeSpan.FromSeconds(10)));
        }

        private static byte[] Get(string address)
        {
            using (HttpClient client = new HttpClient())
            {
                // GetAwaiter().GetResult() rethrows the request's own exception rather than an
                // AggregateException.
                return client.GetByteArrayAsync(address).GetAwaiter().GetResult();
            }
        }
    }
}
