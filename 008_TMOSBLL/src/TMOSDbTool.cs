/*
 * Writes the rows of database tables into one text file and reads them back. Each BackUpToCsv call
 * adds a section for one entity type: a "[table]" line, a comma-separated header of column names,
 * then the rows, fetched in ID windows of 300. ReductFromCsv loads the whole file once. It finds
 * its type's section and header through GetCsvColumns, turns each following line into an entity
 * with GetObj, and inserts them in batches through SaveToDb. SaveToDb writes raw INSERT statements
 * that include the ID. Both directions share one file stream and the isInitial flag: the file is
 * opened on the first call and closed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using FreeSql.DataAnnotations;
using AlveTix.IO;
using QuariLor;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TMOSDbTool : IDisposable
    {
        readonly string Db;
        readonly string fileName;
        readonly AlveTix.IDBAccount Account;
        /// <summary>
        /// Staging buffer for the current table's text. It is written to the stream after each ID
        /// window and then cleared, so it holds at most one window's rows plus the section and
        /// header lines.
        /// </summary>
        public StringBuilder Sb = new StringBuilder();

        /// <summary>
        /// Set by whichever of BackUpToCsv or ReductFromCsv runs first, after which neither reopens
        /// the file. Calls on one instance should therefore be all backups or all restores, since
        /// after a backup lines is never loaded.
        /// </summary>
        bool isInitial = false;

        public TMOSDbTool(string outPutFile, string db, AlveTix.IDBAccount account)
        {
            Db = db;
            fileName = outPutFile;
            Account = account;
        }

        /// <summary>
        /// Opened once per instance, truncating for backups or reading for restores, and shared by
        /// all later calls until Dispose.
        /// </summary>
        FileStream fs = null;


        /// <summary>
        /// 指导表备份到文件当中
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void BackUpToCsv<T>() where T : class, IDentity, new()
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch
                {
                    // If the folder cannot be created, the call ends silently: no file is opened
                    // and nothing is written for this type.
                    return;
                }
            }

            if (!isInitial)
            {
                // Truncating an existing file means the first backup on this instance replaces any
                // earlier content, and later calls add their tables after it.
                if (File.Exists(fileName))
                {
                    fs = new FileStream(fileName, FileMode.Truncate, FileAccess.Write);
                }
                else
                {
                    fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                }

                isInitial = true;
            }

            // Types without a TableAttribute are skipped, after the file has already been opened.
            if (!typeof(T).IsDefined(typeof(TableAttribute), false))
            {
                return;
            }

            Sb.Clear();

            // The maximum ID bounds the windows. A failed query, or a largest ID of zero or less,
            // leaves the type out of the file entirely.
            TMOSDbManager<T> fsql = new TMOSDbManager<T>(Db, Account);

            ///查找到ID的最大数量
            if (!fsql.Max(t => t.ID, out long num) || num <= 0)
            {
                return;
            }

            string tableName = FreeSqlEx.BaseDbManager<T>.TableName;
            // The section marker stays in Sb until the first window is written, so a failing first
            // query also keeps it out of the file.
            Sb.AppendLine("[" + tableName + "]");

            bool hasOutputHeader = false;

            int stepCount = 300;

            // IDs are read in windows (i, i+300], the last one clamped to the maximum. With a
            // maximum ID of 650 the windows are (0,300], (300,600] and (600,650]; the next i, 900,
            // exceeds 650 and ends the loop. Rows with an ID of zero or below are never read.
            for (long i = 0; i <= (int) num; i += stepCount)
            {
                long id2 = i + stepCount;
                if (id2 > num) id2 = num;

                // A failed window ends the backup of this type, and windows written before it stay
                // in the file, so the section is left partial.
                if (!fsql.ExecuteDt(t => t.ID > i && t.ID <= id2, out DataTable dt))
                {
                    return;
                }


                // The header is taken from the columns of the first window's result, which still
                // carries its columns even when it has no rows.
                if (!hasOutputHeader)
                {
                    OutPutHeader(dt);
                    hasOutputHeader = true;
                }

                string[] arr = new string[dt.Columns.Count];

                for (int p = 0; p < dt.Rows.Count; p++)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        object v = dt.Rows[p][j];
                        // Database NULLs arrive as DBNull rather than null, and DBNull's ToString
                        // gives an empty string, so both become empty fields.
                        if (v != null)
                        {
                            arr[j] = v.ToString();
                        }
                        else
                        {
                            arr[j] = string.Empty;
                        }
                    }

                    Sb.AppendLine(string.Join(",", arr));
                }


                // Each window is encoded as UTF-8 and written straight to the shared stream.
                var bytes = Encoding.UTF8.GetBytes(Sb.ToString());
                fs.Write(bytes, 0, bytes.Length);

                Sb.Clear();

                if (id2 > num) break;
            }
        }

        /// <summary>
        /// Non-empty lines of the whole file, loaded on the first restore and searched again for
        /// each later type.
        /// </summary>
        string[] lines = null;

        /// <summary>
        /// 从CSV中还原
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public CommonExecuteResult<int> ReductFromCsv<T>() where T : class, IDentity, new()
           
        {
            CommonExecuteResult<int> result = new CommonExecuteResult<int>();
            // Types without a TableAttribute count as a success with nothing restored.
            if (!typeof(T).IsDefined(typeof(TableAttribute), false))
            {
                result.IsSuccess = true;
                return result;
            }

            if (!isInitial)
            {
                if (File.Exists(fileName))
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    result.InnerException = new Exception(fileName + "不存在");
                    return result;
                }

                // Splitting on both CR and LF with empty entries removed drops blank lines, so
                // every index into lines refers only to non-empty lines.
                string whole = File.ReadAllText(fileName);
                lines = whole.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);

                isInitial = true;
            }

            fs.Position = 0;
            var dbItems = GetDbProperties<T>();
            TMOSDbManager<T> fsql = new TMOSDbManager<T>(Db, Account);
            List<T> list = new List<T>();
            // dataStartLine is the index just after this type's header line.
            string[] columns = GetCsvColumns(lines, FreeSqlEx.BaseDbManager<T>.TableName, dbItems, out int dataStartLine);

            if (columns == null)
            {
                result.IsSuccess = false;
                result.InnerException = new Exception(FreeSqlEx.BaseDbManager<T>.TableName + "表没有数据");
                return result;
            }

            string line = null;
            for (int i = dataStartLine; i < lines.Length; i++)
            {
                line = lines[i];
                // Any line containing '[' is taken as the start of the next section and ends this
                // table.
                if (line.Contains("["))
                {
                    break;
                }

                // A row with too few fields comes back null and is skipped without being counted.
                T model = GetObj<T>(columns, dbItems, line);
                if (model != null)
                {
                    list.Add(model);
                }

                // A batch is flushed once it reaches 51 rows. Content adds up the rows of batches
                // whose insert failed, while IsSuccess is still set to true at the end.
                if (list.Count > 50)
                {
                    if (!SaveToDb(dbItems, list, fsql))
                    {
                        result.Content += list.Count;
                    }

                    list.Clear();
                }
            }

            if (list.Count > 0)
            {
                if (!SaveToDb(dbItems, list, fsql))
                {
                    result.Content += list.Count;
                }
            }

            result.IsSuccess = true;
            return result;
        }

        private T GetObj<T>(string[] csvColumns, List<PropertyInfo> propertyInfos, string line) where T : class, new()
        {
            // Empty fields are not removed, so each value keeps the position of its header column
            // and empty values reach SetInstanceValue as empty strings.
            string[] fields = line.Split(',');
            T model = new T();
            for (int i = 0; i < csvColumns.Length; i++)
            {
                // Header columns that match no property are skipped, so the file may carry columns
                // the entity does not have.
                var info = propertyInfos.FirstOrDefault(t => t.Name == csvColumns[i]);
                if (info == null)
                {
                    continue;
                }

                // A line shorter than a matched column position makes the whole row null instead
                // of a partly filled object.
                if (i >= fields.Length)
                {
                    return default;
                }

                string instanceValue = fields[i];
                InputSettingBLL.SetInstanceValue(info, model, instanceValue);
            }

            return model;
        }


        /// <summary>
        /// 找到CSV当中的表头
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        [Description("找到CSV当中的表头")]
        private static string[] GetCsvColumns(string[] lines, string table, List<PropertyInfo> propertyInfos,
            out int dataStartLine)
        {
            int i = 0;
            bool founded = false;
            for (i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("[" + table + "]"))
                {
                    founded = true;
                    continue;
                }

                if (!founded)
                {
                    continue;
                }

                // The line after the marker must look like this type's header: at least one name
                // equal to a property, and at least half as many names as properties by integer
                // division. With 9 properties, 9 / 2 = 4, so 4 or more names pass. Otherwise the
                // search goes on for a later marker of the same table.
                var items = lines[i].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                bool hasSame = false;
                foreach (var item in items)
                {
                    if (propertyInfos.FirstOrDefault(t => t.Name == item) != null)
                    {
                        hasSame = true;
                        break;
                    }
                }

                if (!hasSame)
                {
                    founded = false;
                    continue;
                }

                if (items.Length < propertyInfos.Count / 2)
                {
                    founded = false;
                    continue;
                }

                dataStartLine = i + 1;
                return items;
            }

            // No section or no acceptable header gives -1 and null, which ReductFromCsv reports as
            // the table having no data.
            dataStartLine = -1;
            return null;
        }

        /// <summary>
        /// 向数据库中插入数据，为了让自增ID也插入，所以用sql语句来插
        /// </summary>
        /// <param name="propertyInfos"></param>
        /// <param name="objs"></param>
        /// <param name="fsql"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        [Description("向数据库中插入数据，为了让自增ID也插入，所以用sql语句来插")]
        private bool SaveToDb<T>(List<PropertyInfo> propertyInfos, List<T> objs, TMOSDbManager<T> fsql)
            where T : class, IDentity, new()
        {
            // The column list follows the property order from GetDbProperties, not the CSV order,
            // and every value row uses the same order, so the ID is inserted explicitly.
            string dbItems = string.Join(",", propertyInfos.Select(t => t.Name));

            // One multi-row INSERT is built for the whole batch, so if ExecuteSql fails, the batch
            // counts as lost as a whole.
            string inserSql = "INSERT INTO " + fsql.AsTable(FreeSqlEx.BaseDbManager<T>.TableName) + "(" + dbItems +
                              ") VALUES";

            string[] objValues = new string[objs.Count];

            for (int i = 0; i < objs.Count; i++)
            {
                T t = objs[i];
                string[] values = new string[propertyInfos.Count];
                for (int j = 0; j < propertyInfos.Count; j++)
                {
                    PropertyInfo info = propertyInfos[j];
                    object pv = info.GetValue(t);

                    if (pv is DateTime)
                    {
                        // DateTime values, nullable ones included, lose fractional seconds here.
                        values[j] = "'" + ((DateTime) pv).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                    }
                    else if (info.PropertyType == typeof(string))
                    {
                        // Strings are tested before nulls, so a null string is written as ''
                        // rather than NULL. Single quotes are doubled to keep the literal closed.
                        values[j] = string.Format("'{0}'", Convert.ToString(pv).Replace("'", "''"));
                    }
                    else if (info.PropertyType.IsEnum)
                    {
                        // Enums and bools are written as integers, so true becomes 1.
                        values[j] = Convert.ToInt32(pv).ToString();
                    }
                    else if (info.PropertyType == typeof(bool))
                    {
                        values[j] = Convert.ToInt32(pv).ToString();
                    }
                    else if (pv == null)
                    {
                        values[j] = "NULL";
                    }
                    else if (pv is Guid)
                    {
                        values[j] = "'" + pv + "'";
                    }
                    else
                    {
                        values[j] = pv.ToString();
                    }
                }

                // For example, a row with ID 5, Name O'Neil and a true flag becomes
                // (5,'O''Neil',1).
                objValues[i] = "(" + string.Join(",", values) + ")";
            }

            inserSql = inserSql + string.Join(",", objValues) + ";";
            // A false result makes ReductFromCsv count the whole batch as lost.
            return fsql.ExecuteSql(inserSql);
        }

        /// <summary>
        /// 获取需要存入数据库的属性，排除忽略的、过时的、静态的以及类类型（字符串除外）的属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        static List<PropertyInfo> GetDbProperties<T>()
        {
            PropertyInfo[] array = typeof(T).GetProperties();
            List<PropertyInfo> list = new List<PropertyInfo>(array.Count());
            foreach (PropertyInfo propertyInfo in array)
            {
                // Columns marked IsIgnore are left out of both parsing and inserting.
                if (propertyInfo.IsDefined(typeof(ColumnAttribute), false))
                {
                    ColumnAttribute columnAttribute =
                        (ColumnAttribute) propertyInfo.GetCustomAttribute(typeof(ColumnAttribute), false);
                    if (columnAttribute.IsIgnore)
                    {
                        continue;
                    }
                }

                if (propertyInfo.IsDefined(typeof(ObsoleteAttribute), false))
                {
                    continue;
                }

                // A write-only property has no getter, so its setter decides whether it is static.
                // Static properties are left out.
                if (!(propertyInfo.GetMethod?.IsStatic ?? propertyInfo.SetMethod.IsStatic))
                {
                    if (!propertyInfo.PropertyType.IsClass || propertyInfo.PropertyType == typeof(string))
                    {
                        list.Add(propertyInfo);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// GetCsvColumns later matches these names against property names, so a restore finds the
        /// header only if enough of them equal those names.
        /// </summary>
        private void OutPutHeader(DataTable dt)
        {
            string[] arr = new string[dt.Columns.Count];
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                arr[j] = dt.Columns[j].ColumnName;
            }

            Sb.AppendLine(string.Join(",", arr));
        }

        /// <summary>
        /// Closes the stream opened by whichever method ran first. If neither method opened the
        /// file, there is nothing to close.
        /// </summary>
        public void Dispose()
        {
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
            }
        }
    }
}
