/*
 * Container that carries a project, a task, a cycle number and the per-cycle measurement lists
 * between processing steps: error points, warm data, cycles, channels and adjustment start points.
 * Clone<T> fills a new collection of a derived type that shares the project, the task and the list
 * elements with this one. DeepClone builds a plain DataCollection in which the project, the task
 * and every list element are cloned. Both methods also copy the base class's OriginalDatas and
 * CycInfos.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuataLor;

namespace TMOS_BLL.Model
{
    /// <summary>
    /// 传递数据的容器
    /// </summary>
    public class DataCollection: BaseDataCollection
    {
        public TMOS_DAL.MODEL.TMOSProject TMOSProject
        {
            get;
            set;
        }

        public TMOS_DAL.MODEL.TMOSTask Task
        {
            get;
            set;
        }

        [Description("周期")]
        public int DataCyc
        {
            get; set;
        }

        public List<ErrorPoint> ErrorPoints { get; } = new List<ErrorPoint>();

        public List<WarmData> WarmDatas { get; } = new List<WarmData>();

        /// <summary>
        /// The capacity of 1000 only reserves space. The list still grows past it.
        /// </summary>
        public List<Cyc> Cycs { get; } = new List<Cyc>(1000);

        public List<Ch> Chs { get; } = new List<Ch>(1000);

        /// <summary>
        /// 缓存的Dataview
        /// </summary>
        public CycDvd CycDvds { get; set; } = new CycDvd();

        /// <summary>
        /// 平差时用到的学习值
        /// </summary>
        [Description("平差时用到的学习值坐标")]
        public List<IAdjIniPoint> AjdIniCsPoints { get; } = new List<IAdjIniPoint>();

        /// <summary>
        /// 克隆
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Clone<T>() where T : DataCollection, new()
        {
            // AddRange appends references, so reference-type elements are shared. Changing an
            // element through either collection shows in both.
            var newColl = new T();
            newColl.TMOSProject = this.TMOSProject;
            newColl.Task = this.Task;
            newColl.DataCyc = this.DataCyc;

            newColl.OriginalDatas.AddRange(OriginalDatas);
            newColl.ErrorPoints.AddRange(ErrorPoints);
            newColl.WarmDatas.AddRange(WarmDatas);
            newColl.Cycs.AddRange(Cycs);
            newColl.CycInfos.AddRange(CycInfos);
            newColl.Chs.AddRange(Chs);
            newColl.AjdIniCsPoints.AddRange(AjdIniCsPoints);

            return newColl;
        }

        public DataCollection DeepClone()
        {
            // The result is always the base DataCollection type, even when called on a subclass.
            // TMOSProject and Task must be non-null, or the Clone call throws.
            var newColl = new DataCollection
            {
                TMOSProject = this.TMOSProject.Clone(),
                Task = this.Task.Clone(),
                DataCyc = this.DataCyc,
            };

            // OriginalData and CycInfo clones are cast with as, so a Clone that returns another
            // type adds null entries.
            newColl.OriginalDatas.AddRange(OriginalDatas.Select(t => t.Clone() as OriginalData));
            newColl.ErrorPoints.AddRange(ErrorPoints.Select(t => t.Clone()));
            newColl.WarmDatas.AddRange(WarmDatas.Select(t => t.Clone()));
            newColl.Cycs.AddRange(Cycs.Select(t => t.Clone()));
            newColl.CycInfos.AddRange(CycInfos.Select(t => t.Clone() as CycInfo));
            newColl.Chs.AddRange(Chs.Select(t => t.Clone()));
            newColl.AjdIniCsPoints.AddRange(AjdIniCsPoints.Select(t => t.Clone()));

            return newColl;
        }
    }
}
