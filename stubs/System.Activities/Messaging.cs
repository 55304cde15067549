// Stand-in for .NET Framework's WCF workflow messaging activities (System.ServiceModel.Activities):
// Receive and SendReply serve the WorkflowServiceHost; Send and ReceiveReply use the real WCF client.
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activities.Description;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Linq;

namespace System.ServiceModel.Activities
{
    /// <summary>
    /// Receive matches a message only by its body element's local name against OperationName,
    /// unlike WF's Receive, which matches on the contract as well as the operation;
    /// ServiceContractName is never read here.
    /// </summary>
    public class ReceiveParametersContent
    {
        public IDictionary<string, OutArgument> Parameters { get; } = new Dictionary<string, OutArgument>();
    }

    public class SendParametersContent
    {
        public IDictionary<string, InArgument> Parameters { get; } = new Dictionary<string, InArgument>();
    }

    public class Receive : Activity
    {
        public XName ServiceContractName { get; set; }

        public string OperationName { get; set; }

        public bool CanCreateInstance { get; set; }

        public ReceiveParametersContent Content { get; set; }

        internal override void Execute(ActivityContext context)
        {
            ServiceRequest request;
            while ((request = context.Messages.Take()).Operation != OperationName)
                request.Refuse("The workflow instance is not waiting for " + request.Operation + ".");
            context.Values[this] = request;
            OperationBody.Read(request.Body, Content.Parameters, context);
        }
    }

    public class SendReply : Activity
    {
        public Receive Request { get; set; }

        public SendParametersContent Content { get; set; }

        internal override void Execute(ActivityContext context) =>
            ((ServiceRequest)context.Values[Request]).Reply(
                OperationBody.Write(Request.OperationName + "Response", Content.Parameters, context), context.InstanceId);
    }

    public class Endpoint
    {
        public Uri AddressUri { get; set; }

        public Binding Binding { get; set; }
    }

    // Holds the channel that the Sends of one CorrelationScope share, and with it the context cookie.
    public class CorrelationHandle
    {
        IRequestChannel channel;

        internal IRequestChannel Open(Endpoint endpoint)
        {
            if (channel == null)
            {
                IChannelFactory<IRequestChannel> factory = endpoint.Binding.BuildChannelFactory<IRequestChannel>();
                factory.Open();
                channel = factory.CreateChannel(new EndpointAddress(endpoint.AddressUri));
                channel.Open();
            }
            return channel;
        }
    }

    public class CorrelationScope : Activity
    {
        public Activity Body { get; set; }

        internal override void Execute(ActivityContext context)
        {
            context.Correlation = new CorrelationHandle();
            Body.Execute(context);
        }
    }

    public class Send : Activity
    {
        public XName ServiceContractName { get; set; }

        public Endpoint Endpoint { get; set; }

        public string OperationName { get; set; }

        public SendParametersContent Content { get; set; }

        internal override void Execute(ActivityContext context)
        {
            Message request = Message.CreateMessage(Endpoint.Binding.MessageVersion,
                OperationBody.Namespace + ServiceContractName.LocalName + "/" + OperationName,
                OperationBody.Write(OperationName, Content.Parameters, context).CreateReader());
            // With a MessageID the service replies, for the ReceiveReply.
            request.Headers.MessageId = new UniqueId();
            Message reply = (context.Correlation ?? new CorrelationHandle()).Open(Endpoint).Request(request);
            if (reply.IsFault)
                throw new FaultException(MessageFault.CreateFault(reply, int.MaxValue), reply.Headers.Action);
            context.Values[this] = (XElement)XNode.ReadFrom(reply.GetReaderAtBodyContents());
        }
    }

    public class ReceiveReply : Activity
    {
        public Send Request { get; set; }

        public ReceiveParametersContent Content { get; set; }

        internal override void Execute(ActivityContext context) =>
            OperationBody.Read((XElement)context.Values[Request], Content.Parameters, context);
    }
}

namespace System.ServiceModel.Activities.Description
{
    // An operation's message body: an element named after the operation (or <Operation>Response) in
    // the namespace http://tempuri.org/, with one child per parameter.
    internal static class OperationBody
    {
        internal const string Namespace = "http://tempuri.org/";

        internal static XElement Write(string name, IDictionary<string, InArgument> parameters, ActivityContext context) =>
            new XElement(XName.Get(name, Namespace),
                parameters.Select(p => new XElement(XName.Get(p.Key, Namespace), p.Value.GetValue(context))));

        internal static void Read(XElement body, IDictionary<string, OutArgument> parameters, ActivityContext context)
        {
            foreach (KeyValuePair<string, OutArgument> parameter in parameters)
                parameter.Value.SetText(context, (string)body.Element(XName.Get(parameter.Key, Namespace)));
        }
    }
}
