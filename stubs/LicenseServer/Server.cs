// Stand-in for the licence service, which cannot be reached here: not the real service. A small
// HTTP server on 127.0.0.1 that answers every request of the licence client with a refusal in the
// SOAP envelope that the client parses. It never grants a licence.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public static class Server
    {
        /// <summary>The error code of every refused check: above 100, a key the service does not know.</summary>
        public const int RefusalCode = 101;

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("LicenseServer PORT");
                return 2;
            }
            Start(port);
            Console.WriteLine("Licence service stand-in on http://127.0.0.1:{0}/ refuses every request", port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext());
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>The reply body for the operation that ends the request's path, or null for no known one.</summary>
        public static string Reply(string path)
        {
            string operation = path.Substring(path.LastIndexOf('/') + 1);
            switch (operation)
            {
                case "PreCheckLicenseChecked":
                    return Envelope("<PreCheckLicenseCheckedResponse xmlns=\"http://tempuri.org/\"><PreCheckLicenseCheckedResult>"
                        + "<Success>false</Success><ErrorCode>" + RefusalCode + "</ErrorCode></PreCheckLicenseCheckedResult></PreCheckLicenseCheckedResponse>");
                case "AddLicenseCount":
                case "AddLicenseValue":
                    return Envelope("<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result><Data>false</Data></"
                        + operation + "Result></" + operation + "Response>");
                case "Logout":
                    return Envelope("<LogoutResponse xmlns=\"http://tempuri.org/\"><LogoutResult /></LogoutResponse>");
            }
            return null;
        }

        private static string Envelope(string body) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body>"
            + body + "</soap:Body></soap:Envelope>";

        private static void Answer(HttpListenerContext context)
        {
            string reply = Reply(context.Request.Url.AbsolutePath);
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes(reply ?? string.Empty);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
