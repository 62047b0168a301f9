/// <summary>
/// Enums for the game mode, message kinds, whose input the game awaits, why a game ended, player
/// counters and the actions a card can offer.
/// </summary>
public enum GameMode
{
    SinglePlayer,
    PassAndPlay,
    MultiHost,
    MultiClient
}

public enum GameMessageType
{
    Normal
}

public enum GameInputState
{
    PlayerInput,
    PlayerResolveEffect,
    AiInput,
    GameEnded
}

public enum EndGameReason
{
    AuthorityWin,
    MissionsCompleted
}

public enum PlayerVar
{
    Trade,
    Authority,
    Combat,
    DiscardAtStart,
    ReturnToDeck
}

public enum GameCardActionType
{
    Acquire,
    Attack,
    Play,
    Ability
}
