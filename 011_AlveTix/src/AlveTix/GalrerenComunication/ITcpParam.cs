/*
 * TCP endpoint settings: a name, remote IP and port, local IP and port, and a TimeRefresh flag.
 */
namespace AlveTix.GalrerenComunication
{
    public interface ITcpParam
    {
        string Name { get; set; }
        string RemoteIP { get; set; }
        int RemotePort { get; set; }
        int Localport { get; set; }
        string LocalIP { get; set; }
        bool TimeRefresh { get; set; }
    }
}
