using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WelreRex;
using WelreRex.WebHelper;
using Xunit;

namespace ArmadilloWizard.Tests.WelreRex
{
    public class WebTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "welrerex-web-" + Guid.NewGuid().ToString("N"));

        public WebTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// A space becomes '+' while '+' itself is escaped. '%' is escaped to %25 so the output
        /// cannot be read as an existing escape. Hex digits are upper case.
        /// </summary>
        [Theory]
        [InlineData("a b+c", "a+b%2Bc")]
        [InlineData("x/y", "x%2Fy")]
        [InlineData("50%", "50%25")]
        [InlineData("<a>", "%3Ca%3E")]
        [InlineData(";?:#&=$,~", "%3B%3F%3A%23%26%3D%24%2C%7E")]
        public void CleanURLEscapesReservedCharacters(string input, string expected)
        {
            Assert.Equal(expected, WebUtil.CleanURL(input));
        }

        [Fact]
        public void DownloaderSavesIntoFolderAndNamesCopies()
        {
            string src = Path.Combine(_dir, "src");
            Directory.CreateDirectory(src);
            string file = Path.Combine(src, "data.bin");
            byte[] content = new byte[5000];
            // A fixed seed gives the same 5000 bytes on every run.
            new Random(1).NextBytes(content);
            File.WriteAllBytes(file, content);
            string uri = new Uri(file).AbsoluteUri;
            string target = Path.Combine(_dir, "out") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(target);

            List<double> progress = new List<double>();
            // Only the first call collects progress, and its last report must be exactly 100.
            string first = WebHelper.WebDownloader.Download(uri, target, p => progress.Add(p));
            string second = WebHelper.WebDownloader.Download(uri, target, null);
            string third = WebHelper.WebDownloader.Download(uri, target, null);

            Assert.Equal(Path.Combine(target, "data.bin"), first);
            // Later downloads of the same name get " (Copy n)" before the extension instead of
            // overwriting, with n counting up from 1.
            Assert.Equal(Path.Combine(target, "data (Copy 1).bin"), second);
            Assert.Equal(Path.Combine(target, "data (Copy 2).bin"), third);
            Assert.Equal(content, File.ReadAllBytes(third));
            Assert.Equal(100.0, progress[progress.Count - 1]);

            Assert.True(WebHelper.WebDownloader.TestDownloadLocation(uri));
            // A URI to a file that does not exist fails the location test, and downloading it
            // throws ApplicationException.
            Assert.False(WebHelper.WebDownloader.TestDownloadLocation(new Uri(Path.Combine(src, "none.bin")).AbsoluteUri));
            Assert.Throws<ApplicationException>(() => WebHelper.WebDownloader.Download(new Uri(Path.Combine(src, "none.bin")).AbsoluteUri, target, null));
        }

        [Fact]
        public void DownloadImageOverLocalHttp()
        {
            byte[] png;
            using (Bitmap bmp = new Bitmap(3, 2))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.SetPixel(1, 1, Color.Red);
                bmp.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }

            // Port 0 asks the system for a free port. The probe is stopped at once so HttpListener
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (HttpListener listener = new HttpListener())
            {
                // An HttpListener prefix must end with '/'.
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // The server answers exactly one request; GetContext blocks until the client
                // connects.
                Thread server = new Thread(() =>
                {
                    try
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        ctx.Response.ContentType = "image/png";
                        ctx.Response.ContentLength64 = png.Length;
                        ctx.Response.OutputStream.Write(png, 0, png.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception) { }   // listener closed by a failed test
                });
                // As a background thread it cannot keep the test process alive if no request ever
                // arrives.
                server.IsBackground = true;
                server.Start();

                using (Image img = WebHelper.DownloadImage("http://127.0.0.1:" + port + "/a.png", 5000))
                using (MemoryStream again = new MemoryStream())
                {
                    Assert.Equal(new Size(3, 2), img.Size);
                    img.Save(again, ImageFormat.Bmp);
                    // PNG is lossless, so the red pixel must come back with exactly the same
                    // value.
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)img).GetPixel(1, 1).ToArgb());
                }
                // Joining waits until the response is fully written and closed before the listener
                // is disposed.
                server.Join();
            }
        }
    }
}
