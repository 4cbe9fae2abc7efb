// Stand-in for the licence web service that Licensing.WebService calls, which cannot be had here.
// It answers license/ping with "Pong" and refuses every other call, naming what was sent; it never grants a licence.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace LicenseServer
{
    public static class Program
    {
        private static readonly string[] Refused = { "activate", "activate/paid", "license/setup", "activate/delete", "activate/analyze", "activate/update" };

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8085/v1/";
            string root = new Uri(prefix).AbsolutePath;
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.Substring(root.Length).Trim('/');
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var form = HttpUtility.ParseQueryString(body);
                string answer = null;
                if (path == "license/ping")
                {
                    answer = Serialize(true, "Pong");
                }
                else if (Refused.Contains(path))
                {
                    answer = Serialize(false, "Refused " + path + ": " + String.Join(", ", form.AllKeys.Select(k => k + "=" + form[k])));
                }
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, path, answer ?? "404");
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Serialize(bool success, string message)
        {
            return new JavaScriptSerializer().Serialize(new { Success = success, NumValue = 0, Message = message });
        }
    }
}
