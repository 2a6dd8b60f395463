namespace DorroTo.dwwmonitorref
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class TORVORIXAutomationServiceClient : System.ServiceModel.ClientBase<DorroTo.dwwmonitorref.IDWWAutomationService>, DorroTo.dwwmonitorref.IDWWAutomationService
    {

        public TORVORIXAutomationServiceClient()
        {
        }

        public TORVORIXAutomationServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public TORVORIXAutomationServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TORVORIXAutomationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TORVORIXAutomationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public bool KillProcessByName(string ProcessName)
        {
            return base.Channel.KillProcessByName(ProcessName);
        }

        public bool ExecuteRestartProcess(string processname)
        {
            return base.Channel.ExecuteRestartProcess(processname);
        }

        public void NavigateXML(string _mutexName, string queueNM, string dealerId, string testMode, string _prefix)
        {
            base.Channel.NavigateXML(_mutexName, queueNM, dealerId, testMode, _prefix);
        }

        public bool IsFileScanRuning()
        {
            return base.Channel.IsFileScanRuning();
        }
    }

}
