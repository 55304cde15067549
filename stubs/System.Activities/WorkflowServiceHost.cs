// Stand-in for .NET Framework's WCF workflow service host (System.ServiceModel.Activities): it serves
// a WorkflowService over HTTP with System.Net.HttpListener, reads and writes SOAP with the real WCF
// message classes, and routes a message to its workflow instance by the context cookie.
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml.Linq;

namespace System.ServiceModel.Activities
{
    public class WorkflowService
    {
        public string Name { get; set; }

        public Activity Body { get; set; }
    }

    public class WorkflowServiceHost
    {
        readonly WorkflowService service;
        readonly HttpListener listener = new HttpListener();
        // Live instances by the id that their context cookie carries.
        readonly Dictionary<string, ActivityContext> instances = new Dictionary<string, ActivityContext>();

        public WorkflowServiceHost(WorkflowService service) { this.service = service; }

        // Listens at the base address of the <service> named after the WorkflowService in the program's
        // configuration file; its binding is wsHttpContextBinding.
        public void Open()
        {
            XElement config = XDocument.Load(Assembly.GetEntryAssembly().Location + ".config")
                .Descendants("service").Single(s => (string)s.Attribute("name") == service.Name);
            listener.Prefixes.Add(config.Descendants("add").Single().Attribute("baseAddress").Value.TrimEnd('/') + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Close() => listener.Close();

        void Listen()
        {
            try
            {
                while (true)
                    Dispatch(new ServiceRequest(listener.GetContext()));
            }
            catch (Exception) when (!listener.IsListening)
            {
            }
        }

        // A cookie of a live instance queues the message to it; no cookie, and a Receive that may create
        // an instance for the operation, starts one; anything else is refused.
        void Dispatch(ServiceRequest request)
        {
            lock (instances)
            {
                if (request.InstanceId != null && instances.TryGetValue(request.InstanceId, out ActivityContext context))
                {
                    context.Messages.Add(request);
                    return;
                }
                if (request.InstanceId == null && Walk(service.Body).OfType<Receive>()
                    .Any(receive => receive.CanCreateInstance && receive.OperationName == request.Operation))
                {
                    context = new ActivityContext();
                    context.Messages.Add(request);
                    instances.Add(context.InstanceId, context);
                    new Thread(() => Run(context)) { IsBackground = true }.Start();
                    return;
                }
            }
            request.Refuse("No workflow instance can take " + request.Operation + ".");
        }

        void Run(ActivityContext context)
        {
            try
            {
                service.Body.Execute(context);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                lock (instances)
                {
                    instances.Remove(context.InstanceId);
                    context.Messages.CompleteAdding();
                }
                foreach (ServiceRequest left in context.Messages.GetConsumingEnumerable())
                    left.Refuse("The workflow instance has ended.");
            }
        }

        static IEnumerable<Activity> Walk(Activity activity) => activity.Children.SelectMany(Walk).Prepend(activity);
    }

    // A message that reached the host, and the HTTP exchange that its answer goes back on.
    internal class ServiceRequest
    {
        const string CookieName = "WorkflowInstance";
        static readonly MessageEncoder Encoder = new WSHttpContextBinding().CreateBindingElements()
            .Find<MessageEncodingBindingElement>().CreateMessageEncoderFactory().Encoder;
        readonly HttpListenerContext http;
        readonly MessageHeaders headers;
        internal readonly XElement Body;

        internal ServiceRequest(HttpListenerContext http)
        {
            this.http = http;
            Message message = Encoder.ReadMessage(http.Request.InputStream, int.MaxValue, http.Request.ContentType);
            headers = message.Headers;
            Body = (XElement)XNode.ReadFrom(message.GetReaderAtBodyContents());
        }

        internal string Operation => Body.Name.LocalName;

        internal string InstanceId => http.Request.Cookies[CookieName]?.Value;

        internal void Reply(XElement body, string instanceId)
        {
            http.Response.SetCookie(new Cookie(CookieName, instanceId));
            // A one-way message, one without a MessageID, is answered 202 with no body.
            Message reply = null;
            if (headers.MessageId != null)
            {
                reply = Message.CreateMessage(Encoder.MessageVersion, headers.Action + "Response", body.CreateReader());
                reply.Headers.RelatesTo = headers.MessageId;
            }
            Answer(reply == null ? 202 : 200, reply);
        }

        internal void Refuse(string reason) => Answer(500, Message.CreateMessage(Encoder.MessageVersion,
            new FaultCode("Sender"), reason, "http://www.w3.org/2005/08/addressing/soap/fault"));

        void Answer(int status, Message reply)
        {
            http.Response.StatusCode = status;
            if (reply != null)
            {
                http.Response.ContentType = Encoder.ContentType;
                Encoder.WriteMessage(reply, http.Response.OutputStream);
            }
            http.Response.Close();
        }
    }
}
