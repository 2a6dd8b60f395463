namespace DorroTo {
    using System;
    
    
    public enum SECURITY_IMPERSONATION_LEVEL : int {
        
        SecurityAnonymous = 0,
        
        SecurityIdentification = 1,
        
        SecurityImpersonation = 2,
        
        SecurityDelegation = 3,
    }
}

namespace DorroTo.dwwmonitorref {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="dwwmonitorref.IDWWAutomationService")]
    public interface IDWWAutomationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDWWAutomationService/KillProcessByName", ReplyAction="http://tempuri.org/IDWWAutomationService/KillProcessByNameResponse")]
        bool KillProcessByName(string ProcessName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDWWAutomationService/ExecuteRestartProcess", ReplyAction="http://tempuri.org/IDWWAutomationService/ExecuteRestartProcessResponse")]
        bool ExecuteRestartProcess(string processname);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IDWWAutomationService/NavigateXML", ReplyAction = "http://tempuri.org/IDWWAutomationService/NavigateXMLResponse")]
        void NavigateXML(string _mutexName, string queueNM, string dealerId, string testMode, string _prefix);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDWWAutomationService/IsFileScanRuning", ReplyAction="http://tempuri.org/IDWWAutomationService/IsFileScanRuningResponse")]
        bool IsFileScanRuning();
    }
}
