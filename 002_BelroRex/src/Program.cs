using System;
using System.ServiceProcess;

namespace BelroRex
{
	internal class Program

	{
		private static void Main(string[] args)
		{
			ServiceController sc1 = null;

			try
			{
				sc1 = new ServiceController("TALSAVEXAutoUpdaterService4.0");

				if (sc1.Status == ServiceControllerStatus.Stopped)
				{
					sc1.Start();
					// WaitForStatus has no timeout here, so a service that never reaches Running
					// blocks the tool indefinitely.
					sc1.WaitForStatus(ServiceControllerStatus.Running);
					sc1.Refresh();
				}

				// The updater is checked first, so it is started before the main service.
				sc1 = new ServiceController("TALSAVEX4.0");

				if (sc1.Status == ServiceControllerStatus.Stopped)
				{
					sc1.Start();
					sc1.WaitForStatus(ServiceControllerStatus.Running);
					sc1.Refresh();
				}
			}
			catch (Exception)
			{
				// Any failure, including a missing service, ends the process with exit code 1.
				Environment.Exit(1);
			}
		}
	}
}
