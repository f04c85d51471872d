/*
 * Moves objects to and from delimited text files by reflection. InputSettingBLL reads each record,
 * splits it into fields, and assigns the fields by position to a chosen, ordered list of
 * properties, converting each text field to the property's type. OutputSettingBLL writes objects,
 * or DataTable rows, as records built from those same chosen properties, optionally preceded by a
 * header of display names. The path, separators, encoding and property list are inherited from
 * FileWRter, and both directions rely on the same field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using QuariLor;
using System.ComponentModel;
using System.Data;

namespace AlveTix.IO
{
    /// <summary>
    /// 属性名称特性
    /// </summary>
    public class PropertyAttr
    {
        /// <summary>
        /// 显示的名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Passes the attribute's DisplayName through FormatHelper.GetWord on every read,
                // so the text follows whatever that helper returns at the time.
                return FormatHelper.GetWord(ProAttribute.DisplayName);
            }
        }
        /// <summary>
        /// 此Model的MODEL类型
        /// </summary>
        public PropertyInfo PropertyInfo { get; set; }
        /// <summary>
        /// 对某字段属性的描述
        /// </summary>
        public ProAttribute ProAttribute { get; set; }
    }

    /// <summary>
    /// Builds objects from a delimited text file; the path, the record and field separators and the
    /// ordered list of chosen properties come from the FileWRter base.
    /// </summary>
    public class InputSettingBLL : FileWRter
    {
       
        public InputSettingBLL(Type t) : base(t, false)
        {

        }

        /// <summary>
        /// 输入信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> Invoke<T>() where T : new()
        {
            List<T> r = new List<T>();
            // With no path set, or when the file cannot be read, an empty list comes back and the
            // read error is dropped.
            if (string.IsNullOrEmpty(FileFullName))//是否设定了路径
            {
                return r;
            }
            else
            {
                if (!FileHelper.ReadString(FileFullName, out string str, out string error))
                {
                    return r;
                }
                // Records end at a line break or at the first character of End, and blank records
                // are dropped; when End is empty, '\0' is used as that separator character.
                string[] lines = str.Split(new char[] { this.End.Length > 0 ? End[0] : '\0', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                {
                    risDisProcess(lines.Length, lineIndex + 1, "正在读取数据");

                    // Empty fields are kept, so field positions stay aligned with property
                    // positions.
                    string[] values = lines[lineIndex].Split(new string[] { this.Interval }, StringSplitOptions.None);
                    T t = new T();
                    // Fields map by position to the chosen properties: a record with fewer fields
                    // than properties is skipped, and fields past the last property are ignored.
                    if (values.Length < this.HaveChooseProp.Count)
                    {
                        continue;
                    }
                    // The object is added before its fields are set, so a failing field has to
                    // remove it again.
                    r.Add(t);
                    for (int i = 0; i < this.HaveChooseProp.Count; i++)//遍历所有有效的字段
                    {
                        try
                        {
                            SetInstanceValue(this.HaveChooseProp[i].PropertyInfo, t, values[i].Trim());//赋值给具体某一属性
                        }
                        catch
                        {
                            // Any exception while setting one field drops the whole record,
                            // together with the properties already set on it.
                            r.Remove(t);
                            break;
                        }
                    }
                }
                return r;
            }
        }


        /// <summary>
        /// 将string的值赋值给object的某一个属性
        /// </summary>
        /// <param name="property"></param>
        /// <param name="Instance"></param>
        /// <param name="Value"></param>
        public static void SetInstanceValue(PropertyInfo property, object Instance, object Value)
        {
            // Any object is reduced to its ToString text and handled by the string overload.
            SetInstanceValue(property, Instance, Value.ToString());
        }
        /// <summary>
        /// 将string的值赋值给object的某一个属性
        /// </summary>
        /// <param name="property"></param>
        /// <param name="Instance"></param>
        /// <param name="Value"></param>
        public static void SetInstanceValue(PropertyInfo property, object Instance, string Value)
        {
            // Picks a conversion by the property's declared type; when parsing fails, or the type
            // is not one handled below, the value stays null and is passed to SetValue as is.
            object vlaue = null;
            if (property.PropertyType == typeof(string))
            {
                if (Value == null)
                {
                    vlaue = null;
                }
                else
                {
                    vlaue = Value.ToString();
                }
            }
            else if (property.PropertyType == typeof(double) || property.PropertyType == typeof(double?))
            {
                if (Value == null)
                {
                    vlaue = 0;
                }
                else
                {
                    if (double.TryParse(Value.ToString(), out double dou))
                    {
                        vlaue = dou;
                    }
                }
            }
            else if (property.PropertyType == typeof(int?))
            {
                // A null string gives -1 for int? but 0 for int.
                if (Value == null)
                {
                    vlaue = -1;
                }
                else
                {

                    if (int.TryParse(Value.ToString(), out int i))
                    {
                        vlaue = i;
                    }
                }
            }
            else if (property.PropertyType == typeof(int))
            {
                if (Value == null)
                {
                    vlaue = 0;
                }
                else
                {
                    if (int.TryParse(Value.ToString(), out int i))
                    {
                        vlaue = i;
                    }
                }
            }
            else if (property.PropertyType == typeof(long))
            {
                if (Value == null)
                {
                    vlaue = 0;
                }
                else
                {
                    if (long.TryParse(Value.ToString(), out long i))
                    {
                        vlaue = i;
                    }
                }
            }
            else if (property.PropertyType == typeof(bool))
            {
                // Accepts true/false text as bool.TryParse reads it, otherwise an integer where
                // any non-zero number means true: "1" gives true and "0" gives false.
                if (Value == null)
                {
                    vlaue = false;
                }
                else if (bool.TryParse(Value.ToString(), out bool b))
                {
                    vlaue = b;
                }
                else
                {
                    if (int.TryParse(Value.ToString(), out int a))
                    {
                        vlaue = Convert.ToBoolean(a);
                    }
                }
            }
            else if (property.PropertyType.IsEnum)
            {
                // Enums are read from their integer form only; enum names are not parsed.
                if (Value == null)
                {
                    vlaue = 0;
                }
                else
                {
                    if (int.TryParse(Value.ToString(), out int i))
                    {
                        vlaue = i;
                    }
                }
            }
            else if (property.PropertyType == typeof(DateTime))
            {
                // A null string gives the current time.
                if (Value == null)
                {
                    vlaue = DateTime.Now;
                }
                else
                {
                    if (DateTime.TryParse(Value.ToString(), out DateTime time))
                    {
                        vlaue = time;
                    }
                }
            }
            property.SetValue(Instance, vlaue, null);

        }
    }

    /// <summary>
    /// Writes objects or DataTable rows to the chosen file as delimited records, one per line,
    /// optionally preceded by a header of display names.
    /// </summary>
    public class OutputSettingBLL : FileWRter
    {
        public OutputSettingBLL(Type t) : base(t, true)
        {

        }

        /// <summary>
        /// 是否要输出表头
        /// </summary>
        public bool OutputHeader { get; set; } = false;
        public CommonExecuteResult Invoke<T>(IEnumerable<T> objl)
        {
            CommonExecuteResult r = new CommonExecuteResult();
            // With no path set, nothing is written: the result carries an exception, and a prompt
            // is broadcast with this instance as the sender.
            if (string.IsNullOrEmpty(FileFullName))//是否设定了路径
            {
                r.InnerException = new Exception("没有选择路径");
                risMsgBroadCast("请选择路径", this);
                return r;
            }
            else
            {
                StringBuilder str = new StringBuilder();
                if (OutputHeader)
                {
                    // Header cells are the chosen properties' display names with CRLF removed,
                    // joined by Interval and ended with End, matching the record layout below.
                    str.AppendLine(string.Join(this.Interval, from s in HaveChooseProp select s.DisplayName.Replace("\r\n", "")) + this.End);
                }
                foreach (var obj in objl)
                {
                    // Each record is the property values joined by Interval, followed by End and
                    // then the line break that AppendLine adds.
                    str.AppendLine(this.ModelToStr(obj, this.Interval, this.End));
                }
                // Output is appended to the file in the chosen Encoding rather than overwriting
                // it.
                return FileHelper.AppendString(FileFullName, str.ToString(), this.Encoding, true);
            }
        }

        public CommonExecuteResult Invoke(DataTable dt)
        {
            CommonExecuteResult r = new CommonExecuteResult();
            if (string.IsNullOrEmpty(FileFullName))
            {
                r.InnerException = new Exception("没有选择路径");
                risMsgBroadCast("请选择路径", this);
                return r;
            }
            else
            {
                StringBuilder str = new StringBuilder();
                if (OutputHeader)
                {
                    str.AppendLine(string.Join(this.Interval, from s in HaveChooseProp select s.DisplayName.Replace("\r\n", "")) + this.End);
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Rows are matched to the chosen properties by property name, not by display
                    // name.
                    str.AppendLine(this.ModelToString(dt.Rows[i], this.Interval, this.End));
                }
                return FileHelper.AppendString(FileFullName, str.ToString(), this.Encoding, true);
            }
        }

        /// <summary>
        /// 把符合model输出的字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="PropertyInterval"></param>
        /// <param name="Endstr"></param>
        /// <returns></returns>
        private string ModelToStr<T>(T model, string PropertyInterval, string Endstr)
        {
            List<string> outList = new List<string>();
            foreach (PropertyAttr p in this.HaveChooseProp)
            {
                object temValue;
                try
                {
                    temValue = p.PropertyInfo.GetValue(model, null);
                }
                catch
                {
                    temValue = null;
                }
                // A getter that throws, or a null value, writes a single space, so later fields
                // keep their positions.
                if (temValue != null)
                {
                    outList.Add(temValue.ToString());
                }
                else
                {
                    outList.Add(" ");
                }
            }
            return string.Join(PropertyInterval, outList) + Endstr;
        }
        public string ModelToString(DataRow data, string PropertyInterval, string Endstr)
        {

            List<string> outList = new List<string>();
            foreach (PropertyAttr p in this.HaveChooseProp)
            {
                // Properties with no column of the same name are left out, so a row can have fewer
                // fields than the header. Database nulls come back as DBNull, whose text is empty,
                // so they write as empty fields rather than the space ModelToStr uses.
                if (data.Table.Columns.Contains(p.PropertyInfo.Name))
                {
                    var temValue = data[p.PropertyInfo.Name];

                    if (temValue != null)
                    {
                        outList.Add(temValue.ToString());
                    }
                    else
                    {
                        outList.Add(" ");
                    }
                }
            }
            return string.Join(PropertyInterval, outList) + Endstr;
        }

    }
}
