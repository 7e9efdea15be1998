// Stand-in for UnityEngine.WWW and WWWForm (engine stand-in, headless): a real HTTP request with HttpClient, run as a task so the player loop goes on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
	}

	/// <summary>GETs the address, or POSTs a form as application/x-www-form-urlencoded; a coroutine that yields it waits until it is done.</summary>
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		string body = "", failure;
		Task task;

		public WWW(string url) { Send(() => client.GetAsync(url)); }
		public WWW(string url, WWWForm form)
		{
			var content = new FormUrlEncodedContent(form.fields);
			Send(() => client.PostAsync(url, content));
		}

		void Send(Func<Task<HttpResponseMessage>> request)
		{
			task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await request())
					{
						body = await response.Content.ReadAsStringAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
					}
				}
				catch (Exception e) { failure = e.Message; }
				finally { done = true; }
			});
		}

		public bool isDone { get { return done; } }
		/// <summary>The response body; "" until done.</summary>
		public string text { get { return done ? body : ""; } }
		/// <summary>null on success; "404 Not Found" for an HTTP error status, or why the request could not be made.</summary>
		public string error { get { return done ? failure : null; } }
		// The game's frames run faster than real time here: a coroutine waiting on the request lets it finish (up to 10 s of
		// real time) before its next frame, so that a run repeats exactly.
		public override bool keepWaiting { get { if (!done) task.Wait(TimeSpan.FromSeconds(10)); return !done; } }
	}
}
