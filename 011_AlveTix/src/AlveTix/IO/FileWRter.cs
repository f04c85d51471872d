/*
 * Lets a user choose which properties of a type are written to or read from a file and in what
 * order, and keeps a preview string of that layout. The constructor collects properties marked
 * with ProAttribute and enabled for the requested direction into UnChoseProp; AddProp, ReProp and
 * AutoAddPro move items between that list and HaveChooseProp. Dis rebuilds StrStyle from the
 * chosen display names, Interval and End, and is called by AddProp, ReProp, the constructor and
 * the Interval and End setters. SEncoding maps a name from SelectableEncodings to the Encoding
 * used for the data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using QuariLor;
using AlveTix.OtherModel;

namespace AlveTix.IO
{
    /// <summary>
    ///  文件读写。
    /// </summary>
    public abstract class FileWRter : MsgBroadcaster
    {
        private string fileFullName = "";
        /// <summary>
        /// 文件全名字
        /// </summary>
        public string FileFullName
        {
            get { return fileFullName; }
            set
            {
                Set(ref fileFullName, value);
            }
        }
        /// <summary>
        /// Preview text built by Dis; chosen names A and B with Interval "," and End ";" give
        /// "A,B;".
        /// </summary>
        private string strStyle = "";
        public string StrStyle
        {
            get { return strStyle; }
            set
            {
                Set(ref strStyle, value);
            }
        }
        /// <summary>
        /// 属性名称连接符
        /// </summary>
        private string interval = ",";
        public string Interval
        {
            get { return interval; }
            set
            {
                // Only an actual change rebuilds the preview and raises the notification.
                if (interval!=value)
                {
                    interval = value;
                    Dis();
                    risPropertyChanged("Interval");
                }
            }
        }
        /// <summary>
        /// 结尾符
        /// </summary>
        private string end = "";
        public string End
        {
            get { return end; }
            set
            {
                // End is appended once after the last name, not after each one.
                if (end != value)
                {
                    end = value;
                    Dis();
                    risPropertyChanged("End");
                }
            }
        }
        /// <summary>
        /// 已经选择的属性
        /// </summary>
        public ObservableCollection<PropertyAttr> HaveChooseProp { get; } = new ObservableCollection<PropertyAttr>();
        /// <summary>
        /// 没有选择的属性
        /// </summary>
        public ObservableCollection<PropertyAttr> UnChoseProp { get; } = new ObservableCollection<PropertyAttr>();
        private PropertyAttr selectedHaveChooseProp;
        public PropertyAttr SelectedHaveChooseProp
        {
            get { return selectedHaveChooseProp; }
            set
            {
                // Both selection setters notify on every assignment, even when the value is
                // unchanged; AddProp and ReProp act on these selections.
                selectedHaveChooseProp = value;
                risPropertyChanged("SelectedHaveChooseProp");
            }
        }
        private PropertyAttr selectedUnChoseProp;
        public PropertyAttr SelectedUnChoseProp
        {
            get { return selectedUnChoseProp; }
            set
            {
                selectedUnChoseProp = value;
                risPropertyChanged("SelectedUnChoseProp");
            }
        }
        /// <summary>
        /// 可选择的编码选项
        /// </summary>
        public ObservableCollection<string> SelectableEncodings { get; } = 
            new ObservableCollection<string>() { "UTF8", "Unicode" };
        /// <summary>
        /// Name of the chosen encoding; it is kept in step with Encoding only through this setter,
        /// so assigning Encoding directly leaves it unchanged.
        /// </summary>
        private string sEncoding = "UTF8";
        public string SEncoding
        {
            get { return sEncoding; }
            set
            {
                if (sEncoding!= value)
                {
                    sEncoding = value;
                    risPropertyChanged("SEncoding");
                    //设置使用的编码
                    switch (value)
                    {
                        // Any name other than "UTF8" and "Unicode" falls back to UTF-8, while the
                        // unknown name itself is still stored in SEncoding.
                        case "UTF8": Encoding = System.Text.Encoding.UTF8; break;
                        case "Unicode": Encoding = System.Text.Encoding.Unicode; break;
                        default:Encoding = System.Text.Encoding.UTF8;break;
                    }
                }
            }
        }
        /// <summary>
        /// 当前使用的数据写入编码形式
        /// </summary>
        public System.Text.Encoding Encoding { get; set; }= System.Text.Encoding.UTF8;
        /// <summary>
        /// 获取输出的字符
        /// </summary>
        protected void Dis()
        {
            // With no chosen properties this yields just End, so the preview is empty by default.
            string s = string.Join(Interval, HaveChooseProp.Select(c => c.DisplayName));
            s += End;
            StrStyle = s;
        }
        /// <summary>
        /// 添加一个属性
        /// </summary>
        public void AddProp()
        {
            PropertyAttr propertyAttr = SelectedUnChoseProp;
            if (propertyAttr != null)
            {
                // The item leaves the unchosen list and is inserted right after the selected
                // chosen item, or appended when nothing is selected; a selection that is not in
                // HaveChooseProp gives IndexOf −1, so the item goes to the front.
                _ = UnChoseProp.Remove(propertyAttr);
                if(SelectedHaveChooseProp!=null)
                {
                    HaveChooseProp.Insert(HaveChooseProp.IndexOf(SelectedHaveChooseProp) + 1, propertyAttr);
                }
                else
                {
                    HaveChooseProp.Add(propertyAttr);
                }
                Dis();
            }
        }
        /// <summary>
        /// 重置被选中的节点
        /// </summary>
        public void ReProp()
        {
            // The item goes back to the end of the unchosen list, so its earlier position there is
            // not kept.
            PropertyAttr propertyAttr = SelectedHaveChooseProp;
            if (propertyAttr != null)
            {
                UnChoseProp.Add(propertyAttr);
                _ = HaveChooseProp.Remove(propertyAttr);
                Dis();
            }
        }
        public FileWRter(Type type, bool isOutput)
        {
            // GetProperties without flags returns only public properties, and the attribute check
            // ignores inherited attributes.
            var properties = type.GetProperties();
            foreach (var item in properties)
            {
                //只取其中标记了ProAttribute的属性
                if(item.IsDefined(typeof(ProAttribute), false))
                {
                    ProAttribute pa = (ProAttribute)Attribute.GetCustomAttribute(item, typeof(ProAttribute));
                    // The && operators bind before ||, so an output instance keeps properties with
                    // IsEableOutput and an input instance those with IsEableInput.
                    if(isOutput&&pa.IsEableOutput || !isOutput&&pa.IsEableInput)
                    {
                        UnChoseProp.Add(new PropertyAttr() { PropertyInfo = item, ProAttribute = pa });
                    }
                }
            }
            Dis();
        }

        /// <summary>
        /// 自动添加值
        /// </summary>
        public void AutoAddPro()
        {
            // Everything chosen is first returned to the unchosen list, then only properties whose
            // ProAttribute is marked major are chosen, in ascending Index order; the rest stay
            // unchosen in list order.
            foreach (var item in HaveChooseProp)
            {
                UnChoseProp.Add(item);
            }
            HaveChooseProp.Clear();
            // OrderBy is stable, so properties with the same Index keep their list order.
            var t = UnChoseProp.OrderBy(s => s.ProAttribute.Index);
            foreach (var item in t)
            {
                if (item.ProAttribute.IsMajorProperty)
                {
                    HaveChooseProp.Add(item);
                }
            }
            foreach (var item in HaveChooseProp)
            {
                UnChoseProp.Remove(item);
            }
        }
    }
}
