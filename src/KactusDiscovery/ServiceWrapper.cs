/*
 * Opens a WCF channel of contract T to the application server over net.tcp with transport
 * security; the channel is created once, in the constructor, and exposed read-only.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal WCF hacia el servidor de aplicaciones: net.tcp://{server}/{service}
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            var binding = new NetTcpBinding(SecurityMode.Transport);
            var factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
