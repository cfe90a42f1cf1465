using System;
using System.Net;
using System.IO;

using System.Drawing;

namespace WelreRex.WebHelper
{
    /// <summary>
    /// Utility functions to fetch data from the web.
    /// </summary>
    public static class WebHelper
    {
        /// <summary>
        /// Downloads an image from a URL.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Image DownloadImage(string url, int timeout)
        {
            // Errors are logged and rethrown, so null is never returned on failure.
            Image img = null;
            
            try
            {

                Logging.ApplicationLogger.Instance.Log("Downloading image from url [" + url + "], Timeout [" + timeout.ToString() + " ms]");
            

            HttpWebRequest webreq = (HttpWebRequest)HttpWebRequest.Create(url);
            webreq.AllowWriteStreamBuffering = true;

            // The timeout is in milliseconds. A value of 0 or less keeps the request default.
            if (timeout > 0)
            {
                webreq.Timeout = timeout;
            }

            //Disable Proxy
            webreq.Proxy = null;

            WebResponse webres = webreq.GetResponse();

            // The image reads from its stream for as long as it lives, so it gets a copy that stays
            // open after the response is closed.
            MemoryStream imageStream = new MemoryStream();
            webres.GetResponseStream().CopyTo(imageStream);
            imageStream.Position = 0;
            img = Image.FromStream(imageStream);

            webres.Close();

            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.Instance.Log("WebHelper: DownloadImage: " + ex.Message);
                throw;
            }

            return img;
        }

        /// <summary>
        /// Get the user's public facing IP Address.
        /// </summary>
        public static string GetPublicIP()
        {
            string response = "";

            using (WebResponse wresp = WebRequest.Create("http://checkip.dyndns.org/").GetResponse())
            {
                using (StreamReader sr = new StreamReader(wresp.GetResponseStream()))
                {
                    response = sr.ReadToEnd();
                }
            }

            int from = response.IndexOf("Address: ") + 9;
            int to = response.LastIndexOf("</body>");
            response = response.Substring(from, to - from);

            return response;
        }

        /// <summary>
        /// Small utility to download a file given a URL
        /// Returns path to download file.
        /// </summary>
        public class WebDownloader
        {
            /// <summary>
            /// Receives a percentage from 0 to 100.
            /// </summary>
            public delegate void Callback_PercentageComplete(double percentComplete);

            /// <summary>
            /// Downloads a file from a URL. Returns path to downloaded file.
            /// </summary>
            /// <param name="uri">uri to the file to download.</param>
            /// <param name="localPath">The local path. If the local path is a full path to a file, it saved as that name. If it is a pathas to a location, it will be saved under the name of the file to download. If that name exists in that location, a number format will be appended iteratively until a free space is found.</param>
            /// <param name="progress">Callback to get download progress. Can be null to ignore.</param>
            /// <returns>Returns a path to the download file. Exception on fail.</returns>
            public static string Download(string uri, string localPath, Callback_PercentageComplete progress)
            {
                Logging.ApplicationLogger.Instance.Log("Downloading file from url [" + uri + "] to [" + localPath + "]");

                ulong fileSize = 0;
                string saveFileAs = "";

                try
                {
                    // Get file name from url.
                    Uri url = new Uri(uri);
                    string urlFileName = System.IO.Path.GetFileName(url.LocalPath);

                    // The path counts as a folder only when it ends in a separator. "C:\dl\" with
                    // "a.zip" gives "C:\dl\a.zip", but "C:\dl" is taken as a file name.
                    if (System.IO.Path.GetFileName(localPath).Length == 0)
                    {
                        // localPath is a directory name. Append the file name to it.
                        saveFileAs = System.IO.Path.Combine(localPath, urlFileName);
                    }
                    else
                    {
                        // localPath is a file name. 
                        saveFileAs = localPath;
                    }

                    // Check if it exists and find a free file name.
                    int copyNum = 1;
                    string dir = System.IO.Path.GetDirectoryName(saveFileAs);
                    string ext = System.IO.Path.GetExtension(saveFileAs);

                    string fileTest = saveFileAs;
                    while (File.Exists(fileTest))
                    {
                        // The name is rebuilt from the base each time, so suffixes do not stack.
                        // For a taken "a.zip" it tries "a (Copy 1).zip", then "a (Copy 2).zip".
                        string fn = System.IO.Path.GetFileNameWithoutExtension(saveFileAs);
                        fn = fn + " (Copy " + copyNum.ToString() + ")" + ext;
                        fileTest = System.IO.Path.Combine(dir, fn);
                        copyNum++;
                    }

                    saveFileAs = fileTest;

                    // Connect and get file size.
                    using (WebResponse webResponse = WebRequest.Create(uri).GetResponse())
                    {
                        using (Stream stream = webResponse.GetResponseStream())
                        {
                            // A missing length (-1) makes this conversion throw, which is reported
                            // as a connection error.
                            fileSize = Convert.ToUInt64(webResponse.ContentLength);
                        }
                    }

                    Logging.ApplicationLogger.Instance.Log("Downloading file to: [" + saveFileAs + "], Size [" + fileSize.ToString() + "]");
                }
                catch (Exception ex)
                {
                    // The connection stage and the transfer stage both throw ApplicationException,
                    // with the cause as the inner exception.
                    throw new ApplicationException(string.Format("Error connecting to URI ({0})", ex.Message), ex);
                }


                // Start file download.
                ulong totalBytesDownloaded = 0;
                ulong bytesReceived = 0;

                try
                {


                    using (WebClient webClient = new WebClient())
                    {
                        using (Stream stream = webClient.OpenRead(new Uri(uri)))
                        {
                            // FileMode.Create overwrites the file, and FileShare.None blocks other
                            // access while it downloads.
                            using (Stream outStream = new FileStream(saveFileAs, FileMode.Create, FileAccess.Write, FileShare.None))
                            {

                                // 2MB Buffer for super high speeds (note: if you add buffer and get exceptions it is because your PC is not super high speed :p)
                                int bufferSize = 2048 * 256 * 4;

                                // The buffer is 2,097,152 bytes (2 MiB).
                                byte[] bytesBuffer = new byte[bufferSize];
                                double percentageComplete = 0.0;

                                while ((bytesReceived = Convert.ToUInt64(stream.Read(bytesBuffer, 0, bytesBuffer.Length))) > 0)
                                {
                                    totalBytesDownloaded += bytesReceived;
                                    outStream.Write(bytesBuffer, 0, Convert.ToInt32(bytesReceived));

                                    // For example, 1,048,576 of 4,194,304 bytes gives 25.0.
                                    double percentage = ((double)totalBytesDownloaded / (double)fileSize) * 100;

                                    // The callback fires only when the percentage rises, so it
                                    // never reports the same value twice.
                                    if (percentage > percentageComplete)
                                    {
                                        percentageComplete = percentage;

                                        if (progress != null)
                                        {
                                            progress(percentageComplete);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format("Error downloading file ({0})", ex.Message), ex);
                }

                Logging.ApplicationLogger.Instance.Log("Successfully Downloaded file [" + saveFileAs + "], Size [" + fileSize.ToString() + "] bytes");

                return saveFileAs;


            }


            /// <summary>
            /// Tests whether a download path exists, and how large it is.
            /// </summary>
            /// <param name="uri"></param>
            /// <returns></returns>
            public static bool TestDownloadLocation(string uri)
            {
                // Returns true only when the response arrives with a known length. Any failure, a
                // missing length included, is logged and returns false.
                Logging.ApplicationLogger.Instance.Log("Testing download location [" + uri + "]");
                ulong fileSize = 0;

                try
                {
                    Uri url = new Uri(uri);

                    // Connect and get file size.

                    using (WebResponse webResponse = WebRequest.Create(uri).GetResponse())
                    {
                        using (Stream stream = webResponse.GetResponseStream())
                        {
                            fileSize = Convert.ToUInt64(webResponse.ContentLength);
                        }
                    }

                    Logging.ApplicationLogger.Instance.Log("File Exists, Size: Size [" + fileSize.ToString() + "]");
                }
                catch (Exception exe)
                {
                    Logging.ApplicationLogger.Instance.Log(exe);
                    return false;
                }

                return true;

            }

        }
    }
}
