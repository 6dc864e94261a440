/*
 * Settings bean serialized to the config XML. language defaults to "0" when the stored file omits
 * it.
 */
using System.Xml.Serialization;

namespace IXTANEX.Config
{
    public class ApplicationConfigBean
    {

        /// <summary>
        ///  语言选择
        /// </summary>
        public string language
        {
            get { return _language; }
            set { _language = value; }
        }

        [XmlIgnore]
        private string _language = "0";
    }
}
