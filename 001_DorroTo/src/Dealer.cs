using System.Xml.Serialization;

namespace DorroTo
{
    /// <summary>
    /// One dealer of the agent configuration; its code and its time windows ("HH:mm") are
    /// attributes: bidirectional (Bi), extraction (Rg) and off.
    /// </summary>
    public class Dealer
    {
        private string _dealerCode;
        private string _biTimeFrom;
        private string _biTimeTo;
        private string _rgTimeFrom;
        private string _rgTimeTo;
        private string _offTimeFrom;
        private string _offTimeTo;

        /// <summary>
        /// XmlAttribute makes XmlSerializer read and write each value as an attribute of the Dealer
        /// element, not a child element; an absent attribute leaves the property null.
        /// </summary>
        [XmlAttribute]
        public string DealerCode { get { return _dealerCode; } set { _dealerCode = value; } }

        /// <summary>
        /// Times stay plain strings; nothing in this class checks the HH:mm form.
        /// </summary>
        [XmlAttribute]
        public string BiTimeFrom { get { return _biTimeFrom; } set { _biTimeFrom = value; } }

        [XmlAttribute]
        public string BiTimeTo { get { return _biTimeTo; } set { _biTimeTo = value; } }

        [XmlAttribute]
        public string RgTimeFrom { get { return _rgTimeFrom; } set { _rgTimeFrom = value; } }

        [XmlAttribute]
        public string RgTimeTo { get { return _rgTimeTo; } set { _rgTimeTo = value; } }

        [XmlAttribute]
        public string OffTimeFrom { get { return _offTimeFrom; } set { _offTimeFrom = value; } }

        [XmlAttribute]
        public string OffTimeTo { get { return _offTimeTo; } set { _offTimeTo = value; } }
    }
}
