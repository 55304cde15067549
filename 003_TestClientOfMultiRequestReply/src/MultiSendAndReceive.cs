/*
 * Builds, without running it, a client workflow that makes two request-reply calls in turn to a
 * calculation service over HTTP. GetInstance declares the input values, one shared endpoint and
 * two Send activities, then orders them in a Sequence: a console message, then GetData with x and
 * y followed by its reply, then AddItem with z followed by its reply. Both replies write the same
 * addResult variable, so the AddItem reply overwrites the GetData result. Everything runs inside a
 * CorrelationScope so both calls share one ambient correlation.
 */
using System;
using System.Activities;
using System.ServiceModel;
using System.ServiceModel.Activities;
using System.ServiceModel.Channels;

using System.ServiceModel.Activities.Description;

using System.Xml.Linq;
using System.Activities.Statements;

namespace TestClientOfMultiRequestReply
{
    public class MultiSendAndReceive
    {
        public Activity GetInstance()
        {
            // Defaults 20 and 10 are the values sent to GetData; the console text below does not
            // read them, so changing them leaves that message out of date.
            Variable<int> xIn = new Variable<int>("x", 20);
            Variable<int> yIn = new Variable<int>("y", 10);
            Variable<int> zIn = new Variable<int>("z", 30);
            Variable<CorrelationHandle> request1 = new Variable<CorrelationHandle>();
            Variable<CorrelationHandle> request2 = new Variable<CorrelationHandle>();
            Variable<CorrelationHandle> cHandle = new Variable<CorrelationHandle>();
            // Each ReceiveReply binds its reply parameter named addResult here, so after the
            // workflow the variable holds the AddItem reply.
            Variable<int> addResult = new Variable<int>("addResult", 0);
            Endpoint endpoint = new Endpoint();
            endpoint.AddressUri = new Uri("http://localhost:8081/WFServices");
            // A context binding carries a context with each message, which lets the later call
            // reach the same service instance as the first.
            endpoint.Binding = new WSHttpContextBinding();
            Send sendRequest1 = new Send
            {
                ServiceContractName = "ICalculateService",
                Endpoint = endpoint,
                OperationName = "GetData",
                Content = new SendParametersContent
                {
                    Parameters =
                    {
                        { "xIn",  new InArgument<int>(xIn) },
                        { "yIn",  new InArgument<int>(yIn) }
                    }
                }
            };

            // Reuses the same Endpoint object and contract as the first Send, so both operations
            // go to one address and binding.
            Send sendRequest2 = new Send
            {
                ServiceContractName = "ICalculateService",
                Endpoint = endpoint,
                OperationName = "AddItem",
                Content = new SendParametersContent
                {
                    Parameters =
                    {
                        { "zIn",  new InArgument<int>(zIn) },
                    }
                }
            };

            // CorrelationScope supplies an implicit correlation handle to the messaging activities
            // in its body, which is why the Sends and ReceiveReplys set no CorrelatesWith of their
            // own.
            return new CorrelationScope
            {
                DisplayName = "",
                Body = new Sequence
                {
                    Variables = { xIn, yIn, zIn, cHandle, request1, request2, addResult },
                    Activities =
                    {
                        new WriteLine 
                        { 
                            // This text is fixed and is not built from xIn or yIn.
                            Text = "Send x:20 and y:10 to WF service"
                        },

                        sendRequest1,

                        new ReceiveReply
                        {
                            Request = sendRequest1,
                            Content = new ReceiveParametersContent
                            {
                                Parameters = { { "addResult", new OutArgument<int>(addResult) } }
                            }
                        },

                        sendRequest2,
                        new ReceiveReply
                        {
                            Request = sendRequest2,
                            Content = new ReceiveParametersContent
                            {
                                Parameters = { { "addResult", new OutArgument<int>(addResult) } }
                            }
                        },
                    }
                }
            };

        }
    }
}
