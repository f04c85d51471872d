/*
 * A rainfall reading: its value, a timestamp and a cumulative flag.
 */
using System;

namespace TMOS_TsControl.Manager.RainGauge
{
   public class RainFall
   {
      public DateTime Time
      {
         // Defaults to local time at creation; the calculator's averaged result keeps its own
         // creation time.
         get; set;
      } = DateTime.Now;

      public double Value
      {
         get; set;
      }

      public bool IsCumulativeValue
      {
         get; set;
      }
   }
}
