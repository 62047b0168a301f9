public class SinglePlayerNewGameInfo
{
}
