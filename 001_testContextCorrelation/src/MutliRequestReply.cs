/*
 * Hosts a two-step calculator as a workflow service. A GetData call starts a new instance with two
 * integers, and the instance replies with their sum. The instance then waits for an AddItem call
 * with one integer, adds it to the stored sum and replies with the new total. All values live in
 * variables on the root Sequence, so the sum from the first exchange is still there for the
 * second.
 */
using System.Activities;
using System.Activities.Statements;
using System.ServiceModel;
using System.ServiceModel.Activities;
using System.ServiceModel.Description;
using System.Xml.Linq;

namespace testContextCorrelation
{
    class MutliRequestReply
    {
        /// <summary>
        /// Returns the root Sequence, whose activities run in the order they are added, so each
        /// Receive is followed by its matching SendReply.
        /// </summary>
        public System.Activities.Activity GetInstance()
        {

            Variable<int> x = new Variable<int> { Name = "x" };
            Variable<int> y = new Variable<int> { Name = "y" };
            Variable<int> z = new Variable<int> { Name = "z" };

            Variable<CorrelationHandle> xchand = new Variable<CorrelationHandle>();

            Variable<int> addResult = new Variable<int> { Name = "addResult" };

            // CanCreateInstance makes each GetData message start a fresh workflow instance; its
            // xIn and yIn parameters are written into x and y.
            Receive receiveData = new Receive
            {
                ServiceContractName = XName.Get("ICalculateService"),
                OperationName = "GetData",
                CanCreateInstance = true,

                Content = new ReceiveParametersContent
                {
                    Parameters = { { "xIn", new OutArgument<int>(x) }, { "yIn", new OutArgument<int>(y) } }
                }
            };
            // This Receive cannot create an instance, so an AddItem message is only taken by an
            // instance already waiting here.
            Receive receiveAddRequest = new Receive
            {
                ServiceContractName = XName.Get("ICalculateService"),
                OperationName = "AddItem",

                Content = new ReceiveParametersContent
                {
                    Parameters = { { "zIn", new OutArgument<int>(z) } }
                }
            };


            // Declaring the variables on the root scope keeps their values for the life of the
            // instance, across both request/reply pairs.
            Sequence sequence1 = new Sequence
            {
                Variables = { x, y, z, xchand, addResult },

            };
            sequence1.Activities.Add(new WriteLine { Text = "WF service is starting..." });

            sequence1.Activities.Add(receiveData);
            sequence1.Activities.Add(new WriteLine { Text = "receive request with two numbers" });

            sequence1.Activities.Add(new WriteLine { Text = new InArgument<string>(aec => "x=" + x.Get(aec).ToString() + " y=" + y.Get(aec)) });

            // With x=3 and y=4 the sum is 7, and it is kept in addResult for the second step.
            sequence1.Activities.Add(new Assign<int>()
            {
                Value = new InArgument<int>(aec => x.Get(aec) + y.Get(aec)),
                To = new OutArgument<int>(addResult)

            });
            sequence1.Activities.Add(new WriteLine { Text = new InArgument<string>(aec => "addResult=" + addResult.Get(aec).ToString()) });


            sequence1.Activities.Add(new WriteLine { Text = "Then send the result back to client" });

            // Request ties this reply to the GetData message, so the caller of GetData gets the
            // sum back.
            sequence1.Activities.Add(new SendReply
            {
                Request = receiveData,
                Content = new SendParametersContent
                {
                    Parameters = { { "addResult", new InArgument<int>(addResult) } }
                }
            });

            sequence1.Activities.Add(new WriteLine { Text = "first sent result back done" });


            sequence1.Activities.Add(receiveAddRequest);
            sequence1.Activities.Add(new WriteLine { Text = "receive request with one numbers" });

            sequence1.Activities.Add(new WriteLine { Text = new InArgument<string>(aec => "z=" + z.Get(aec).ToString()) });

            // Adds z to the earlier sum and overwrites addResult; with a stored 7 and z=5 the new
            // value is 12.
            sequence1.Activities.Add(new Assign<int>()
            {
                Value = new InArgument<int>(aec => z.Get(aec) + addResult.Get(aec)),
                To = new OutArgument<int>(addResult)
            });


            sequence1.Activities.Add(new SendReply
            {
                Request = receiveAddRequest,
                Content = new SendParametersContent
                {
                    Parameters = { { "addResult", new InArgument<int>(addResult) } }
                }
            });
            sequence1.Activities.Add(new WriteLine { Text = new InArgument<string>(aec => "last addResult=" + addResult.Get(aec).ToString()) });
            sequence1.Activities.Add(new WriteLine { Text = "second sent result back done" });

            return sequence1;
        }
    }
}
