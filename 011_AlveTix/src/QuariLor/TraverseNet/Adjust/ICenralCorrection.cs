/*
 * Gives read-only access to a centering correction's station, target point and centering
 * destination.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public interface ICenralCorrection
    {
        [Description("测站名")]
        string StationName { get; }
        [Description("目标点名")]
        string POINT_NAME { get; }
        [Description("归心到此目标")]
        string ToTarget { get; }
    }
}
