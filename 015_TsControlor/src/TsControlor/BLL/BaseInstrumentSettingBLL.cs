/*
 * Extends the connection settings with an instrument model, a localized display name for that
 * model and a remembered-Bluetooth flag. The model and its name are kept in step through the
 * static InstrumentTypeNames map, so setting either one updates the other. SetSelection and Save
 * add the model and the Bluetooth flag to the base class's copy in and copy out.
 */
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using TsControlor.CMD;
using TsControlor.Model;
using TsControl.Model;

namespace TsControlor.BLL
{
    public class BaseInstrumentSettingBLL : BaseConnArgsSettingBLL<BaseInstrument>
    {
        /// <summary>
        /// 是否启用设置SD测量前，设置cm.success倾斜改正模式
        /// </summary>
        public bool IsEnableSetSDMode { get; set; } = false;

        /// <summary>
        /// 设置SD测量前，设置的倾斜改正模式
        /// </summary>
        public TMC_INCLINE_PRG SdMode { get; set; } = TMC_INCLINE_PRG.TMC_AUTO_INC;

        /// <summary>
        /// 当这个属性变化时，还要相应的更新 框显示的内容 InstrumentTypeName
        /// </summary>
        private InstrumentType instrumentType = InstrumentType.TS10;

        public static Dictionary<InstrumentType, string> InstrumentTypeNames { get; }
        public static List<string> instrumentNames { get; private set; } = new List<string>();

        /// <summary>
        /// Entries are added in ShowIndex order. instrumentNames therefore lists the localized
        /// names in that order, and each name equals the dictionary value for its model.
        /// </summary>
        static BaseInstrumentSettingBLL()
        {
            InstrumentTypeNames = new Dictionary<InstrumentType, string>();
            foreach (var kv in InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions.OrderBy(t => t.Value.ShowIndex))
            {
                InstrumentTypeNames.Add(kv.Key, FormatHelper.GetWord(kv.Value.Description));
                instrumentNames.Add(FormatHelper.GetWord(kv.Value.Description));
            }
        }

        public List<string> InstrumentTypeStrs { get { return instrumentNames; } }

        public BaseInstrumentSettingBLL()
        {
            // The name setter finds TS10 and assigns InstrumentType, which already equals its TS10
            // default and returns at once. IsEnableSetSDMode therefore keeps its false default
            // after construction.
            this.InstrumentTypeName = InstrumentTypeNames[InstrumentType.TS10];
        }

        /// <summary>
        /// 型号,泛型都受其影响
        /// TMC_INCLINE_PRG
        /// </summary>
        public InstrumentType InstrumentType
        {
            get { return this.instrumentType; }
            set
            {
                // This guard also ends the two-way update. Setting model X sets the name to the
                // name of X, and the name setter finds X and assigns InstrumentType = X again,
                // which now stops here.
                if (value == this.instrumentType)
                {
                    return;
                }

                this.instrumentType = value;
                risPropertyChanged("InstrumentType");

                // Indexing throws KeyNotFoundException for a model that has no entry in
                // InstrumentTypeDescriptions.
                this.InstrumentTypeName = InstrumentTypeNames[value];               

                this.IsEnableSetSDMode = InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[value].IsEnableSetSDMode;
                risPropertyChanged("IsEnableSetSDMode");
            }
        }

        /// <summary>
        /// 显示在界面上的文字
        /// </summary>
        public string InstrumentTypeName
        {
            get { return this.instrumentTypeName; }
            set
            {
                if (value == this.instrumentTypeName)
                {
                    return;
                }

                // 赋值
                this.instrumentTypeName = value;
                risPropertyChanged("InstrumentTypeName");
                // 这个属性也得变

                // 循环求得 key
                foreach (var kv in InstrumentTypeNames)
                {
                    if (kv.Value == value)
                    {
                        // 赋值
                        this.InstrumentType = kv.Key;
                        break;
                    }
                }
            }
        }
        private string instrumentTypeName;

        protected override void SetSelection(BaseInstrument value)
        {
            // The base handles null and copies the connection fields; the model is set afterwards,
            // which also updates the displayed name.
            base.SetSelection(value);

            if (value == null)
            {
                return;
            }
            this.InstrumentType = value.InstrumentType;

            this.IsRememberBluetooth = value.IsRememberBluetooth;
        }

        public override QuariLor.CommonExecuteResult Save()
        {
            var result = base.Save();

            // These two fields are written even when the base result is an error, so callers must
            // check the returned result.
            this.NewInstru.InstrumentType = this.InstrumentType;

            this.NewInstru.IsRememberBluetooth = this.IsRememberBluetooth;

            return result;
        }

        public bool IsInstuTypeChanged()
        {
            // Call this before Save, because Save copies InstrumentType into NewInstru and the
            // comparison then reports no change.
            return this.NewInstru.InstrumentType != this.InstrumentType;
        }
    }
}
