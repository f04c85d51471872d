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
                AlarmValue tav;
                switch (alarmLeval)
                {
                    case AlarmLeval.First:
                        tav = alarms.Find(s => s.ALarmValueName == item.FirstAlarmName);
                        break;
                    case AlarmLeval.Second:
                        tav = alarms.Find(s => s.ALarmValueName == item.SecondAlarmName);
                        break;
                    default:
                        tav = alarms.Find(s => s.ALarmValueName == item.ThirdAlarmName);
                        break;
                }
                item.AlarmLeval = alarmLeval;
                item.This_rN = tav == null ? double.MaxValue : tav.This_rN;
                item.This_rE = tav == null ? double.MaxValue : tav.This_rE;
                item.This_rZ = tav == null ? double.MaxValue : tav.This_rZ;
                item.Ac_rN = tav == null ? double.MaxValue : tav.Ac_rN;
                item.Ac_rE = tav == null ? double.MaxValue : tav.Ac_rE;
                item.Ac_rZ = tav == null ? double.MaxValue : tav.Ac_rZ;
            }
        }
    }
}
