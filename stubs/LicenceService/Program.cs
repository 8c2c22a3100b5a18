// Stand-in for the licence web service (MDSWebServices.asmx, Common.Constant.ServiceURL), which
// can't be had. It listens on 127.0.0.1 at the port given on its command line, answers the two
// calls that LicenseManager posts (RegisterProduct, UnRegisterProduct) and always refuses them.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace LicenceService
{
    class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Licence service stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string method = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
                if (method != "RegisterProduct" && method != "UnRegisterProduct")
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                NameValueCollection values;
                using (StreamReader body = new StreamReader(context.Request.InputStream))
                {
                    values = HttpUtility.ParseQueryString(body.ReadToEnd());
                }
                Console.WriteLine("{0}: product {1}, key {2}: refused", method, values["productCode"], values["key"]);
                byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<boolean xmlns=\"http://tempuri.org/\">false</boolean>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
