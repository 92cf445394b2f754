/*
 * Static helpers for the current Unix time, for instantiating a prefab as a child reset to the
 * parent's origin at unit scale, and for loading images from URLs. Loaded images are cached by URL
 * in a static dictionary for the app's lifetime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class Utilities
{
	static readonly Dictionary<string, Texture2D> imageCache = new Dictionary<string, Texture2D>();

	// Unix seconds.
	public static int currentTimestamp
	{
		get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		// Passing false keeps local values instead of world ones; position and scale are then
		// reset so the prefab's own values do not carry over.
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	// Downloads each image once (kept in memory); the callback gets null on an error.
	public static void loadImageWithCache(string url, MonoBehaviour owner, Action<Texture2D> callback)
	{
		// The coroutine runs on owner, so it stops, and the callback is not called, if owner's
		// object is deactivated or destroyed first.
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
		// Only successful downloads are cached, so a URL that failed is downloaded again on the
		// next call.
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
