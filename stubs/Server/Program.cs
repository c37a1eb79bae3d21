// Stand-in of the patch's own server: prints each request, with the form fields of a POST, and
// answers a GET of NAME with the file DIR/NAME.json. Listens on this machine only.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

static class Program
{
	const string Url = "http://127.0.0.1:8080/sen_patch/";

	static void Main(string[] args)
	{
		string dir = args.Length > 0 ? args[0] : ".";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		Console.WriteLine("listening on " + Url);
		while (true) {
			HttpListenerContext context = listener.GetContext();
			string name = context.Request.Url.AbsolutePath.Substring(new Uri(Url).AbsolutePath.Length);
			byte[] body = new byte[0];
			Console.WriteLine(context.Request.HttpMethod + " " + name);
			if (context.Request.HttpMethod == "POST") {
				NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
				foreach (string key in form) Console.WriteLine("  " + key + "=" + form[key]);
			} else if (File.Exists(Path.Combine(dir, name + ".json"))) {
				body = Encoding.UTF8.GetBytes(File.ReadAllText(Path.Combine(dir, name + ".json")));
			} else {
				context.Response.StatusCode = 404;
			}
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
