using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The project's classes share static state (Manager.configObj, the folders beside the program).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The folders beside the program, the settings, and a local HTTP server standing in for the
/// central server.
/// </summary>
static class Env
{
    public static readonly string Startup = Application.StartupPath;

    public static string Path(string relative)
    {
        return System.IO.Path.Combine(Startup, relative);
    }

    /// <summary>
    /// Empties the working folders beside the program, as a fresh install has them.
    /// </summary>
    public static void FreshFolders()
    {
        foreach (string folder in new[] { "Request", "Response", "Upload", "Log", "Serial" })
        {
            if (Directory.Exists(Path(folder)))
            {
                Directory.Delete(Path(folder), true);
            }
            Directory.CreateDirectory(Path(folder));
        }
    }

    static Env()
    {
        // Mono's HttpUtility, on first use, switches ConfigurationManager to its web settings, which
        // under the test host are not the settings of this assembly; an encoder set first avoids it.
        System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
    }

    /// <summary>
    /// Changes a setting in this process only: Mono builds AppSettings anew, on each read, from the
    /// configuration it loaded, and that is changed here; the file stays as shipped.
    /// </summary>
    public static void SetSetting(string key, string value)
    {
        ConfigurationManager.AppSettings.Get(key);
        object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Configuration loaded = (Configuration)system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
        loaded.AppSettings.Settings[key].Value = value;
    }

    public static bool WaitFor(Func<bool> condition, int seconds = 20)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < end)
        {
            Thread.Sleep(100);
        }
        return condition();
    }
}

/// <summary>
/// Answers GET with the text kept for its path and records each request, body included.
/// </summary>
class LocalServer : IDisposable
{
    public class Received
    {
        public string Method;
        public Uri Url;
        public byte[] Body;
    }

    public const string Prefix = "http://127.0.0.1:8085/";
    public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
    public readonly List<Received> Requests = new List<Received>();
    private readonly HttpListener listener = new HttpListener();

    public LocalServer()
    {
        listener.Prefixes.Add(Prefix);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            string answer;
            lock (Requests)
            {
                Requests.Add(new Received { Method = context.Request.HttpMethod, Url = context.Request.Url, Body = body.ToArray() });
                if (!Answers.TryGetValue(context.Request.Url.AbsolutePath, out answer)) answer = "";
            }
            byte[] data = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }

    public List<Received> Snapshot()
    {
        lock (Requests) { return new List<Received>(Requests); }
    }

    public void Dispose()
    {
        listener.Close();
    }
}

/// <summary>
/// Answers each connection with a head that promises 100 bytes and sends 8 of them, then resets the
/// connection or, when it stalls, leaves it open. With no connection it refuses them.
/// </summary>
class BrokenServer : IDisposable
{
    public readonly string Url;
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly List<TcpClient> open = new List<TcpClient>();

    public BrokenServer(bool listen, bool stall)
    {
        listener.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/inbox";
        if (!listen)
        {
            listener.Stop();
            return;
        }
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.GetStream().Read(new byte[4096], 0, 4096);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\n<Request");
                    client.GetStream().Write(head, 0, head.Length);
                    lock (open) open.Add(client);
                    if (!stall)
                    {
                        Thread.Sleep(500);
                        client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(true, 0));
                        client.Client.Dispose();
                    }
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Stop();
        lock (open) open.ForEach(client => client.Close());
    }
}
