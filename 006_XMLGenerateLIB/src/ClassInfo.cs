/*
 * Carries data into and out of an IClass.Execute call: one XMLNode, a list of nodes, a report name
 * and a template string. Each constructor sets only some of these, and the rest stay null, except
 * the node list, which starts out empty.
 */
using System;
using System.Collections.Generic;

namespace XMLGenerateLIB
{
    public class ClassInfo
    {
        private String reportName;
        private String templateXML;
        private XMLNode node;
        /// <summary>
        /// Starts as an empty list, so every constructor except the list-taking one leaves it empty
        /// rather than null.
        /// </summary>
        private IList<XMLNode> _xmlnode = new List<XMLNode>();
        public IList<XMLNode> xmlnode
        {
            get { return _xmlnode; }
            set { _xmlnode = value; }
        }
        
            
        public String ReportName
        {
            get { return reportName; }
        }

        public String TemplateXML
        {
            get { return templateXML; }
        }

        public XMLNode Node
        {
            get { return node; }
        }

        public ClassInfo(XMLNode reportNode, String reportTemplate)
        {
            node = reportNode;
            templateXML = reportTemplate;
        }

        public ClassInfo(String _reportName, String reportTemplate)
        {
            reportName = _reportName;
            templateXML = reportTemplate;
        }

        public ClassInfo(XMLNode reportNode)
        {
            node = reportNode;
        }

        public ClassInfo(IList<XMLNode> xmnode, String reportTemplate)
        {
            // Passing null here replaces the empty default with null.
            xmlnode = xmnode;
            templateXML = reportTemplate;
        }

        public ClassInfo(String reportTemplate)
        {
            reportName = null;
            templateXML = reportTemplate;
        }

    }

}
