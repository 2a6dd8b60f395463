using System.Collections.Generic;
using XMLGenerateLIB;

namespace DorroTo
{
    /// <summary>
    /// The request root's attributes as XMLReader parsed them, with its child nodes as Commands.
    /// </summary>
    public class XMLData
    {
        /// <summary>
        /// A plain holder: XMLReader fills it, and the tests expect BulkUpload from "TRUE", Encrypt
        /// true when absent, and a blank CustomerID as null.
        /// </summary>
        private string _ip;
        private bool _bulkUpload;
        private bool _encrypt;
        private string _saveToFileName;
        private int _connectPort;
        private string _dealerID;
        private string _customerID;
        private string _dmsType;
        private string _agent;
        private string _id;
        private string _outPutFileName;
        private string _oldAppointmentNum;
        private string _terminal;
        private IList<XMLNode> _commands;

        public string IP { get { return _ip; } set { _ip = value; } }
        /// <summary>
        /// Unset bool and int fields stay false and 0, which cannot be told apart from values given
        /// as such.
        /// </summary>
        public bool BulkUpload { get { return _bulkUpload; } set { _bulkUpload = value; } }
        public bool Encrypt { get { return _encrypt; } set { _encrypt = value; } }
        public string SaveToFileName { get { return _saveToFileName; } set { _saveToFileName = value; } }
        public int ConnectPort { get { return _connectPort; } set { _connectPort = value; } }
        public string DealerID { get { return _dealerID; } set { _dealerID = value; } }
        public string CustomerID { get { return _customerID; } set { _customerID = value; } }
        public string DMSType { get { return _dmsType; } set { _dmsType = value; } }
        public string Agent { get { return _agent; } set { _agent = value; } }
        public string ID { get { return _id; } set { _id = value; } }
        public string OutPutFileName { get { return _outPutFileName; } set { _outPutFileName = value; } }
        public string OldAppointmentNum { get { return _oldAppointmentNum; } set { _oldAppointmentNum = value; } }
        public string Terminal { get { return _terminal; } set { _terminal = value; } }
        /// <summary>
        /// The root's child nodes in document order; left null, XmlTaskProcessor runs nothing and
        /// reports success.
        /// </summary>
        public IList<XMLNode> Commands { get { return _commands; } set { _commands = value; } }
    }
}
