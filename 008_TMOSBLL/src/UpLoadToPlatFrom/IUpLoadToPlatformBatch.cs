using AlveTix;
using QuariLor;
using System.Threading.Tasks;
using TMOS_BLL.Model;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 批量上传的接口，批量上传的话一个只需要获取一个mqtt链接的客户端，但上传的数据是实时的，应批量执行
    /// 批量上传的循环当前测量循环为基础，会有类似队列，当前只会发送最新的循环，如果之前的循环丢失，会用历史数据上传
    /// 批量上传不同于IUpLoadToPlatform
    ///  1、批量上传的调用时机不同，一般在需要上传数据的时机，比如某些平台只会批量发送循环观测数据。IUpLoadToPlatform一般用在文件系统，即已经保存了数据在文件里，需要将这些文件
    /// 发送到某个平台上去；
    /// 2、批量上传不会有主动推送消息可以或者变量，比如某些平台收到数据后推送消息显示是否上传成功
    /// 3、批量上传的原始数据单独写一个方法
    /// </summary>
    public interface IUpLoadToPlatformBatch
    {


        /// <summary>
        /// 上传数据 
        /// 之所以用传入Dataframe而不是跟据循环信息来获取结果，因为测量过程中的精度放到后台计算，读取到的不是最终的精度，另外有的结果数据需要与测量类里的big数据联系起来完成
        /// </summary>
        /// <param name="dataCollection">原始数据和结果数据</param>
        Task<CommonExecuteResult<string>> SendCycAsync(DataCollection dataCollection);

       
    }
}
