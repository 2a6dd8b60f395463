/*
 * Holds one XML attribute's name and value as settable strings; XMLLoader creates one for each
 * attribute it copies.
 */
using System;

namespace XMLGenerateLIB
{
    public class XMLAttribute
    {
        private String name;
        private String attValue;

        public String Name
        {
            set { name = value; }
            get { return name; }
        }
        public String AttValue
        {
            set { attValue = value; }
            get { return attValue; }
        }
    }



}
