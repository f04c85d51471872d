/*
 * Carries options for a delete request: a cancel flag, a just-delete-Sp flag that starts false, a
 * delete-Sp-and-data flag that starts true, and a list of point names.
 */
using System.Collections.Generic;

namespace TMOS_BLL.OperationBLL
{
    public class DeleteExitedDataSpArgs
    {
        private bool cancel = false;
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
        private bool isJustDeleteSp = false;
        public bool IsJustDeleteSp
        {
            get { return isJustDeleteSp; }
            set
            {
                isJustDeleteSp = value;
            }
        }
        /// <summary>
        /// The two mode flags are independent, so setting IsJustDeleteSp does not clear this
        /// default of true.
        /// </summary>
        private bool isDeleteSpAndData = true;
        public bool IsDeleteSpAndData
        {
            get { return isDeleteSpAndData; }
            set { isDeleteSpAndData = value; }
        }
        private List<string> pointNames = new List<string>();

        /// <summary>
        /// There is no setter, so callers fill this one list in place; it starts empty rather than
        /// null.
        /// </summary>
        public List<string> PointNames
        {
            get { return pointNames; }
        }
    }
}
