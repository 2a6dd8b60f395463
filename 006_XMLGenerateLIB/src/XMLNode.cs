/*
 * A plain mutable tree node that holds an element's name, text, inner XML, attributes and element
 * children, as built by XMLLoader.
 */
using System;
using System.Collections.Generic;

namespace XMLGenerateLIB
{
    public class XMLNode
    {
        private String name;
        private String innerText;
        /// <summary>
        /// Null by default, and XMLLoader leaves it null for elements without attributes, so check
        /// HasAttributes or null before iterating.
        /// </summary>
        private IList<XMLAttribute> attributes = null;
        /// <summary>
        /// Also null for leaf elements. The list and HasChilds are set separately, so code that
        /// builds nodes by hand must set both.
        /// </summary>
        private IList<XMLNode> childs = null;
        private bool hasChilds = false;
        private bool hasAttributes = false;
        private String innerXML;
        public String Name
        {
            set { name = value; }
            get { return name; }
        }
        public String InnerText
        {
            set { innerText = value; }
            get { return innerText; }
        }

        public IList<XMLAttribute> Attributes
        {
            set { attributes = value; }
            get { return attributes; }
        }

        public IList<XMLNode> Childs
        {
            set { childs = value; }
            get { return childs; }
        }

        public bool HasChilds
        {
            set { hasChilds = value; }
            get { return hasChilds; }
        }
        public bool HasAttributes
        {
            get { return hasAttributes; }
            set { hasAttributes = value; }
        }
        public String InnerXML
        {
            get { return innerXML; }
            set { innerXML = value; }
        }
    }

}
