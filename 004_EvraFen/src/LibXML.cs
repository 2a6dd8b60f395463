using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.XPath;


namespace EvraFen
{
    /// <summary>
    /// This class is a little serialization/deserialization framework. It allows to  bi-directionally 
    /// store and retrieve data between a stream, such as a XML file or a database and 
    /// an object that represent the stored information.
    /// This class is a wrapper around .NET 's XmlSerializer class, which allow to serialize an ordinary object 
    /// to a XML string, and to create an object from xml text. Serialization object must have public attributes,
    /// if the attribute is a compound object   this could be serialized too.
    /// In a normal use, you only need to create an instance of Serialization, serialize/deserialize , do your job and just forget it...
    /// In fact you only have to create a class that will map the elements between  your XML file and the data structure,
    /// and then create an instance of Serialization.
    /// The properties of the classes will be used to map xml tags and atributes with the object's properties.
    /// </summary>
    internal static class FactoryProxy
    {
        
        public static XmlSerializer GetSerializer(Type t)
        {
            // The factory lookup runs outside the try, so an error while finding the factory
            // reaches the caller. Only an error from the factory itself falls back to a new
            // XmlSerializer.
            ISerializerFactory fact = FactoryCache.GetFactory(t);
            try
            {
                if (fact != null)
                {
                    return fact.GetSerializer(t);
                }
                return new XmlSerializer(t);
            }
            catch
            {
                // Any failure of a pre-built factory is hidden here, and the slower
                // reflection-built serializer is used instead.
                return new XmlSerializer(t);
            }
        }
    }

    /// <summary>
    /// Holds the target type, an optional file path, the indent string and the optional namespaces.
    /// These settings are reused by every call on the same instance.
    /// </summary>
    public class Serialization
    {
        private Type objectType;
        private string xmlPath;
        private string indentChars;
        private XmlSerializerNamespaces xmlNamespaces;
        /// <summary>
        /// Gets/sets the indent element of XML
        /// </summary>
        public string IndentChars { get { return indentChars; } set { indentChars = value; } }

        /// <summary>
        /// Append a new namespace to serializer
        /// </summary>
        /// <param name="_sPrefis">Prefix</param>
        /// <param name="_sNamespace">Namespace</param>
        public void AddNamespace(string _sPrefis, string _sNamespace)
        {
            // The set is created on first use, so with no call to either AddNamespace the default
            // namespaces are written.
            if (xmlNamespaces == null)
                xmlNamespaces = new XmlSerializerNamespaces();

            xmlNamespaces.Add(_sPrefis, _sNamespace);
        }

        /// <summary>
        /// Load xml namespace to serializer
        /// </summary>
        /// <param name="_xmlNamespaces"></param>
        public void AddNamespace(XmlSerializerNamespaces _xmlNamespaces)
        {
            // This replaces the whole set with the caller's object. Later calls to
            // AddNamespace(prefix, ns) add to that same object.
            xmlNamespaces = _xmlNamespaces;
        }

        /// <summary>
        /// Creates a new instance of Serialization object
        /// </summary>
        /// <param name="_xmlPath">Path of XML file</param>
        /// <param name="type">Data type</param>
        public Serialization(string _xmlPath, Type type)
        {
            xmlPath = _xmlPath;         
            objectType = type;
        }

        /// <summary>
        /// Creates a new instance of Serialization object
        /// </summary>
        /// <param name="type">Data type</param>
        /// <remarks>The path of XML will be void</remarks>
        public Serialization(Type type)
        {
            xmlPath = null;                  
            objectType = type;
        }


        public object DeserializeToObject()
        {
            // Only the constructor that takes a path sets xmlPath. An instance built from a Type
            // alone can load and save strings, but not files.
            if (xmlPath == null)
                throw new NullReferenceException("Path of XML is not defined..");
            string buffer = System.IO.File.ReadAllText(xmlPath);
            return DeserializeToObject(buffer);
        }

        /// <summary>
        /// Serializes/Maps a XML string to an object using a XMLSerializer object
        /// </summary>
        /// <param name="xmlBuffer">XML string container</param>
        /// <param name="encoding">XML string encoding</param>
        /// <returns></returns>
        public object DeserializeToObject(string xmlBuffer, Encoding encoding)
        {
            object obj = null;
            try
            {
                // The text is parsed as it is, already decoded, so neither the encoding its prolog
                // declares nor the encoding argument can mismatch it.
                using (StringReader text = new StringReader(xmlBuffer))
                {
                    XmlTextReader reader = new XmlTextReader(text);
                    // With no resolver, the reader does not fetch external entities or DTDs named
                    // in the input.
                    reader.XmlResolver = null;
                    XmlSerializer xmlSerializer = FactoryProxy.GetSerializer(objectType);
                    obj = xmlSerializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                // Any parse or mapping error returns null, so callers cannot tell a failed load
                // from a missing object.
                return null;
            }
            return obj;
        }

        public object DeserializeToObject(string xmlBuffer)
        {
            return DeserializeToObject(xmlBuffer, null);
        }

        /// <summary>
        /// Serializes/Maps an object to XML file 
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <returns>Return true if operation was successfull</returns>
        /// <remarks>
        /// When the XML to be serialized needs a declaration, the XML will not have extra references to namespaces, 
        /// so you don't have to pass xmlNamespaces argument to Serialize method
        /// </remarks>
        public Boolean SerializeToXml(object value)
        {
            return this.SerializeToXml(value, false, false, true, null);
        }

        /// <summary>
        /// Serializes/Maps an object to XML file 
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <param name="excludeNamespace">Allow to include namespace</param>
        /// <returns>Return true if operation was successfull</returns>
        /// <remarks>
        /// When the XML to be serialized not needs a declaration, the XML continue to have extra references to namespaces, 
        /// so you have to pass xmlNamespaces to Serialize method, if it's not need, you must to use excludeNamespace equal true in the parametes call.
        /// </remarks>
        public Boolean SerializeToXml(object value, Boolean excludeNamespace)
        {
            return this.SerializeToXml(value, false, false, excludeNamespace, null);
        }


        /// <summary>
        /// Serializes/Maps an object to XML file with indented format custom option
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <param name="OmitXmlDeclaration">Allow to omit XML declaration</param>
        /// <param name="Indent">Allow to indent XML</param>
        /// <returns>Return true if operation was successfull</returns>
        /// <remarks>
        /// When the XML to be serialized needs a declaration, the XML will not have extra references to namespaces,
        /// so you don't have to pass xmlNamespaces argument to Serialize method, if Indent param is true, 
        /// the XML result will be written with indent format and, so that, it would be more readable.  IndentChars might be setted in the constructor too.
        /// </remarks>
        public Boolean SerializeToXml(object value, Boolean OmitXmlDeclaration, Boolean Indent)
        {
            return this.SerializeToXml(value, OmitXmlDeclaration, Indent, true, null);
        }

        /// <summary>
        /// Serializes/Maps an object to XML file with indented format and encoding custom options
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <param name="OmitXmlDeclaration">Allow to omit XML declaration</param>
        /// <param name="Indent">Allow to indent XML</param>
        /// <param name="encoding">Encoding used by the XML file</param>
        /// <returns>Return true if operation was successfull</returns>
        /// <remarks>
        /// When the XML to be serialized needs a declaration, the XML will not have extra references to namespaces,
        /// so you don't have to pass xmlNamespaces argument to Serialize method, if Indent param is true, 
        /// the XML result will be written with indent format and, so that, it would be more readable.  IndentChars might be setted in the constructor too.
        /// The XML file will be writed using UTF8 by default
        /// </remarks>
        public Boolean SerializeToXml(object value, Boolean OmitXmlDeclaration, Boolean Indent, Encoding encoding)
        {
            return this.SerializeToXml(value, OmitXmlDeclaration, Indent, true, encoding);
        }

        /// <summary>
        /// Serializes/Maps an object to XML file with indented format and encoding custom options
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <param name="OmitXmlDeclaration">Allow to omit XML declaration</param>
        /// <param name="Indent">Allow to indent XML</param>
        /// <param name="excludeNamespace"> Allow to exclude extra namespace in the XML</param>
        /// <param name="encoding">Encoding used by the XML file</param>
        /// <returns>Return true if operation was successfull</returns>
        /// <remarks>
        /// When the XML to be serialized needs a declaration, the XML will not have extra references to namespaces,
        /// so you don't have to pass xmlNamespaces argument to Serialize method, if Indent param is true, 
        /// the XML result will be written with indent format and, so that, it would be more readable.  IndentChars might be setted in the constructor too.
        /// The XML file will be writed using UTF8 by default, if excludeNamespace parameter had false value, the XML result will have extra namespace
        /// references, and it is required the Serialize method has a  xmlNamespaces argument.
        /// </remarks>
        public Boolean SerializeToXml(object value, Boolean OmitXmlDeclaration,  Boolean Indent, Boolean excludeNamespace, Encoding encoding)
        {
            // Saving to a file needs the path from the constructor; the string methods have no
            // such check.
            if (xmlPath == null)
                throw new NullReferenceException("Path of XML is not defined..");

            XmlWriterSettings settings = new XmlWriterSettings();

            if (OmitXmlDeclaration == null)
                OmitXmlDeclaration = false;
            if (Indent == null)
                Indent = false;
            // A null IndentChars is replaced on the instance itself, so later calls also see two
            // spaces.
            if (IndentChars == null)
                IndentChars = "  ";
            if (excludeNamespace == null)
                excludeNamespace = false;

            settings.OmitXmlDeclaration = OmitXmlDeclaration;
            settings.Indent = Indent;
            settings.IndentChars = IndentChars;
            if (encoding == null)
                encoding = UTF8Encoding.UTF8;
            settings.Encoding = encoding;

            try
            {
                // XmlWriter.Create replaces any existing file at the path. A failure after this
                // point returns false and may leave a partly written file.
                using (XmlWriter writer = XmlWriter.Create(xmlPath, settings))
                {
                    XmlSerializer xmlSerializer = FactoryProxy.GetSerializer(objectType);
                    // The custom namespaces are written only when excludeNamespace is true and
                    // some were added. Otherwise XmlSerializer writes its default xsi and xsd
                    // namespace declarations.
                    if (excludeNamespace && xmlNamespaces != null)
                    {
                        xmlSerializer.Serialize(writer, value, xmlNamespaces);
                    }
                    else
                    {
                        xmlSerializer.Serialize(writer, value);
                    }
                    writer.Close();
                }
                return true;
            }
            catch
            {
                // All errors, including I/O and serialization errors, become false, and the
                // exception is lost.
                return false;
            }
        }

        /// <summary>
        /// Serializes/Maps an object to XML string 
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <returns>Return a string in XML format that represent the data</returns>
        public string SerializeToXmlString(object value)
        {
            return this.SerializeToXmlString(value, false, false, true, null);
        }

        /// <summary>
        /// Serializes/Maps an object to XML string 
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <returns>Return a string in XML format that represent the data</returns>
        /// <param name="excludeNamespace">Allow to include namespace extra references</param>
        /// <remarks>
        /// When excludeNamespace is true, the XML to be serialized could include namespaces, that will be used
        /// when are included in the xmlNamepaces argument, if excludeNamespace is false, the XML will not 
        /// have Namespaces references and, then it is not necessary to pass the xmlNamepaces argument to the 
        /// Serialize method.
        /// </remarks>
        public string SerializeToXmlString(object value, Boolean excludeNamespace)
        {
            return this.SerializeToXmlString(value, false, false, excludeNamespace, null);
        }

        /// <summary>
        /// Serializes/Maps an object to XML string with indented format custom option
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <param name="OmitXmlDeclaration">Allow to omit XML declaration</param>
        /// <param name="Indent">Allow to indent text in the XML</param>
        /// <returns>Return a string in XML format that represent the data, null in case of exception</returns>
        /// <remarks>
        /// When the XML to be serialized needs a declaration, the XML will not have extra references to namespaces,
        /// so you don't have to pass xmlNamespaces argument to Serialize method. If Indent param is true, 
        /// the XML result will be written with indent format and, so that, it would be more readable.  IndentChars might be setted in the constructor too.
        /// </remarks>
        public string SerializeToXmlString(object value, Boolean OmitXmlDeclaration, Boolean Indent)
        {
            return this.SerializeToXmlString(value, OmitXmlDeclaration, Indent, true, null);
        }

        /// <summary>
        /// Serializes/Maps an object to XML string with indented format and encoding custom options
        /// </summary>
        /// <param name="value">Instance of the object to serialize</param>
        /// <param name="OmitXmlDeclaration">Allow to omit XML declaration</param>
        /// <param name="Indent">Allow to indent XML</param>
        /// <param name="excludeNamespace">Allow to include namespace extra references</param>
        /// <param name="encoding">Encoding used to read the XML result</param>
        /// <returns> Return a string in XML format that represent the data, null in case of exception</returns>
        /// <remarks>
        /// When the XML to be serialized needs a declaration, the XML will not have extra references to namespaces,
        /// so you don't have to pass xmlNamespaces argument to Serialize method. If Indent param is true, 
        /// the XML result will be written with indent format and, so that, it would be more readable.  IndentChars might be setted in the constructor too.
        /// When excludeNamespace is true, the XML to be serialized could include namespaces, that will be used
        /// when are included in the xmlNamepaces argument, if excludeNamespace is false, the XML will not 
        /// have Namespaces references and, then it is not necessary to pass the xmlNamepaces argument to the 
        /// Serialize method.
        /// </remarks>
        public string SerializeToXmlString(object value, Boolean OmitXmlDeclaration, Boolean Indent, Boolean excludeNamespace, Encoding encoding)
        {
            XmlWriterSettings settings = new XmlWriterSettings();

            if (OmitXmlDeclaration == null)
                OmitXmlDeclaration = false;
            if (Indent == null)
                Indent = false;
            if (IndentChars == null)
                IndentChars = "  ";
            if (excludeNamespace == null)
                excludeNamespace = false;

            settings.OmitXmlDeclaration = OmitXmlDeclaration;
            settings.Indent = Indent;
            settings.IndentChars = IndentChars;
            if (encoding == null)
                encoding = UTF8Encoding.UTF8;
            // The writer encodes in the same encoding that reads its bytes back.
            settings.Encoding = encoding;

            // The buffer is created outside the using block so that its bytes can still be read
            // after the writer is closed; the finally block closes it on both paths.
            MemoryStream buffer = new MemoryStream();
            try
            {
                using (XmlWriter writer = XmlWriter.Create(buffer, settings))
                {
                    XmlSerializer xmlSerializer = FactoryProxy.GetSerializer(objectType);
                    if (excludeNamespace && xmlNamespaces != null)
                    {
                        xmlSerializer.Serialize(writer, value, xmlNamespaces);
                    }
                    else
                    {
                        xmlSerializer.Serialize(writer, value);
                    }
                    writer.Close();
                }

                // The writer is closed before this, so all output has been flushed into the buffer
                // when it is copied.
                return ByteArrayToString(encoding, buffer.ToArray());
            }
            catch
            {
                // Any serialization error gives null instead of a string.
                return null;
            }
            finally
            { buffer.Close(); }
        }

        /// <summary>
        /// Convert a String to byte Array string representation using Enconding 
        /// </summary>
        /// <param name="encoding">character encoding framework</param>
        /// <param name="xml">String Data for convert to bytes array</param>
        /// <returns></returns>
        private static byte[] StringToByteArray(Encoding encoding, string xml)
        {
            return encoding.GetBytes(xml);
        }

        /// <summary>
        /// Convert a byte Array to String representation using Enconding 
        /// </summary>
        /// <param name="encoding">character encoding framework</param>
        /// <param name="byteArray">Byte Array for convert to string </param>
        /// <returns></returns>
        private static string ByteArrayToString(Encoding encoding, byte[] byteArray)
        {
            // The reader drops the byte order mark that the writer puts first; Trim removes
            // leading and trailing whitespace from the decoded text.
            return new StreamReader(new MemoryStream(byteArray), encoding).ReadToEnd().Trim();
        }
    }

    internal static class FactoryCache
    {
        
        /// <summary>
        /// Both collections are filled once in the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, ISerializerFactory> factCache;
        private static List<string> nameList;
        private static bool useTypedSerializers = true;

        static FactoryCache()
        {
            factCache = new Dictionary<string, ISerializerFactory>();
            nameList = new List<string>(0);

            string serGen = ConfigurationManager.AppSettings["UseTypedSerializers"];
            string path= ConfigurationManager.AppSettings["SerializerDllPath"];

            // Once the setting is present, only "true" in any letter case keeps typed serializers
            // on; any other value turns them off. A missing setting keeps the default of true.
            if (serGen != null) 
                useTypedSerializers = ("true" == serGen.ToLower());
            if (useTypedSerializers == false)
                return;

            // CodeBase is a URI, and LocalPath turns it into a file-system path so the folder can
            // be taken from it.
            Uri codeBase = new Uri(typeof(FactoryCache).Assembly.CodeBase);
            string binDir = Path.GetDirectoryName(codeBase.LocalPath);
            if (path!=null){
                // A configured folder is used only if it exists; otherwise the scan falls back to
                // the folder of this assembly without any error.
                if (Directory.Exists(path)) {
                    binDir = path;
                }
            }
             
            // Every file ending in ".Serializers.dll" in the chosen folder is tried in turn, and
            // one that fails to load or to create its factory is skipped without stopping the
            // scan.
            foreach (var dll in Directory.GetFiles(binDir, "*.Serializers.dll"))
            {
                try
                {
                    Assembly asm = Assembly.LoadFrom(dll);
                    // The key is the file name without the ".Serializers" part. For example,
                    // "Shop.Orders.Serializers.dll" gives the key "Shop.Orders" and the factory
                    // class "Shop.Orders.SerializerFactory".
                    string key = Path.GetFileNameWithoutExtension(asm.Location).Replace(".Serializers", "");
                    string className = key + ".SerializerFactory";
                    // The class name is looked up ignoring case. If the class is absent this
                    // returns null, and the null is still stored, so GetFactory returns null for
                    // that prefix and FactoryProxy falls back to a plain XmlSerializer.
                    ISerializerFactory fact = (ISerializerFactory)asm.CreateInstance(className, true);
                    // Keys are stored in lower case. A second file with the same key makes Add
                    // throw, the catch swallows it, and the first file found keeps the slot.
                    factCache.Add(key.ToLower(), fact);
                }
                catch
                { // it doesnt implement ISerializerFactory, dont do anything.
                }
            }
            // The name list is built only after the scan, so it holds exactly the keys that were
            // added. It stays empty when typed serializers are switched off, and then every lookup
            // finds no factory.
            nameList = new List<string>(factCache.Keys);
        }

        public static ISerializerFactory GetFactory(Type t)
        {
            // A type in the global namespace has a null Namespace, which no key prefixes.
            String key = FindBestMatch(t.Namespace ?? "");
            // The key comes from nameList, which holds the same lower-case strings as the
            // dictionary, so this indexer finds it.
            if (!String.IsNullOrEmpty(key)) return factCache[key];
            return null;
        }

        private static string FindBestMatch(string s)
        {
            string bestMatch = "";
            int prevLength = 0;
            nameList.ForEach(delegate(string item)
            {
                // This picks the longest key that is a case-insensitive prefix of the namespace.
                // For "Shop.Orders.Items" with keys "shop" (4 chars) and "shop.orders" (11 chars),
                // it picks "shop.orders". The test compares plain text, so "Shop.OrdersArchive"
                // also matches "shop.orders".
                if (s.StartsWith(item, StringComparison.InvariantCultureIgnoreCase))
                    if (item.Length > prevLength)
                    {
                        bestMatch = item;
                        prevLength = item.Length;
                    }

            });
            // An empty string means no key matched; GetFactory treats that as "no factory".
            return bestMatch;
        }
    }

    internal class Util
    {
        public byte[] GetAssemblyAsBytes(string path)
        {
            // A missing file, or any error while reading it, gives null.
            if (!System.IO.File.Exists(path)) return null;
            try
            {
                System.IO.FileInfo info = new System.IO.FileInfo(path);
                byte[] data = new byte[info.Length];
                System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open);
                stream.Read(data, 0, data.Length);
                stream.Close();
                return data;
            }
            catch { return null; }
        }

    }

    /// <summary>
    /// Implemented by classes in the pre-built serializer assemblies; FactoryCache expects the
    /// class name to be the assembly key followed by ".SerializerFactory".
    /// </summary>
    internal interface ISerializerFactory
    {
        XmlSerializer GetSerializer(Type t);
    }
}
