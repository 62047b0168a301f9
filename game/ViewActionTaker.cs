using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One thing for the view to show: what happened, and its details in the order the game gave
/// them.
/// </summary>
public class ViewAction
{
    public ViewAction(string name, params object[] args)
    {
        Name = name;
        Args = args;
    }

    public string Name { get; private set; }

    public object[] Args { get; private set; }
}

/// <summary>
/// Records each change the view has to show into the game's pending view actions.
/// </summary>
public class ViewActionTaker
{
    GameState mGame;

    public ViewActionTaker(GameState game)
    {
        mGame = game;
    }

    void Add(string name, params object[] args)
    {
        mGame.Actions.Add(new ViewAction(name, args));
    }

    public void CardsMoved(IEnumerable<GameCard> cards, CardMovedReason reason)
    {
        var moved = cards.ToList();
        if (moved.Count > 0)
        {
            Add("CardsMoved", moved, reason);
        }
    }

    public void ReplaceCard(GameCard oldCard, GameCard newCard)
    {
        Add("ReplaceCard", oldCard, newCard);
    }

    public void ShowMessage(string text, GameContext ctx, GameMessageType type)
    {
        Add("ShowMessage", text, ctx, type);
    }

    public void PlayerVarChanged(GamePlayer pl, PlayerVar pv, int newValue, int prevValue, GameContext ctx)
    {
        Add("PlayerVarChanged", pl, pv, newValue, prevValue);
    }

    public void EndGame(GamePlayer winner, EndGameReason reason)
    {
        Add("EndGame", winner, reason);
    }

    public void PlayerTurnChanged(GamePlayer newCurrent)
    {
        Add("PlayerTurnChanged", newCurrent);
    }
}
