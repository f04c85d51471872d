/*
 * Adds the instrument type and the remembered-Bluetooth flag to the connection-settings editor for
 * BaseInstrument. A static table maps each InstrumentType to localized display text in ShowIndex
 * order. The InstrumentType and InstrumentTypeName properties keep each other in step.
 * SetSelection and Save extend the base copy in each direction with these two extra fields.
 */
using AlveTix.GalrerenComunication;
using AlveTix.OtherModel.APPTool;
using AlveTix.WPFSource;
using System.Collections.Generic;
using System.Linq;
using TsControl.Model;
using QuariLor;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.BLL
{

    public class BaseInstrumentSettingBLL : BaseConnArgsSettingBLL<BaseInstrument>
    {
        /// <summary>
        /// Both are filled in the same order from the type descriptions, so the name list matches
        /// the dictionary's values position for position.
        /// </summary>
        public static Dictionary<InstrumentType, string> InstrumentTypeNames { get; } = new Dictionary<InstrumentType, string>();
        public static List<string> instrumentNames { get; private set; } = new List<string>();

        static BaseInstrumentSettingBLL()
        {
            foreach (var t in InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions.OrderBy(t=>t.Value.ShowIndex))
            {
                InstrumentTypeNames.Add(t.Key, FormatHelper.GetWord(t.Value.Description));
                instrumentNames.Add(FormatHelper.GetWord(t.Value.Description));
            }
        }

        public BaseInstrumentSettingBLL()
        {
            // The field already holds TS10, so this sets only the display name. The InstrumentType
            // setter it triggers returns early.
            InstrumentTypeName = InstrumentTypeNames[InstrumentType.TS10];
        }

        public List<string> InstrumentTypeStrs
        {
            get
            {
                return instrumentNames;
            }
        }

        private InstrumentType instrumentType = InstrumentType.TS10;

        private bool isEnableSetSDMode = false;
        public bool IsEnableSetSDMode
        {
            get { return isEnableSetSDMode; }
            set
            {
                isEnableSetSDMode = value;
            }
        }

        private TMC_INCLINE_PRG sdMode = TMC_INCLINE_PRG.TMC_AUTO_INC;

        public TMC_INCLINE_PRG SdMode { get => sdMode; set => sdMode = value; }

        public InstrumentType InstrumentType
        {
            get { return instrumentType; }
            set
            {
                // The early returns in both setters stop the mutual updates from looping. Setting
                // a type updates the name, which then finds that same type and returns. A type
                // with no entry makes the dictionary indexers throw.
                if (value == instrumentType)
                {
                    return;
                }
                instrumentType = value;
                risPropertyChanged("InstrumentType");

                InstrumentTypeName = InstrumentTypeNames[value];
                IsEnableSetSDMode = InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[value].IsEnableSetSDMode;
                risPropertyChanged("IsEnableSetSDMode");
            }
        }

        private string instrumentTypeName;
        public string InstrumentTypeName
        {
            get { return instrumentTypeName; }
            set
            {
                if (value == instrumentTypeName)
                {
                    return;
                }
                instrumentTypeName = value;
                risPropertyChanged("InstrumentTypeName");
                // The first type whose display text equals value is chosen. Text that matches
                // nothing changes the name but leaves the type as it was.
                foreach (var intypeName in InstrumentTypeNames)
                {
                    if (intypeName.Value == value)
                    {
                        InstrumentType = intypeName.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The base copy runs first. Both methods return early on null.
        /// </summary>
        protected override void SetSelection(BaseInstrument value)
        {
            base.SetSelection(value);
            if (value == null)
            {
                return;
            }
            else
            {
                InstrumentType = value.InstrumentType;
                IsRememberBluetooth = value.IsRememberBluetooth;
            }
        }

        /// <summary>
        /// After the base writes the connection fields into NewInstru, the type and Bluetooth flag
        /// are written to the same object.
        /// </summary>
        public override void Save()
        {
            base.Save();
            NewInstru.InstrumentType = InstrumentType;
            NewInstru.IsRememberBluetooth = IsRememberBluetooth;
        }

        /// <summary>
        /// Compares the stored type in NewInstru with the type currently being edited.
        /// </summary>
        public bool IsInstuTypeChanged()
        {
            return NewInstru.InstrumentType != instrumentType;
        }
    }
}
