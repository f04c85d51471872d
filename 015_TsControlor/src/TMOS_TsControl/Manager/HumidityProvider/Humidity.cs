/*
 * Holds a single humidity reading as a double.
 */
namespace TMOS_TsControl.Manager.HumidityProvider
{
   public class Humidity
   {
      public double Value
      {
         get; set;
      }
   }
}
