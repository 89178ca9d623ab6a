// Stand-in for the Unity engine: UnityEngine.Networking. The scripts only import the namespace; there is no network,
// so a request is done at once with an error.
using System;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public UnityWebRequest(string url) { this.url = url; }

		public string url { get; set; }
		public bool isDone { get { return true; } }
		public bool isError { get { return true; } }
		public string error { get { return "No network in the engine stand-in"; } }
		public long responseCode { get { return 0; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

		public void Dispose() { }
	}
}
