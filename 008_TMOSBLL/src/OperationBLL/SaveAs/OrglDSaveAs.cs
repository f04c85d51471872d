/*
 * Base type for "save as" export formats. It holds the export settings that callers fill in before
 * exporting: project, task, station range, point team, file name, directory and encoding. It also
 * carries the flags and tips subclasses use to declare a format's needs, and a progress callback
 * raised through risProcessChange. Two static helpers reorder raw observations round by round (by
 * CH) into a face-left/face-right sequence for writers. ArrangeByChMethod puts the most-observed
 * point at the two ends of each round. ArrangeByFullCircleMethod rebuilds a closed face-left sweep
 * followed by the face-right sweep in reverse.
 */
using QuariLor;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TsControlor.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 另存为操作类
    /// </summary>
    public abstract class OrglDSaveAs
    {

        /// <summary>
        /// 另存输出的Key
        /// </summary>
        public string LongName => Name + "/" + FileType;

        /// <summary>
        /// 输出类型的名称
        /// </summary>
        public string Name { get; protected set; }

        private bool needUserData = false;
        /// <summary>
        /// 需要额外用户参数
        /// </summary>
        public bool NeedUserData
        {
            get
            {
                return needUserData;
            }

            protected set
            {
                needUserData = value;
            }
        }

        private string userDataTips = "不需要用户数据";
        /// <summary>
        /// 额外用户参数的提示信息
        /// </summary>
        public string UserDataTips
        {
            get
            {
                return userDataTips;
            }

            protected set
            {
                userDataTips = value;
            }
        }

        /// <summary>
        /// 用户参数
        /// </summary>
        public string UserData { get; set; }

        //进度变化事件
        public Action<int, int, string> ProcessChangeEvent { get; set; }

        /// <summary>
        /// 实际的输出的文件名--如果存在同名文件 则为另存为的新文件
        /// </summary>
        public string ActualOutputFile { get; protected set; } = String.Empty;

        /// <summary>
        /// 报告进度变化
        /// </summary>
        /// <param name="max"></param>
        /// <param name="value"></param>
        /// <param name="DoingWhat"></param>
        protected void risProcessChange(int max, int value,string DoingWhat)
        {
            // Without a subscriber, progress reports are silently dropped.
            if (ProcessChangeEvent != null)
            {
                ProcessChangeEvent(max, value,DoingWhat);
            }
        }

        /// <summary>
        /// 上一次的错误消息
        /// </summary>
        public string LastError { get; set; }

        //所选项目
        public TMOSProject SelectProject { get; set; }

        /// <summary>
        /// 所选任务
        /// </summary>
        protected TMOSTask task;
        public TMOSTask SelectTask
        {
            get { return task; }
            set
            {
                task = value;
            }
        }

        /// <summary>
        /// 所选起始测站
        /// </summary>
        private int startCyc;
        public int SelectStartCyc
        {
            get { return startCyc; }
            set
            {
                startCyc = value;
            }
        }

        /// <summary>
        /// 所选结止测站
        /// </summary>
        private int endCyc;
        public int SelectEndCyc
        {
            get { return endCyc; }
            set
            {
                endCyc = value;
            }
        }

        /// <summary>
        /// 内部或外部点组
        /// </summary>
        public long SelectPointTeam { get; set; } = -1;

        /// <summary>
        /// 输出文件名
        /// </summary>
        private string fileName;
        public string FileName
        {
            get { return fileName; }
            // ActualOutputFile takes the file name only while it is still empty. Later FileName
            // assignments leave it unchanged, so a different actual output path set before or
            // after the first assignment is kept.
            set
            {
                fileName = value;
                if (string.IsNullOrEmpty(ActualOutputFile))
                {
                    ActualOutputFile = value;
                }
            }
        }

        /// <summary>
        /// 输出类型 默认为txt
        /// </summary>
        public string FileType { get; protected set; } = "txt";

        /// <summary>
        /// 是否可以输入相应的类型数据
        /// </summary>
        public bool CanInputToTMOS { get; protected set; }

        /// <summary>
        /// 输出的文件夹
        /// </summary>
        public string FileDir { get; set; }

        /// <summary>
        /// 编码格式
        /// </summary>
        private Encoding enCoding = new UTF8Encoding(false);
        public Encoding EnCoding
        {
            get { return enCoding; }
            // Assignments are ignored unless the subclass enabled EnableSelectEncoding, so such
            // formats always write UTF-8 without a byte-order mark.
            set
            {
                if (EnableSelectEncoding)
                {
                    enCoding = value;
                }
            }
        }

        /// <summary>
        /// 可设置编码格式
        /// </summary>
        public bool EnableSelectEncoding { get; protected set; }


        
        /// <summary>
        /// 该输出方式可以选择是否输出未输出成功的点
        /// </summary>
        public bool EnableSelectNotOuputPoints { get; protected set; }

        /// <summary>
        /// 导出时将这些点排除（防止重复）
        /// </summary>
        public List<long> NotOutputPoints { get; } = new List<long>();

        /// <summary>
        /// 重排数据，按测量顺序将数据顺次排列---CH相同者按测量顺序（先排数量多的，所有点都有的点 ，需正倒镜都能观测）
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static List<OriginalData> ArrangeByChMethod(List<OriginalData> datas)
        {
            // Example round: best point A observed at t1 face left, t2 face right, t3 face left
            // and t4 face right; B and C each observed once in each face. Output is A(t1), A(t2),
            // B left, B right, C left, C right, A(t3), A(t4). The other points keep their group
            // order, each sorted by Var so face left comes first. Best-point observations beyond
            // the first two left/right pairs are not placed in the output.
            var result = new List<OriginalData>();
            // Each CH round is arranged in turn, lowest first. An empty input gives an empty list.
            foreach (var pointIndexs in datas.GroupBy(d => d.CH).OrderBy(c=>c.Key))
            {
                //第一步：取测量值数量最多的点，观测顺序：正倒镜观测顺序：正镜-》倒镜
                var times = -1L;
                // Starting below any real count guarantees the first point group becomes the
                // candidate. The strict ">" keeps the first-seen point when counts tie. Because
                // every CH group has at least one point, times always ends up as a real PointId.
                var counts = int.MinValue;
                //以点Id标识测量值数量
                foreach (var s in pointIndexs.GroupBy(t => t.PointId))
                {
                    //以点的正倒镜的数据---点数组中一个子元素代表该点的数据
                    var c = s.Count();
                    if (c > counts)
                    {
                        counts = c;
                        times = s.Key;
                    }
                }

                //重新组织成列表
                var bast = new List<OriginalData>();
                var ost = pointIndexs.GroupBy(d => d.PointId);
                //后续的点集
                List<OriginalData> foots = null;

                // The best point's observations are ordered by time so that Find below picks its
                // earliest face-left and face-right readings. Every other point is appended in
                // group order, sorted by vertical angle.
                foreach (var p in ost)
                {
                    //如果该组中的数据包含了最佳组，便先将最佳组中的数据放入该结果集
                    if (p.Key == times)
                    {
                        foots = p.OrderBy(t=>t.SEARCH_TIME).ToList();
                    }
                    else
                    {
                        //如果不是最佳组，则将数据放入后续数据中
                        bast.AddRange(p.OrderBy(c => c.Var));
                    }
                }
                //将正倒镜观测值放入后续的点的两边
                if (foots != null)
                {
                    //从数组中查找正镜的数据
                    var fo = foots.Find(c => c.Var < 180);
                    //从数组中查找倒镜的数据
                    var fe = foots.Find(c => c.Var > 180);
                    //如果正倒镜数据都存在 则放在数组中的第一组
                    if (fo != null && fe != null)
                    {
                        // Inserting face right first and then face left at index 0 leaves the
                        // order face left, face right at the head.
                        bast.Insert(0, fe);
                        bast.Insert(0, fo);
                    }
                    // Both are removed even when only one was found. Removing a null matches
                    // nothing here, and the lone reading found is simply dropped. The next Find
                    // calls therefore see only the remaining readings.
                    foots.Remove(fo);
                    foots.Remove(fe);

                    //查找最优组最左侧点的镜位
                    var fo1 = foots.Find(c => c.Var < 180);
                    //查找最优组最右侧点的镜位
                    var fe1 = foots.Find(c => c.Var > 180);
                    //如果都存在放在数组的最后位置
                    if (fo1 != null && fe1 != null)
                    {
                        // The second face-left/face-right pair of the best point closes the round
                        // at the end. It is added only when both faces are present.
                        bast.Add(fo1);
                        bast.Add(fe1);
                    }
                }

                result.AddRange(bast);
            }

            return result;
        }



        //按设备方式归整，就是一个圆周多次测回
        public static List<OriginalData> ArrangeByFullCircleMethod(List<OriginalData> datas)
        {

            // Example round: face left A(t1), B(t2), C(t3), A(t4); face right A(t5), C(t6), B(t7),
            // A(t8). Output is A(t1), B, C, A(t4), A(t5), C, B, A(t8). The closing point A frames
            // each half, and the face-right middle follows the face-left middle in reverse.
            List<OriginalData> results = new List<OriginalData>();
            foreach (var initCH in datas.GroupBy(d => d.CH).OrderBy(c => c.Key))
            {

                List<OriginalData> oneCH = new List<OriginalData>();
                var Left = initCH.Where(t => t.Var < 180).ToList();
                var LeftGs=Left.GroupBy(d => d.POINT_NAME);
                List<OriginalData> LeftG = null;
                foreach (var g in LeftGs)
                {
                    // The closing point is the first point name with exactly two face-left
                    // readings. Its earlier reading opens the sweep and its later reading closes
                    // it.
                    if (g.Count() == 2)
                    {
                        LeftG = g.ToList();
                        break;
                    }
                }

                // Without a closing pair, the round is passed through unchanged in its input
                // order.
                if (LeftG == null)
                {
                    //直接放置
                    results.AddRange(initCH);
                    continue;
                    
                }

                // Only face-left readings strictly between the two closing readings in time form
                // the middle, sorted by time.
                var LeftStart = LeftG[0].SEARCH_TIME < LeftG[1].SEARCH_TIME ? LeftG[0] : LeftG[1];
                var LeftEnd = LeftG[0].SEARCH_TIME > LeftG[1].SEARCH_TIME? LeftG[0] : LeftG[1];

                //中间部分
                var CenterG = Left.Where(t => t.SEARCH_TIME > LeftStart.SEARCH_TIME && t.SEARCH_TIME < LeftEnd.SEARCH_TIME).OrderBy(t=>t.SEARCH_TIME).ToList();
                oneCH.Add(LeftStart);
                oneCH.AddRange(CenterG);
                oneCH.Add(LeftEnd);



                var Right = initCH.Where(t => t.Var > 180).ToList();
                var RightGs = Right.GroupBy(d => d.POINT_NAME);
                List<OriginalData> RightG = null;
                foreach (var g in RightGs)
                {
                    if (g.Count() == 2)
                    {
                        RightG = g.ToList();
                        break;
                    }
                }

                // Without a face-right closing pair, the whole round is again passed through
                // unchanged. The face-left part already collected in oneCH is discarded.
                if (RightG == null)
                {
                    results.AddRange(initCH);
                    continue;
                }
                //右半
                var RightStart = RightG[0].SEARCH_TIME < RightG[1].SEARCH_TIME ? RightG[0] : RightG[1];
                var RightEnd = RightG[0].SEARCH_TIME > RightG[1].SEARCH_TIME ? RightG[0] : RightG[1];

                oneCH.Add(RightStart);
                // Walking the face-left middle backwards gives the reversed face-right order. For
                // each point, the first face-right reading with the same PointId is taken.
                // Face-right readings whose point is absent from the left middle are left out, and
                // a middle point with no face-right reading adds nothing.
                for (int index = CenterG.Count-1; index >=0; index--)
                {
                    var p = CenterG[index];

                    var F= Right.FirstOrDefault(t => t.PointId == p.PointId);
                    if (F != null)
                    {
                        oneCH.Add(F);
                    }
                }

                oneCH.Add(RightEnd);


                results.AddRange(oneCH);

            }

            return results;
        }
    }
}
