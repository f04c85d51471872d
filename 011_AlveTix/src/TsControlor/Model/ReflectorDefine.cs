/*
 * Describes a reflector by kind, prism type, aperture, constant, name and ID, and provides nine
 * predefined reflectors as static instances with IDs -1 to -9. A negative ID marks a predefined
 * entry, whose NAME is shown through GetWord, while user entries show NAME as stored. Clone copies
 * a definition into any subclass, and IsDifferentFrom and IsSameAs compare two definitions by
 * kind, prism type and constant.
 */
using System;
using System.Collections.Generic;
using TsControlor.CMD;

using QuariLor;
using System.ComponentModel;
namespace TsControlor.Model
{
    public class ReflectorDefine
    {
        public ReflectorType RefressType { get; set; } = ReflectorType.PRISM;
        [Description("棱镜类型")]
        public BAP_PRISMTYPE PrismType { get; set; } = BAP_PRISMTYPE.User_Defined_Prism;
        [Description("棱镜孔径")]
        public int Prism_Aperture { get; set; } = 30;
        /// <summary>
        /// Builds a new list on every read, but the items are the shared static instances, so
        /// changing one changes it everywhere.
        /// </summary>
        public static List<ReflectorDefine> PreReflectorDefines
        {
            get
            {
                return new List<ReflectorDefine>() {
                    L_MINI_PRISM,
                    LEICA_MINI_PRISM,
                    LEICA_360_PRISM,
                    LEICA_MINI_360_PRISM,
                    REFLECTOR_LESS,
                    LEICA_REFLECTOR_TAPE,
                    LEICA_CIRCULAR_PRISM,
                    SOUTH_CIRCULSR_PRISM,
                    L_MINI_PRISM2
                };
            }
        }

        /// <summary>
        /// Filled in the static constructor, which runs after the static field initializers, so the
        /// IDs of the predefined entries are already set.
        /// </summary>
        public static List<long> PreDefinePrismIds { get; }

        public ReflectorDefine()
        {

        }
        public ReflectorDefine(BAP_PRISMTYPE PrismType)
        {
            this.PrismType = PrismType;
        }


        /// <summary>
        /// False only for REFLECTORLESS; every other kind counts as having a reflector.
        /// </summary>
        public bool haveRefl
        {
            get { return RefressType != ReflectorType.REFLECTORLESS; }
        }
        [Description("名称")]
        public string NAME { get; set; }
        /// <summary>
        /// 待显示的描述信息
        /// </summary>
        public virtual string Description
        {
            get
            {
                // A user entry with ID 5, NAME "P1" and constant -30 shows "P1  -30", with two
                // spaces.
                string n = ID < 0 ? NAME.GetWord() : NAME;
                return string.Format("{0}  {1}", n, this.Prism_Constant);
            }
        }
        /// <summary>
        /// 名称等效显示，主要针对预定义棱镜
        /// </summary>
        public virtual string Alias
        {
            get
            {
                return ID < 0 ? NAME.GetWord() : NAME;
            }
        }
        /// <summary>
        /// Maps the four known kinds to their GetWord text; any other value gives an empty string.
        /// </summary>
        public string RefressTypeChn
        {
            get
            {
                switch (RefressType)
                {
                    case ReflectorType.TAPE:
                        return "Tape".GetWord();
                    case ReflectorType.PRISM:
                        return "Prism".GetWord();
                    case ReflectorType.REFLECTORLESS:
                        return "ReflectorLess".GetWord();
                    case ReflectorType._360PRISM:
                        return "Prism360".GetWord();
                    default:
                        return string.Empty;
                }
            }
        }
        /// <summary>
        /// Description and Alias treat any value below 0 as a predefined entry.
        /// </summary>
        public virtual long ID { get; set; }
        [Description("棱镜常数")]
        public double Prism_Constant { get; set; }

        public static ReflectorDefine L_MINI_PRISM = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -1,
            NAME = "LMiniPrism",
            Prism_Constant = -25.4,
            RefressType = ReflectorType.PRISM
        };
        public static ReflectorDefine LEICA_MINI_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_Mini_Prism)
        {
            ID = -2,
            NAME = "LeicaMiniPrism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -17.5
        };

        public static ReflectorDefine LEICA_360_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_360_Prism)
        {
            ID = -3,
            NAME = "Leica360Prism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -11.3
        };

        public static ReflectorDefine LEICA_MINI_360_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_Mini_360_Prism)
        {
            ID = -4,
            NAME = "Leica360MinPrism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -4.4
        };

        public static ReflectorDefine REFLECTOR_LESS = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -5,
            NAME = "ReflectorLess",
            Prism_Constant = 0,
            RefressType = ReflectorType.REFLECTORLESS
        };
        public static ReflectorDefine LEICA_REFLECTOR_TAPE = new ReflectorDefine(BAP_PRISMTYPE.Leica_Reflector_Tape)
        {
            ID = -6,
            NAME = "Tape",
            RefressType = ReflectorType.TAPE,
            Prism_Constant = 0
        };
        public static ReflectorDefine LEICA_CIRCULAR_PRISM = new ReflectorDefine(BAP_PRISMTYPE.Leica_Circular_Prism)
        {
            ID = -7,
            NAME = "LeicaCirclePrism",
            RefressType = ReflectorType.PRISM,
            Prism_Constant = -34.4
        };

        public static ReflectorDefine SOUTH_CIRCULSR_PRISM = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -8,
            NAME = "SouthCirclePrism",
            Prism_Constant = -30,
            RefressType = ReflectorType.PRISM
        };

        /// <summary>
        /// Shares the NAME of L_MINI_PRISM, so both show the same Alias and differ only by ID and
        /// by constant, 9.4 against -25.4.
        /// </summary>
        public static ReflectorDefine L_MINI_PRISM2 = new ReflectorDefine(BAP_PRISMTYPE.User_Defined_Prism)
        {
            ID = -9,
            NAME = "LMiniPrism",
            Prism_Constant = 9.4,
            RefressType = ReflectorType.PRISM
        };
        

        static ReflectorDefine()
        {
            PreDefinePrismIds = new List<long>() {
                L_MINI_PRISM.ID,
                LEICA_MINI_PRISM.ID,
                LEICA_360_PRISM.ID,
                LEICA_MINI_360_PRISM.ID,
                REFLECTOR_LESS.ID,
                LEICA_REFLECTOR_TAPE.ID,
                LEICA_CIRCULAR_PRISM.ID,
                SOUTH_CIRCULSR_PRISM.ID,
                L_MINI_PRISM2.ID
            };
        }


        #region 克隆
        /// <summary>
        /// Copies ID, PrismType, NAME, RefressType and Prism_Constant; Prism_Aperture is not
        /// copied, so the clone keeps the default 30.
        /// </summary>
        public T Clone<T>() where T : ReflectorDefine, new()
        {
            T r = new T();
            r.ID = this.ID;
            r.PrismType = this.PrismType;
            r.NAME = this.NAME;
            r.RefressType = this.RefressType;
            r.Prism_Constant = this.Prism_Constant;
            return r;
        }
        #endregion

        #region 比较
        /// <summary>
        /// A null R2 counts as different. Kind, prism type and constant are compared, the constant
        /// by exact equality; NAME, ID and aperture are ignored, so a renamed copy still counts as
        /// the same.
        /// </summary>
        public bool IsDifferentFrom(ReflectorDefine R2)
        {
            var R1 = this;
            if (object.Equals(R2, null))
            {
                return true;
            }
            if (R1.RefressType != R2.RefressType)
            {
                return true;
            }
            if (R1.PrismType != R2.PrismType)
            {
                return true;
            }
            if (R1.Prism_Constant != R2.Prism_Constant)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The inverse, so comparing with null returns false.
        /// </summary>
        public bool IsSameAs(ReflectorDefine R2)
        {
            return !IsDifferentFrom(R2);
        }
        #endregion
    }
}
