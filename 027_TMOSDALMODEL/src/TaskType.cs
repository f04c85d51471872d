namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 任务类型
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// 单站自动化监测
        /// </summary>
        [TaskTypeDescription("SingleStationMonitorTask"
            ,  Alias = "單站自动化監测"
            , NeedSetStation = true
            , NeedSetTeam = true
            , NeedSetTime = true
            , NeedSetMsMethod = true
            , IsMulTeamTask = false
            , IsEnableUpLoad = true
            , IsEnableSuppleData= true
            , IsEnableAutoCal=true
            , IsEnableAutoDeleteCyc =true
            , IsEnableUseRemoveControl = true)]
        SingleStFxdMs,

        /// <summary>
        /// 多站半自动化监测
        /// </summary>
        [TaskTypeDescription("MultiStationMonitorFlowTask"
            , Alias = "多站半自动化監测"
            , NeedSetStation =true
            ,NeedSetTeam = true
            ,NeedSetTime =false
            ,IsEnableSuppleData = true
            , NeedSetMsMethod = true
            ,IsEnableUpLoad = false
            , IsEnableAutoCal =false
            , IsMulTeamTask = false)]
        MultiStFlowMs,

        /// <summary>
        /// 多站自动化监测
        /// </summary>
        [TaskTypeDescription("MultiStationMonitorFixTask"
            , Alias = "多站自动化監测"
            , NeedSetStation = false
            , NeedSetTeam = false
            , NeedSetTime = true
            , NeedSetMsMethod = true
            , IsEnableSuppleData = true
            , IsEnableUpLoad = true
            , IsMulTeamTask = true
            , IsEnableAutoCal = true)]
        MultiStFxdMs,

        

        /// <summary>
        /// 单站补测
        /// </summary>
        [TaskTypeDescription("SingleStationAdditionalMeasure"
            , Alias = "單站自动化監测補测"
            , NeedSetStation =true
            ,NeedSetTeam =false
            ,NeedSetTime = false
            ,NeedSetMsMethod =false
            ,IsEnableUpLoad = false
            , IsMulTeamTask =false
            , IsEnableAutoCal =false)]
        SingleStBc=9,

        


        /// <summary>
        /// 导线测量
        /// </summary>
        [TaskTypeDescription("TraverseMeasure"
            ,NeedSetStation =true
            ,NeedSetTeam =false
            ,NeedSetTime =false
            ,IsEnableUpLoad  =false
            ,NeedSetMsMethod =true
            ,IsMulTeamTask =false
            ,IsEnableAutoCal =false)]
        Traverse =10,

      

        /// <summary>
        /// 联合单站自动化监测任务(走向统一的监测)
        /// </summary>
        [TaskTypeDescription("SingleStationMeasureTask"
            , NeedSetStation =true
            , NeedSetTeam = true
            ,NeedSetTime = true
            ,IsEnableUpLoad = true
            , NeedSetMsMethod = true
            , IsMulTeamTask = false
            , IsEnableSuppleData = true
            ,IsEnableUseRemoveControl = true
            ,IsEnableAutoDeleteCyc = false
            ,IsEnableUsePointNameReset = false
            , IsEnableAutoCal = false)]
        UniteSingleStTask = 11,

        /// <summary>
        /// 计算任务
        /// </summary>
        [TaskTypeDescription("CalculationTask"
            ,NeedSetStation =false
            ,NeedSetTeam = false
            ,NeedSetTime = false
            ,IsEnableUpLoad=true
            ,NeedSetMsMethod=false
            ,IsMulTeamTask = false
            , IsEnableSuppleData =true
            , IsEnableAutoDeleteCyc =true
            ,IsEnableUseRemoveControl =false
            , IsEnableAutoCal = true)]
        CalculationTask = 12,

        /// <summary>
        /// 单站数据接受任务
        /// </summary>
        [TaskTypeDescription("SingleStDataReceiveTask"
            ,NeedSetStation =false
            ,NeedSetTeam =false
            ,NeedSetTime =false
            ,IsEnableUpLoad =false
            ,NeedSetMsMethod =false
            , IsEnableSuppleData =true
            , IsMulTeamTask =false
            ,IsEnableUseRemoveControl =false
            ,IsEnableAutoDeleteCyc =false
            ,IsEnableUsePointNameReset =true
            ,IsEnableAutoCal =false)]
        UniteSingleStDataReceiveTask =13,

    }
}
