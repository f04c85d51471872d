/*
 * Idle command: Do clears the view's pick callback so clicks reach no command, and Cancel has
 * nothing to undo.
 */
namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public class NoneCommand : BaseCommand, I3DCommand
    {
        public NoneCommand(Frm_Main frm_main) : base(frm_main)
        {
        }

        public void Cancel()
        {
         
        }

        public void Do()
        {
            frm_main.GetPointCallBack = null;
        }
    }
}
