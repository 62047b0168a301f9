using UnityEngine;

public class GuiToggleButton : MonoBehaviour
{
    public bool Toggled { get; set; }
}

/// <summary>
/// Its enabled flag is the pause state.
/// </summary>
public class GuiButton : MonoBehaviour
{
}

public class GuiLabel : MonoBehaviour
{
}

public class BundleLoader
{
}

/// <summary>
/// The expansions ticked for a new game, by name.
/// </summary>
public class SelectedExpansionsScript2 : MonoBehaviour
{
    public string[] expansions = new string[0];

    public SelectedExpansions GetSelectedExpansions()
    {
        return new SelectedExpansions(expansions);
    }
}

public class SelectedExpansionsScriptUI : SelectedExpansionsScript2
{
}

/// <summary>
/// The store screen; InitPackage is the package it opens on.
/// </summary>
public class BuyExpansionScript : MonoBehaviour
{
    public static PackageNames InitPackage;
}
