namespace TestClientNoWF.ServiceReference1 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CalculateServiceClient : System.ServiceModel.ClientBase<TestClientNoWF.ServiceReference1.ICalculateService>, TestClientNoWF.ServiceReference1.ICalculateService {
        
        public CalculateServiceClient() : 
                base(new System.ServiceModel.WSHttpBinding(System.ServiceModel.SecurityMode.None) { AllowCookies = true }, new System.ServiceModel.EndpointAddress("http://localhost:8081/WFServices")) {
        }
        
        public int GetData(int xIn, int yIn) {
            return base.Channel.GetData(xIn, yIn);
        }
        
        public int AddItem(int zIn) {
            return base.Channel.AddItem(zIn);
        }
    }
}
