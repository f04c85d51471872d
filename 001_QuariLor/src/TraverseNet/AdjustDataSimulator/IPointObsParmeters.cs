/*
 * Read-only settings for one station-target pair: per-step increments for distance, vertical angle
 * and direction, plus distance and angle accuracy.
 */
namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    public interface IPointObsParmeters
    {
        string StationName { get; }
        string POINT_NAME { get; }
        //平距分划的限差，从起点到终点，每一步的增长值    
        double HdAppend { get; }

        //垂直角增长值
        double VdAppend { get; }

        //方向值增长值
        double HarAppend { get; }

        //平距测距中误差
        double SdAcc { get; }

        //测角精度
        double AngleAcc { get; }

    }
}
