/*
 * Tests for view and client components: card zoom and scrolling, pausing, skybox rotation,
 * gameboard time reporting and string preferences. The tests set Time.deltaTime and Time.time
 * directly and call Unity messages such as Start, Update and OnMouseDown through SendMessage, so
 * each component runs its own handlers without a running frame loop.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class ViewTests
{
    /// <summary>
    /// Builds a zoom view with an inactive card prefab that has a Renderer, and a collider on the
    /// zoom object. The fields are assigned before Start is sent so setup can use them.
    /// </summary>
    static ZoomCardScript2 Zoom()
    {
        var prefab = new GameObject("card");
        prefab.AddComponent<Renderer>();
        prefab.SetActive(false);
        var z = new GameObject("zoom").AddComponent<ZoomCardScript2>();
        z.gameObject.AddComponent<Collider>();
        z.cardPrefab = prefab;
        z.zoomPlane = new GameObject();
        z.leftScroller = new GameObject();
        z.rightScroller = new GameObject();
        z.UseCollider = true;
        z.gameObject.SendMessage("Start");
        return z;
    }

    static GameCardDef[] Defs(params string[] names)
    {
        // Each name is looked up in the shared card definitions, and the order of the names is
        // kept.
        return names.Select(CardDefs.Instance.GetDef).ToArray();
    }

    [Fact]
    public void ZoomShowsAndScrollsCards()
    {
        var z = Zoom();
        var defs = Defs("Scout", "Viper", "Explorer");
        var changes = 0;
        z.OnSelectionChanged += id => changes++;
        // Zooming on the middle of three cards shows both scrollers, and the renderer shows the
        // selected card's texture.
        z.ZoomCards(defs, defs[1]);
        Assert.True(z.IsZoomed && z.leftScroller.activeSelf && z.rightScroller.activeSelf && z.zoomPlane.activeSelf);
        Assert.Equal("Viper", Object.FindObjectOfType<Renderer>().materials[0].mainTexture.name);
        z.ScrollRight();
        Assert.Equal("Explorer", z.SelectedCardDefinition.name);
        Assert.Equal("Explorer", Object.FindObjectOfType<Renderer>().materials[0].mainTexture.name);
        // At the last card the right scroller hides. Only the scroll counts as a selection change,
        // not the first zoom.
        Assert.False(z.rightScroller.activeSelf);
        Assert.Equal(1, changes);
        // An empty list closes the zoom, and index 0 hides the left scroller.
        z.ChangeZoomedCards(new GameCardDef[0], 0);
        Assert.False(z.IsZoomed);
        z.ChangeZoomedCards(defs, 0);
        Assert.False(z.leftScroller.activeSelf);
        // While frozen, a click keeps the zoom open. Once unfrozen, a click closes it and disables
        // the plane and the collider.
        z.frozen = true;
        z.gameObject.SendMessage("OnMouseDown");
        Assert.True(z.IsZoomed);
        z.frozen = false;
        z.gameObject.SendMessage("OnMouseDown");
        Assert.False(z.IsZoomed || z.zoomPlane.activeSelf || z.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void PauserKeepsThePauseInItsButton()
    {
        var p = new GameObject().AddComponent<Pauser>();
        p.pauseButton = p.gameObject.AddComponent<GuiButton>();
        // The pause state is read from the button once Start has linked them.
        p.gameObject.SendMessage("Start");
        Assert.False(p.IsPaused);
        p.StartPause();
        Assert.True(p.IsPaused);
        p.EndPause();
        Assert.False(p.IsPaused);
    }

    [Fact]
    public void SkyboxTurnsFiftyDegreesASecond()
    {
        var sky = new GameObject().AddComponent<RotateSkybox>();
        Time.deltaTime = 7;
        sky.gameObject.SendMessage("Update");
        // At 50 degrees a second, 7 seconds gives 350. Another half second adds 25, and 375 wraps
        // to 15.
        Assert.Equal(350f, RenderSettings.skybox.GetFloat("_Rotation"));
        Time.deltaTime = 0.5f;
        sky.gameObject.SendMessage("Update");
        Assert.Equal(15f, RenderSettings.skybox.GetFloat("_Rotation"));
    }

    [Fact]
    public void GameboardTimeIsReportedPastMinTime()
    {
        // Any earlier board is destroyed so the tracker finds only the new one.
        while (Object.FindObjectOfType<AppUi>() != null)
        {
            Object.Destroy(Object.FindObjectOfType<AppUi>().gameObject);
        }
        var board = new GameObject().AddComponent<AppUi>();
        board.mEventHandler = new VsAiEventHandler();
        var t = new GameObject().AddComponent<GameboardTimeTracker>();
        Time.time = 100;
        t.gameObject.SendMessage("Start");
        SrAnalytics.Events.Clear();
        Time.time = 103;
        // Pausing at 103 reports nothing yet.
        t.gameObject.SendMessage("OnApplicationPause", true);
        Assert.Empty(SrAnalytics.Events);
        Time.time = 106;
        t.gameObject.SetActive(false);
        var e = SrAnalytics.Events.Single();
        Assert.Equal("GameboardTime", e.Key);
        // Disabling at 106 reports 106 - 100 = 6 seconds, with the board's event handler type as
        // the game mode.
        Assert.Equal(new object[] { "GameMode", "VsAiEventHandler", "GameBoardTime", 6f }, e.Value);
        Time.time = 200;
        t.gameObject.SendMessage("OnApplicationPause", false);
        Time.time = 204;
        // The 4 seconds after resuming add no second event.
        t.SendTime();
        Assert.Single(SrAnalytics.Events);
    }

    [Fact]
    public void StringPrefsReadNullUntilSetAndSecureOnesStayApart()
    {
        var plain = new PrefString("test.plain");
        Assert.Null(plain.StringValue);
        plain.StringValue = "a";
        // A plain pref is stored under its key in PlayerPrefs, and setting null deletes the key.
        Assert.Equal("a", PlayerPrefs.GetString("test.plain"));
        plain.StringValue = null;
        Assert.False(PlayerPrefs.HasKey("test.plain"));
        var secure = new PrefString("test.secure", true);
        secure.StringValue = "b";
        Assert.Equal("b", secure.StringValue);
        // A secure pref goes to ObscuredPrefs and never appears under its key in PlayerPrefs.
        // Setting null makes it read back as null.
        Assert.False(PlayerPrefs.HasKey("test.secure"));
        Assert.Equal("b", ObscuredPrefs.GetString("test.secure"));
        secure.StringValue = null;
        Assert.Null(secure.StringValue);
    }
}
