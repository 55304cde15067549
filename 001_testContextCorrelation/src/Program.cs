/*
 * Console entry point that wraps the workflow in a WorkflowService, hosts it and keeps the host
 * open until Enter is pressed.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ServiceModel;
using System.ServiceModel.Activities;

namespace testContextCorrelation
{
    class Program
    {
        static void Main(string[] args)
        {
            MutliRequestReply mrr = new MutliRequestReply();
            WorkflowService addService = new WorkflowService
            {
                Name = "AddService",
                Body = mrr.GetInstance()
            };
            var serviceHost = new WorkflowServiceHost(addService);
            try
            {
                Console.WriteLine("Opening Service...");
                serviceHost.Open();
                Console.WriteLine("WF service is listening on http://localhost:8081/WFServices");
                // Blocks on console input so the host keeps serving requests; the finally block
                // closes it whether Open succeeded or threw.
                Console.ReadLine();
            }
            catch (Exception e)
            {
                Console.WriteLine("some thing bad happened" + e.StackTrace);
            }
            finally
            {
                serviceHost.Close();
            }

        }
    }
}
