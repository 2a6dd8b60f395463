/*
 * Parses an XML string with System.Xml and copies its element tree into XMLNode objects.
 * getXMLAsNode builds the root, fillNode copies an element's name, inner XML and attributes, and
 * navigateChildNodes recurses into element children. Every failure reaches the caller as an
 * XMLException: code "1" for null or empty input, code "2" for malformed XML, and no code for
 * anything else.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XMLGenerateLIB
{
    public class XMLLoader
    {
        public XMLNode getXMLAsNode(String xmlString)
        {
            try
            {
                if (xmlString != null && xmlString.Length > 0)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external references such as DTDs are not fetched during
                    // loading.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlString);
                    XmlElement element = xmlDoc.DocumentElement;
                    XMLNode rootNode = new XMLNode();
                    fillNode(element, rootNode);
                    navigateChildNodes(element, rootNode);
                    return rootNode;
                }
                else
                {
                    throw new XMLException("1", "Unable to process because Xml String is null or Empty.");
                }
            }
            catch (XMLException)
            {
                // Rethrows the code "1" error unchanged so the general handler below does not wrap
                // it again.
                throw;
            }
            catch (System.Xml.XmlException e)
            {
                throw new XMLException(e, "2", "Xml String not a Valid XML.");
            }
            catch (Exception e)
            {
                throw new XMLException(e);
            }
        }

        /// <summary>
        /// Only element children become nodes, and text, comments and CDATA are skipped. For
        /// example, &lt;a&gt;hi&lt;/a&gt; gives a InnerText "hi", while
        /// &lt;a&gt;hi&lt;b/&gt;&lt;/a&gt; gives a one child b and leaves its InnerText null. An
        /// element with no child nodes at all keeps null Childs and InnerText. The recursion goes
        /// as deep as the elements are nested.
        /// </summary>
        private void navigateChildNodes(XmlNode element, XMLNode rootNode)
        {
            XmlNodeList elementList = null;
            if (element.HasChildNodes)
            {
                elementList = element.ChildNodes;
                bool hasChild = false;
                IList<XMLNode> childs = new List<XMLNode>();
                foreach (XmlNode child in elementList)
                {
                    if (child != null && child.NodeType.Equals(XmlNodeType.Element))
                    {
                        XMLNode childNode = new XMLNode();
                        hasChild = true;
                        fillNode(child, childNode);
                        navigateChildNodes(child, childNode);
                        childs.Add(childNode);
                    }
                }
                if (hasChild)
                {
                    rootNode.HasChilds = true;
                    rootNode.Childs = childs;
                }
                else
                {
                    rootNode.InnerText = element.InnerText;
                }
            }
        }

        private void fillNode(XmlNode element, XMLNode childNode)
        {
            childNode.Name = element.Name;
            childNode.InnerXML = element.InnerXml;
            IList<XMLAttribute> atts = null;
            // An element with no attributes gets a null list and HasAttributes false, not an empty
            // list.
            if (element.Attributes.Count > 0)
            {
                atts = new List<XMLAttribute>();
                System.Collections.IEnumerator enumClassInfo = element.Attributes.GetEnumerator();
                while (enumClassInfo.MoveNext())
                {
                    XmlAttribute xAtt = (XmlAttribute)enumClassInfo.Current;
                    XMLAttribute client = new XMLAttribute();
                    client.Name = xAtt.Name;
                    client.AttValue = xAtt.Value;
                    atts.Add(client);
                }
            }
            childNode.Attributes = atts;
            childNode.HasAttributes = atts == null ? false : true; 
        }
    }
}
