// Stands in for WWWKit, a small wrapper over Unity's WWW: a form POST (GET when no field is added) on its
// own thread (which the process waits for on quit), with its callbacks run on the engine's frame loop, as the wrapper's coroutine would.
// Callbacks of a client whose parent was destroyed do not run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace WWWKit
{
	public class WWWClient
	{
		public delegate void FinishedDelegate(WWW www);
		public delegate void DisposedDelegate();

		readonly MonoBehaviour parent;
		readonly string url;
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWWClient(MonoBehaviour parent, string url)
		{
			this.parent = parent;
			this.url = url;
		}

		/// <summary>Seconds until the request is given up (OnDisposed); 0 waits as long as the transport does.</summary>
		public float Timeout { get; set; }
		public FinishedDelegate OnDone { get; set; }
		public FinishedDelegate OnFail { get; set; }
		public DisposedDelegate OnDisposed { get; set; }

		public void AddData(string fieldName, string value) => fields[fieldName] = value;

		public void AddHeader(string headerName, string value) => headers[headerName] = value;

		public void Request()
		{
			Engine.BeginWork();
			new Thread(Send) { Name = "WWWClient" }.Start();
		}

		void Send()
		{
			Action finish;
			try
			{
				var request = (HttpWebRequest)WebRequest.Create(url);
				if (Timeout > 0) request.Timeout = request.ReadWriteTimeout = (int)(Timeout * 1000);
				foreach (var header in headers) request.Headers[header.Key] = header.Value;
				if (fields.Count > 0)
				{
					byte[] form = Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					using (var body = request.GetRequestStream()) body.Write(form, 0, form.Length);
				}
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					var www = new WWW(url, Read(response), null);
					finish = () => OnDone?.Invoke(www);
				}
			}
			catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
			{
				finish = () => OnDisposed?.Invoke();
			}
			catch (WebException e)
			{
				var response = e.Response as HttpWebResponse;
				var www = response != null
					? new WWW(url, Read(response), (int)response.StatusCode + " " + response.StatusDescription)
					: new WWW(url, "", "Cannot connect to destination host");
				finish = () => OnFail?.Invoke(www);
			}
			Engine.EndWork(() =>
			{
				if (parent != null) finish();
			});
		}

		static string Read(HttpWebResponse response)
		{
			using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) return reader.ReadToEnd();
		}
	}
}
