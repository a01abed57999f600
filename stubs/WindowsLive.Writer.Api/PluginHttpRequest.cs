// Stand-in for Windows Live Writer's plug-in API (WindowsLive.Writer.Api), which cannot be had here.
using System.IO;
using System.Net;

namespace WindowsLive.Writer.Api
{
    /// <summary>
    /// An HTTP GET through the system's proxy settings; a failed request throws IOException.
    /// </summary>
    public class PluginHttpRequest
    {
        private string m_url;

        public PluginHttpRequest(string url)
        {
            m_url = url;
        }

        public Stream GetResponse()
        {
            return this.GetResponse(100000);
        }

        /// <summary>
        /// Returns the whole body; the timeout is in milliseconds.
        /// </summary>
        public Stream GetResponse(int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    MemoryStream body = new MemoryStream();
                    response.GetResponseStream().CopyTo(body);
                    body.Position = 0;
                    return body;
                }
            }
            catch (WebException ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
