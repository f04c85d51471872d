/*
 * Describes a reflector (prism, tape or reflectorless) by its instrument prism type, name,
 * constant and aperture, and supplies nine predefined reflectors as static instances with IDs -1
 * to -9. A negative ID marks a built-in entry: Description and Alias then pass NAME through
 * FormatHelper.GetWord, while other IDs show NAME as it is. Clone copies the settings into a new
 * instance of a derived type. IsDifferentFrom and IsSameAs compare only the reflector kind, prism
 * type and constant.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using TsControlor.CMD;

namespace TsControlor.Model
{
    public class ReflectorDefine
    {
  
        /// <summary>
        /// These static fields are shared, settable instances, so changing a property on one
        /// changes it for every user of that field.
        /// </summary>
        public static ReflectorDefine L_MINI_PRISM = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -1,
            NAME = "LMiniPrism",
            Prism_Constant = -25.4,
            RefressType = ReflectorType.PRISM,
        };

        public static ReflectorDefine LEICA_MINI_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_Mini_Prism)
        {
            ID = -2,
            NAME = "LeicaMiniPrism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -17.5,
        };
        public static ReflectorDefine LEICA_360_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_360_Prism)
        {
            ID = -3,
            NAME = "Leica360Prism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -11.3,
        };
        public static ReflectorDefine LEICA_MINI_360_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_Mini_360_Prism)
        {
            ID = -4,
            NAME = "Leica360MinPrism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -4.4,
        };
        /// <summary>
        /// Its REFLECTORLESS kind is the only one that makes haveRefl false.
        /// </summary>
        public static ReflectorDefine REFLECTOR_LESS = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -5,
            NAME = "ReflectorLess",
            Prism_Constant = 0,
            RefressType = ReflectorType.REFLECTORLESS,
        };
        public static ReflectorDefine LEICA_REFLECTOR_TAPE = new ReflectorDefine(BAP_PRISMTYPE.Leica_Reflector_Tape)
        {
            ID = -6,
            NAME = "Tape",
            RefressType = ReflectorType.TAPE,
            Prism_Constant = 0,
        };
        public static ReflectorDefine LEICA_CIRCULAR_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_Circular_Prism)
        {
            ID = -7,
            NAME = "LeicaCirclePrism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -34.4,
        };
        public static ReflectorDefine SOUTH_CIRCULSR_PRISM = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -8,
            NAME = "SouthCirclePrism",
            Prism_Constant = -30,
            RefressType = ReflectorType.PRISM,
        };
        /// <summary>
        /// This reuses the NAME of L_MINI_PRISM, so both have the same Alias and their Descriptions
        /// differ only in the constant.
        /// </summary>
        public static ReflectorDefine L_MINI_PRISM2 = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -9,
            NAME = "LMiniPrism",
            Prism_Constant = 9.4,
            RefressType = ReflectorType.PRISM,
        };
        /// <summary>
        /// A new list is built on each read, so callers may add or remove items freely, but the
        /// entries are the shared static instances.
        /// </summary>
        public static List<ReflectorDefine> PreReflectorDefines
        {
            get
            {
                return new List<ReflectorDefine> 
                {
                    L_MINI_PRISM ,
                    LEICA_MINI_PRISM ,
                    LEICA_360_PRISM ,
                    LEICA_MINI_360_PRISM ,
                    REFLECTOR_LESS ,
                    LEICA_REFLECTOR_TAPE ,
                    LEICA_CIRCULAR_PRISM ,
                    SOUTH_CIRCULSR_PRISM ,
                    L_MINI_PRISM2 ,
                };
            }
        }
        /// <summary>
        /// Static initializers run in text order, so this list is built after the fields above are
        /// set and captures their IDs. Later changes to an ID are not reflected.
        /// </summary>
        public static List<Int64> PreDefinePrismIds
        {
            get;
        } = new List<long> {
                L_MINI_PRISM.ID,
                LEICA_MINI_PRISM.ID,
                LEICA_360_PRISM.ID,
                LEICA_MINI_360_PRISM.ID,
                REFLECTOR_LESS.ID,
                LEICA_REFLECTOR_TAPE.ID,
                LEICA_CIRCULAR_PRISM.ID,
                SOUTH_CIRCULSR_PRISM.ID,
                L_MINI_PRISM2.ID,
            };
      
        public ReflectorType RefressType { get; set; } = ReflectorType.PRISM;

        /// <summary>
        /// The parameterless constructor lets derived types meet the new() constraint in Clone.
        /// </summary>
        public ReflectorDefine()
        { }

        public ReflectorDefine(BAP_PRISMTYPE PrismType)
        {
            this.PrismType = PrismType;
        }

        [System.ComponentModel.Description("棱镜类型")]
        public BAP_PRISMTYPE PrismType { get; set; } = BAP_PRISMTYPE.User_Defined_Prism;

        /// <summary>
        /// The aperture defaults to 30. Clone does not copy it, and IsDifferentFrom ignores it.
        /// </summary>
        [System.ComponentModel.Description("棱镜孔径")]
        public int Prism_Aperture { get; set; } = 30;

        

        public bool haveRefl
        {
            get { return RefressType != ReflectorType.REFLECTORLESS; }
        }
        [System.ComponentModel.Description("名称")]
        public string NAME { get; set; }
        /// <summary>
        /// For example, ID -3 gives GetWord("Leica360Prism") followed by two spaces and -11.3.
        /// </summary>
        public virtual string Description
        {
            get
            {
                string name = ID < 0 ? FormatHelper.GetWord(this.NAME) : this.NAME;
                return string.Format("{0}  {1}", name, this.Prism_Constant);
            }
        }
        public virtual string Alias { get { return ID < 0 ? FormatHelper.GetWord(this.NAME) : this.NAME; } }
        /// <summary>
        /// Any kind without a case here gives an empty string.
        /// </summary>
        public string RefressTypeChn
        {
            get
            {
                switch (RefressType)
                {
                    case ReflectorType.TAPE: return FormatHelper.GetWord("Tape");
                    case ReflectorType.PRISM: return FormatHelper.GetWord("Prism");
                    case ReflectorType.REFLECTORLESS: return FormatHelper.GetWord("ReflectorLess");
                    case ReflectorType._360PRISM: return FormatHelper.GetWord("Prism360");
                    default: return string.Empty;
                }
            }
        }
        public virtual Int64 ID { get; set; }
        [System.ComponentModel.Description("棱镜常数")]
        public double Prism_Constant { get; set; }
        /// <summary>
        /// ID, prism type, name, kind and constant are copied, but Prism_Aperture keeps the new
        /// instance's default.
        /// </summary>
        public T Clone<T>() where T : ReflectorDefine, new()
        {
            var t = new T();
            t.ID = ID;
            t.PrismType = PrismType;
            t.NAME = NAME;
            t.RefressType = RefressType;
            t.Prism_Constant = Prism_Constant;
            return t;
        }
        public bool IsDifferentFrom(ReflectorDefine R2)
        {
            var R1 = this;
            // A null argument counts as different. The constants are compared for exact double
            // equality, and ID and NAME are ignored.
            if (Object.Equals(R2, null)) return true;
            if (R1.RefressType != R2.RefressType) return true;
            if (R1.PrismType != R2.PrismType) return true;
            if (R1.Prism_Constant != R2.Prism_Constant) return true;
            return false;
        }
        public bool IsSameAs(ReflectorDefine R2)
        {
            return (!this.IsDifferentFrom(R2));
        }
    }
}
