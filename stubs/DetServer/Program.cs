/*
 * Stand-in for the DET log server: DetServer.exe <port> <folder>. It listens on
 * http://127.0.0.1:<port>/ and takes each POST from DetUploader: a body that does not start with
 * MFBS/1.0 is answered 400; otherwise the content that ends the body (as many bytes as its
 * Content-Length header says) is stored in <folder>/<key query value> and answered 200, with one
 * line printed per upload.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DetServer
{
    public static class Program
    {
        private const string Magic = "MFBS/1.0";
        private const string LengthHeader = "Content-Length: ";

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: DetServer.exe <port> <folder>");
                return 1;
            }

            string folder = Directory.CreateDirectory(args[1]).FullName;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{int.Parse(args[0])}/");
            listener.Start();
            Console.WriteLine("DET stand-in listening on port {0}, storing in {1}", args[0], folder);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    context.Response.StatusCode = Handle(context.Request, folder);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }

                context.Response.Close();
            }
        }

        private static int Handle(HttpListenerRequest request, string folder)
        {
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }

            string key = request.QueryString["key"];
            string text = Encoding.UTF8.GetString(body);
            string lengthHeader = text.Split('\n').TakeWhile(line => line.Length > 0)
                .FirstOrDefault(line => line.StartsWith(LengthHeader, StringComparison.Ordinal));
            int length;
            if (request.HttpMethod != "POST" || !text.StartsWith(Magic, StringComparison.Ordinal) || lengthHeader == null
                || !int.TryParse(lengthHeader.Substring(LengthHeader.Length), out length) || length > body.Length
                || string.IsNullOrEmpty(key) || key.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\' }).ToArray()) >= 0)
            {
                return 400;
            }

            string file = Path.Combine(folder, key);
            File.WriteAllBytes(file, body.Skip(body.Length - length).ToArray());
            Console.WriteLine("{0} {1} {2}", request.Headers["X-Content-Type"], request.Headers["X-Upload-Tag"], file);
            return 200;
        }
    }
}
