using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class Utilities
{
	static readonly Dictionary<string, Texture2D> imageCache = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static int currentTimestamp
	{
		get { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }
	}

	/// <summary>
	/// Instantiates the prefab under parent with a zero local position and a unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>
	/// Downloads the image once per url (kept in memory) and hands it to callback; null on error.
	/// </summary>
	public static void loadImageWithCache(string url, MonoBehaviour owner, Action<Texture2D> callback)
	{
		owner.StartCoroutine(loadImage(url, callback));
	}

	static IEnumerator loadImage(string url, Action<Texture2D> callback)
	{
		Texture2D texture;
		if (string.IsNullOrEmpty(url))
		{
			callback(null);
			yield break;
		}
		if (!imageCache.TryGetValue(url, out texture))
		{
			WWW www = new WWW(url);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				callback(null);
				yield break;
			}
			texture = www.texture;
			imageCache[url] = texture;
		}
		callback(texture);
	}
}
