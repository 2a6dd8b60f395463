/*
 * Holds the dealer list; XmlSerializer writes each Dealer as a repeated DealerList element with no
 * wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorroTo
{
    public class Dealers
    {
        private List<Dealer> _dealers = null;

        [XmlElement()]
        public List<Dealer> DealerList
        {
            get { return _dealers; }
            set { _dealers = value; }
        }
    }
}
