using System;
using System.ComponentModel;
using System.Globalization;

namespace TsControlor.CMD
{
    public class CMD_NS10 : CMD_Leica
    {
        #region 枚举
        /// <summary>
        /// The numeric values are sent as command arguments, so they must not be renumbered.
        /// </summary>
        public enum VedioNet
        {
            LAN = 0,
            PublicNet
        }

        /// <summary>
        /// These values fill the CAM_ID_TYPE argument of the camera and video commands: 0 is the
        /// off-axis camera and 1 is the coaxial camera.
        /// </summary>
        public enum CameraType
        {
            DiffAxis = 0,
            SameAxis = 1
        }

        /// <summary>
        /// The values are sent as the EdmMode argument of the 100007 command, so changing a number
        /// changes the mode the instrument selects.
        /// </summary>
        public enum EdmMode
        {
            NTimes = 0,
            OneTime = 1,
            NTimesAvg = 2,
            Track = 3
        }
        /// <summary>
        /// The values are sent as the argument of the 100011 command, so they must keep these
        /// numbers.
        /// </summary>
        public enum NTSTargetType
        {
            Prism = 0,
            ReflectorLess = 1,
            Tape = 2,
            LongDistance = 3
        }
        #endregion

        #region 视频
        [Description("开启公网流媒体推送 (CUSTOM_Start_Remote_Public_Video)，参数 CAM_ID_TYPE: 0=异轴相机, 1=同轴相机")]
        public string CMDStartRemotePublicVideoFormat { get; } = "%R1Q,100076:{0}\r\n";

        /// <summary>
        /// nFrameRate,nQuality参数无效，目前固定最优的帧率和画质。
        /// </summary>
        [Description("开启局域网流媒体推送 (CAM_StartRemoteVideo)，参数 CAM_ID_TYPE,nFrameRate,nQuality (后两参数暂不起作用)")]
        public string CMDStartRemoteVideoFormat { get; } = "%R1Q,23675:{0},{1},{2}\r\n";

        /// <summary>
        /// 打开相机 (CUSTOM_Open_Camera)，参数 CAM_ID_TYPE: 0=异轴相机, 1=同轴相机
        /// </summary>
        [Description("打开相机 (CUSTOM_Open_Camera)，参数 CAM_ID_TYPE: 0=异轴相机, 1=同轴相机")]
        public string CMDOpenCameraFormat { get; } = "%R1Q,100074:{0}\r\n";

        /// <summary>
        /// 关闭相机 (CUSTOM_Close_Camera)，参数 CAM_ID_TYPE: 0=异轴相机, 1=同轴相机
        /// </summary>
        [Description("关闭相机 (CUSTOM_Close_Camera)，参数 CAM_ID_TYPE: 0=异轴相机, 1=同轴相机")]
        public string CMDCloseCameraFormat { get; } = "%R1Q,100075:{0}\r\n";

        /// <summary>
        /// This format has no trailing CR LF, unlike the other video commands in this region.
        /// </summary>
        [Obsolete]
        private const string CMDStartVedio = "%R1Q,100041:{0}";

        [Obsolete]
        [Description("停止流媒体命令")]
        public string CMDStopMedia = "%R1Q,100042:\r\n";

        /// <summary>
        /// The trailing argument 1 selects the coaxial camera, matching CameraType.SameAxis.
        /// </summary>
        [Description("切换同轴")]
        private const string CMDTongzhou = "%R1Q,23637:1\r\n";

        /// <summary>
        /// The trailing argument 0 selects the off-axis camera, matching CameraType.DiffAxis.
        /// </summary>
        [Description("切换同轴")]
        private const string CMDYizhou = "%R1Q,23637:0\r\n";

        [Description("切换主控")]
        private const string CMDMasterControl = "%R1Q,200013:\r\n";

        /// <summary>
        /// 启动视频服务
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [Obsolete]
        public string CMD_StartVedio(VedioNet mode)
        {
            return string.Format(CMDStartVedio, (int)mode);
        }

        /// <summary>
        /// 切换相机
        /// </summary>
        /// <param name="cameraType"></param>
        /// <returns></returns>
        [Obsolete]
        public string CMD_SwitchCamera(CameraType cameraType)
        {
            // Any value other than SameAxis, including an undefined cast, falls through to the
            // off-axis command.
            if (cameraType == CameraType.SameAxis)
            {
                return CMDTongzhou;
            }
            else
            {
                return CMDYizhou;
            }
        }

        /// <summary>
        /// 开启流媒体推送
        /// </summary>
        /// <param name="mode">局域网or公网</param>
        /// <param name="cameraType">同轴or异轴</param>
        /// <returns></returns>
        public string CMD_StartVedio(CMD_NS10.VedioNet mode, CMD_NS10.CameraType cameraType)
        {
            // Only PublicNet uses the public push command, and that command takes just the camera
            // id. Any other value uses the LAN command.
            if (mode == VedioNet.PublicNet)
            {
                return string.Format(CMDStartRemotePublicVideoFormat, (int)cameraType);
            }
            else
            {
                //nFrameRate,nQuality参数无效，目前固定最优的帧率和画质。
                return string.Format(CMDStartRemoteVideoFormat, (int)cameraType, 0, 0);
            }
        }

        /// <summary>
        /// 打开相机 (调用相机拍照时也会自动开启相机)
        /// </summary>
        /// <param name="cameraType">同轴or异轴</param>
        /// <returns></returns>
        public string CMD_OpenCamera(CMD_NS10.CameraType cameraType)
        {
            return string.Format(CMDOpenCameraFormat, (int)cameraType);
        }

        /// <summary>
        /// 停止推流
        /// </summary>
        /// <param name="cameraType">同轴or异轴</param>
        /// <returns></returns>
        public string CMD_StopVedio(CMD_NS10.CameraType cameraType)
        {
            // Streaming is stopped by closing the same camera, using the 100075 command.
            return string.Format(CMDCloseCameraFormat, (int)cameraType);
        }

        #endregion

        #region 激光
        /// <summary>
        /// Sets the NTS EDM mode (方法2)
        /// %R1Q,100007:EdmMode<cr><lf> //edm测量
        ///EdmMode單次測量1，多次測量0，連續測量2，跟蹤測量3
        /// </summary>
        private const string CMDSetEdmModeForNTSFormat = "%R1Q,100007:{0}";

        /// <summary>
        /// Like the other NTS formats here, this one has no trailing CR LF.
        /// </summary>
        private const string CMDSetTargetTypeForNTS = "%R1Q,100011:{0}";

        /// <summary>
        /// 执行量测函数
        /// </summary>
        public const string CMD_StartAndTrack = "%R1Q,100030:1";

        /// <summary>
        /// 按下左右瞄准键
        /// </summary>
        private const string CMDKeepTurning = "%R1Q,6004:{0},{1}";
        /// <summary>
        /// This command stops the continuous turning that CMDKeepTurning starts.
        /// </summary>
        private const string CMDStopKeepTurning = "%R1Q,6002:0";
        #endregion

        #region 反光棱镜
        /// <summary>
        /// 设置用户定义棱镜 (使用当前设置的名称). The current selected prism will be replaced with the new one.
        /// </summary>
        /// <param name="prismConst"></param>
        /// <returns></returns>
        public override String CMD_SetUserPrismDef(String PrismName, Double prismConst, BAP_REFLTYPE eReflType, String Creator)
        {
            // Unlike CMD_NS10_OLD, the prism constant is passed through unchanged. Only the double
            // quotes are removed.
            return base.CMD_SetUserPrismDef(PrismName, prismConst, eReflType, Creator).Replace("\"", string.Empty);
        } 

        /// <summary>
        /// 切换棱镜
        /// </summary>
        /// <param name="RefressType"></param>
        /// <param name="PrismName"></param>
        /// <returns></returns>
        public override String CMD_SetPrismType2(BAP_PRISMTYPE RefressType, String PrismName)
        {
            // Double quotes are removed from the base command, so the prism name is sent without
            // quotes.
            return base.CMD_SetPrismType2(RefressType, PrismName).Replace("\"", String.Empty);
        }
        #endregion

        /// <summary>
        /// The result has no CR LF terminator. For example, OneTime gives "%R1Q,100007:1".
        /// </summary>
        public string CMD_SetEdmModeForNTS(EdmMode mode)
        {
            return string.Format(CMDSetEdmModeForNTSFormat, (int)mode);
        }

        public string CMD_SetTargetTypeForNTS(NTSTargetType mode)
        {
            return string.Format(CMDSetTargetTypeForNTS, (int)mode);
        }

        /// <summary>
        /// The speeds are formatted with the invariant culture's default double format, so a
        /// culture that uses a comma as the decimal separator cannot merge it with the argument
        /// separator.
        /// </summary>
        public string CMD_KeepTurning(Double hSpeedRad, Double vSpeedRad)
        {
            return string.Format(CultureInfo.InvariantCulture, CMDKeepTurning, hSpeedRad, vSpeedRad);
        }

        public string CMD_StopKeepTurning()
        {
            return CMDStopKeepTurning;
        }

    }
}
