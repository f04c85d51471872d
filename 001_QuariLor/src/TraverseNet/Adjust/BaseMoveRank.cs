/*
 * Holds a point name with a numeric rank and the name of the working-reference station it belongs
 * to.
 */
using QuariLor.TraverseNet.Adjust;
using System.Security.Cryptography;

namespace QuariLor.TraverseNet.Adjust
{
  public class BaseMoveRank
  {
    public string POINT_NAME { get; set; }
    public double Rank { get; set; }

    /// <summary>
    /// 哪一期的工作基准
    /// </summary>
    public string StationName { get; set; }
  }
}
