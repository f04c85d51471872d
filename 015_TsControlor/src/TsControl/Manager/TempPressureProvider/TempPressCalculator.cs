/*
 * Turns a buffer of temperature, pressure and humidity readings into one averaged value once the
 * readings are steady, and checks single readings against configured limits. getAvgValue works out
 * each channel's mean and standard deviation and drops readings beyond two deviations. It returns
 * the average of what is left only when all three deviations are below their configured maxima,
 * and null otherwise. Both methods take their limits from SensorReadingSetting.
 */
using MathNet.Numerics.Statistics;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TsControlor;
using TsControlor.Manager;
using TsControlor.Manager.TempPressureProvider;
using TsControlor.Model;

namespace TsControl.Manager.TempPressureProvider
{
    public class TempPressCalculator : BaseSensorValueCalculator<TempPressure>
    {


        /// <summary>
        /// 数据落在[-2标准误,2标准误差]认为可用，并且取平均值
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        protected override TempPressure getAvgValue(List<TempPressure> buffer)
        {
            // The count before removal is kept to report how many readings the outlier passes
            // dropped.
            int bufferCountBeforeRemove = buffer.Count;
            var tempArr = buffer.Select(t => t.Temperature).ToArray();
            var pressArr = buffer.Select(t => t.Pressure).ToArray();
            var humiArr = buffer.Select(t => t.Humidity).ToArray();
            var meanTemp = buffer.Average(t => t.Temperature);
            var meanPress = buffer.Average(t => t.Pressure);
            var meanHumidity = buffer.Average(t => t.Humidity);
            // MathNet's StandardDeviation is the sample deviation, which is NaN for fewer than two
            // readings; every NaN comparison is false, so nothing is removed and null is returned.
            var tempMeanError = tempArr.StandardDeviation();
            var pressMeanError = pressArr.StandardDeviation();
            var humidityError = humiArr.StandardDeviation();
            // Each pass uses the mean and deviation of the full buffer. Example: temperatures 20,
            // 20, 20, 26 give mean 21.5 and deviation 3, so the limit is 6 and 26 (4.5 away) is
            // kept. If all readings are equal, the deviation is 0 and nothing is removed.
            buffer.RemoveAll(t => Math.Abs(t.Temperature - meanTemp) > 2 * tempMeanError);
            buffer.RemoveAll(t => Math.Abs(t.Pressure - meanPress) > 2 * pressMeanError);
            buffer.RemoveAll(t => Math.Abs(t.Humidity - meanHumidity) > 2 * humidityError);
            MsgBroadCast?.Invoke(FormatHelper.GetWord("Temperature_mean_square_error_format", tempMeanError));
            MsgBroadCast?.Invoke(FormatHelper.GetWord("Mean_square_error_of_air_pressure_format", pressMeanError));
            MsgBroadCast?.Invoke(FormatHelper.GetWord("Humidity_mean_square_error_format", humidityError));
            // Acceptance is judged on the deviations of the unfiltered buffer, while the average
            // uses only the survivors; the removals change the caller's list even when null is
            // returned.
            if (tempMeanError < SensorReadingSetting.MaxTempMeanError && pressMeanError < SensorReadingSetting.MaxPressMeanError
                && humidityError < SensorReadingSetting.MaxHumidityMeanError && buffer.Count > 0)
            {
                /*气压数据均匀之后直接取平均的原始数据，注意，平均后的气压可能保留的小数位数，会大于传感器保留的小数位数*/
                var temp = new TempPressure
                {
                    Temperature = buffer.Average(t => t.Temperature),
                    Pressure = buffer.Average(t => t.Pressure),
                    Humidity = buffer.Average(t => t.Humidity),
                };
                MsgBroadCast?.Invoke(FormatHelper.GetWord("The_temperature_and_air_pressure_data_are_qualified_and_data_with_a_median_error_greater_than_2_times_will_be_removed_format",
                    bufferCountBeforeRemove - buffer.Count));
                MsgBroadCast?.Invoke(FormatHelper.GetWord("PressureTemperatureReadFormat", temp.Temperature, temp.Pressure, temp.Humidity));

                return temp;
            }
            else
            {
                MsgBroadCast?.Invoke(FormatHelper.GetWord("RemovePressureTemperatureUnstableDataAndContinueFormat",
                    bufferCountBeforeRemove - buffer.Count));
            }
            return null;
        }

        /// <summary>
        /// 判断温度和气压是否超限
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        [Description("检查温度、气压有无超限")]
        protected override bool isDataOk(TempPressure temp)
        {
            // Each min/max pair is put in order, so limits that are swapped in the settings still
            // give a valid range; the bounds themselves count as in range.
            var minTemp = Math.Min(SensorReadingSetting.MinTemp, SensorReadingSetting.MaxTemp);
            var maxTemp = Math.Max(SensorReadingSetting.MinTemp, SensorReadingSetting.MaxTemp);
            var minPress = Math.Min(SensorReadingSetting.MinPress, SensorReadingSetting.MaxPress);
            var maxPress = Math.Max(SensorReadingSetting.MinPress, SensorReadingSetting.MaxPress);
            var minHumidity = Math.Min(SensorReadingSetting.MinHumidity, SensorReadingSetting.MaxHumidity);
            var maxHumidity = Math.Max(SensorReadingSetting.MinHumidity, SensorReadingSetting.MaxHumidity);
            if (temp.Temperature < minTemp || temp.Temperature > maxTemp)
                return false;
            if (temp.Pressure < minPress || temp.Pressure > maxPress)
                return false;
            if (temp.Humidity < minHumidity || temp.Humidity > maxHumidity)
                return false;
            return true;
        }
        /// <summary>
        /// Starts as a new instance, so both methods have limits unless null is assigned.
        /// </summary>
        public BaseTempPressureProviderInfo SensorReadingSetting { get; set; } = new BaseTempPressureProviderInfo();
    }
}
