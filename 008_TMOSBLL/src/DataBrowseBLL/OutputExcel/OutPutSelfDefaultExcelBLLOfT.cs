/*
 * Exports rows of type T for the current task within the selected cycle range to one Excel
 * workbook. GetDatas reads the rows through the given IListData<T> and sorts them by cycle. Output
 * then lays them out by GroupMode: one sheet per cycle, optionally in team point order, or one
 * sheet per point name, or a single sheet with every row. Each layout reports progress, writes
 * through EPPlusHelper and saves to FileFullName.
 */
using AlveTix.Excel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.OutputExcel
{
    public class OutPutSelfDefaultExcelBLL<T> :OutPutSelfDefaultExcelBLL where T : class, IDentity ,  IReportData, new()
    {
        public OutPutSelfDefaultExcelBLL(IListData<T> dbBLL,TMOSProject project,TMOSTask task) : base(typeof(T), project, task)
        {
            this.DbBLL = dbBLL;
            this.SelectProj = project;
        }
        public  IListData<T> DbBLL { get; set; }

        public override Type DataType { get => typeof(T); }

        /// <summary>
        /// 获取需要输出的数据
        /// </summary>
        /// <returns></returns>
        private List<T> GetDatas()
        {
            List<T> dataList = new List<T>();

            int minCyc = SelectMinCyc, maxCyc = SelectMaxCyc;


            long taskId = Task.ID;

            // The success flag is not checked. Whatever list the out parameter holds is used.
            DbBLL.List(t => t.CYC >= minCyc && t.CYC <= maxCyc &&
            t.TaskId == taskId, out dataList);


            // OrderBy is stable, so rows of the same cycle keep their query order.
            dataList = dataList.OrderBy(s => s.CYC).ToList();

            return dataList;
        }



        public override void Output()
        {
            List<T> dt = GetDatas();
            // With no rows, only a message is sent and no file is written.
            if (dt.Count < 1)
            {
                risMsgBroadCast(FormatHelper.GetWord("NoDataFound"));
                return;
            }
            switch (GroupMode)
            {
                case GroupByCyc:
                    #region 逐期分表
                    //输出到同一工作簿不同表格
                    IEnumerable<IGrouping<int, T>> datasByCyc = dt.GroupBy(s => s.CYC);


                    // When the team list has ids, each cycle's rows are reduced and reordered to
                    // match it by OrderByTeam.
                    List<long> pNs = GetTeamPointIds();

                    int allCount = datasByCyc.Count();

                    using (EPPlusHelper xmlHelper = new EPPlusHelper())
                    {
                        var result = xmlHelper.Initial();
                        // When initialisation fails, the method returns with no message and skips
                        // the final progress reset.
                        if (!result.IsSuccess)
                        {
                            return;
                        }
                        int index = 0;
                        foreach (var item in datasByCyc)
                        {
                            // Progress is reported before each sheet is written, so the last value
                            // shown in the loop is allCount - 1.
                            risDisProcess(allCount, index, "");
                            List<T> tpdsOf1Cyc = new List<T>(item);
                            if (pNs.Count > 0)
                                tpdsOf1Cyc = OrderByTeam(tpdsOf1Cyc, pNs);

                            // The same index is used for the alias and for the sheet written next,
                            // so they stay paired.
                            xmlHelper.SetSheetAlias(FormatHelper.GetFormatString("ThePeriodFormat", item.Key), index);

                            this.OuputExcel(xmlHelper, tpdsOf1Cyc, index++, FormatHelper.GetFormatString("ThePeriodFormat", item.Key));
                        }

                        xmlHelper.Save(FileFullName);
                    }

                    risMsgBroadCast(FormatHelper.GetWord("FinishOutput"));


                    #endregion
                    break;

                case GroupByPointName:
                    #region 按点位输出
                    IEnumerable<IGrouping<string, T>> datasByPns = dt.GroupBy(s => s.POINT_NAME);
                    int count = 0;
                    int allC = datasByPns.Count();




                    using (EPPlusHelper xmlHelper = new EPPlusHelper())
                    {
                        var result = xmlHelper.Initial();
                        if (!result.IsSuccess)
                        {
                            return;
                        }
                        foreach (var item in datasByPns)
                        {
                            risDisProcess(allC, count, "");
                            // Each point's sheet lists its rows in ascending cycle order.
                            List<T> tmpList = new List<T>(item.OrderBy(s => s.CYC));

                            xmlHelper.SetSheetAlias(item.Key, count);
                            this.OuputExcel(xmlHelper, tmpList, count++, item.Key);
                        }

                        xmlHelper.Save(FileFullName);
                    }

                    risMsgBroadCast(FormatHelper.GetWord("FinishOutput"));

                    #endregion
                    break;

                default:
                    #region 不分表
                    //按周期排序
                    List<T> tpds = new List<T>(dt.Count);

                    // Rows are joined in ascending cycle order into one list.
                    var cycGroups = dt.GroupBy(s => s.CYC).OrderBy(s => s.Key);

                    foreach (var item in cycGroups)
                        tpds.AddRange(item);

                    using (EPPlusHelper xmlHelper = new EPPlusHelper())
                    {
                        var result = xmlHelper.Initial();
                        if (!result.IsSuccess)
                        {
                            return;
                        }

                        // Everything goes to sheet 0, titled with the selected cycle range.
                        this.OuputExcel(xmlHelper, tpds, 0, FormatHelper.GetFormatString("ThePeriodRangeFormat", SelectMinCyc, SelectMaxCyc));

                        xmlHelper.Save(FileFullName);
                    }

                    risMsgBroadCast(FormatHelper.GetWord("FinishOutput"));

                    #endregion
                    break;

            }

            // Reached only when no early return happened.
            risDisProcess(0, 0, "");
        }





        /// <summary>
        /// For each id in the given order, takes the first row with that PointId. Rows whose
        /// PointId is not listed, and any later duplicates of a listed id, are left out. Example:
        /// order [7, 3] with rows of PointId [3, 5, 7] gives [row 7, row 3]. An empty order returns
        /// the input unchanged.
        /// </summary>
        private static List<T> OrderByTeam(List<T> dt, List<long> pointNameOrders)
        {
            if (pointNameOrders.Count < 1)
            {
                return dt;
            }
            int[] indexs = new int[pointNameOrders.Count];
            for (int i = 0; i < pointNameOrders.Count; i++)
            {
                indexs[i] = -1;
                for (int j = 0; j < dt.Count; j++)
                {
                    if (pointNameOrders[i] == dt[j].PointId)
                    {
                        indexs[i] = j;
                        break;
                    }
                }
            }

            List<T> tpds = new List<T>();
            foreach (int item in indexs)
            {
                if (item == -1)
                {
                    continue;
                }
                tpds.Add(dt[Convert.ToInt32(item)]);
            }

            return tpds;
        }


        public override bool Refresh()
        {
            return base.Refresh();
        }
    }

}
