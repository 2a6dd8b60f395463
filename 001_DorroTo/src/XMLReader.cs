/*
 * Reads a request XML through XMLLoader and turns the root element's attributes into a new
 * XMLData, exposed through Data, with the root's child nodes kept as its Commands. Attribute names
 * are matched without regard to case, and blank values are skipped so the defaults survive. Data
 * stays null until parse succeeds, and each call replaces it. OutPutXmlWriter later reads
 * DealerID, ID, CustomerID, DMSType, OutPutFileName and OldAppointmentNum from the result.
 */
using System;
using XMLGenerateLIB;

namespace DorroTo
{
	/// <summary>
	/// Summary description for XMLReader.
	/// </summary>
	public class XMLReader 
	{
		private XMLData data;
        private Logger log;

		/// <summary>
		/// fName names the log file, not the XML to be read.
		/// </summary>
		public XMLReader(string fName)
		{
            log = new Logger(fName);
		}

		public XMLData Data
		{
			get
			{
				return data;
			}
        }

		public void parse(string xmlFile, string requestTag)
		{
			// When an attribute is absent or blank, the defaults are kept: null for text, false
			// for bulkUpload, true for encrypt and -1 for connectPort.
			string ip = null; 
			bool bulkUpload = false;
            bool encrypt = true;
			string saveToFileName = null;
			string outPutFileName = null;
			int connectPort = -1;
			string dealerID = null;
			string customerID = null;
			string dmsType = null;
			string agent = null;
			string id = null;
			string oldAppointmentNum = null;
            string termnl = null;

			XMLLoader xml = new XMLLoader();
			XMLNode root = xml.getXMLAsNode(xmlFile);

            log.Debug("Parse Start-----------------------------");

			 if(root.HasAttributes)
			 {
                 // Each attribute name is compared in lower case, so DealerId and DEALERID both
                 // match. If a name repeats, the last non-blank value wins, and unknown names are
                 // ignored.
                 foreach (XMLAttribute att in root.Attributes)
                 {
                     if (att != null)
                     {
                         if (att.Name.ToLower().Equals("ip"))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 ip = att.AttValue;
                             }
                         }

                         else if (att.Name.ToLower().Equals("bulkupload"))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 // Convert.ToBoolean accepts only true or false text, in any case.
                                 // A value such as yes throws FormatException, which is not caught
                                 // here, so parse ends and Data keeps its previous value.
                                 bulkUpload = Convert.ToBoolean(att.AttValue);
                             }
                         }
                         else if (att.Name.ToLower().Equals("encrypt"))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 encrypt = Convert.ToBoolean(att.AttValue);
                             }
                         }
                         else if (att.Name.ToLower().Equals("savetofilename"))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 saveToFileName = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("ConnectPort".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 // A non-numeric or out-of-range port throws out of parse the same
                                 // way.
                                 connectPort = Convert.ToInt32(att.AttValue);
                             }
                         }
                         else if (att.Name.ToLower().Equals("DealerID".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 dealerID = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("CustomerID".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 customerID = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("DMSType".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 dmsType = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("Agent".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 agent = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("ID".ToLower()))
                         {
                             // ID matches an attribute named id; its value becomes the id
                             // attribute of the response.
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 id = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("OutputFileName".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 outPutFileName = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("OldAppointmentNum".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 oldAppointmentNum = att.AttValue;
                             }
                         }
                         else if (att.Name.ToLower().Equals("TERMINAL".ToLower()))
                         {
                             if (att.AttValue != null && att.AttValue.Trim().Length > 0)
                             {
                                 termnl = att.AttValue;
                             }
                         }
                     }
                 }
			 }
			log.Debug("bulkUpload=" + bulkUpload);
			log.Debug("encrypt=" + encrypt);
            log.Debug("agent=" + agent);
			log.Debug("OutputFileName=" + outPutFileName);
            log.Debug("OldAppointmentNum=" + oldAppointmentNum);
            // The XMLData is created only after every attribute has been read, so a failure in the
            // loop never leaves Data half filled.
            data = new XMLData();
			data.IP = ip;
			data.BulkUpload = bulkUpload;
            data.Encrypt = encrypt;
			data.SaveToFileName = saveToFileName;
			data.ConnectPort = connectPort;
			data.DealerID = dealerID;
			data.DMSType = dmsType;
            data.Terminal = termnl;
			// The root's child nodes are kept as the commands to run.
			data.Commands = root.Childs;
			 
            // Agent is assigned only when it is non-blank; otherwise the property keeps whatever
            // the new XMLData starts with.
            if (agent != null && !agent.Trim().Equals(""))
            {
                data.Agent = agent;
            }
			 
			

			// Blank values were already skipped in the loop, so this stores either the attribute
			// text or an explicit null.
			if (customerID != null && !customerID.Trim().Equals(""))
			{
				data.CustomerID = customerID;
			}
			else
			{
				data.CustomerID = null;
			}
			data.ID = id;
			
			
				// A null OutPutFileName makes OutPutXmlWriter leave the OutputFileName attribute
				// out of the response.
				if(outPutFileName != null && !outPutFileName.Trim().Equals(""))
				{
					data.OutPutFileName = outPutFileName;
				}
				else
				{
					data.OutPutFileName = null;
				}

				// OldAppointmentNum is what OutPutXmlWriter echoes back as appointmentnum for
				// request type 4.
				if(oldAppointmentNum != null && !oldAppointmentNum.Trim().Equals(""))
				{
					data.OldAppointmentNum = oldAppointmentNum;
				}
				else
				{
					data.OldAppointmentNum = null;
				}

            log.Debug("Parse End-----------------------------");
            
        }

	}
}
