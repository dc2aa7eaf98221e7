// Stand-in for the ad network server, at the port that http_proxy names: prints each request and
// answers with its folder's file of that name (.xml for .php), or with nothing.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class AdNetworkServer : IDisposable {
	HttpListener listener = new HttpListener();
	string folder;

	public AdNetworkServer(string folder){
		this.folder = folder;
		listener.Prefixes.Add("http://+:" + new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve(){
		while(listener.IsListening){
			HttpListenerContext context = await listener.GetContextAsync();
			Console.WriteLine("server got: " + context.Request.RawUrl);
			string file = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath).Replace(".php", ".xml"));
			context.Response.Close(File.Exists(file) ? File.ReadAllBytes(file) : new byte[0], false);
		}
	}

	public void Dispose(){
		listener.Close();
	}
}
