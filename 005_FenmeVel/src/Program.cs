using System.ServiceProcess;

namespace FenmeVel
{
    class Program
    {
        /// <summary>
        /// Entry point of the application; runs the service.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new FenmeVelService() 
			};
            // Blocks until the service stops. This works only when the service control manager
            // launches the process.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
