/*
 * Holds one registry value as a name, a text value and an integer type code, all set together
 * through setKeyValue.
 */
namespace Belviren.Tools.RegistryXML
{
    public class keyValue
    {
        private int nType;
        private string strName;
        private string strValue;

        /// <summary>
        /// Name and value start empty rather than null; the type starts at 0.
        /// </summary>
        public keyValue()
        {
            strName = string.Empty;
            strValue = string.Empty;
        }

        public void setKeyValue(string strName, string strValue, int nType)
        {
            this.strName = strName;
            this.strValue = strValue;
            this.nType = nType;
        }

        public string getName()
        {
            return strName;
        }

        public string getValue()
        {
            return strValue;
        }

        public int getType()
        {
            return nType;
        }
    }
}
