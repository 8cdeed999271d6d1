using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads each image once and keeps its sprite; callers get null for an empty URL or a failed download.
/// </summary>
public static class ImageCacheManager
{
    private static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();
    private static readonly Dictionary<string, List<Action<Sprite>>> pending = new Dictionary<string, List<Action<Sprite>>>();

    public static void GetImage(string url, Action<Sprite> callback)
    {
        if (string.IsNullOrEmpty(url))
        {
            callback?.Invoke(null);
            return;
        }
        // Failed downloads are never cached, so a later call for the same URL tries again.
        if (cache.TryGetValue(url, out Sprite cached) && cached != null)
        {
            callback?.Invoke(cached);
            return;
        }
        // A URL already downloading gets one shared request; this callback waits in its queue.
        if (pending.TryGetValue(url, out List<Action<Sprite>> waiting))
        {
            waiting.Add(callback);
            return;
        }

        pending[url] = new List<Action<Sprite>> { callback };
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.SendWebRequest().completed += _ =>
        {
            Sprite sprite = ToSprite(request);
            request.Dispose();
            if (sprite != null)
            {
                cache[url] = sprite;
            }
            // The URL leaves pending before the callbacks run, so a callback that asks for it
            // again hits the cache or starts a new request instead of growing the list being
            // iterated.
            List<Action<Sprite>> callbacks = pending[url];
            pending.Remove(url);
            foreach (Action<Sprite> cb in callbacks)
            {
                cb?.Invoke(sprite);
            }
        };
    }

    public static IEnumerator LoadImage(string url, Action<Sprite> callback)
    {
        bool done = false;
        GetImage(url, sprite =>
        {
            callback?.Invoke(sprite);
            done = true;
        });
        // An empty URL calls back at once, so the wait ends on its first check.
        yield return new WaitUntil(() => done);
    }

    private static Sprite ToSprite(UnityWebRequest request)
    {
        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Image download failed: " + request.url + " " + request.error);
            return null;
        }
        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(request.downloadHandler.data))
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
