using System;
using System.IO;
using System.Xml.Serialization;
using EvraFen;

public class Part
{
    [XmlAttribute] public string Code;
    public string Name;
    public int Count;
}

/// <summary>
/// Serializes a small object to an XML file and back, then to a string with a namespace added.
/// </summary>
class Program
{
    static void Main()
    {
        string path = Path.Combine(Path.GetTempPath(), "part.xml");
        Serialization file = new Serialization(path, typeof(Part));
        file.SerializeToXml(new Part { Code = "W-1", Name = "Wheel", Count = 4 });
        Console.WriteLine("File " + path + ":\n" + File.ReadAllText(path));

        Part back = (Part)file.DeserializeToObject();
        Console.WriteLine("Read back: " + back.Code + " " + back.Name + " x" + back.Count);

        Serialization text = new Serialization(typeof(Part));
        text.AddNamespace("shop", "urn:example:shop");
        Console.WriteLine("With a namespace:\n" + text.SerializeToXmlString(back, true));
    }
}
