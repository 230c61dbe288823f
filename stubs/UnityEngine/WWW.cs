// Stand-in for UnityEngine's WWW: only URL escaping (UTF-8, space as '+', as Unity does).
using System.Web;

namespace UnityEngine {
	public sealed class WWW {
		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s); }
	}
}
