using UnityEngine;

/// <summary>
/// Loads an asset of a bundle from the bundle's folder of the resources.
/// </summary>
public class BundleManager
{
    public static readonly BundleManager Instance = new BundleManager();

    public T LoadAsset<T>(string bundle, string asset) where T : Object
    {
        return Resources.Load<T>(bundle + "/" + asset);
    }
}
