/*
 * Entry point that builds the two-call client workflow and runs it once to completion.
 */
using System.Activities.Statements;
using System.ServiceModel.Activities;
using System.ServiceModel;
using System.Activities;

namespace TestClientOfMultiRequestReply
{
    class Program
    {
        static void Main(string[] args)
        {
            MultiSendAndReceive APP = new MultiSendAndReceive();
            // Invoke blocks until the workflow finishes; a failure in either call surfaces here as
            // an exception.
            WorkflowInvoker.Invoke(APP.GetInstance());
        }
    }
}
