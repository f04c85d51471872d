/*
 * CAN link settings with separate receive and send ids, and a channel whose CAN1 and CAN2 values
 * are 0 and 1.
 */
using AlveTix.GalrerenComunication.CAN;
using AlveTix.GalrerenComunication.Interface;

namespace AlveTix.GalrerenComunication.Interface
{
    public enum CANChannel : int
    {
        CAN1 = 0, CAN2 =1
    }
    
    public interface ICANParam
    {
        int ReceiveCANId { get; set; }
        int SendCANId { get; set; }
        CANChannel CANChannel { get; set; }
    }
}
