// Stand-in for the monitor service (another program of the product, which these machines lack):
// a WCF service on basicHttpBinding implementing DorroTo.dwwmonitorref.IDWWAutomationService.
// It restarts and kills nothing: ExecuteRestartProcess and KillProcessByName only answer whether
// a process of that name runs on this machine.
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using DorroTo.dwwmonitorref;

namespace DwwMonitorStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DWWAutomationService : IDWWAutomationService
    {
        public const string DefaultAddress = "http://127.0.0.1:8086/DWWAutomationService";

        public bool KillProcessByName(string ProcessName)
        {
            return IsRunning(ProcessName);
        }

        public bool ExecuteRestartProcess(string processname)
        {
            return IsRunning(processname);
        }

        public void NavigateXML(string _mutexName, string queueNM, string dealerId, string testMode, string _prefix)
        {
        }

        public bool IsFileScanRuning()
        {
            return false;
        }

        private static bool IsRunning(string name)
        {
            return !String.IsNullOrEmpty(name) && Process.GetProcessesByName(name).Length > 0;
        }

        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(new DWWAutomationService(), new Uri(address));
            host.AddServiceEndpoint(typeof(IDWWAutomationService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        /// <summary>
        /// Serves on the address given as the first argument, else on DefaultAddress.
        /// </summary>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : DefaultAddress;
            ServiceHost host = Open(address);
            Console.WriteLine("Monitor stand-in listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
