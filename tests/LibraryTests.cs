using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using EvraFen;
using IxveliaMaximHttpController;
using XMLGenerateLIB;
using Xunit;

public class Item
{
    [XmlAttribute] public int Count;
    public string Name;
}

/// <summary>
/// The three libraries: HTTP controller, serialization and XML loader.
/// </summary>
public class LibraryTests
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "agent-tests-" + Guid.NewGuid().ToString("N"));

    public LibraryTests()
    {
        Env.FreshFolders();
        Directory.CreateDirectory(folder);
    }

    private FileUtility Controller()
    {
        FileUtility controller = new FileUtility();
        controller.InboxURL = LocalServer.Prefix + "inbox";
        controller.UploadURL = LocalServer.Prefix + "upload";
        controller.SizeToDownload = 4096;
        controller.SizeToUpload = 4096;
        return controller;
    }

    [Fact]
    public void ZipAndUnzipKeepTheFile()
    {
        File.WriteAllText(Path.Combine(folder, "data.txt"), "rows");
        Controller().CreateZip(Path.Combine(folder, "data.zip"), folder, "data.txt");
        Controller().UnZip(Path.Combine(folder, "data.zip"), Path.Combine(folder, "out"));
        Assert.Equal("rows", File.ReadAllText(Path.Combine(folder, "out", "data.txt")));
    }

    [Fact]
    public void InboxIsDownloadedForTheDealer()
    {
        using (LocalServer server = new LocalServer())
        {
            server.Answers["/inbox"] = "<Request/>";
            byte[] contents = null;
            Assert.Equal(10, Controller().GetInboxString("1001", ref contents));
            Assert.Equal("<Request/>", Encoding.ASCII.GetString(contents));
            Assert.Equal("?dealerID=1001&", server.Snapshot()[0].Url.Query);
        }
    }

    [Fact]
    public void InboxThatIsRefusedCutOffOrStalledIsAnError()
    {
        foreach (bool[] server in new[] { new[] { false, false }, new[] { true, false }, new[] { true, true } })
        {
            using (BrokenServer broken = new BrokenServer(server[0], server[1]))
            {
                FileUtility controller = Controller();
                controller.InboxURL = broken.Url;
                byte[] contents = null;
                Task<long> download = Task.Run(() => controller.GetInboxString("1001", ref contents));
                Assert.True(((IAsyncResult)download).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(150)));
                Assert.True(download.IsFaulted);
            }
        }
    }

    [Fact]
    public void FileIsZippedAndPostedThenTheZipRemoved()
    {
        string file = Path.Combine(folder, "report.part.txt");
        File.WriteAllText(file, "rows");
        using (LocalServer server = new LocalServer())
        {
            NameValueCollection query = new NameValueCollection();
            query["dealerID"] = "1001";
            Assert.True(Controller().ReturnFileFromPC("1001", query, file, 1));
            LocalServer.Received upload = server.Snapshot()[0];
            Assert.Equal("?dealerID=1001&", upload.Url.Query);
            Assert.Contains("filename=\"report.zip\"", Encoding.ASCII.GetString(upload.Body));
        }
        Assert.False(File.Exists(Path.Combine(folder, "report.zip")));

        using (BrokenServer refusing = new BrokenServer(false, false))
        {
            FileUtility refused = Controller();
            refused.UploadURL = refusing.Url;
            Assert.Throws<WebException>(() => refused.ReturnFileFromPC("1001", new NameValueCollection(), file));
        }
        Assert.False(File.Exists(Path.Combine(folder, "report.zip")));
    }

    [Fact]
    public void ZipOverTheSizeLimitIsRefusedAndRemoved()
    {
        string file = Path.Combine(folder, "big.txt");
        File.WriteAllText(file, "rows");
        FileSizeException refused = Assert.Throws<FileSizeException>(() => Controller().ReturnFileFromPC("1001", new NameValueCollection(), file, 0));
        Assert.Equal("Extracted Data Reached to the maximum size of 0 MB.", refused.ErrorMessage);
        Assert.False(File.Exists(Path.Combine(folder, "big.zip")));
    }

    [Fact]
    public void ObjectRoundTripsThroughAFileAndAString()
    {
        string path = Path.Combine(folder, "item.xml");
        Assert.True(new Serialization(path, typeof(Item)).SerializeToXml(new Item { Name = "wheel", Count = 4 }));
        Item back = (Item)new Serialization(path, typeof(Item)).DeserializeToObject();
        Assert.Equal("wheel", back.Name);
        Assert.Equal(4, back.Count);

        Serialization withNamespace = new Serialization(typeof(Item));
        withNamespace.AddNamespace("x", "urn:x");
        Assert.Contains("xmlns:x=\"urn:x\"", withNamespace.SerializeToXmlString(back, true));
        Assert.Null(withNamespace.DeserializeToObject("<Item Count=\"many\">"));
    }

    [Fact]
    public void SerializationWritesAndReadsTheEncodingAsked()
    {
        string path = Path.Combine(folder, "encoded.xml");
        Serialization file = new Serialization(path, typeof(Item));
        Assert.True(file.SerializeToXml(new Item { Name = "M\u00fcller", Count = 2 }, false, false, Encoding.Unicode));
        Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(path).Take(2));
        Assert.Equal("M\u00fcller", ((Item)file.DeserializeToObject()).Name);

        Serialization text = new Serialization(typeof(Item));
        string utf16 = text.SerializeToXmlString(new Item { Name = "M\u00fcller" }, false, false, true, Encoding.Unicode);
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-16\"?>", utf16);
        Assert.Equal("M\u00fcller", ((Item)text.DeserializeToObject(utf16)).Name);
        Assert.Equal("M\u00fcller", ((Item)text.DeserializeToObject(utf16, Encoding.Unicode)).Name);
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", text.SerializeToXmlString(new Item(), false, false, true, null));
    }

    [Fact]
    public void LoaderBuildsTheNodeTreeAndCodesItsErrors()
    {
        XMLNode root = new XMLLoader().getXMLAsNode("<a k=\"v\"><b>text</b><c/></a>");
        Assert.Equal("a", root.Name);
        Assert.Equal("k", root.Attributes[0].Name);
        Assert.Equal("v", root.Attributes[0].AttValue);
        Assert.Equal(new[] { "b", "c" }, new[] { root.Childs[0].Name, root.Childs[1].Name });
        Assert.Equal("text", root.Childs[0].InnerText);
        Assert.False(root.Childs[1].HasAttributes);

        Assert.Equal("1", Assert.Throws<XMLException>(() => new XMLLoader().getXMLAsNode("")).ErrorCode);
        Assert.Equal("2", Assert.Throws<XMLException>(() => new XMLLoader().getXMLAsNode("<a>")).ErrorCode);
    }
}
