/*
 * Test entry point: runs this assembly's tests with the xUnit AssemblyRunner, with a local HTTP
 * server serving the download folder during the run. The server is killed in finally, so it is
 * gone whether the run ends normally or throws.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit.Runners;

namespace UpdaterVersion10.Tests
{
    static class Program
    {
        /// <summary>
        /// Serves Installation.Downloads on 127.0.0.1:8766, runs every test of this exe one after
        /// another and exits 1 when one fails.
        /// </summary>
        static int Main()
        {
            // Python's http.server serves Installation.Downloads; redirecting stderr keeps its
            // request log out of the test output.
            var server = Process.Start(new ProcessStartInfo("python3",
                $"-m http.server 8766 --bind 127.0.0.1 --directory \"{Installation.Downloads}\"") { UseShellExecute = false, RedirectStandardError = true });
            Installation.Install();
            var finished = new ManualResetEvent(false);
            // Starting at 1 means a run that throws before OnExecutionComplete still exits 1.
            int failed = 1;
            try
            {
                using (var runner = AssemblyRunner.WithoutAppDomain(typeof(Program).Assembly.Location))
                {
                    runner.OnTestPassed = info => Console.WriteLine("PASS " + info.TestDisplayName);
                    runner.OnTestFailed = info => Console.WriteLine($"FAIL {info.TestDisplayName}: {info.ExceptionMessage}\n{info.ExceptionStackTrace}");
                    runner.OnExecutionComplete = info =>
                    {
                        failed = info.TestsFailed;
                        Console.WriteLine($"{info.TotalTests - info.TestsFailed - info.TestsSkipped} passed, {info.TestsFailed} failed");
                        finished.Set();
                    };
                    // Tests share Work, the database and the service files, so they must run one
                    // at a time.
                    runner.Start(parallel: false);
                    finished.WaitOne();
                    // Completion is signalled before the runner returns to Idle, and it cannot be
                    // disposed until it does.
                    while (runner.Status != AssemblyRunnerStatus.Idle)
                        Thread.Sleep(100);
                }
            }
            finally
            {
                server.Kill();
            }
            return failed == 0 ? 0 : 1;
        }
    }
}
