using System;
using XMLGenerateLIB;

/// <summary>
/// Loads a small document as a node tree and prints each node's name, attributes and text.
/// </summary>
class Program
{
    static void Main()
    {
        XMLNode root = new XMLLoader().getXMLAsNode(
            "<Appointment DealerID=\"1001\"><Customer id=\"7\">Ann</Customer><Vehicle vin=\"V1\"><Model>Sedan</Model></Vehicle></Appointment>");
        Print(root, "");
    }

    static void Print(XMLNode node, string indent)
    {
        Console.Write(indent + node.Name);
        if (node.HasAttributes)
        {
            foreach (XMLAttribute attribute in node.Attributes)
            {
                Console.Write(" " + attribute.Name + "=" + attribute.AttValue);
            }
        }
        Console.WriteLine(node.HasChilds ? "" : ": " + node.InnerText);
        if (node.HasChilds)
        {
            foreach (XMLNode child in node.Childs)
            {
                Print(child, indent + "  ");
            }
        }
    }
}
