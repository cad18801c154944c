/*
 * Checks two paths of the shared static Logger. A message logged inside an Indent scope on a
 * separate thread must appear in the accumulated log with its thread id and tab prefix. A message
 * logged from a second AppDomain named "InstallerAppDomain" must arrive on the named pipe set in
 * an environment variable.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void Log_InsideAnIndent_ComesBackWithItsTabAndThread()
        {
            // The GUID keeps the message unique, so Contains cannot match an entry left in the
            // shared log by another test.
            var message = "indented " + Guid.NewGuid();
            var threadId = 0;
            var thread = new Thread(() =>
            {
                threadId = Thread.CurrentThread.ManagedThreadId;
                using (new Logger.Indent()) Logger.Log(message);
            });
            thread.Start();
            // Joining guarantees the body has run and threadId is set before the assertion reads
            // them.
            thread.Join();

            // The thread id is zero-padded to three digits (thread 7 gives 007), and two tabs
            // precede the message.
            Assert.Contains($"[{threadId:D3}] [Info] [BOOT]:\t\t{message}", Logger.GetCurrentLog());
        }

        [Fact]
        public void Log_InTheInstallerAppDomain_SendsTheMessageToThePipe()
        {
            var pipeName = "Quaretix.Installer.Bootstrap.Tests." + Guid.NewGuid();
            // The variable is set before the domain is created, and the GUID keeps pipe names
            // apart between runs.
            Environment.SetEnvironmentVariable("Quaretix.Installer.Bootstrap.LogPipe", pipeName);
            var domain = AppDomain.CreateDomain("InstallerAppDomain", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In))
                {
                    // Waiting starts before the callback, so the other domain finds a listening
                    // server.
                    var connection = server.BeginWaitForConnection(null, null);
                    domain.DoCallBack(LogFromTheInstaller);
                    server.EndWaitForConnection(connection);

                    using (var reader = new StreamReader(server))
                    {
                        // ReadToEnd returns once the client closes its end, so the pipe must carry
                        // exactly this text.
                        Assert.Equal("installer message", reader.ReadToEnd());
                    }
                }
            }
            finally
            {
                // The domain is unloaded in finally, so it is released even when an assertion
                // fails.
                AppDomain.Unload(domain);
            }
        }

        private static void LogFromTheInstaller() => Logger.Log("installer message");
    }
}
