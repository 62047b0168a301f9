/// <summary>
/// The game and, where there is one, the card an effect comes from.
/// </summary>
public class GameContext
{
    public GameState game;
    public GameCard card;

    public GameContext(GameState game, GameCard card = null)
    {
        this.game = game;
        this.card = card;
    }

    public GameContext(GameCard card) : this(card.game, card)
    {
    }
}
