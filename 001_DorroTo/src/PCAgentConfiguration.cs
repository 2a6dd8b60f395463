/*
 * Holds agent settings for XML serialization: two prefixes, a serial key, proxy connection details
 * and a list of dealers. Scalar settings are written as XML attributes and each Dealer as a
 * repeated Dealers element with no wrapping list element, all backed by plain private fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorroTo
{
    public class PCAgentConfiguration
    {
        private string _tokenId;
        /// <summary>
        /// The two prefixes default to empty strings, while every other field stays null until it
        /// is set or deserialized.
        /// </summary>
        private string _BidirectionalPrefix = "";
        private string _ExtractionPrefix = "";
        private string _host;
        private string _username;
        private string _password;
        private string _port;
        private List<Dealer> _dealers;

        [XmlAttribute]
        public string BidirectionalPrefix { get { return _BidirectionalPrefix; } set { _BidirectionalPrefix = value; } }

        [XmlAttribute]
        public string ExtractionPrefix { get { return _ExtractionPrefix; } set { _ExtractionPrefix = value; } }

        /// <summary>
        /// SerialKey is kept in the _tokenId field; the property name, not the field name, is what
        /// appears in the XML.
        /// </summary>
        [XmlAttribute]
        public string SerialKey { get { return _tokenId; } set { _tokenId = value; } }

        [XmlElement]
        public List<Dealer> Dealers { set { _dealers = value; } get { return _dealers; } }

        [XmlAttribute]
        public string ProxyIp { set { _host = value; } get { return _host; } }

        [XmlAttribute]
        public string ProxyPort { set { _port = value; } get { return _port; } }

        [XmlAttribute]
        public string ProxyUser { set { _username = value; } get { return _username; } }

        [XmlAttribute]
        public string ProxyPassword { set { _password = value; } get { return _password; } }
    }
}
