/*
 * Runs the service and client projects as child processes through dotnet run, then checks their
 * console output and the values that calls return. Program starts one project and gathers its
 * output lines under a lock, so that Count and WaitFor can read them while the process runs. End
 * presses Enter and waits for the process to exit. Each test first starts the service and waits
 * for its listening line, then drives conversations against it and counts the lines that each
 * instance logs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using TestClientNoWF.ServiceReference1;
using Xunit;

namespace Tests
{
    // The tests share the service's port, so they stay in this one class, whose tests xunit runs one at a time.
    public class ProgramTests
    {
        const string Started = "WF service is starting...";
        const string Done = "second sent result back done";

        // A program started as the README says; End types Enter.
        sealed class Program : IDisposable
        {
            readonly Process process;
            readonly StringBuilder output = new StringBuilder();

            public Program(string project)
            {
                // The path climbs four folders from the test binaries to the folder that holds the
                // projects, and --no-build needs them already built.
                process = Process.Start(new ProcessStartInfo("dotnet", "run --no-build --project "
                    + Path.Combine(AppContext.BaseDirectory, "../../../..", project))
                { RedirectStandardInput = true, RedirectStandardOutput = true });
                // Lines arrive on another thread, hence the lock shared with Count; at end of
                // stream line.Data is null, which appends an empty line.
                process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
                process.BeginOutputReadLine();
            }

            public int Count(string line)
            {
                // Only whole lines count, so "30" does not match "addResult=30"; TrimEnd drops the
                // carriage return that AppendLine leaves on Windows.
                lock (output)
                    return output.ToString().Split('\n').Count(l => l.TrimEnd('\r') == line);
            }

            /// <summary>
            /// Counts are cumulative over the process's life, so times is the total wanted, not the
            /// number of new lines.
            /// </summary>
            public void WaitFor(string line, int times = 1) =>
                Assert.True(SpinWait.SpinUntil(() => Count(line) >= times, 60000), $"no {times} x '{line}' in:\n{output}");

            public int End()
            {
                process.StandardInput.WriteLine();
                Assert.True(process.WaitForExit(60000));
                // The wait without a timeout also waits for the redirected output to end, so Count
                // sees the last lines.
                process.WaitForExit();
                return process.ExitCode;
            }

            public void Dispose()
            {
                // Kills the whole tree, since dotnet run starts the program as a child, so that a
                // failed test frees the port.
                if (!process.HasExited)
                    process.Kill(true);
            }
        }

        static Program StartService()
        {
            var service = new Program("001_testContextCorrelation");
            service.WaitFor("WF service is listening on http://localhost:8081/WFServices");
            return service;
        }

        [Fact]
        public void PlainClientGetsTheSumAndAddsToItOnAnInstanceOfItsOwn()
        {
            using Program service = StartService();
            for (int run = 1; run <= 2; run++)
            {
                using var client = new Program("002_TestClientNoWF");
                Assert.Equal(0, client.End());
                Assert.Equal(1, client.Count("30"));
                Assert.Equal(1, client.Count("Enter second num : 30"));
                service.WaitFor(Done, run);
                // One more Started per run shows that each client run gets a fresh instance.
                Assert.Equal(run, service.Count(Started));
            }
            foreach (string line in new[] { "x=10 y=20", "addResult=30", "z=30", "last addResult=60" })
                Assert.Equal(2, service.Count(line));
            Assert.Equal(0, service.End());
        }

        [Fact]
        public void ConversationsKeepTheirOwnValuesAndAddItemNeedsALiveInstance()
        {
            using Program service = StartService();
            // With no cookie, AddItem cannot create an instance, so the host refuses it and
            // nothing starts.
            var alone = Assert.ThrowsAny<CommunicationException>(() => new CalculateServiceClient().AddItem(5));
            Assert.Contains("No workflow instance can take AddItem.", alone.Message);
            Assert.Equal(0, service.Count(Started));

            var first = new CalculateServiceClient();
            var second = new CalculateServiceClient();
            // Each client keeps its own cookie and instance: 7 + 8 = 15, then 15 + 5 = 20; 1 + 2 =
            // 3, then 3 + 4 = 7.
            Assert.Equal(15, first.GetData(7, 8));
            Assert.Equal(3, second.GetData(1, 2));
            Assert.Equal(20, first.AddItem(5));
            Assert.Equal(7, second.AddItem(4));
            service.WaitFor(Done, 2);
            Assert.Equal(1, service.Count("last addResult=20"));
            Assert.Equal(1, service.Count("last addResult=7"));

            // Once Done is logged the first instance has ended, so the host refuses the call
            // either way.
            var ended = Assert.ThrowsAny<CommunicationException>(() => first.AddItem(1));
            Assert.Contains("workflow instance", ended.Message);
            Assert.Equal(2, service.Count(Started));
            service.End();
        }

        [Fact]
        public void WorkflowClientReachesOneInstanceWithBothCalls()
        {
            using Program service = StartService();
            using var client = new Program("003_TestClientOfMultiRequestReply");
            Assert.Equal(0, client.End());
            Assert.Equal(1, client.Count("Send x:20 and y:10 to WF service"));
            service.WaitFor(Done);
            Assert.Equal(1, service.Count(Started));
            foreach (string line in new[] { "x=20 y=10", "addResult=30", "z=30", "last addResult=60" })
                Assert.Equal(1, service.Count(line));
            service.End();
        }
    }
}
