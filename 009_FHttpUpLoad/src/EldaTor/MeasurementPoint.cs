namespace FHttpUpLoad.EldaTor
{
    /// <summary>
    /// Property names are serialised as written, so they must match the platform's field names
    /// exactly, including case.
    /// </summary>
    internal class MeasurementPoint
    {
        // 必填
        public string projectCode { get; set; }
        // 必填
        public string deviceCode { get; set; }
        // 选填
        public string siteCode { get; set; }
        // 必填
        public string brand { get; set; }
        // 必填
        public string pointCode { get; set; }

        // 必填 弧度
        public double horizontalAngleLeft { get; set; }

        // 必填 弧度
        public double horizontalAngleRight { get; set; }

        // 必填 弧度
        public double verticalAngleLeft { get; set; }

        // 必填 弧度
        public double verticalAngleRight { get; set; }

        // 必填 
        /// <summary>
        /// 上下丝读数制式：默认2
        /// 1-左略为坡度制式
        /// 0-左略为天顶距制式
        /// 2-左略为度分秒制式
        /// </summary>
        public int verticalAngleType { get; set; }

        // 必填
        public double slopeDistanceLeft { get; set; }   //单位 m

        // 必填
        public double slopeDistanceRight { get; set; }

        // 必填
        public double measureAngleAccuracy { get; set; }  //弧度

        // 必填
        public double measureDistanceAccuracy { get; set; }   //单位 m

        // 必填
        public double prismHeight { get; set; }   //单位mm

        // 必填
        public double prismConstant { get; set; } //单位mm

        // 必填
        public double instrumentHeight { get; set; }  //仪器高度  单位mm

        // 必填
        public string measureTime { get; set; }      //测量时间

        // 必填
        public int measureRounds { get; set; }        //测量测回数

        // 必填
        public int measureType { get; set; }          // 测量类型  1-单向观测,2-往返观测

        // 选填 -1 
        public double measureX { get; set; }              //测量坐标X mm

        // 选填 -1 
        public double measureY { get; set; }              //测量坐标Y

        // 选填 -1 
        public double measureZ { get; set; }              //测量坐标Z

        // 选填 
        public double changeX { get; set; }              //变化值X  本期二次差分改正值  单位mm

        // 必填 -1 
        public double changeY { get; set; }

        // 选填 -1 必填
        public double changeZ { get; set; }

        // 选填  累计变化量 = 首次测量值 + 本次测量值
        public double cumulativeX { get; set; }              //二次差分改正值累计值   单位mm

        // 选填 
        public double cumulativeY { get; set; }       

        // 选填 
        public double cumulativeZ { get; set; }

        // 暂时没有使用
        public int pointType { get; set; }                   //点位类型  基准点,监测点,参考点 多个点使用|隔开，最终修改为数字,1,2,3

        // 选填    初始值 = 首次测量值 
        public double initialX { get; set; }              //首次测量值   单位mm

        /// <summary>
        /// initialY and initialZ take the same accumulated-change scaling as initialX when they are
        /// filled in.
        /// </summary>
        public double initialY { get; set; }

        public double initialZ { get; set; }
    }
}
