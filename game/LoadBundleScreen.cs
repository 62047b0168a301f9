/*
 * Start-menu screen declaring loader, progress label, loading text and next-level fields.
 */
using UnityEngine;

public class LoadBundleScreen : StartMenuScreen
{
    BundleLoader mLoader;
    public GuiLabel mProgressLabel;
    public string LoadingText;
    public string NextLevel = "MainMenu";

    
}
