/*
 * Checks that WcfClientCreator builds a working client for a contract from a base URL and a
 * binding name, with an HttpListener answering a single request.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Threading.Tasks;
using AlveTix.OtherModel.APPTool;
using Xunit;

namespace AlveTix.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        /// <summary>
        /// Echo is a GET to the base address plus "echo", with the text passed in the query string.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "echo?text={text}")]
        string Echo(string text);
    }

    public class WcfClientTests
    {
        [Fact]
        public void AWebHttpClientCallsItsService()
        {
            string prefix = $"http://127.0.0.1:{TcpTests.FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var served = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                string text = ctx.Request.QueryString["text"];
                // The body is a string element in the data-contract serialization namespace, which
                // the client reads back as the returned string.
                byte[] body = Encoding.UTF8.GetBytes($"<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">{text}</string>");
                ctx.Response.ContentType = "application/xml; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
                return ctx.Request.Url.AbsolutePath;
            });
            try
            {
                var client = WcfClientCreator.CreateWCFServiceByURL<IEchoService>(prefix, "webHttpBinding", TimeSpan.FromSeconds(10));

                Assert.Equal("hi", client.Echo("hi"));
                // The served path confirms that the client appended the template's "echo" to the
                // base URL.
                Assert.Equal("/echo", served.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AnUnknownBindingNameIsRefused()
        {
            // The creator does not accept "soapBinding" and refuses it with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => WcfClientCreator.CreateWCFServiceByURL<IEchoService>("http://127.0.0.1/", "soapBinding", TimeSpan.FromSeconds(10)));
        }
    }
}
