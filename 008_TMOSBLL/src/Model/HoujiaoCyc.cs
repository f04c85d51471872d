/*
 * Resection target that also implements the adjustment data interfaces. It exposes its target
 * typed as StudyPoint and can raise a change notification for every property.
 */
using System.Reflection;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;
using TsControlor.BLL.Resection;
using TsControlor.Model;

namespace TMOS_BLL.Model
{
    public class HoujiaoCyc : ResectionTarget, IAdjData, IHarAdjData, IHDAdjData, IVDAdjData
    {
        public new StudyPoint Target
        {
            // The as cast returns null when the base target is not a StudyPoint.
            get { return base.Target as StudyPoint; }
            set { base.Target = value; }
        }

        public HoujiaoCyc(BaseCsPoint point, ReflectorDefine reflector)
            :base(point, reflector)
        {
        }

        public void RisPropertyChanged()
        {
            // base.GetType() still returns the runtime type, so every public property of the
            // actual object is notified.
            var prop = base.GetType().GetProperties();
            foreach (var pro in prop)
            {
                base.risPropertyChanged(pro.Name);
            }
        }
    }
}
