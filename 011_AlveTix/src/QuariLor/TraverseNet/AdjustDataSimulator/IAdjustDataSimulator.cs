/*
 * IPointObsParmeters exposes read-only corrections and accuracies for one station-to-point
 * observation. IMeasurePath holds a settable pair of point names.
 */
namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    public interface IPointObsParmeters
    {
        string StationName { get; }
        string POINT_NAME { get; }
        double HdAppend { get; }
        double VdAppend { get; }
        double HarAppend { get; }
        double SdAcc { get; }
        double AngleAcc { get; }
    }
    public interface IMeasurePath
    {
        string Point1 { get; set; }
        string Point2 { get; set; }
    }
}
