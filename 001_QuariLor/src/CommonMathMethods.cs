namespace QuariLor
{
    /// <summary>
    /// 单位
    /// </summary>
    public enum Unit
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 米
        /// </summary>
        M,
        /// <summary>
        /// 毫米
        /// </summary>
        MM,
        /// <summary>
        /// 毫米/千米
        /// </summary>
        MMpd,
        /// <summary>
		/// 度制角度单位：度
		/// </summary>
		Deg,
        /// <summary>
		/// 度分秒：度.分秒
		/// </summary>
		DMS,
        /// <summary>
		/// 度/千米
		/// </summary>
		Degpd,
        /// <summary>
		/// 度制角度单位：秒
		/// </summary>
		Sec,
        /// <summary>
        /// 度制角度单位：秒/千米
        /// </summary>
        Secpd
    }

    /// <summary>
    /// 角度输出格式
    /// </summary>
    public enum AngleStrFormat
    {
        /// <summary>
        /// 度.分秒(秒后有两位小数)
        /// </summary>
        NORMAL_ANGLE = 0,
        /// <summary>
        /// 度°分秒(格式为  **° **′ **.***″)
        /// </summary>
        SPA_ANGLE = 1,
        // formats TsControlor asks for; DegreeAngToStringAng writes them as SPA_ANGLE until it formats them
        DMS, SEC, PointDel, NoSeperator, DegAndCM,
        // 度°分′秒″ as the point-orientation report asks for it (PointdOrgldReport); written as SPA_ANGLE
        DDDxFF_SS
    }

    /// <summary>
    /// 角度输出格式
    /// </summary>
    public enum OutPutFormat
    {
        /// <summary>
        /// 输出角度制
        /// </summary>
        Degree = 0,
        /// <summary>
        /// 输出弧度制
        /// </summary>
        Radian
    }

    /// <summary>
    /// 睬角方向的天文坐标
    /// </summary>
    public enum VisualAngle
    {
        /// <summary>
        /// 东北
        /// </summary>
        NE = 0,
        /// <summary>
        /// 天底北
        /// </summary>
        ZE,
        /// <summary>
        /// 天底东
        /// </summary>
        ZN
    }
}
