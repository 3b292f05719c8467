/*
 * Builds an unsecured net.tcp client channel for contract T; the endpoint path is T's name minus
 * its first letter, so IKNmDesdoWCF gives /KNmDesdoWCF.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name.Substring(1));
            Channel = factory.CreateChannel();
        }
    }
}
