using System.Threading;

namespace MySimpleTest.Tests
{
    /// <summary>
    /// The test exe's entry point, in place of the one xunit generates. xunit's console runner leaves a
    /// watchdog starting on the thread pool as it returns, and Mono aborts if it shuts down while that
    /// thread sets up its timer, so Main gives it a moment first.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            int result = Xunit.Runner.InProc.SystemConsole.ConsoleRunner.Run(args).GetAwaiter().GetResult();
            Thread.Sleep(300);
            return result;
        }
    }
}
