using System;
using System.Globalization;
using System.Threading;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    /// <summary>
    /// Checks that a ZThread body runs with the en-US UI culture. It also checks that aborting a
    /// running ZThread lets Join finish and leaves the thread's name in the log.
    /// </summary>
    public class ZThreadTests
    {
        [Fact]
        public void Start_RunsTheBodyWithTheEnUsUiCulture()
        {
            CultureInfo culture = null;
            var thread = new ZThread(() => culture = Thread.CurrentThread.CurrentUICulture);
            thread.Start();
            thread.Join();

            Assert.Equal("en-US", culture.Name);
        }

        [Fact]
        public void Abort_EndsTheThreadQuietlyAndLogsItsStop()
        {
            var name = "aborted " + Guid.NewGuid();
            // The event ensures Abort hits the sleeping body, not a thread still starting.
            var started = new ManualResetEventSlim();
            var thread = new ZThread(() => { started.Set(); Thread.Sleep(Timeout.Infinite); }, name);
            thread.Start();
            started.Wait();

            thread.Abort();

            // The 5000 ms bound makes a failed abort fail the test instead of hanging it.
            Assert.True(thread.Join(5000));
            Assert.Contains($"\"{name}\")", Logger.GetCurrentLog());
        }
    }
}
