// Unity's WWW as the game's callbacks receive it: a finished request's text and error, and its texture as a
// blank placeholder (nothing is drawn). WWWKit makes the requests.
namespace UnityEngine
{
	public class WWW
	{
		internal WWW(string url, string text, string error)
		{
			this.url = url;
			this.text = text;
			this.error = error;
		}

		public string url { get; }
		public string text { get; }
		public string error { get; }
		public Texture2D texture => new Texture2D { name = url };
	}
}
