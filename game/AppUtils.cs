using System;
using System.Collections;
using UnityEngine;

public static class AppUtils
{
    /// <summary>
    /// The text of a resource such as "levels/chapterone"; ext names the kind of file it is.
    /// </summary>
    public static string LoadTextResource(string path, string ext)
    {
        var asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            throw new Exception("Missing " + ext + " resource " + path);
        }
        return asset.text;
    }

    public static IEnumerator OnNextFrame(Action action)
    {
        yield return null;
        action();
    }
}
