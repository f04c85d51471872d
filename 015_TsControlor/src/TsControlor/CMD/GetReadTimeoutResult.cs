/*
 * Bundles an ExecuteResult with the two timeout values TimeoutHz and TimeoutV; the constructor
 * sets all three, and all stay writable.
 */
namespace TsControlor.CMD
{
   public class GetReadTimeoutResult
    {
        public GetReadTimeoutResult(ExecuteResult ER , double TimeoutHz,double TimeoutV)
        {
            this.ER=ER;
            this.TimeoutHz = TimeoutHz;
            this.TimeoutV = TimeoutV;
        }
       public ExecuteResult ER { get; set; }
       public double TimeoutHz { get; set; }

       public double TimeoutV { get; set; }

    }
}
