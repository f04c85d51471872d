/*
 * Carries one point's name and N, E, Z coordinates plus a continue flag, each property a plain get
 * and set over a private field.
 */
namespace TMOS_BLL.OperationBLL
{
    public class InputCoordEventArgs
    {
        /// <summary>
        /// 是否继续输入
        /// </summary>
        public bool IsContinue
        {
            get { return isContinue; }
            set { isContinue = value; }
        }
        /// <summary>
        /// Defaults to false, so IsContinue reads false unless a handler sets it.
        /// </summary>
        private bool isContinue = false;
        /// <summary>
        /// 该点的点名
        /// </summary>
        public string POINT_NAME
        {
            get { return pOINT_NAME; }
            set { pOINT_NAME = value; }
        }
        /// <summary>
        /// 该点的N值
        /// </summary>
        public double N
        {
            get { return n; }
            set { n = value; }
        }
        /// <summary>
        /// 该点的E值
        /// </summary>
        public double E
        {
            get { return e; }
            set { e = value; }
        }
        /// <summary>
        /// 该点Z值
        /// </summary>
        public double Z
        {
            get { return z; }
            set { z = value; }
        }

        /// <summary>
        /// Until they are set, the name is null and N, E, Z are 0.
        /// </summary>
        private string pOINT_NAME;
        private double n;
        private double e;
        private double z;
    }
}
