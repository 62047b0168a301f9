public interface IGameState
{
}
