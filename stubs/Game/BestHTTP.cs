// Stand-in of the HTTP client (BestHTTP): sends for real over System.Net, to loopback addresses only;
// another host gets the error path, a null response. Send returns when the callback has run.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

	public class HTTPResponse
	{
		public string DataAsText;
	}

	public class HTTPRequest
	{
		readonly Uri uri;
		readonly HTTPMethods method;
		readonly OnRequestFinishedDelegate callback;
		Forms.UnityForm form;

		public HTTPRequest(Uri uri, HTTPMethods method) { this.uri = uri; this.method = method; }
		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) { this.uri = uri; this.callback = callback; }

		public void SetForm(Forms.UnityForm form) { this.form = form; }

		public HTTPRequest Send()
		{
			HTTPResponse response = null;
			if (uri.IsLoopback) {
				try {
					using (WebClient client = new WebClient { Proxy = null }) {
						response = new HTTPResponse { DataAsText = method == HTTPMethods.Post
							? Encoding.UTF8.GetString(client.UploadValues(uri, form == null ? new NameValueCollection() : form.form.fields))
							: client.DownloadString(uri) };
					}
				} catch (WebException) { }
			}
			if (callback != null) callback(this, response);
			return this;
		}
	}
}

namespace BestHTTP.Forms
{
	public class UnityForm
	{
		public readonly WWWForm form;
		public UnityForm(WWWForm form) { this.form = form; }
	}
}
