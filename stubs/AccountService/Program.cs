// A stand-in for the vendor's account service, which can't be had here: a small HttpListener
// server that answers the bootstrap's calls from a root folder on this machine.
//   POST <base>GetInstallerDependencies2  lists the files of <root>/<guid>/
//   GET  <base>files/<guid>/<name>         serves such a file
//   POST <base>ReportError                 stores the report in <root>/reports/
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Quaretix.Stubs.AccountService
{
    public class Program : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly string _root;

        /// <summary>
        /// Usage: AccountService.exe http://127.0.0.1:8080/ root-folder
        /// </summary>
        public static void Main(string[] args)
        {
            using (new Program(args[0], args[1]))
            {
                Console.WriteLine($"Account service stand-in on {args[0]}, root {Path.GetFullPath(args[1])}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public Program(string prefix, string root)
        {
            _prefix = prefix;
            _root = root;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                using (var response = context.Response)
                {
                    try
                    {
                        Handle(context.Request, response);
                    }
                    catch (Exception exception)
                    {
                        response.StatusCode = 500;
                        Write(response, exception.Message);
                    }
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath.Substring(new Uri(_prefix).AbsolutePath.Length));
            var segments = path.Split('/');
            var file = segments.Length == 3 && segments[0] == "files" ? FilePath(segments[1], segments[2]) : "";

            if (request.HttpMethod == "POST" && path == "GetInstallerDependencies2")
            {
                var body = new JavaScriptSerializer().Deserialize<Dictionary<string, Dictionary<string, object>>>(ReadBody(request));
                WriteJson(response, GetInstallerDependencies(body["Configuration"]["InstallerGuid"] as string));
            }
            else if (request.HttpMethod == "GET" && File.Exists(file))
            {
                var bytes = File.ReadAllBytes(file);
                response.ContentType = "application/octet-stream";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else if (request.HttpMethod == "POST" && path == "ReportError")
            {
                var reports = Directory.CreateDirectory(Path.Combine(_root, "reports"));
                File.WriteAllText(Path.Combine(reports.FullName, Guid.NewGuid() + ".json"), ReadBody(request));
                WriteJson(response, new { Successful = true });
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private object GetInstallerDependencies(string installerGuid)
        {
            var folder = Guid.TryParse(installerGuid, out var guid) ? Path.Combine(_root, guid.ToString()) : null;
            if (folder == null || !Directory.Exists(folder))
                return new { Successful = false, ResponseMessage = $"The installer {installerGuid} is unknown." };

            var files = Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal).Select(file => new
            {
                Url = $"{_prefix}files/{guid}/{Uri.EscapeDataString(Path.GetFileName(file))}",
                Name = Path.GetFileName(file),
                PackageChecksum = Sha256(file),
                Type = Path.GetExtension(file).Equals(".exe", StringComparison.OrdinalIgnoreCase) ? 1 : 0
            });
            return new { Successful = true, ResponseMessage = "", Files = files.ToList() };
        }

        /// <summary>
        /// The file's path, where the GUID is well formed and the name names no other folder.
        /// </summary>
        private string FilePath(string installerGuid, string name)
        {
            return Guid.TryParse(installerGuid, out var guid) && name == Path.GetFileName(name) ? Path.Combine(_root, guid.ToString(), name) : "";
        }

        private static string Sha256(string file)
        {
            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(file))
            {
                return string.Concat(sha256.ComputeHash(stream).Select(b => b.ToString("x2")));
            }
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            // The body's charset is taken from its Content-Type, which Mono's ContentEncoding ignores.
            var charSet = request.ContentType == null ? null : new System.Net.Mime.ContentType(request.ContentType).CharSet;
            using (var reader = new StreamReader(request.InputStream, charSet == null ? request.ContentEncoding : Encoding.GetEncoding(charSet)))
            {
                return reader.ReadToEnd();
            }
        }

        private static void WriteJson(HttpListenerResponse response, object value)
        {
            response.ContentType = "application/json; charset=utf-8";
            Write(response, new JavaScriptSerializer().Serialize(value));
        }

        private static void Write(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
