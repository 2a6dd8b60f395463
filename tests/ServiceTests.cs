using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;
using DorroTo;
using DorroTo.SqlProcessor.Common;
using DwwMonitorStub;
using FenmeVel;
using XMLGenerateLIB;
using Xunit;

/// <summary>
/// The service's round: schedule, request, commands, response and upload.
/// </summary>
public class ServiceTests
{
    public const string PostgreSql = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=agent;Uid=agent;Pwd=agent;";

    public ServiceTests()
    {
        Env.FreshFolders();
        // No watcher posts the instructions that these tests read in Upload/, so none is waited for.
        Env.SetSetting("waitForUploadData", "N");
        Manager.configObj = null;
        Manager.busySession.Clear();
    }

    private static string RunTestingModeRequest(string logName, string request)
    {
        File.WriteAllText(Env.Path("Request/" + logName + "_Request.xml"), request);
        new NavigateXML(logName, logName, "1001", "Y", "BI_").doNavigate();
        return logName;
    }

    [Fact]
    public void ManagerOpensOneSessionForEachDealerDueAndNoneInItsOffWindow()
    {
        string past = DateTime.Now.AddHours(-3).ToString("HH:mm") + "\" BiTimeTo=\"" + DateTime.Now.AddHours(-2).ToString("HH:mm");
        File.WriteAllText(Env.Path("Serial/agent.xml"),
            "<PCAgentConfiguration BidirectionalPrefix=\"BI_\" ExtractionPrefix=\"RG_\">" +
            "<Dealers DealerCode=\"1001\" BiTimeFrom=\"00:00\" BiTimeTo=\"23:59\" RgTimeFrom=\"00:00\" RgTimeTo=\"23:59\" OffTimeFrom=\"" + past.Replace("BiTimeTo", "OffTimeTo") + "\"/>" +
            "<Dealers DealerCode=\"1002\" BiTimeFrom=\"" + past + "\" RgTimeFrom=\"00:00\" RgTimeTo=\"23:59\"/>" +
            "<Dealers DealerCode=\"1003\" BiTimeFrom=\"00:00\" BiTimeTo=\"23:59\" RgTimeFrom=\"00:00\" RgTimeTo=\"23:59\" OffTimeFrom=\"00:00\" OffTimeTo=\"23:59\"/>" +
            "</PCAgentConfiguration>");
        Env.SetSetting("MutexWait", "200");
        Manager manager = new Manager();
        try
        {
            using (LocalServer server = new LocalServer())
            {
                manager.StartService();
                Assert.True(Env.WaitFor(() => server.Snapshot().Count >= 2));
                manager.StopService();
                string[] asked = server.Snapshot().Select(r => r.Url.Query).Distinct().ToArray();
                // Bidirectional wins for 1001; the extraction prefix RG_ is not sent for 1002.
                Assert.Equal(new[] { "?dealerID=BI_1001&", "?dealerID=1002&" }, asked);
            }
        }
        finally
        {
            manager.StopService();
            Env.WaitFor(() => Manager.busySession.Count == 0);
            Env.SetSetting("MutexWait", "5000");
        }
    }

    [Fact]
    public void DefaultRequestAnswersSuccessWithTheCapturedAndComputedValues()
    {
        string window = "DMS-" + Guid.NewGuid().ToString("N");
        RunTestingModeRequest("BI_1001",
            "<Appointment DealerID=\"1001\" id=\"42\" DMSType=\"DMS\" Agent=\"A1\" SaveToFileName=\"appt_42\">" +
            "<SendKeyStroke winTitle=\"" + window + "\" key=\"C-4711\" macroname=\"\"/>" +
            "<GetWindowText winTitle=\"" + window + "\" macroname=\"\" output=\"customernum\"/>" +
            "<Operation type=\"DATE\" method=\"Increment\" op1=\"2020-01-30\" op2=\"3\" args=\"yyyy-MM-dd\" output=\"nextdate\"/>" +
            "<RunApplication path=\"/bin/sh\" args=\"-c exit\" output=\"started\"/>" +
            "</Appointment>");

        string response = File.ReadAllText(Env.Path("Response/appt_42.txt"));
        Assert.Contains("<AppointmentResponse id=\"42\" dms=\"DMS\" agent=\"A1\" >", response);
        Assert.Contains("<success code=\"0\" value=\"SUCCESS\"/><dealercode>1001</dealercode>", response);
        Assert.Contains("<customernum>C-4711</customernum><nextdate>2020-02-02</nextdate><started>True</started>", response);
        Assert.Contains("<FilePath>" + Env.Startup + "\\Response\\appt_42.txt</FilePath>", File.ReadAllText(Env.Path("Upload/appt_42")));
    }

    [Fact]
    public void UnknownCommandStopsTheRunWithAnErrorElement()
    {
        RunTestingModeRequest("BI_1001",
            "<Appointment DealerID=\"1001\" id=\"43\" SaveToFileName=\"appt_43\">" +
            "<Bogus/><Operation type=\"INTEGER\" method=\"Add\" op1=\"1\" op2=\"2\" output=\"never\"/></Appointment>");

        string response = File.ReadAllText(Env.Path("Response/appt_43.txt"));
        Assert.Contains("<error code=\"-1\" value=\"Unknown command or arguments: Bogus\"/>", response);
        Assert.DoesNotContain("never", response);
    }

    [Fact]
    public void RequestThatIsNotXmlGetsAnErrorResponse()
    {
        RunTestingModeRequest("BI_1001", "this is not xml");

        Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" ?><ErrorResponse><error code=\"1001\" value=\"Invalid request: InvalidRequestXML\"/></ErrorResponse>",
            File.ReadAllText(Env.Path("Response/Error_.txt")));
        Assert.True(File.Exists(Env.Path("Upload/Error_")));
    }

    [Fact]
    public void GroupPingAsksForEveryDealerAndAnswersForTheDealerOfTheRequest()
    {
        Manager.configObj = new PCAgentConfiguration { Dealers = new List<Dealer> { new Dealer { DealerCode = "1001" }, new Dealer { DealerCode = "1002" } } };
        Env.SetSetting("GroupPing", "Y");
        try
        {
            using (LocalServer server = new LocalServer())
            {
                server.Answers["/inbox"] = "<Appointment DealerID=\"1002\" id=\"5\" SaveToFileName=\"appt_5\"/>";
                new NavigateXML("RG_1001", "RG_1001", "1001", "N", "RG_").doNavigate();
                Assert.Equal("?dealerID=RG_1001|RG_1002&", Uri.UnescapeDataString(server.Snapshot()[0].Url.Query));
                Assert.Equal(server.Answers["/inbox"], File.ReadAllText(Env.Path("Request/RG_1002_Request.xml")));
                Assert.Contains("<dealercode>1002</dealercode>", File.ReadAllText(Env.Path("Response/appt_5.txt")));

                server.Answers["/inbox"] = "<Appointment DealerID=\"../../../x\" SaveToFileName=\"appt_6\"/>";
                new NavigateXML("RG_1001", "RG_1001", "1001", "N", "RG_").doNavigate();
                Assert.Contains("<error code=\"-1\" value=\"Invalid DealerID in request: ../../../x\"/>", File.ReadAllText(Env.Path("Response/Error_.txt")));
            }
        }
        finally
        {
            Env.SetSetting("GroupPing", "N");
        }
    }

    [Fact]
    public void ExtractionRequestWritesReportsFromPostgreSqlOverOdbc()
    {
        using (OdbcConnection connection = new OdbcConnection(PostgreSql))
        {
            connection.Open();
            new OdbcCommand("CREATE TABLE IF NOT EXISTS repair_orders (ro_number int, customer text)", connection).ExecuteNonQuery();
            new OdbcCommand("DELETE FROM repair_orders", connection).ExecuteNonQuery();
            foreach (object[] row in new[] { new object[] { 1, "Ann" }, new object[] { 2, "Bob" } })
            {
                OdbcCommand insert = new OdbcCommand("INSERT INTO repair_orders VALUES (?, ?)", connection);
                insert.Parameters.AddWithValue("ro", row[0]);
                insert.Parameters.AddWithValue("customer", row[1]);
                insert.ExecuteNonQuery();
            }
        }
        string request = "<ClientCode>C1</ClientCode><Delimeter>,</Delimeter><IncludeHeader>Y</IncludeHeader>" +
            "<ConnectionString>" + PostgreSql + "</ConnectionString>" +
            "<SQLStatement>SELECT ro_number, customer FROM repair_orders ORDER BY ro_number</SQLStatement>";
        XMLNode root = new XMLLoader().getXMLAsNode("<ReportGen>" +
            "<Request><OutPutFileType>CSV</OutPutFileType><FetchLargeData>true</FetchLargeData>" + request + "</Request>" +
            "<request><OutPutFileType>XML</OutPutFileType>" + request + "</request>" +
            "<Request><OutPutFileType>XML</OutPutFileType><FetchLargeData>true</FetchLargeData>" +
            request.Replace("SELECT ro_number,", "SELECT ro_number AS \"ro number\",") + "</Request></ReportGen>");

        XmlTaskProcessor processor = new XmlTaskProcessor("RG_1001");
        processor.SetSaveToFileName("RO_1001");
        processor.ProcessCommands(root.Childs);

        Assert.Equal("Y", processor.getOutPut()["reportcompleted"]);
        // FetchLargeData streams to <ClientCode>_RO_<date>.csv beside the program.
        string large = File.ReadAllText(processor.GetReportList()[0]);
        File.Delete(processor.GetReportList()[0]);
        Assert.StartsWith(Env.Startup + "\\C1_RO_", processor.GetReportList()[0]);
        Assert.Equal("ro_number,customer," + Environment.NewLine + "1,Ann," + Environment.NewLine + "2,Bob," + Environment.NewLine, large);
        Assert.Equal(Env.Startup + "\\Response\\RO_1001.xml", processor.GetReportList()[1]);
        string xml = File.ReadAllText(processor.GetReportList()[1]);
        Assert.Contains("<Header><Col>ro_number</Col><Col>customer</Col></Header>", xml);
        Assert.Contains("<customer><![CDATA[Bob]]></customer>", xml);
        // An alias that is no XML name is encoded as one.
        System.Xml.XmlDocument largeXml = new System.Xml.XmlDocument();
        largeXml.Load(processor.GetReportList()[2]);
        File.Delete(processor.GetReportList()[2]);
        Assert.Equal("ro number", largeXml.SelectSingleNode("/Data/Header/Col").InnerText);
        Assert.Equal("2", largeXml.SelectSingleNode("/Data/Row[2]/ro_x0020_number").InnerText);
    }

    [Fact]
    public void FailingExtractionEndsTheRunWithTheDatabaseError()
    {
        XMLNode root = new XMLLoader().getXMLAsNode("<ReportGen><Request><ConnectionString>" + PostgreSql +
            "</ConnectionString><OutPutFileType>CSV</OutPutFileType><SQLStatement>SELECT * FROM no_such_table</SQLStatement></Request></ReportGen>");
        XmlTaskProcessor processor = new XmlTaskProcessor("RG_1001");

        Assert.ThrowsAny<Exception>(() => processor.ProcessCommands(root.Childs));
        Assert.Equal("-1", processor.getOutPut()["SendCode"]);
        Assert.Contains("no_such_table", processor.getOutPut()["SendMessage"]);
        Assert.False(processor.getOutPut().ContainsKey("reportcompleted"));
    }

    [Fact]
    public void UploadWatcherPostsTheZippedFileOfEachInstruction()
    {
        new FileUtility("BI_1001").ReturnResponseFileFromPC("1001", "<r/>", "resp_1", false);
        UploadInstructionWatcher watcher = new UploadInstructionWatcher();
        using (LocalServer server = new LocalServer())
        {
            server.Answers["/upload"] = "1";
            watcher.StartWatch();
            Assert.True(Env.WaitFor(() => server.Snapshot().Count > 0 && !File.Exists(Env.Path("Upload/resp_1"))));
            watcher.StopWatch();
            LocalServer.Received upload = server.Snapshot()[0];
            Assert.Equal("POST", upload.Method);
            Assert.StartsWith("?dealerID=1001&isCompressed=1&zipFileName=ZIP_resp_1.zip&inboxFileToDelete=resp_1&innerZipFileName=resp_1.txt&", upload.Url.Query);
            string body = Encoding.ASCII.GetString(upload.Body);
            Assert.Contains("name=\"uploadfile\"; filename=\"ZIP_resp_1.zip\"\r\nContent-Type: application/octet-stream\r\n\r\nPK", body);
            Assert.False(File.Exists(Env.Path("Response/resp_1.txt")));
        }
    }

    [Fact]
    public void UploadThatTheServerDoesNotTakeKeepsTheFileForALaterTry()
    {
        new FileUtility("BI_1001").ReturnResponseFileFromPC("1001", "<r/>", "resp_2", false);
        if (File.Exists(Env.Path("UploadTemp/resp_2"))) File.Delete(Env.Path("UploadTemp/resp_2"));
        UploadInstructionWatcher watcher = new UploadInstructionWatcher();
        using (LocalServer server = new LocalServer())
        {
            watcher.StartWatch();
            Assert.True(Env.WaitFor(() => !File.Exists(Env.Path("Upload/resp_2"))));
            watcher.StopWatch();
        }
        Assert.True(File.Exists(Env.Path("Response/resp_2.txt")));
        Assert.True(File.Exists(Env.Path("UploadTemp/resp_2")));
    }

    [Fact]
    public void OneUploaderPostsTwice()
    {
        File.WriteAllText(Env.Path("Response/twice.txt"), "rows");
        using (LocalServer server = new LocalServer())
        {
            server.Answers["/upload"] = "1";
            AsynchResponse upload = new AsynchResponse(null, null, null, null, 4096, 4096);
            Assert.Equal("1", upload.uploadData(LocalServer.Prefix + "upload", null, Env.Path("Response/twice.txt")));
            Assert.Equal("1", upload.uploadData(LocalServer.Prefix + "upload", null, Env.Path("Response/twice.txt")));
        }
    }

    [Fact]
    public void EachReportOfANonBulkExtractionGetsItsOwnInstruction()
    {
        File.WriteAllText(Env.Path("Response/parts.xml"), "<Data/>");
        File.WriteAllText(Env.Path("Response/stock.csv"), "a,");
        new FileUtility("RG_3001").ReturnReportFileFromPC("3001", new List<string> { Env.Path("Response/parts.xml"), Env.Path("Response/stock.csv") }, "parts", false, false);
        Assert.Equal(2, Directory.GetFiles(Env.Path("Upload")).Length);
    }

    [Fact]
    public void BulkReportThatCannotBeZippedIsNotPosted()
    {
        Assert.ThrowsAny<Exception>(() => new FileUtility("RG_3001").ReturnReportFileFromPC("3001", new List<string> { Env.Path("Response/gone.csv") }, "gone", true, false));
        Assert.Empty(Directory.GetFiles(Env.Path("Upload")));
    }

    [Fact]
    public void ExecuteByWcfCommandAsksTheMonitorWhetherTheProcessRuns()
    {
        ServiceHost monitor = DWWAutomationService.Open("http://127.0.0.1:8086/DWWAutomationService");
        System.Diagnostics.Process sleeping = System.Diagnostics.Process.Start("sleep", "60");
        try
        {
            XmlTaskProcessor processor = new XmlTaskProcessor("BI_1001");
            processor.ProcessCommands(new XMLLoader().getXMLAsNode("<Appointment>" +
                "<ExecuteByWcf ProcessName=\"sleep\" output=\"running\"/>" +
                "<executebywcf processname=\"no-such-process\" output=\"unknown\"/></Appointment>").Childs);

            Assert.Equal("True", processor.getOutPut()["running"]);
            Assert.Equal("False", processor.getOutPut()["unknown"]);
        }
        finally
        {
            sleeping.Kill();
            monitor.Close();
        }
    }

    [Fact]
    public void InstallerRegistersTheServiceToStartAtBootAsLocalSystem()
    {
        ProjectInstaller installer = new ProjectInstaller();
        ServiceInstaller service = installer.Installers.OfType<ServiceInstaller>().Single();
        Assert.Equal("TALSAVEX4.0", service.ServiceName);
        Assert.Equal(ServiceStartMode.Automatic, service.StartType);
        Assert.Equal(ServiceAccount.LocalSystem, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
    }
}
