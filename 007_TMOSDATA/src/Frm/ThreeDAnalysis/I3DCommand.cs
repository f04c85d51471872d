namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 三维控制命令接口
    /// </summary>
    public interface I3DCommand
    {
        //执行
        void Do();

        //撤销
        void Cancel();
    }
}
