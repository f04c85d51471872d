/*
 * Writes one text file per selected cycle holding the cycle's computed results: OutPut loads each
 * cycle's DataCollection, and GetFileContent turns every Cyc record into one comma-separated line
 * of point name, time and N, E, Z coordinates.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace AlteNia
{
    /// <summary>
    /// 原始数据
    /// </summary>
    public class BrataVelSaveAsInitialData : ResultDSaveAs
    {
        public BrataVelSaveAsInitialData()
        {
            Name = "示例设计院全站仪数据文件";
            FileType = "txt";
        }
        /// <summary>
        /// 输出文件
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                string folder = Path.GetDirectoryName(FileName);
                List<string> files = new List<string>(SelectEndCyc - SelectStartCyc);
                // Cycles run inclusive of both ends; a cycle whose file cannot be written is
                // missing from the returned list, while other cycles still get their files.
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
                {
                    DataCollection dataCollection = AfterMsOneCycHandler
                        .GetDataCollection(SelectProject, SelectTask, i);
                    string file = Path.Combine(folder, $"{SelectTask.TaskName}第{i}周期初始值.txt");
                    try
                    {
                        File.WriteAllText(file, GetFileContent(dataCollection));
                        files.Add(file);
                    }
                    catch { }
                }
                return new CommonExecuteResult<List<string>>(files);
            });
        }
        public static string GetFileContent(DataCollection dataCollection)
        {
            StringBuilder sb = new StringBuilder(10000);
            foreach (Cyc cyc in dataCollection.Cycs)
            {
                // Times use a 24-hour pattern, so a reading at half past two in the afternoon is
                // written as 14:30:00; an empty Cycs list gives an empty file.
                sb.AppendLine($"{cyc.POINT_NAME},{cyc.Time.ToString("yyyy-MM-dd HH:mm:ss")},{cyc.N},{cyc.E},{cyc.Z}");
            }
            return sb.ToString();
        }
    }
}
