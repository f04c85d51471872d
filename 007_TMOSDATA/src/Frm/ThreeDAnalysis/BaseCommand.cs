/*
 * Stores the main form that each derived 3D command acts on.
 */
namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public abstract class BaseCommand 
    {
        protected readonly Frm_Main frm_main;
        public BaseCommand(Frm_Main frm_main)
        {
            this.frm_main = frm_main;
        }
    }
}
