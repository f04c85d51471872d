/*
 * Implements IGetAuthority on CmByDemoCode by checking two licence products, the hardware product
 * first and then the software one. It checks presence, stored rights and expiry time. Each method
 * builds a new CmByDemoCode for each product it checks instead of keeping one.
 */
using System;
using WupiConmuniation;

namespace TMOS_BLL.Model
{
    public class GetAuthorityFromWupi : IGetAuthority
    {
        public string BoxList { get; private set; }

        /// <summary>
        /// BoxList is copied from a CmByDemoCode static after the hardware check. If both checks
        /// fail, it keeps the value from the hardware check.
        /// </summary>
        public bool IsSolfwareDogInsert()
        {
            CmByDemoCode cm = new CmByDemoCode(HardProduct);
            var result = cm.IsDogInsert();
            BoxList = CmByDemoCode.BoxList;
            if (result)
            {
                return true;
            }
            else
            {
                cm = new CmByDemoCode(SolfProduct);
                if (cm.IsDogInsert())
                {
                    BoxList = CmByDemoCode.BoxList;
                    return true;
                }
                return false; ;
            }
        }

        /// <summary>
        /// authority is null whenever false is returned. If the hardware product is present but its
        /// read fails, the method falls through to the software product. LastError is set only when
        /// the software product is present and its read fails.
        /// </summary>
        public bool Get(out Authority authority)
        {
            authority = null;
            CmByDemoCode cm = new CmByDemoCode(HardProduct);
            if (cm.IsDogInsert())
            {
                if (cm.ReadAuthority<Authority>(out authority))
                {
                    return true;
                }
            }

            cm = new CmByDemoCode(SolfProduct);
            if (cm.IsDogInsert())
            {
                if (cm.ReadAuthority<Authority>(out authority))
                {
                    return true;
                }
                else
                {
                    LastError = "读取用户数据失败" + cm.LastException;
                    return false;
                }
            }
            return false;
        }

        public DateTime GetTimeOut()
        {
            CmByDemoCode cm = new CmByDemoCode(HardProduct);
            if (cm.IsDogInsert())
            {
                return cm.GetTimeOut();
            }
            else
            {
                cm = new CmByDemoCode(SolfProduct);
                if (cm.IsDogInsert())
                {
                    return cm.GetTimeOut();
                }
            }

            // With neither product present, DateTime.MaxValue is returned, so the result never
            // expires.
            return DateTime.MaxValue;
        }

        public string LastError { get; set; }

        /// <summary>
        /// Firm and product codes that select the two licence products. They are public statics, so
        /// they can be reassigned.
        /// </summary>
        public static Product SolfProduct = new Product
        {
            FirmCode = 6002217,
            ProductCode = 11
        };
        public static Product HardProduct = new Product
        {
            FirmCode = 6000010,
            ProductCode = 11
        };
    }
}
