/*
 * Builds WCF client channels for a contract T from a URL and a binding name, and looks up a
 * service's base address in an executable's configuration. CreateWCFServiceByURL gets its binding
 * from CreateBinding, creates a ChannelFactory for the address and returns the channel. The
 * two-argument overload uses wsHttpBinding. CreateBinding raises the message size limits and gives
 * all four timeouts the same value.
 */
using System;
using System.Configuration;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;


namespace AlveTix.OtherModel.APPTool
{
    public class WcfClientCreator
    {
        /// <summary>
        /// Opens the configuration of exePath and returns the first base address of the first
        /// service whose name matches and that has at least one base address; returns null when no
        /// service qualifies.
        /// </summary>
        public static string GetServicesHostUrl(string exePath, string ServicesName)
        {
            var exeConfiguration = ConfigurationManager.OpenExeConfiguration(exePath);
            var sectionGroup = exeConfiguration.GetSectionGroup("system.serviceModel") as ServiceModelSectionGroup;
            foreach (ServiceElement item in sectionGroup.Services.Services)
            {
                if (item.Name == ServicesName && item.Host.BaseAddresses.Count > 0)
                {
                    return item.Host.BaseAddresses[0].BaseAddress;
                }
            }
            return null;
        }

        public static T CreateWCFServiceByURL<T>(string url, TimeSpan timeOutSpan)
        {
            return CreateWCFServiceByURL<T>(url, "wsHttpBinding", timeOutSpan);
        }
        /// <summary>
        /// An empty URL throws before anything is built. The binding name is matched without regard
        /// to case, and only the channel is returned; the factory is not kept.
        /// </summary>
        public static T CreateWCFServiceByURL<T>(string url, string bing, TimeSpan timeOutSpan)
        {
            if (String.IsNullOrEmpty(url)) throw new NotSupportedException("this url isn`t Null or Empty!");
            var address = new EndpointAddress(url);
            var binding = CreateBinding(bing, timeOutSpan);
            var factory = new ChannelFactory<T>(binding, address);
            // A web http binding sends plain HTTP requests, which the endpoint builds only with the
            // web http behavior.
            if (binding is WebHttpBinding) factory.Endpoint.Behaviors.Add(new WebHttpBehavior());
            return factory.CreateChannel();
        }

        /// <summary>
        /// Compares the lowercased name, so "NetTcpBinding" and "nettcpbinding" both match; an
        /// unknown name throws NotSupportedException.
        /// </summary>
        private static Binding CreateBinding(string binding, TimeSpan timeOutSpan)
        {
            Binding way = null;
            if (binding.ToLower() == "basichttpbinding")
            {
                // Every size limit, including the longest string the reader accepts, is set to
                // int.MaxValue.
                BasicHttpBinding a = new BasicHttpBinding();
                a.MaxBufferSize = int.MaxValue;
                a.MaxBufferPoolSize = int.MaxValue;
                a.MaxReceivedMessageSize = int.MaxValue;
                a.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                way = a;
            }
            else if (binding.ToLower() == "netnamedpipebinding")
            {
                NetNamedPipeBinding a = new NetNamedPipeBinding();
                a.MaxReceivedMessageSize = 65535000;
                way = a;
            }
            else if (binding.ToLower() == "netpeertcpbinding")
            {
                NetPeerTcpBinding a = new NetPeerTcpBinding();
                a.MaxReceivedMessageSize = 65535000;
                way = a;
            }
            else if (binding.ToLower() == "nettcpbinding")
            {
                NetTcpBinding a = new NetTcpBinding();
                a.MaxReceivedMessageSize = 65535000;
                // Security is switched off for TCP.
                a.Security.Mode = SecurityMode.None;
                way = a;
            }
            else if (binding.ToLower() == "wsdualhttpbinding")
            {
                WSDualHttpBinding a = new WSDualHttpBinding();
                a.MaxReceivedMessageSize = 65535000;
                way = a;
            }
            else if (binding.ToLower() == "webhttpbinding")
            {
                WebHttpBinding a = new WebHttpBinding();
                a.MaxReceivedMessageSize = 65535000;
                way = a;
            }
            else if (binding.ToLower() == "wsfederationhttpbinding")
            {
                WSFederationHttpBinding a = new WSFederationHttpBinding();
                a.MaxReceivedMessageSize = 65535000;
                way = a;
            }
            else if (binding.ToLower() == "wshttpbinding")
            {
                // Created with SecurityMode.None, and both client credential types are set to
                // Windows.
                WSHttpBinding a = new WSHttpBinding(SecurityMode.None);
                a.MaxReceivedMessageSize = 65535000;
                a.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
                a.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                way = a;
            }
            else
            {
                throw new NotSupportedException("this binding isn`t supported: " + binding);
            }

            // The single timeout applies to closing, opening, receiving and sending alike.
            way.CloseTimeout = timeOutSpan;
            way.OpenTimeout = timeOutSpan;
            way.ReceiveTimeout = timeOutSpan;
            way.SendTimeout = timeOutSpan;
            return way;
        }
    }
}
