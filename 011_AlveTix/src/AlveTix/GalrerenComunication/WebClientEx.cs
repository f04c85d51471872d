/*
 * Extends WebClient so that each request it creates uses one configurable timeout in milliseconds,
 * which also covers stream reads and writes for HTTP requests.
 */
using System;
using System.Net;

namespace AlveTix.GalrerenComunication
{
    public class WebClientEx : WebClient
    {
        // Timeout in milliseconds, default = 30 seconds
        public int ReadWriteTimeout { get; set; } = 30 * 1000;
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest w = base.GetWebRequest(address);
            w.Timeout = ReadWriteTimeout;
            if (w is HttpWebRequest)
            {
                (w as HttpWebRequest).ReadWriteTimeout = ReadWriteTimeout;
            }
            return w;
        }
    }
}
