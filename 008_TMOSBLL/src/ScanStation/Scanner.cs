/*
 * Drives a total station through an unattended scan from one station. A DispersedScanProductor
 * supplies angles, and handlers on TSComunicationManager chain the steps: set reflectorless mode,
 * turn, measure, store the point, then turn to the next angle. The chain stops when the producer
 * returns null. Each measurement becomes a ScanPoint with computed coordinates, is saved through
 * ScanPointBLL and is raised through GetScanPointData. Start resumes from the station's last
 * stored point and runs a background watchdog that restarts the chain when measurements stall.
 * Stop ends the watchdog loop and halts the instrument.
 */
using QuariLor;
using QuariLor.TsScan;
using System;
using System.Threading;

using TMOS_DAL.MODEL;
using TsControlor.CMD;
using TsControlor.Manager;

using TsControlor;
namespace TMOS_BLL.ScanStation
{
    /// <summary>
    /// 扫描机器人
    /// </summary>
    public class Scanner
    {
        #region 实例化
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="project"></param>
        /// <param name="ts"></param>
        /// <param name="selectStation"></param>
        public Scanner(TMOSProject project, TSComunicationManager ts, StudyPoint selectStation)
        {
            TMOSProject = project;
            TS = ts;
            this.SelectStation = selectStation;
            scanPointBLL = new ScanPointBLL(project.DBName);
        }
        #endregion

        #region 公共属性
        public DateTime LastGetSdData { get; set; } = DateTime.Now;
        private readonly DispersedScanProductor dispersedScanProductor = new DispersedScanProductor();
        /// <summary>
        /// The scan step is read from and written to the producer's DAngle, so it should be set
        /// before Start.
        /// </summary>
        public double ScanInterval { get => dispersedScanProductor.DAngle; set => dispersedScanProductor.DAngle = value; }
        #endregion

        #region 公共方法
        /// <summary>
        /// 开始扫描
        /// </summary>
        public void Start()
        {
            // Start runs once per instance. Stop does not reset this flag, so a stopped Scanner
            // cannot be started again.
            if (_haveStart) return;
            _haveStart = true;
            isMeasuring = true;
            //设置位置
            if (scanPointBLL.GetFristDesc(d => d.ID, d => d.StationId == SelectStation.ID, out ScanPoint lastScanPoint))
            {
                // The producer resumes from the angles of the stored point that GetFristDesc
                // selects by ID for this station.
                dispersedScanProductor.RecoverPosition(new TsAngle
                {
                    Har = lastScanPoint.Har,
                    Var = lastScanPoint.Var
                });
            }
            TurnAndGetSd();
            timmer = new Thread(() =>
            {
                while (isMeasuring)
                {
                    // The check runs every 15 s, so a stall is caught 60 to about 75 s after the
                    // last reading. After Stop, the loop also exits only once its current sleep
                    // ends.
                    Thread.Sleep(15000);
                    //如果超过了时间要求
                    if ((DateTime.Now - LastGetSdData).TotalSeconds > 60)
                    {
                        TS.StopMeasureAndMotor();
                        // After the halt and a 2 s pause, TurnAndGetSd takes a fresh angle, so the
                        // stalled angle is skipped and the handlers are reassigned.
                        Thread.Sleep(2000);
                        TurnAndGetSd();
                    }
                }
            });
            timmer.IsBackground = true;
            timmer.Start();

        }
        private void TurnAndGetSd()
        {
            currentAngle = dispersedScanProductor.GetNext();
            // Null means the producer has no more angles, so nothing is sent to the instrument.
            if (currentAngle == null) return;
            //设置转向失败处理流程
            if (!_turnHandlersAdded)
            {
                _turnHandlersAdded = true;
                // A turn timeout or abnormal turn retries the same angle. The handler reads
                // currentAngle when it fires, not when it was added.
                TS.DoAfterTurningTimeOut += css => { TS.TurnPosition(currentAngle.Har, currentAngle.Var, true); };
                TS.DoAfterTurnPositionAbnormal += (css, er) => { TS.TurnPosition(currentAngle.Har, currentAngle.Var, true); };
            }

            //设置测量失败处理流程
            TS.DoAfterGetSDAbnormal = (css, er) =>
            {
                // A failed measurement gives up on that angle and moves on to the next one.
                currentAngle = dispersedScanProductor.GetNext();
                if (currentAngle == null) return;
                TS.TurnPosition(currentAngle.Har, currentAngle.Var, true);
            };
            //设置测量成功处理流程
            TS.DoAfterGetSD = (css, sdData) =>
            {
                // This timestamp is what the watchdog compares against its 60 s limit.
                LastGetSdData = DateTime.Now;
                var scanPoint = new ScanPoint()
                {
                    StationId = this.SelectStation.ID,
                    Har = sdData.Har,
                    Var = sdData.Var,
                    Sd = sdData.SD
                };
                // Coordinates are filled into scanPoint from the station before the point is saved
                // and raised.
                AngCoordCaculater.CulCoordinate(scanPoint, 0, sdData.SD, sdData.Har, sdData.Var, SelectStation);
                scanPointBLL.Add(scanPoint);
                GetScanPointData?.Invoke(scanPoint);
                currentAngle = dispersedScanProductor.GetNext();
                if (currentAngle == null) return;
                TS.TurnPosition(currentAngle.Har, currentAngle.Var, true);
            };
            //设置转动结束后,观测结束后的处理流程
            TS.DoAfterFinishTurning = css =>
            {
                // Every finished turn starts a measurement, which ends in DoAfterGetSD or
                // DoAfterGetSDAbnormal.
                TS.GetSD(false, true);
            };
            //设置激光成功后的处理方法
            TS.DoAfterSetReflectorSuccess = css => { TS.TurnPosition(currentAngle.Har, currentAngle.Var, true); };

            //设置激光超时的处理方法
            TS.DoAfterSetReflectorTimeOut = css => { TS.SetRefletorless(true); };

            //设置激光异常的处理方法
            TS.DoAfterSetReflectorAbnormal = (css, er) => { TS.SetRefletorless(true); };

            //设置无反射镜模式
            TS.SetRefletorless(true);
        }
        public event Action<ScanPoint> GetScanPointData;
        /// <summary>
        /// 停止扫描
        /// </summary>
        public void Stop()
        {
            // Clearing the flag only ends the watchdog loop after its current sleep; the
            // instrument is halted directly below.
            isMeasuring = false;
            if (TS != null)
            {
                TS.StopMeasureAndMotor();
            }
        }
        #endregion

        #region 未进行属性化的
        private readonly TSComunicationManager TS;
        private readonly TMOSProject TMOSProject;
        private readonly StudyPoint SelectStation;
        private Thread timmer;
        private bool _haveStart = false;
        private bool _turnHandlersAdded = false;
        private readonly ScanPointBLL scanPointBLL;
        private bool isMeasuring = false;
        private TsAngle currentAngle;
        #endregion
    }
}
