/*
 * Holds one monitoring-type entry. The selection form casts its selected combo-box item to this
 * type and treats a null result as no selection.
 */
namespace FMOS_COM_INTERFACE
{
    public class Jcxm
    {

        /// <summary>
        /// Every field is a string, including DisplayOrder and TestPointCount, so ordinal string
        /// comparison puts "10" before "9". These setters do no parsing or validation.
        /// </summary>
        string pKID;
        string name;
        string subjectType;
        string subjectTypeValue;
        string subjectTypeStr;
        string displayOrder;
        string testPointCount;
        string dataUnit;

        public string PKID
        {
            get { return pKID; }
            set { pKID = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string SubjectType
        {
            get { return subjectType; }
            set { subjectType = value; }
        }

        public string SubjectTypeValue
        {
            get { return subjectTypeValue; }
            set { subjectTypeValue = value; }
        }

        public string SubjectTypeStr
        {
            get { return subjectTypeStr; }
            set { subjectTypeStr = value; }
        }

        public string DisplayOrder
        {
            get { return displayOrder; }
            set { displayOrder = value; }
        }

        public string TestPointCount
        {
            get { return testPointCount; }
            set { testPointCount = value; }
        }

        public string DataUnit
        {
            get { return dataUnit; }
            set { dataUnit = value; }
        }


    }
}
