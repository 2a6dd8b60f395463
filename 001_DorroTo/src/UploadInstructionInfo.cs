/*
 * Describes one upload as a serializable record: the dealer, the zip and inner zip file names, a
 * file path, an inbox file to delete, a time string, and flags for compression and encryption.
 * Every property is a plain field-backed XmlElement, and the Serializable attribute also allows
 * binary serialization.
 */
using System;
using System.Xml.Serialization;

namespace DorroTo
{
    [Serializable]
    public class UploadInstructionInfo
    {
        private bool ignoreZipData; // Just a Flag For PC-Agent Folder only

        // Private Variables
        private string _dealerID;

        /// <summary>
        /// IsCompressed is an int, not a bool, so it serializes as a number and defaults to 0.
        /// </summary>
        private int _isCompressed;

        /// <summary>
        /// Encrypt defaults to true, so XML without an Encrypt element deserializes with encryption
        /// switched on.
        /// </summary>
        private bool _isencrypt = true;

        private string _zipFileName;

        private string _inboxFileToDelete;

        private string _innerZipFileName;

        private string _filePath;

        private string _timeString;

        //Public Variables

        [XmlElement]
        public bool IgnoreZipData
        {
            set { ignoreZipData = value; }
            get { return ignoreZipData; }
        }


        [XmlElement]
        public string DealerID
        {
            set { _dealerID = value; }
            get { return _dealerID; }
        }

        [XmlElement]
        public int IsCompressed
        {
            set { _isCompressed = value; }
            get { return _isCompressed; }
        }

        [System.Xml.Serialization.XmlElement]
        public bool Encrypt
        {
            set { _isencrypt = value; }
            get { return _isencrypt; }
        }

        [XmlElement]

        public string ZipFileName
        {
            set { _zipFileName = value; }
            get { return _zipFileName; }
        }


        [XmlElement]

        public string InboxFileToDelete
        {
            set { _inboxFileToDelete = value; }
            get { return _inboxFileToDelete; }
        }

        [XmlElement]
        public string InnerZipFileName
        {
            set { _innerZipFileName = value; }
            get { return _innerZipFileName; }
        }

        [XmlElement]
        public string FilePath
        {
            set { _filePath = value; }
            get { return _filePath; }
        }


        [XmlElement]
        public string TimeString
        {
            set { _timeString = value; }
            get { return _timeString; }
        }
    }
}
