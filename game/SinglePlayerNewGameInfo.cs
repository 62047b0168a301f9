/// <summary>
/// Carries no data; passed when a campaign level starts.
/// </summary>
public class SinglePlayerNewGameInfo
{
}
