/*
 * Pairs a TMC_FACE value with the ExecuteResult SR from the same call.
 */
namespace TsControlor.CMD
{
  public   class FaceData
    {
        public TMC_FACE Face { get; set; }
        public ExecuteResult SR { get; set; }
    }
}
