/*
 * Adds nothing to BaseTcpUpLoad; all settings and sending come from the base class.
 */
namespace FTcpUpLoad
{
    public class FreeTcpUpLoad : TMOS_BLL.UpLoadToPlatFrom.BaseTcpUpLoad
    {
        public FreeTcpUpLoad() : base()
        {

        }
    }
}
