/*
 * Lets a user choose and order which ProAttribute-tagged properties of a type are read from, or
 * written to, a delimited text file, and then does the read or the write. The FileWRter
 * constructor puts every property that allows the requested direction into UnChoseProp and
 * AllProAttributes. AddProp, ReProp, MoveUp, MoveDown, Reset and AutoAddPro then move items
 * between UnChoseProp and HaveChooseProp. AddProp, ReProp, Reset and the Interval and End setters
 * call Dis, which rebuilds the StrStyle preview. The order of HaveChooseProp is the field order in
 * both directions: InputSettingBLL assigns fields by position to new T instances, and
 * OutputSettingBLL joins each object's or row's values into one line and passes the text to
 * FileHelper.AppendString.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Collections.ObjectModel;
using System.Data;

namespace AlveTix.IO
{
    /// <summary>
    /// Shared selection state for the reader and the writer; property changes go through the
    /// inherited Set and risPropertyChanged, which are called with the property's name.
    /// </summary>
    public abstract class FileWRter : MsgBroadcaster
    {
        #region property
        public string FileFullName
        {
            get { return fileFullName; }
            set { Set(ref fileFullName, value); }
        }
        /// <summary>
        /// Chosen properties in field order: index n here is field n of every record, both when
        /// reading and when writing.
        /// </summary>
        public ObservableCollection<PropertyAttr> HaveChooseProp
        {
            get;
        } = new ObservableCollection<PropertyAttr>();
        /// <summary>
        /// Candidate properties not chosen yet; AddProp takes items out of this list and ReProp
        /// puts them back at its end.
        /// </summary>
        public ObservableCollection<PropertyAttr> UnChoseProp
        {
            get;
        } = new ObservableCollection<PropertyAttr>();
        /// <summary>
        /// Preview text built by Dis: the chosen display names joined by Interval, followed by End.
        /// </summary>
        public string StrStyle
        {
            get { return strStyle; }
            set { Set(ref strStyle, value); }
        }
        /// <summary>
        /// Field separator, "," by default; a new value rebuilds the preview before the change is
        /// announced.
        /// </summary>
        public string Interval
        {
            get { return interval; }
            set
            {
                if (interval != value)
                {
                    interval = value;
                    Dis();
                    risPropertyChanged(nameof(Interval));
                }
            }
        }
        /// <summary>
        /// Text appended to every written line; the reader splits records on its first character
        /// only.
        /// </summary>
        public string End
        {
            get { return end; }
            set
            {
                if (end != value)
                {
                    end = value;
                    Dis();
                    risPropertyChanged(nameof(End));
                }
            }
        }
        private PropertyAttr selectedHaveChooseProp;
        public PropertyAttr SelectedHaveChooseProp
        {
            get { return selectedHaveChooseProp; }
            set
            {
                selectedHaveChooseProp = value;
                risPropertyChanged(nameof(SelectedHaveChooseProp));
            }
        }
        private PropertyAttr selectedUnChoseProp;
        public PropertyAttr SelectedUnChoseProp
        {
            get { return selectedUnChoseProp; }
            set
            {
                selectedUnChoseProp = value;
                risPropertyChanged(nameof(SelectedUnChoseProp));
            }
        }
        /// <summary>
        /// Passed to FileHelper.AppendString by the writer; the reader's FileHelper.ReadString call
        /// does not take it.
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public ObservableCollection<string> SelectableEncodings { get; } = new ObservableCollection<string>()
        {
             "UTF8",
             "Unicode"
        };

        private string sEncoding = "UTF8";

        /// <summary>
        /// Maps the chosen name onto Encoding: "Unicode" gives UTF-16 little-endian, and any other
        /// name, "UTF8" included, gives UTF-8. The change is announced before Encoding is updated.
        /// </summary>
        public string SEncoding
        {
            get { return sEncoding; }
            set
            {
                if (sEncoding != value)
                {
                    sEncoding = value;
                    risPropertyChanged(nameof(SEncoding));
                    switch (value)
                    {
                        case "UTF8":
                            this.Encoding = Encoding.UTF8;
                            break;
                        case "Unicode":
                            this.Encoding = Encoding.Unicode;
                            break;
                        default:
                            this.Encoding = Encoding.UTF8;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Every eligible property the constructor found, in reflection order; Reset rebuilds
        /// UnChoseProp from it.
        /// </summary>
        public List<PropertyAttr> AllProAttributes { get; } = new List<PropertyAttr>();
        #endregion

        #region Construct

        /// <summary>
        /// isOutput selects which attribute flag admits a property: IsEableOutput for writing,
        /// IsEableInput for reading. Properties without ProAttribute are skipped. Every admitted
        /// property starts unchosen, so the first Dis leaves the preview equal to End, which is
        /// empty at this point.
        /// </summary>
        public FileWRter(Type type, bool isOutput)
        {
            PropertyInfo[] pl = type.GetProperties();
            for (int i = 0; i < pl.Length; i++)
            {
                if (!pl[i].IsDefined(typeof(ProAttribute), false))
                    continue;
                ProAttribute pa = (ProAttribute)Attribute.GetCustomAttribute(pl[i], typeof(ProAttribute));

                if (
                        ((isOutput && pa.IsEableOutput) || (!isOutput && pa.IsEableInput))
                    )
                {
                    var propAttr = new PropertyAttr() { PropertyInfo = pl[i], ProAttribute = pa };
                    UnChoseProp.Add(propAttr);
                    AllProAttributes.Add(propAttr);
                }
            }
            Dis();
        }

        private string fileFullName = "";

        private string strStyle = "";
        private string interval = ",";
        private string end = "";

        #endregion
        /// <summary>
        /// Example: chosen display names A, B and C, with Interval "," and End ";", give "A,B,C;".
        /// An empty chosen list gives End alone.
        /// </summary>
        protected void Dis()
        {
            string str = string.Join(Interval, HaveChooseProp.Select(c => c.DisplayName));
            str += End;
            StrStyle = str;
        }
        /// <summary>
        /// Uses the current selection in the unchosen list; a null selection does nothing.
        /// </summary>
        public void AddProp()
        {
            AddProp(SelectedUnChoseProp);
        }
        /// <summary>
        /// Looks the property up by its reflected name among the unchosen ones; an unknown name
        /// finds null and does nothing.
        /// </summary>
        public void AddProp(string name)
        {
            AddProp(UnChoseProp.FirstOrDefault(t => t.PropertyInfo.Name == name));
        }
        /// <summary>
        /// Inserts right after the selected chosen item, or appends when nothing is selected.
        /// Example: with chosen [A,B,C] and B selected, adding X gives [A,B,X,C]. A selection that
        /// is no longer in the list gives IndexOf -1, so the item goes to the front.
        /// </summary>
        public void AddProp(PropertyAttr sl)
        {
            if (sl != null)
            {
                UnChoseProp.Remove(sl);
                if (SelectedHaveChooseProp != null)
                {
                    HaveChooseProp.Insert(HaveChooseProp.IndexOf(SelectedHaveChooseProp) + 1, sl);
                }
                else
                {
                    HaveChooseProp.Add(sl);
                }
                Dis();
            }
        }
        public void ReProp()
        {
            ReProp(SelectedHaveChooseProp);
        }
        /// <summary>
        /// The item goes to the end of the unchosen list, not back to its original place.
        /// </summary>
        public void ReProp(PropertyAttr sl)
        {
            if (sl != null)
            {
                UnChoseProp.Add(sl);
                HaveChooseProp.Remove(sl);
                Dis();
            }
        }
        /// <summary>
        /// Returns to the state right after construction: all eligible properties unchosen, in
        /// reflection order, and none chosen.
        /// </summary>
        public void Reset()
        {
            UnChoseProp.Clear();
            UnChoseProp.AddRange(AllProAttributes);
            HaveChooseProp.Clear();
            Dis();
        }


        /// <summary>
        /// Replaces the chosen list with every IsMajorProperty item, sorted by ProAttribute.Index.
        /// Example: majors with Index 3 and 1 become [Index 1, Index 3]. The preview is not rebuilt
        /// here.
        /// </summary>
        public void AutoAddPro()
        {
            foreach (PropertyAttr pa in HaveChooseProp)
            {
                UnChoseProp.Add(pa);
            }
            HaveChooseProp.Clear();
            // OrderBy is deferred, so this query is enumerated over the live UnChoseProp in the
            // loop below.
            var r = UnChoseProp.OrderBy(s => s.ProAttribute.Index);
            foreach (var v in r)
            {
                if (v.ProAttribute.IsMajorProperty)
                {
                    HaveChooseProp.Add(v);
                }
            }
            // The chosen items are removed only after the sorted query has been fully enumerated,
            // because changing UnChoseProp while that enumeration runs would make it throw.
            foreach (PropertyAttr pa in HaveChooseProp)
            {
                UnChoseProp.Remove(pa);
            }

        }
        /// <summary>
        /// The saved item is assigned back after the remove and insert, which raises the selection
        /// notification again.
        /// </summary>
        public void MoveUp()
        {
            PropertyAttr tmp = SelectedHaveChooseProp;
            MoveUp(tmp);
            SelectedHaveChooseProp = tmp;
        }
        public void MoveDown()
        {
            var tmp = SelectedHaveChooseProp;
            MoveDown(SelectedHaveChooseProp);
            SelectedHaveChooseProp = tmp;
        }
        /// <summary>
        /// Removes the item and reinserts it one place earlier. Example: moving C in [A,B,C] gives
        /// [A,C,B]. The first item stays where it is.
        /// </summary>
        public void MoveUp(PropertyAttr property)
        {
            if (property == null)
            {
                return;
            }
            var index = HaveChooseProp.IndexOf(property);
            if (index == 0)
            {
                return;
            }
            HaveChooseProp.Remove(property);
            HaveChooseProp.Insert(index - 1, property);
        }
        /// <summary>
        /// Mirror of MoveUp; the last item stays where it is.
        /// </summary>
        public void MoveDown(PropertyAttr property)
        {
            if (property == null)
            {
                return;
            }
            var index = HaveChooseProp.IndexOf(property);
            if (index == HaveChooseProp.Count - 1)
            {
                return;
            }
            HaveChooseProp.Remove(property);
            HaveChooseProp.Insert(index + 1, property);
        }
    }

    /// <summary>
    /// Pairs a reflected property with its ProAttribute; DisplayName is recomputed through
    /// FormatHelper.GetWord on every read.
    /// </summary>
    public class PropertyAttr
    {
        public string DisplayName
        {
            get { return FormatHelper.GetWord(ProAttribute.DisplayName); }
        }

        public PropertyInfo PropertyInfo { get; set; }
        public ProAttribute ProAttribute { get; set; }

    }

    /// <summary>
    /// Reader: the ProAttribute input flag decides which properties can be chosen.
    /// </summary>
    public class InputSettingBLL : FileWRter
    {
        public InputSettingBLL(Type t)
            : base(t, false)
        {
        }
        /// <summary>
        /// Returns an empty list when no path is set or the file cannot be read. Each trimmed field
        /// is assigned by position to the chosen properties. Example: Interval ",", End ";", chosen
        /// [Name, Age] and the text "Tom,5;\r\nAnn;" give the records "Tom,5" and "Ann". The second
        /// has only one field and is skipped, so one instance comes back.
        /// </summary>
        public List<T> Invoke<T>()
            where T : new()
        {
            var returndatal = new List<T>();

            if (string.IsNullOrEmpty(FileFullName))
                return returndatal;
            string readstr, errorinfo;
            if (!FileHelper.ReadString(FileFullName, out readstr, out errorinfo))
            {
                return returndatal;
            }
            // Empty entries are dropped, so the terminator followed by a line break, and any blank
            // line, produce no record. With an empty End the first separator is NUL, so records
            // are in effect split on line breaks.
            string[] records = readstr.Split(new char[] { End.Length > 0 ? End[0] : '\0', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < records.Length; i++)
            {
                // Reports progress as the total record count and the 1-based position of the
                // current record.
                risDisProcess(records.Length, i + 1, "正在读取数据");
                // Interval is split on as a whole string, as the writer joins fields with it.
                string[] fields = records[i].Split(new string[] { Interval }, StringSplitOptions.None);
                T readdata = new T();
                // Records with fewer fields than chosen properties are skipped; extra fields are
                // ignored.
                if (fields.Length < HaveChooseProp.Count)
                    continue;
                // Added before its properties are set, so a setter exception below removes it
                // again. The remaining fields are still tried, but the record stays out of the
                // result.
                returndatal.Add(readdata);
                for (int n = 0; n < HaveChooseProp.Count; n++)
                {
                    try
                    {
                        SetInstanceValue(HaveChooseProp[n].PropertyInfo, readdata, fields[n].Trim());
                    }
                    catch
                    {
                        returndatal.Remove(readdata);
                    }
                }
            }
            return returndatal;

        }

        /// <summary>
        /// Converts the value with ToString and uses the string overload.
        /// </summary>
        public static void SetInstanceValue(PropertyInfo property, object Instance, object Value)
        {
            SetInstanceValue(property, Instance, Value.ToString());
        }
        /// <summary>
        /// Chooses a conversion by exact property type. A type not listed, or text that fails to
        /// parse, leaves o null, and that null is what SetValue receives. Numbers and dates are
        /// parsed with the current culture.
        /// </summary>
        public static void SetInstanceValue(PropertyInfo property, object Instance, string Value)
        {
            object o = null;
            if (property.PropertyType == typeof(string))
            {
                if (Value == null)
                    o = null;
                else
                    o = Value;
            }
            else if (property.PropertyType == typeof(double) || property.PropertyType == typeof(double?))
            {
                if (Value == null)
                    o = 0.0;
                else
                {
                    double dv;
                    if (double.TryParse(Value, out dv))
                    {
                        o = dv;
                    }
                }
            }
            else if (property.PropertyType == typeof(int?))
            {
                // A null value gives -1 for int? but 0 for plain int.
                if (Value == null)
                    o = -1;
                else
                {
                    int iv;
                    if (int.TryParse(Value, out iv))
                    {
                        o = iv;
                    }
                }
            }
            else if (property.PropertyType == typeof(int))
            {
                if (Value == null)
                    o = 0;
                else
                {
                    int iv;
                    if (int.TryParse(Value, out iv))
                    {
                        o = iv;
                    }
                }
            }
            else if (property.PropertyType == typeof(long))
            {
                if (Value == null)
                    o = (long)0;
                else
                {
                    long v;
                    if (long.TryParse(Value, out v))
                    {
                        o = v;
                    }
                }
            }
            else if (property.PropertyType == typeof(bool))
            {
                if (Value == null)
                    o = false;
                else
                {
                    bool iv;
                    if (bool.TryParse(Value, out iv))
                    {
                        o = iv;
                    }
                    else
                    {
                        // Falls back to integer text: "1" gives true, "0" gives false, and "yes"
                        // fails both parses.
                        int divbool;
                        if (int.TryParse(Value, out divbool))
                            o = Convert.ToBoolean(divbool);
                    }
                }
            }
            else if (property.PropertyType.IsEnum)
            {
                if (Value == null)
                    o = 0;
                else
                {
                    // Integer text is stored as a boxed int, and names go through Enum.Parse,
                    // which is case-sensitive here.
                    int iv;
                    if (int.TryParse(Value, out iv))
                    {
                        o = iv;
                    }
                    else
                    {
                        try { o = Enum.Parse(property.PropertyType, Value); }
                        catch { }
                    }
                }
            }
            else if (property.PropertyType == typeof(DateTime))
            {
                // A null value gives the current local time.
                if (Value == null)
                    o = DateTime.Now;
                else
                {
                    DateTime iv;
                    if (DateTime.TryParse(Value, out iv))
                    {
                        o = iv;
                    }
                }
            }
            property.SetValue(Instance, o, null);
        }
    }
    /// <summary>
    /// Writer: the ProAttribute output flag decides which properties can be chosen.
    /// </summary>
    public class OutputSettingBLL : FileWRter
    {
        public OutputSettingBLL(Type t)
            : base(t, true)
        {
        }
        /// <summary>
        /// When true, a header line of the chosen display names comes before the data.
        /// </summary>
        public bool OutputHeader { get; set; } = false;
        /// <summary>
        /// With no path set, it broadcasts a message and returns a result that carries an
        /// exception, and nothing is written. Otherwise each object becomes one line: values joined
        /// by Interval, then End, then a newline from AppendLine. All the text is built in memory
        /// and passed to FileHelper.AppendString in a single call with the chosen Encoding.
        /// </summary>
        public CommonExecuteResult Invoke<T>(IEnumerable<T> objl)
        {
            CommonExecuteResult result = new CommonExecuteResult();
            if (string.IsNullOrEmpty(FileFullName))
            {
                result.InnerException = new Exception("没有选择路径");
                risMsgBroadCast("请选择路径", this);
                return result;
            }

            StringBuilder sb = new StringBuilder();

            if (OutputHeader)
            {
                // CRLF pairs are removed from the display names so the header stays on a single
                // line.
                sb.AppendLine(string.Join(Interval, HaveChooseProp.Select(s => s.DisplayName.Replace("\r\n", ""))) + End);
            }
            foreach (T model in objl)
            {
                sb.AppendLine(ModelToStr(model, Interval, End));
            }
            return FileHelper.AppendString(FileFullName, sb.ToString(), this.Encoding, true);
        }
        /// <summary>
        /// Same as the generic overload, but the values come from DataTable columns named after the
        /// chosen properties.
        /// </summary>
        public CommonExecuteResult Invoke(DataTable dt)
        {
            CommonExecuteResult result = new CommonExecuteResult();
            if (string.IsNullOrEmpty(FileFullName))
            {
                result.InnerException = new Exception("没有选择路径");
                risMsgBroadCast("请选择路径", this);
                return result;
            }

            StringBuilder sb = new StringBuilder();

            if (OutputHeader)
            {
                sb.AppendLine(string.Join(Interval, HaveChooseProp.Select(s => s.DisplayName.Replace("\r\n", ""))) + End);
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.AppendLine(ModelToString(dt.Rows[i], Interval, End));
            }
            return FileHelper.AppendString(FileFullName, sb.ToString(), this.Encoding, true);
        }
        /// <summary>
        /// A getter that throws and a null value both give a single space, so every line has one
        /// field per chosen property. Other values are written with ToString.
        /// </summary>
        private string ModelToStr<T>(T model, string PropertyInterval, string Endstr)
        {
            List<string> data = new List<string>();
            foreach (PropertyAttr pa in HaveChooseProp)
            {
                object o;
                try
                {
                    o = pa.PropertyInfo.GetValue(model, null);
                }
                catch { o = null; }
                if (o != null)
                {
                    data.Add(o.ToString());
                }
                else
                {
                    data.Add(" ");
                }
            }
            return string.Join(PropertyInterval, data) + Endstr;
        }

        /// <summary>
        /// Chosen properties that have no column of the same name are left out entirely, so such
        /// lines have fewer fields than the header. A DBNull cell is not null, so it writes
        /// DBNull's empty text rather than the space.
        /// </summary>
        public string ModelToString(DataRow data, string PropertyInterval, string Endstr)
        {
            List<string> res = new List<string>();
            foreach (PropertyAttr pa in HaveChooseProp)
            {
                if (data.Table.Columns.Contains(pa.PropertyInfo.Name))
                {
                    object o = data[pa.PropertyInfo.Name];
                    if (o != null)
                    {
                        res.Add(o.ToString());
                    }
                    else
                    {
                        res.Add(" ");
                    }
                }
            }
            return string.Join(PropertyInterval, res) + Endstr;
        }
    }
}
