/*
 * Adds to AreaDef a list of extra points for the scanned area; the list starts empty, so callers
 * can add to it at once.
 */
using System.Collections.Generic;

namespace QuariLor.TsScan
{
    public class ScanAreaDef : AreaDef
    {
        /// <summary>
        /// 被扫描区域加密点
        /// </summary>
        public List<ICoordinate> EncryptePoint
        {
            get { return encryptePoint; }
            set { encryptePoint = value; }
        }

        private List<ICoordinate> encryptePoint = new List<ICoordinate>();
    }
}
