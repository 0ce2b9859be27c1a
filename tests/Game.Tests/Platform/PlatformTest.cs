using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Game.Tests.Platform
{
	/// <summary>Platform tests: a config server stand-in on 127.0.0.1 and the plugin manager started as the boot starts it.</summary>
	public abstract class PlatformTest : EngineTest
	{
		protected HttpListener Server;
		protected readonly Dictionary<string, string> Files = new Dictionary<string, string>();
		protected string BaseUrl;

		/// <summary>Serves Files (path → text) on a free port of this machine; other paths answer 404.</summary>
		protected void StartConfigServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			BaseUrl = "http://127.0.0.1:" + port + "/";
			Server = new HttpListener();
			Server.Prefixes.Add(BaseUrl);
			Server.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (Server.IsListening)
			{
				HttpListenerContext context;
				try { context = Server.GetContext(); }
				catch (Exception) { return; }
				string text;
				lock (Files) Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out text);
				context.Response.StatusCode = text == null ? 404 : 200;
				byte[] body = Encoding.UTF8.GetBytes(text ?? "not found");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		/// <summary>The local plist config, as Resources/PluginManager/Android/androidConfig would hold it.</summary>
		protected static void LocalConfig(params string[] keysAndValues)
		{
			StringBuilder plist = new StringBuilder("<plist version=\"1.0\"><dict>");
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
				plist.Append("<key>").Append(keysAndValues[i]).Append("</key><string>").Append(keysAndValues[i + 1]).Append("</string>");
			Resources.Register("PluginManager/Android/androidConfig", new TextAsset(plist.Append("</dict></plist>").ToString()));
		}

		protected static string Config(params string[] keysAndValues)
		{
			StringBuilder xml = new StringBuilder("<config>");
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
				xml.Append('<').Append(keysAndValues[i]).Append('>').Append(keysAndValues[i + 1]).Append("</").Append(keysAndValues[i]).Append('>');
			return xml.Append("</config>").ToString();
		}

		/// <summary>Starts the plugin manager and runs frames until its config is read (the download runs in real time).</summary>
		protected static bool StartPluginManager()
		{
			PluginManager.Init();
			DateTime until = DateTime.Now.AddSeconds(15);
			while (!PluginManager.IsPluginManagerReady && DateTime.Now < until)
			{
				PlayerLoop.Frame();
				Thread.Sleep(1);
			}
			return PluginManager.IsPluginManagerReady;
		}

		public override void Dispose()
		{
			Application.isEditor = false;
			if (Server != null) Server.Close();
			base.Dispose();
		}
	}
}
