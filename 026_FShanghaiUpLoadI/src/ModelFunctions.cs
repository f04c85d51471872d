/*
 * Copies alarm limits onto point alarm settings for one level. For each point, the level picks
 * which of its three alarm names to look up in alarms. The six limits of the match are copied
 * (this-cycle and accumulated, each for N, E and Z), and the point is marked with the level.
 */
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace FShanghaiUpLoadI
{
    /// <summary>
    /// 模型的辅助函数
    /// </summary>
    public static class ModelFunctions
    {
        /// <summary>
        /// 按预警等级把预警值的限差写入各点的预警设置；点没有该等级的预警值时不设限
        /// </summary>
        public static void SetAlarmValues(List<AlarmValue> alarms, List<PointAlarmValue> pointAlarmValues, AlarmLeval alarmLeval)
        {
            foreach (var item in pointAlarmValues)
            {
                AlarmValue alarm;
                // Third, and any value other than First or Second, uses ThirdAlarmName.
                switch (alarmLeval)
                {
                    case AlarmLeval.First:
                        alarm = alarms.Find(s => s.ALarmValueName == item.FirstAlarmName);
                        break;
                    case AlarmLeval.Second:
                        alarm = alarms.Find(s => s.ALarmValueName == item.SecondAlarmName);
                        break;
                    default:
                        alarm = alarms.Find(s => s.ALarmValueName == item.ThirdAlarmName);
                        break;
                }
                item.AlarmLeval = alarmLeval;
                // Find takes the first entry with that name, so a duplicated name uses the
                // earliest one; a null match sets every limit to double.MaxValue.
                item.This_rN = alarm == null ? double.MaxValue : alarm.This_rN;
                item.This_rE = alarm == null ? double.MaxValue : alarm.This_rE;
                item.This_rZ = alarm == null ? double.MaxValue : alarm.This_rZ;
                item.Ac_rN = alarm == null ? double.MaxValue : alarm.Ac_rN;
                item.Ac_rE = alarm == null ? double.MaxValue : alarm.Ac_rE;
                item.Ac_rZ = alarm == null ? double.MaxValue : alarm.Ac_rZ;
            }
        }
    }
}
