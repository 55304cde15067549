using TestClientNoWF.ServiceReference1;
using System;

namespace TestClientNoWF
{
    class Program
    {
        static void Main(string[] args)
        {
            // proxy class
            CalculateServiceClient myClient = new CalculateServiceClient();

            int i = myClient.GetData(10, 20);
            Console.WriteLine(i);
            try
            {
                Console.WriteLine("Enter second num : 30");
                // AddItem waits for the running total; a refusal or a channel error reaches the catch.
                myClient.AddItem(30);
                // Keeps the console open until Enter is pressed.
                Console.ReadLine();
            }    
            catch(Exception et)
            {
                Console.WriteLine(et.Message);
            }
        }
    }
}
