/*
 * Runs the bootstrap's service calls, downloads and error reporting against the HttpListener
 * service of stubs/AccountService. Each test starts that service on a free loopback port over a
 * fresh temp folder. The constructor points CommandLineArgs' ServiceEndpoint at it, so Service and
 * the error reporter reach it. Dispose stops the service and deletes the folder. Helpers lay out
 * installer folders for the server to list and wait for the Service callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Quaretix.Installer.Bootstrap.Utils;
using Quaretix.Installer.Utils;
using Quaretix.Stubs.AccountService;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    /// <summary>
    /// The service's jobs against the stand-in of stubs/AccountService, on a free loopback port.
    /// </summary>
    public class AccountServiceTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "Quaretix.Tests." + Guid.NewGuid());
        private readonly string _endpoint;
        private readonly Program _service;

        public AccountServiceTests()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the
            // service can bind that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            // The trailing slash is needed: HttpListener prefixes must end in one, and the server
            // appends "files/" to this string.
            _endpoint = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/service/";
            port.Stop();

            Directory.CreateDirectory(_root);
            _service = new Program(_endpoint, _root);
            // Replaces all earlier options, because Parse clears the table.
            CommandLineArgs.Init(new[] { "/ServiceEndpoint=" + _endpoint });
        }

        public void Dispose()
        {
            Loopback.Init();
            _service.Dispose();
            Directory.Delete(_root, true);
        }

        private static Service.InstallerDependenciesResponse GetInstallerDependencies(Guid guid)
        {
            Service.InstallerDependenciesResponse response = null;
            var completed = new ManualResetEventSlim();
            // The callback is registered before the request, the same order MainWindow uses.
            Service.GetInstallerDependenciesCompleted(result => { response = result; completed.Set(); });

            Service.GetInstallerDependencies(guid);

            // A bounded wait, so a callback that never comes fails the test instead of hanging it.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
            return response;
        }

        private Guid AddInstaller(params string[] names)
        {
            var guid = Guid.NewGuid();
            var folder = Directory.CreateDirectory(Path.Combine(_root, guid.ToString()));
            // Each file's content includes its name, so no two files share a checksum.
            foreach (var name in names) File.WriteAllText(Path.Combine(folder.FullName, name), "content of " + name);
            return guid;
        }

        private static string Sha256(string path)
        {
            using (var sha256 = SHA256.Create())
            {
                // Lowercase hex, which is the server's format, because the comparison below is
                // ordinal.
                return string.Concat(sha256.ComputeHash(File.ReadAllBytes(path)).Select(b => b.ToString("x2")));
            }
        }

        [Fact]
        public void GetInstallerDependencies_HandsTheCallbackTheFilesOfTheInstaller()
        {
            var guid = AddInstaller("Setup.exe", "data.bin");

            var response = GetInstallerDependencies(guid);

            Assert.True(response.Successful);
            // Ordinal order: "S" (0x53) sorts before "d" (0x64), so Setup.exe comes first.
            Assert.Equal(new[] { "Setup.exe", "data.bin" }, response.Files.Select(file => file.Name));
            foreach (var file in response.Files)
            {
                Assert.Equal($"{_endpoint}files/{guid}/{file.Name}", file.Url);
                Assert.Equal(Sha256(Path.Combine(_root, guid.ToString(), file.Name)), file.PackageChecksum);
                Assert.Equal(file.Name == "Setup.exe" ? 1 : 0, file.Type);
            }
        }

        [Fact]
        public void GetInstallerDependencies_OfAnUnknownInstaller_IsUnsuccessfulWithTheServersMessage()
        {
            var guid = Guid.NewGuid();

            var response = GetInstallerDependencies(guid);

            Assert.False(response.Successful);
            Assert.Equal($"The installer {guid} is unknown.", response.ResponseMessage);
        }

        [Fact]
        public void GetInstallerDependencies_WithNothingListening_StillCallsBackUnsuccessful()
        {
            Loopback.Init();

            var response = GetInstallerDependencies(AddInstaller("Setup.exe"));

            Assert.False(response.Successful);
            // Files is null on failure, which is why MainWindow checks Successful before Files.
            Assert.Null(response.Files);
        }

        [Fact]
        public void WebClientWrapper_DownloadsAListedFileWithItsChecksumAndThrowsOnAMissingOne()
        {
            var dependency = GetInstallerDependencies(AddInstaller("Setup.exe")).Files.Single();
            var path = Path.Combine(_root, "downloaded");
            uint retryCounter = 0;

            using (var webClient = new WebClientWrapper(ref retryCounter))
            {
                webClient.DownloadFile(dependency.Url, path);
                // The server answers a request for a file it does not have with 404, which
                // WebClient raises as WebException.
                Assert.Throws<WebException>(() => webClient.DownloadFile(dependency.Url + ".missing", path + ".missing"));
            }

            Assert.Equal(dependency.PackageChecksum, Sha256(path));
        }

        [Fact]
        public void Log_OfAnException_ReportsItOnceAndNotWithDoNotReportError()
        {
            var reports = Path.Combine(_root, "reports");

            Logger.Log(new InvalidOperationException("not reported"), doNotReportError: true);
            Logger.Log(new InvalidOperationException("reported"));

            // Reports are posted from a thread of their own. The loop waits up to 200 times 50 ms,
            // 10 s in all, for the folder. It then waits 500 ms more, so a second report would
            // also have landed before Single checks that there is exactly one.
            for (var i = 0; i < 200 && !Directory.Exists(reports); i++) Thread.Sleep(50);
            Thread.Sleep(500);
            var report = JSONParser.FromJson<ErrorReport>(File.ReadAllText(Directory.GetFiles(reports).Single()));
            Assert.Contains("System.InvalidOperationException: reported", report.Message);
            Assert.Equal("BOOT", report.Source);
        }

        /// <summary>
        /// Binds only Source and Message. The serializer leaves the report's other keys unbound.
        /// </summary>
        private class ErrorReport
        {
            public string Source { get; set; }
            public string Message { get; set; }
        }
    }
}
