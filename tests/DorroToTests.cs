using System;
using System.Configuration.Install;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using DorroTo;
using DorroTo.SqlProcessor;
using DorroTo.Utility;
using EnCryptDecrypt;
using Xunit;

/// <summary>
/// DorroTo's rules and its public calls beside the service.
/// </summary>
public class DorroToTests
{
    public DorroToTests()
    {
        // xUnit builds a new instance for each test, so every test starts with fresh folders.
        Env.FreshFolders();
    }

    private static Dealer Window(string from, string to, string offFrom, string offTo)
    {
        // Bi and Rg get the same window, so both checks test one pair of times.
        return new Dealer { DealerCode = "1001", BiTimeFrom = from, BiTimeTo = to, RgTimeFrom = from, RgTimeTo = to, OffTimeFrom = offFrom, OffTimeTo = offTo };
    }

    [Fact]
    public void DealerIsDueInsideItsWindowAndOutsideItsOffWindow()
    {
        // An hour-long window that ended two hours ago never holds now, even when it straddles
        // midnight.
        string pastFrom = DateTime.Now.AddHours(-3).ToString("HH:mm"), pastTo = DateTime.Now.AddHours(-2).ToString("HH:mm");
        SessionAllocation schedule = new SessionAllocation();
        Assert.True(schedule.isTimeForBidirection(Window("00:00", "23:59", pastFrom, pastTo)));
        Assert.True(schedule.isTimeForReportExtraction(Window("00:00", "23:59", pastFrom, pastTo)));
        // An off window over the whole day wins over a bidirectional window over the whole day.
        Assert.False(schedule.isTimeForBidirection(Window("00:00", "23:59", "00:00", "23:59")));
        Assert.False(schedule.isTimeForReportExtraction(Window(pastFrom, pastTo, pastFrom, pastTo)));
        // Text that is no time gives false, not an exception.
        Assert.False(schedule.isRightTime("soon", "23:59"));
        // A window that runs past midnight: from an hour ago round to two hours ago holds now,
        // from an hour on round to an hour ago does not.
        string hourAgo = DateTime.Now.AddHours(-1).ToString("HH:mm"), hourOn = DateTime.Now.AddHours(1).ToString("HH:mm");
        // At 10:00 this is 09:00 to 08:00, which holds every time but 08:00 to 09:00; the next is
        // 11:00 to 09:00, which leaves out 10:00.
        Assert.True(schedule.isRightTime(hourAgo, pastTo));
        Assert.False(schedule.isRightTime(hourOn, hourAgo));
    }

    [Fact]
    public void OperationsByTypeComputeTheirResults()
    {
        OperationTypeFactory factory = new OperationTypeFactory();
        // Results are boxed objects; 5 equals only a boxed int, so Add returning a long would
        // fail.
        Assert.Equal(5, factory.GetOperation("INTEGER").Add("2", "3"));
        Assert.Equal(3, factory.GetOperation("INTEGER").Divide("7", "2"));
        Assert.Throws<DivideByZeroException>(() => factory.GetOperation("INTEGER").Divide("7", "0"));
        // The expected types matter: decimal 3.5m and double 2.5.
        Assert.Equal(3.5m, factory.GetOperation("DECIMAL").Add("1.5", "2"));
        Assert.Equal(2.5, factory.GetOperation("DOUBLE").Sub("4", "1.5"));
        // STRING Sub removes every occurrence of op2.
        Assert.Equal("abc", factory.GetOperation("STRING").Sub("a-b-c", "-"));
        IOperation date = factory.GetOperation("DATE");
        // DATE reads and writes dates in the format given by SetAruments; 30 January minus 3 days
        // is 27 January.
        date.SetAruments("yyyy-MM-dd");
        Assert.Equal("2020-01-27", date.Decrement("2020-01-30", "3"));
        // Type names are case-sensitive: lowercase gives null.
        Assert.Null(factory.GetOperation("integer"));
    }

    [Fact]
    public void ReaderFillsTheRequestDataFromTheRootAttributes()
    {
        XMLReader reader = new XMLReader("reader");
        // Attribute names match in any case (bulkUpload, TERMINAL), and a blank CustomerID turns
        // into null.
        reader.parse("<ReportGen DealerID=\"1001\" bulkUpload=\"TRUE\" CustomerID=\" \" ConnectPort=\"23\" SaveToFileName=\"r1\" TERMINAL=\"t1\"><Request/><Request/></ReportGen>", null);
        XMLData data = reader.Data;
        Assert.Equal("1001", data.DealerID);
        Assert.True(data.BulkUpload);
        Assert.True(data.Encrypt);
        Assert.Null(data.CustomerID);
        Assert.Equal(23, data.ConnectPort);
        Assert.Equal("r1", data.SaveToFileName);
        Assert.Equal("t1", data.Terminal);
        Assert.Equal(2, data.Commands.Count);
        // "yes" is no bool, so parsing throws FormatException.
        Assert.Throws<FormatException>(() => reader.parse("<R encrypt=\"yes\"/>", null));
    }

    [Fact]
    public void FormatterRefusesADataSetWithoutRows()
    {
        DataSet empty = new DataSet();
        // A column but no rows.
        empty.Tables.Add().Columns.Add("ro_number");
        DorroTo.RequestInfo.Request request = new DorroTo.RequestInfo.Request { SaveToFileName = "none", OutPutFileType = "CSV", IncludeHeader = "N" };
        Exception refused = Assert.ThrowsAny<Exception>(() => new DataFormatter(empty, request, "formatter").doFormatAndSaveToFile());
        Assert.Equal("No Records Found from Given Criteria", refused.Message);
    }

    [Fact]
    public void FormatterReplacesAnEarlierFileOfTheSameName()
    {
        DataSet rows = new DataSet();
        rows.Tables.Add().Columns.Add("ro_number");
        rows.Tables[0].Rows.Add("1");
        DorroTo.RequestInfo.Request request = new DorroTo.RequestInfo.Request { SaveToFileName = "again", OutPutFileType = "CSV", IncludeHeader = "N", Delimeter = "," };
        new DataFormatter(rows, request, "formatter").doFormatAndSaveToFile();
        // The second run yields a single row, so the file is replaced, not appended; each value is
        // followed by the delimiter, the last one too.
        Assert.Equal("1," + Environment.NewLine, File.ReadAllText(new DataFormatter(rows, request, "formatter").doFormatAndSaveToFile()));
        request.OutPutFileType = "XML";
        new DataFormatter(rows, request, "formatter").doFormatAndSaveToFile();
        // Loading proves the second XML write left a single well-formed document.
        new System.Xml.XmlDocument().Load(new DataFormatter(rows, request, "formatter").doFormatAndSaveToFile());
    }

    [Fact]
    public void RequestParsarDownloadsKeepsAndClassifiesTheRequest()
    {
        // configObj is static; a fresh one keeps other tests' settings out.
        Manager.configObj = new PCAgentConfiguration();
        using (LocalServer server = new LocalServer())
        {
            // The ü checks that the text survives download and saving without an encoding change.
            server.Answers["/inbox"] = "<ReportGen DealerID=\"1001\" SaveToFileName=\"M\u00fcller\"/>";
            RequestParsar parsar = new RequestParsar("RG_1001");
            XMLData data = parsar.GetParsedData("1001");
            Assert.Equal("1001", data.DealerID);
            Assert.Equal("M\u00fcller", data.SaveToFileName);
            // The request is kept as Request/<log name>_Request.xml, exactly as served.
            Assert.Equal(server.Answers["/inbox"], File.ReadAllText(Env.Path("Request/RG_1001_Request.xml")));
            Assert.Contains("Parse Start", File.ReadAllText(Env.Path("Log/RG_1001.log")));
            // ReportGen gives 1, Appointment 2, text that is not XML -1.
            Assert.Equal(1, parsar.getRequestType());
            parsar.xmlRequest = "<Appointment/>";
            Assert.Equal(2, parsar.getRequestType());
            parsar.xmlRequest = "not xml";
            Assert.Equal(-1, parsar.getRequestType());
        }
    }

    [Fact]
    public void SerialKeyValidationRefusesABlankTokenAndFillsTheProxyPlaceholders()
    {
        // A token of only spaces counts as blank.
        Assert.Equal("Token number should not blank.", Assert.Throws<InstallException>(() => new SerialKeyValidation().validate(" ")).Message);

        string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        string[] files = {
            programFiles + @"\IxveLia\TALSAVEXServiceLink\TorvorixSessionManager\TALSAVEX4.0\TALSAVEXServiceLink.exe.config",
            programFiles + @"\IxveLia\TALSAVEXServiceLink\TorvorixSessionManager\TALSAVEX4.0\Logon.bat",
            programFiles + @"\IxveLia\TALSAVEXServiceLink\TorvorixAutoupdater\AutoUpdater.exe.config" };
        foreach (string file in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file.Replace('\\', Path.DirectorySeparatorChar)));
            File.WriteAllText(file, "-PROXYHOST-:-PROXYPORT- -WINUSER-@-WINDOMAIN-");
        }
        SerialKeyValidation validation = new SerialKeyValidation();
        validation.UpdateTORVORIXProxySetting("proxy", "3128", "", "", "", "agent", "", "DOM");
        validation.UpdateAutoupdaterProxySetting("proxy2", "8080", "", "", "", "agent2", "", "DOM2");
        // Each call touches only its own files: the first file still has proxy, not proxy2.
        Assert.Equal("proxy:3128 agent@DOM", File.ReadAllText(files[0]));
        // Logon.bat gets the user and domain, but its proxy placeholders stay.
        Assert.Equal("-PROXYHOST-:-PROXYPORT- agent@DOM", File.ReadAllText(files[1]));
        Assert.Equal("proxy2:8080 agent2@DOM2", File.ReadAllText(files[2]));
    }

    [Fact]
    public void EncryptedTextDecryptsBackWithAndWithoutHashing()
    {
        // The same text must round-trip in both modes.
        string hashed = CryptorEngine.Encrypt("ro,customer", true);
        Assert.NotEqual("ro,customer", hashed);
        Assert.Equal("ro,customer", CryptorEngine.Decrypt(hashed, true));
        Assert.Equal("ro,customer", CryptorEngine.Decrypt(CryptorEngine.Encrypt("ro,customer", false), false));
    }

    [Fact]
    public void RandomNumbersAreEightHexDigitsEachTime()
    {
        // Two values can coincide by chance, once in 16^8 = 4,294,967,296 runs.
        string first = new PasswordChange().GenRandomNumber(), second = new PasswordChange().GenRandomNumber();
        Assert.Matches(new Regex("^[0-9A-F]{8}$"), first);
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void PoolIsBoundedByTheSettingsOrFallsBackToTheDefault()
    {
        ThreadPoolConfiguration bounded = new ThreadPoolConfiguration();
        bounded.CreatePool();
        Assert.NotNull(bounded.PoolInstance);
        bounded.DestroyPool();
        // A setting that is not a number must fall back to the default, not throw.
        Env.SetSetting("MinWorkerThreads", "several");
        try
        {
            ThreadPoolConfiguration fallback = new ThreadPoolConfiguration();
            fallback.CreatePool();
            Assert.NotNull(fallback.PoolInstance);
            fallback.DestroyPool();
        }
        finally
        {
            // Restored in finally so later tests read "1" even when this one fails.
            Env.SetSetting("MinWorkerThreads", "1");
        }
    }

    [Fact]
    public void LoggerAppendsToItsFileAndPurgeStartsAfreshOne()
    {
        Logger log = new Logger("unit");
        log.Debug("hello");
        log.Error("failed", new Exception("boom"));
        string text = File.ReadAllText(Env.Path("Log/unit.log"));
        // Each line is level, "::", date and time, "::", message; Error appends "Error Stack Trace
        // is : " right after the message, with no space. Singleline lets .* span lines.
        Assert.Matches(new Regex("^DEBUG:: [0-9-]+ [0-9:.]+::hello\r?\nERROR:: .*::failedError Stack Trace is : .*boom", RegexOptions.Singleline), text);
        // The second argument true starts the file afresh, so earlier lines are gone.
        new Logger("unit", true).Debug("again");
        Assert.DoesNotContain("hello", File.ReadAllText(Env.Path("Log/unit.log")));
    }
}
