using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace JalraTra.Core.Networking
{
public class Requests
{
	//Helper class for building requests
	public static WWW CreateGETRequest(string url, Dictionary<string, string> parameters)
	{
		StringBuilder endUrl = new StringBuilder();
		endUrl.Append(url);
		// The '?' is added even when there are no parameters.
		endUrl.Append("?");
		
		int paramIndex = 0;
		// Keys and values are escaped, so spaces, '&' and '=' stay inside their value.
		foreach (var p in parameters) {
			endUrl.Append(System.Uri.EscapeDataString(p.Key));
			endUrl.Append("=");
			endUrl.Append(System.Uri.EscapeDataString(p.Value));
			// An ampersand goes between pairs, none after the last.
			if ((paramIndex + 1) < parameters.Keys.Count) {
				endUrl.Append("&");
				paramIndex++;
			}
		}
		
		return new WWW(endUrl.ToString());
	}
	
	//Helper class for building requests
	public static WWW CreatePOSTRequest(string url, Dictionary<string, string> parameters)
	{
		var form = new WWWForm();
		
		foreach (var p in parameters) {
			form.AddField(p.Key, p.Value);
		}
		
		return new WWW(url, form);
	}
}
}
