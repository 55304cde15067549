namespace TestClientNoWF.ServiceReference1 {
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.ICalculateService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICalculateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICalculateService/GetData", ReplyAction="http://tempuri.org/ICalculateService/GetDataResponse")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="addResult")]
        int GetData(int xIn, int yIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICalculateService/AddItem", ReplyAction="http://tempuri.org/ICalculateService/AddItemResponse")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="addResult")]
        int AddItem(int zIn);
    }
}
