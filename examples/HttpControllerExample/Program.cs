using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using IxveliaMaximHttpController;

/// <summary>
/// Zips and unzips a file, downloads dealer 1001's inbox and posts the file, with and without a
/// size limit, to the central server (the stand-in: python3 stubs/central_server.py).
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        string server = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
        // The controller's HTTP classes log to Log/ beside the program.
        Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"));
        string folder = Path.Combine(Path.GetTempPath(), "controller-example");
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "report.txt");
        File.WriteAllText(file, "ro_number,customer\n1,Ann\n");

        FileUtility controller = new FileUtility();
        controller.InboxURL = server + "inbox";
        controller.UploadURL = server + "upload";
        controller.SizeToDownload = 8192;
        controller.SizeToUpload = 8192;

        controller.CreateZip(Path.Combine(folder, "copy.zip"), folder, "report.txt");
        controller.UnZip(Path.Combine(folder, "copy.zip"), Path.Combine(folder, "unzipped"));
        Console.WriteLine("Unzipped: " + File.ReadAllText(Path.Combine(folder, "unzipped", "report.txt")).Trim());

        byte[] inbox = null;
        long size = controller.GetInboxString("1001", ref inbox);
        Console.WriteLine("Inbox of dealer 1001 (" + size + " bytes): " + Encoding.ASCII.GetString(inbox));

        NameValueCollection query = new NameValueCollection();
        query["dealerID"] = "1001";
        controller.ReturnFileFromPC("1001", query, file);
        Console.WriteLine("Posted report.zip");
        controller.ReturnFileFromPC("1001", query, file, 1);
        Console.WriteLine("Posted report.zip within the 1 MB limit");
    }
}
