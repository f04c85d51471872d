/*
 * WebClient whose requests carry an application/json content type and use ReadWriteTimeout, in
 * milliseconds (30 seconds by default), as the request timeout and, for HTTP requests, also as the
 * stream read/write timeout.
 */
using System;
using System.Net;
using System.Web;

namespace FHttpUpLoad
{
    public class JsonWebClient : WebClient
    {
        public int ReadWriteTimeout { get; set; } = 30000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest r = base.GetWebRequest(address);
            r.ContentType = "application/json";
            r.Timeout = ReadWriteTimeout;
            if (r is HttpWebRequest)
            {
                (r as HttpWebRequest).ReadWriteTimeout = ReadWriteTimeout;
            }
            return r;
        }
    }
}
