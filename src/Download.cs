using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Synchronous fetch for code that cannot wait on a coroutine. A failed request gives an empty text.
/// </summary>
public static class Download
{
	public static TextAsset Text(string Url, WWWForm Form, Dictionary<string, string> Headers)
	{
		WWW Call = Form == null ? new WWW(Url) : new WWW(Url, Form);
		return new TextAsset(string.IsNullOrEmpty(Call.error) ? Call.text : string.Empty);
	}
}
