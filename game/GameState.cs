/*
 * Holds and drives the whole state of a two-seat deck-building card game. That state is the trade
 * deck (mainDeck), a five-slot center row, an explorer row, both players and an id-to-card map. A
 * game starts either from a level XML through StartSinglePlayerLevel, which builds decks and wires
 * the level's Lua scripts into the CampaignSetter, or from chosen expansions through StartGame;
 * StartGameEvents runs after either one. Card moves pass through MoveCard/MoveCards, which put the
 * card into its owner's list for its location and report it to ActionTaker. Abilities queue on the
 * current player's abilityEffects; ProcessAfterAction resolves what needs no input and then fires
 * action and ally triggers, and EndTurn folds per-turn counters into maxima before passing the
 * turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.belvaro;
using Qualenia.Object;
using Qualenia.Xml;
using qualenia.Functional;

public class GameState : IGameState {
	GameMode mGameMode;
	/// <summary>
	/// Seat index must equal PlayerId: DiscardPlayerCards and RcvSetPlayerVar look players up by
	/// PlayerId, and both start methods assign PlayerId to match the seat.
	/// </summary>
	public GamePlayer[] players = new GamePlayer[2];

	/// <summary>
	/// The trade deck. Setup deals the center row from index 0, while RefillCenterRow takes from
	/// the end of the list.
	/// </summary>
	public List<GameCard> mainDeck = new List<GameCard>();
	/// <summary>
	/// A null slot is an empty slot; RotateCenterRow shifts cards toward index 0 and
	/// RefillCenterRow fills the first null slot it finds.
	/// </summary>
	public GameCard[] centerRow = new GameCard[5];
	/// <summary>
	/// FillCenterRow creates new Explorers until this row holds two again.
	/// </summary>
	public List<GameCard> explorerRow = new List<GameCard>();
	/// <summary>
	/// Set when a level gives a player missions or when StartMissions finds a mission expansion;
	/// StartMissions never turns it back off.
	/// </summary>
	public bool usingMissions;

	/// <summary>
	/// Counts scraps from hand or discard (see TrackScrappedCard); EndTurn resets it to zero.
	/// </summary>
	public int PendingScrapHandDiscard;

	public GamePlayer currentPlayer;

	public string StartLevel;

	public string StartChapter;

	/// <summary>
	/// Set by CheckForMissionWin; Winner only falls back to it while both players still have
	/// authority above zero.
	/// </summary>
	public GamePlayer missionWinner;

	CampaignSetter mCampaignSetting;

	/// <summary>
	/// Every card made by CreateCard or ReplaceCard is registered here; a replaced card stays under
	/// its own id. GetNextCardId derives fresh ids from the largest key.
	/// </summary>
	Dictionary<int, GameCard> mCardMap = new Dictionary<int, GameCard>();

	/// <summary>
	/// Cleared at the end of each turn; AutoResolveAcquireEffect consumes one matching entry per
	/// acquisition.
	/// </summary>
	public List<AcquireEffect> acquireEffects = new List<AcquireEffect>();
	/// <summary>
	/// Applied in list order by GetAcquireCost, each function getting the cost the previous one
	/// returned; cleared at the end of each turn.
	/// </summary>
	public List<Func<GameCard,int,int>> acquireCostEffects = new List<Func<GameCard, int, int>>();
	/// <summary>
	/// Filled by the Add...Hook methods with wrappers around Lua closures.
	/// </summary>
	public List<Action<int>> TradeGainedActions = new List<Action<int>>();
	public List<Action<int>> CombatGainedActions = new List<Action<int>>();
	public List<Action<int>> AuthGainedActions = new List<Action<int>>();
	/// <summary>
	/// Every entry runs at each EndTurn, and the list is not cleared there, so a hook keeps firing
	/// on every later turn.
	/// </summary>
	public List<Action> EndTurnActions = new List<Action>();
	/// <summary>
	/// TriggerAlly calls each of these once per ally faction of every triggered holder.
	/// </summary>
	public List<Action<StarRealmsFaction>> AllyActions = new List<Action<StarRealmsFaction>>();
	/// <summary>
	/// Factions whose ally triggers count for all cards this turn; EndTurn clears it.
	/// </summary>
	public HashSet<StarRealmsFaction> GlobalAlly = new HashSet<StarRealmsFaction>();
	
	/// <summary>
	/// Both start methods replace this with an instance seeded by the caller, so the same seed and
	/// the same call order give the same shuffles and start-player choice.
	/// </summary>
	QualeniaRandom rand = new QualeniaRandom();

	/// <summary>
	/// Per-faction count of cards played in the current turn, read by IsAcquireToHandAlly and
	/// cleared at EndTurn.
	/// </summary>
	private Dictionary<StarRealmsFaction, int> factionsPlayedThisTurnCount = new Dictionary<StarRealmsFaction, int>();

	/// <summary>
	/// StartGame rebuilds this from the string form of the chosen expansions.
	/// </summary>
	public SelectedExpansions StartExpansions = new SelectedExpansions();
	
    /// <summary>
    /// Tracker and ActionTaker both receive this instance, so they exist before any start method
    /// runs.
    /// </summary>
    public GameState()
    {
        Tracker = new GameTracker(this);
        ActionTaker = new ViewActionTaker(this);
        Actions = new List<ViewAction>();
    }

    public int OnlineGameId { get; set; }

    public bool missionActivatedThisTurn { get; set; }


    /// <summary>
    /// Incremented by ProcessPlayCard for each base and reset to zero in EndTurn.
    /// </summary>
    public int BasesPlayedThisTurn { get { return Tracker.BasesPlayedInThisTurn; } }

    public ViewActionTaker ActionTaker { get; set; }
    public List<ViewAction> Actions { get; set; }

    /// <summary>
    /// Hands the caller the current list and installs a fresh one, so the caller owns what it gets.
    /// When the list is empty, the live list itself is returned instead of a copy.
    /// </summary>
    public List<ViewAction> RetrieveViewActions()
    {
        if (Actions.Count == 0)
        {
            return Actions;
        }
        var ret = new List<ViewAction>();
        ret.AddRange(Actions);
        Actions = new List<ViewAction>();
        return ret;
    }

    public GamePlayer CurrentPlayer { get { return currentPlayer; } }

    public IEnumerable<StarRealmsFaction> GlobalAllies { get { return GlobalAlly; } }

	public QualeniaRandom Random { get { return rand; } }

	public QualeniaLog Logger { get { return mLogger; } }

    public string LevelStr { get; set; }
    /// <summary>
    /// Strips a leading "levels/" prefix, e.g. "levels/abc" becomes "abc"; any other value is
    /// returned unchanged.
    /// </summary>
    public string LevelStrShort
    {
        get
        {
            if (LevelStr.StartsWith("levels/"))
            {
                return LevelStr.Substring("levels/".Length);
            }
            return LevelStr;
        }
    }

    public List<GameCard> ExplorerRow
    {
        get { return explorerRow; }
    }

    public GameTracker Tracker { get; set; }

    /// <summary>
    /// Starts at 1; NextAbilityInstanceId post-increments, so the first two calls return 1 and then
    /// 2.
    /// </summary>
    int mNextAbilityInstanceId = 1;
    QualeniaLog mLogger = QualeniaLogger.GetLog("gamestate");

    

    public int NextAbilityInstanceId()
    {
        return mNextAbilityInstanceId++;
    }

    public int PeekNextAbilityInstanceId()
    {
        return mNextAbilityInstanceId;
    }

    /// <summary>
    /// After this, the next NextAbilityInstanceId call returns abid and PeekNextAbilityInstanceId
    /// reports it without consuming it.
    /// </summary>
    public void ResetNextAbilityInstanceId(int abid)
    {
        mNextAbilityInstanceId = abid;
    }

    public CampaignSetter Campaign
    {
        get { return mCampaignSetting; }
    }

    /// <summary>
    /// Any argument other than players[0], null included, yields players[0].
    /// </summary>
    public GamePlayer OppPlayer(GamePlayer pl)
    {
        return pl == players[0] ? players[1] : players[0];
    }

    public GamePlayer GetOppPlayer(GamePlayer pl)
    {
        return OppPlayer(pl);
    }

    /// <summary>
    /// Returns null when no seat carries that PlayerId.
    /// </summary>
    public GamePlayer GetPlayer(int playerId)
    {
        return players.FirstOrDefault(p => p.PlayerId == playerId);
    }

    public GamePlayer NextPlayer
    {
         get { return currentPlayer == players[0] ? players[1] : players[0];  } 
    }

    public bool IsPassAndPlay
    {
        get { return mGameMode == GameMode.PassAndPlay; }
    }

    public bool IsSinglePlayerGame
    {
        get { return mGameMode == GameMode.SinglePlayer; }
    }

    /// <summary>
    /// The &amp;&amp; keeps HumanPlayer, which throws outside single-player mode, from being
    /// reached in other modes.
    /// </summary>
    public bool IsSinglePlayerHuman
    {
        get
        {
            return mGameMode == GameMode.SinglePlayer && currentPlayer == HumanPlayer;
        }
    }

    public bool IsSinglePlayerAi
    {
        get
        {
            return mGameMode == GameMode.SinglePlayer && currentPlayer == AiPlayer;
        }
    }

    /// <summary>
    /// Picks the seat whose IsAi is false, preferring players[0]; if both seats are AI it returns
    /// players[1].
    /// </summary>
    public GamePlayer HumanPlayer
    {
        get
        {
            if(!IsSinglePlayerGame)
            {
                throw new InvalidOperationException();
            }
            return players[0].IsAi ? players[1] : players[0];
        }
    }

    /// <summary>
    /// Mirror of HumanPlayer: players[0] when it is AI, otherwise players[1].
    /// </summary>
    public GamePlayer AiPlayer
    {
        get
        {
            if(mGameMode != GameMode.SinglePlayer)
            {
                throw new InvalidOperationException();
            }
            return players[0].IsAi ? players[0] : players[1];
        }
    }

    public bool IsOnlineGame
    {
        get { return mGameMode == GameMode.MultiHost || mGameMode == GameMode.MultiClient; }
    }

    /// <summary>
    /// players[0] is checked first, so if both authorities have dropped to zero or below,
    /// players[1] is reported as winner.
    /// </summary>
    public GamePlayer Winner
    {
        get
        {
            if (players[0].authority <= 0)
            {
                return players[1];
            }
            if (players[1].authority <= 0)
            {
                return players[0];
            }
            return missionWinner;
        }
    }

    /// <summary>
    /// True as soon as either authority is at or below zero or a mission winner is set.
    /// </summary>
    public bool IsEnded
    {
        get { return Winner != null; }
    }

    /// <summary>
    /// Builds a new list on each call, in slot order from 0, leaving out empty slots.
    /// </summary>
    public List<GameCard> CenterRowCardList { 
		get { 
			var l = new List<GameCard>();
			for(int i=0;i<centerRow.Length;i++) {
				if(centerRow[i]!=null) {
					l.Add(centerRow[i]);
				}
			}
			return l;
		}
	}
	 
	public List<GameCard> GetCenterRowCardList
	{ 
		get { return CenterRowCardList; }
	}

	/// <summary>
	/// Covers the explorer row, the center row and both players' cards, but not the cards still in
	/// mainDeck.
	/// </summary>
	public IEnumerable<GameCard> AllCards
	{
		get
		{
			return explorerRow.Concat(CenterRowCardList).Concat(players[0].AllCards).Concat(players[1].AllCards);
		}
	}
	
	List<GameCard> mReplacedCards;

    /// <summary>
    /// Created on first access; ReplaceCard adds each card it swaps out, and FindNamedCard searches
    /// this list first.
    /// </summary>
    public List<GameCard> ReplacedCards
    {
        get
        {
            if (mReplacedCards == null)
            {
                mReplacedCards = new List<GameCard>();
            }
            return mReplacedCards;
        }
        private set { mReplacedCards = value; }
    }

    public void AllocateAbilityId(CardAbility ab)
    {
        ab.AbilityInstanceId = NextAbilityInstanceId();
    }

    

    /// <summary>
    /// Scans every key and returns the largest plus one, with ids never below 101. For example,
    /// keys {5, 130} give 131 and an empty map gives 101. Because each call is a full scan,
    /// CreateCards with qty n scans n times.
    /// </summary>
    int GetNextCardId()
    {
        var id = 100;
		foreach(var k in mCardMap.Keys) {
			if(k > id) {
				id = k;
			}
		}
		return id + 1;
    }

    /// <summary>
    /// A negative cardid asks for a generated id. An unknown card name throws before anything is
    /// created, and a caller-given id that is already mapped raises an exception.
    /// </summary>
    public GameCard CreateCard(GamePlayer owner, int cardid, List<GameCard> dest, string name, CardLoc loc)
    {
        if (cardid < 0)
        {
            cardid = GetNextCardId();
        }
        var def = CardDefs.Instance.GetDef(name);

        if(def==null) {
            throw new NullReferenceException("Unable to find def for "+name);
        }

        var c = new GameCard(this, cardid, owner, def);
        c.loc = loc;
        if(dest!=null) {
            dest.Add(c);
        }

		if(mCardMap.ContainsKey(cardid)) {
			throw new Exception("Game State is inconsistent: " + cardid + " is already defined");
		}
        mCardMap[cardid] = c;
        return c;
    }

    /// <summary>
    /// Every copy gets a generated id.
    /// </summary>
    public void CreateCards(GamePlayer owner, List<GameCard> dest, int qty, string name, CardLoc loc)
    {
        for (int i = 0; i < qty; i++)
        {
            CreateCard(owner, -1, dest, name, loc);
        }
    }

    /// <summary>
    /// Unlike CreateCard, this reports the new card to ActionTaker, with SetupMission as the reason
    /// for the mission location and CreateCard otherwise.
    /// </summary>
    public GameCard CreateCardIntoGame(string name, GamePlayer owner, List<GameCard> dest, CardLoc loc)
    {
        var gc = CreateCard(owner, -1, dest, name, loc);
        ActionTaker.CardsMoved(new List<GameCard> {gc}, loc == CardLoc.Missions ? CardMovedReason.SetupMission : CardMovedReason.CreateCard);
        return gc;
    }

    /// <summary>
    /// Swaps the new card into the same index of the owner's list for that location, so its place
    /// in hand or deck is kept. It throws if the card is not in that list. The new card gets a
    /// fresh id and play reset, and the old card stays in the map and is recorded in ReplacedCards.
    /// </summary>
    public GameCard ReplaceCard(GameCard c, GameCardDef replace)
    {
        var newcard = new GameCard(this, GetNextCardId(), c.owner, replace);
        newcard.loc = c.loc;
        var list = c.owner.GetCards(c.loc);
        var idx = list.IndexOf(c);
        if (idx < 0)
        {
            throw new InvalidOperationException(c.def.name + " not found in " + c.loc);
        }
        list[idx] = newcard;
        mCardMap[newcard.CardId] = newcard;
        newcard.ResetForPlay();
        ActionTaker.ReplaceCard(c, newcard);
        ReplacedCards.Add(c);
        return newcard;
    }

    public void DisplayMessage(string title, GameContext ctx)
    {
        ActionTaker.ShowMessage(title, ctx, GameMessageType.Normal);
    }


    public void DisplayMessage(string title, GameMessageType msgType = GameMessageType.Normal)
    {
        ActionTaker.ShowMessage(title, new GameContext(this), msgType);
    }

    /// <summary>
    /// Saves the target's current def in origDef, then gives it a clone of the copied card's def.
    /// When a card copies itself, no message is shown and the clone loses its beforePlayAbility.
    /// </summary>
    public void CopyCard_StealthNeedle(GameCard tgt, GameCard copy, GameContext ctx)
    {
        if (tgt != copy)
        {
            ActionTaker.ShowMessage("Copying " + copy.def.name, ctx, GameMessageType.Normal);
        }
        tgt.origDef = tgt.def;
        tgt.def = copy.def.Clone();
        if (tgt == copy)
        {
            tgt.def.beforePlayAbility = Option<CardAbility>.None;
        }
    }

    /// <summary>
    /// Flattens a SeqAbility recursively into separate effects with the same source. With start
    /// set, each part is inserted at index 0 in turn, so a sequence [A, B] ends up as B above A on
    /// top of the stack; without it the parts are appended in order.
    /// </summary>
    public void PushEffect(GamePlayer pl, AbilityEffect effect, bool start = false)
    {
        if (effect.Effect is SeqAbility)
        {
            var seq = effect.Effect as SeqAbility;
            foreach (var ab in seq.Abilities)
            {
                PushEffect(pl, new AbilityEffect(ab, effect.Source), start);
            }
            return;
        }
        if(start)
            pl.abilityEffects.Insert(0, effect);
        else
            pl.abilityEffects.Add(effect);
    }

	/// <summary>
	/// Wraps the card name in a rich-text white colour tag for log display.
	/// </summary>
	public string LogCardString(GameCardDef def)
	{
		return string.Format("<color=white>{0}</color>",def.name);
	}

    /// <summary>
    /// Resets play state before moving, so the card reaches the hand without its per-turn state.
    /// </summary>
    public void ReturnToHand(GameCard gc)
    {
        gc.ResetForPlay();
        MoveCard(gc, CardLoc.Hand, CardMovedReason.ReturnToHand);
    }

    /// <summary>
    /// The campaign setting may refuse the change or adjust v through its ref argument; nothing is
    /// written or reported when it refuses. The previous and new values go to ActionTaker before
    /// the end check.
    /// </summary>
    void SetPlayerVar(GamePlayer pl, PlayerVar pv, int v, bool informnet, GameContext ctx)
    {
        int prev, newval;
        if(!mCampaignSetting.IsChangeApplicable(pl, pv, ref v)) {
            return;
        }
        switch (pv)
        {
            case PlayerVar.Trade:
                prev = pl.trade;
                pl.trade = v;
                newval = v;
                break;
            case PlayerVar.Authority:
                prev = pl.authority;
                pl.authority = v;
                newval = pl.authority;
                break;
            case PlayerVar.Combat:
                prev = pl.combat;
                pl.combat = v;
                newval = pl.combat;
                break;
            case PlayerVar.DiscardAtStart:
                prev = pl.discardAtStart;
                pl.discardAtStart = v;
                newval = pl.discardAtStart;
                break;
            case PlayerVar.ReturnToDeck:
                prev = pl.returnToDeck;
                pl.returnToDeck = v;
                newval = pl.returnToDeck;
                break;
            default:
                throw new Exception("Invalid Var");
        }
        ActionTaker.PlayerVarChanged(pl, pv, newval, prev, ctx);
        // After the change, authority at or below zero ends the game for the opponent; e.g.
        // authority 5 set to -3 records LastHitDamage 8.
        if (pl.authority <= 0)
        {
            Tracker.LastHitDamage = prev - v;
            ActionTaker.EndGame(GetOppPlayer(pl), EndGameReason.AuthorityWin);
        }
    }

    public void EndGame(GamePlayer winner, EndGameReason reason)
    {
        ActionTaker.EndGame(winner, reason);
    }

    /// <summary>
    /// Looks the player up by seat index, so playerid must be 0 or 1.
    /// </summary>
    public void RcvSetPlayerVar(int playerid, PlayerVar pv, int v, GameContext ctx)
    {
        SetPlayerVar(players[playerid], pv, v, false, ctx);
    }

    void SetPlayerVar(GamePlayer pl, PlayerVar pv, int v, GameContext ctx)
    {
        SetPlayerVar(pl, pv, v, true, ctx);
    }

    public void SetTrade(GamePlayer pl, int v, GameContext ctx)
    {
        SetPlayerVar(pl, PlayerVar.Trade, v, ctx);
    }

    public void SetCombat(GamePlayer pl, int v, GameContext ctx)
    {
        SetPlayerVar(pl, PlayerVar.Combat, v, ctx);
    }

    public void SetAuthority(GamePlayer pl, int v, GameContext ctx)
    {
        SetPlayerVar(pl, PlayerVar.Authority, v, ctx);
    }

    /// <summary>
    /// Adds delta to the pending count; ProcessAfterAction later turns a positive value into a
    /// self-discard effect and zeroes it. ReturnToDeck below works the same way.
    /// </summary>
    public void DiscardAtStart(GamePlayer pl, int delta, GameContext ctx)
    {
        SetPlayerVar(pl, PlayerVar.DiscardAtStart, pl.discardAtStart + delta, ctx);
    }
    public void ReturnToDeck(GamePlayer pl, int delta, GameContext ctx)
    {
        SetPlayerVar(pl, PlayerVar.ReturnToDeck, pl.returnToDeck + delta, ctx);
    }

    /// <summary>
    /// Only the exact strings "true" and "false" are accepted; any other value throws, and a
    /// missing attribute gives def.
    /// </summary>
    bool GetBoolAttr(XmlNode node, string attr, bool def)
    {
        if (node.Attributes[attr] != null)
        {
            var sattr = node.Attributes[attr].Value;
            if (sattr == "true")
            {
                return true;
            }
            if (sattr == "false")
            {
                return false;
            }
            throw new Exception("Invalid bool " + sattr);
        }
        return def;
    }
    /// <summary>
    /// A null node or missing attribute both return def.
    /// </summary>
    string GetXmlAttr(XmlNode node, string attr, string def)
    {
        if (node == null)
        {
            return def;
        }
        if (node.Attributes[attr] != null)
        {
            return node.Attributes[attr].Value;
        }
        return def;
    }

    /// <summary>
    /// Starter card names are never in the trade deck, so they are skipped. Otherwise up to qty
    /// copies are removed one by one, stopping early if none are left; qty 3 with two copies
    /// present removes two.
    /// </summary>
    void RemoveFromTradeDeck(string card, int qty)
    {
        if (card == "Scout" || card == "Viper" || card == "Explorer")
        {
            return;
        }
        int i = 0;
        while (i < qty)
        {
            var found = false;
            for (int j = 0; j < mainDeck.Count; j++)
            {
                if (mainDeck[j].def.name == card)
                {
                    // remove one card
                    mainDeck.RemoveAt(j);
                    ++i;
                    found = true;
                    mLogger.Log("!!! Removed from trade deck " + card);
                    break;
                }
            }
            if (!found)
                break;
        }
    }

    /// <summary>
    /// Each card given to a player also takes one copy of that name out of mainDeck, which
    /// StartSinglePlayerLevel has already built by the time players are parsed.
    /// </summary>
    void ParseCards(IEnumerable<XmlElement> parentNode, GamePlayer pl, List<GameCard> dest, CardLoc loc)
    {
        foreach(var n in parentNode) {
            var qty = n.GetIntAttribute("qty");
            var name = n.GetRequiredAttribute("name");
            CreateCards(pl, dest, qty, name, loc);
            RemoveFromTradeDeck(name, qty);
        }
    }

    /// <summary>
    /// Builds one player from a level's player element: authority defaults to 50, and a missing
    /// deck element gives the 8 Scout + 2 Viper starter deck, shuffled. Missions found here have
    /// their first ability's Lua trigger initialised and set usingMissions.
    /// </summary>
    GamePlayer parseCampaignPlayer(XmlElement node)
    {
        var player = new GamePlayer();
        player.game = this;
        player.name = node.GetStringAttribute("name");
        player.avatar = null;
        player.stealth = node.GetBoolAttribute("stealth");
        player.showMissions = node.GetBoolAttribute("showMissions");
        player.disableMissionWin = node.GetBoolAttribute("disableMissionWin");
        player.altMissionReward = node.GetStringAttribute("altMissionReward", "default");
        player.authority = node.GetIntAttribute("authority", 50);

        var xmlDeck = node.GetChildElement("deck");
        if (xmlDeck != null)
        {
            ParseCards(xmlDeck.GetElements("card"), player, player.deck, CardLoc.Deck);
            if (xmlDeck.GetBoolAttribute("shuffle", true))
            {
                player.deck.Shuffle(rand);
            }
            else
            {
                // Draws take the last card in the list, so reversing makes the first card listed
                // in the XML the first one drawn.
                player.deck.Reverse();
            }
        }
        else
        {
            CreateCards(player, player.deck, 8, "Scout", CardLoc.Deck);
            CreateCards(player, player.deck, 2, "Viper", CardLoc.Deck);
            player.deck.Shuffle(rand);
        }

        var xmlBases = node.GetChildElement("bases");
        if (xmlBases != null)
        {
            ParseCards(xmlBases.GetElements("card"), player, player.mPermanents, CardLoc.Base);
        }

        var xmlMissions = node.GetChildElement("missions");
        if (xmlMissions != null) {
            usingMissions = true;
            ParseCards(xmlMissions.GetElements("card"), player, player.mMissions, CardLoc.Missions);
            foreach (var m in player.mMissions) {
                m.Abilities[0].luaTriggerInit(this, m.Abilities[0]);
            }
        }

        var xmlDiscard = node.GetChildElement("discard");
        if (xmlDiscard != null)
        {
            ParseCards(xmlDiscard.GetElements("card"), player, player.discard, CardLoc.Discard);
        }

        if (node.Attributes["ai"] != null)
        {
            var ai = node.Attributes["ai"].Value;
            player.aiType = ai;
        }
        // Overwrites the earlier null with the avatar attribute, or null when absent.
        player.avatar = GetXmlAttr(node, "avatar", null);
        return player;
    }

    /// <summary>
    /// Order matters here: the campaign setting and its card defs come first, then the trade deck,
    /// then players (whose listed cards are taken out of that deck), then the center row deal, and
    /// finally the Lua hooks and OnGameCreated.
    /// </summary>
    public void StartSinglePlayerLevel(string level, SinglePlayerNewGameInfo start, int seed, string chapter="")
    {
        StartLevel = level;
        StartChapter = chapter;
        var doc = new XmlDocument();
        doc.LoadXml(AppUtils.LoadTextResource(level, "xml"));
        Tracker.Turn = 1;
		LevelStr = level;
        rand = new QualeniaRandom(seed);
        mGameMode = GameMode.SinglePlayer;
        mCampaignSetting = null;
        var setting = GetXmlAttr(doc.SelectSingleNode("level"), "setting", null);
        if (setting != null)
        {
            mCampaignSetting = ObjectExtensions.CreateFromString<CampaignSetter>(setting);
        }
        else
        {
            mCampaignSetting = new CampaignSetter();
        }
        mCampaignSetting.SetupCardDefs();
        var tradeDeck = doc.SelectSingleNode("level/tradedeck");
        // A generated trade deck is used when there is no tradedeck element or it says
        // maindeck="true"; each expansion flag is opt-in with "false" as default.
        if (tradeDeck == null || GetXmlAttr(tradeDeck, "maindeck", "false").Equals("true"))
        {
            var expansions = new SelectedExpansions();
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "promos1", "false").Equals("true")) {
                expansions.GambitsShipsOnly = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "promos2", "false").Equals("true")) {
                expansions.CrisisBasesAndShips  = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "events", "false").Equals("true")) {
                expansions.CrisisEvents = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "fleets", "false").Equals("true")) {
                expansions.CrisisFleets = true;
            }
             if (tradeDeck != null && GetXmlAttr(tradeDeck, "heroes", "false").Equals("true")) {
                expansions.CrisisHeroes = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "colonywars", "false").Equals("true")) {
                expansions.ColonyWars = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "cosmic", "false").Equals("true")) {
                expansions.CosmicShipsOnly = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "unitedassault", "false").Equals("true")) {
                expansions.UnitedAssault = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "unitedcommand", "false").Equals("true")) {
                expansions.UnitedCommand = true;
            }
            if (tradeDeck != null && GetXmlAttr(tradeDeck, "unitedheroes", "false").Equals("true")) {
                expansions.UnitedHeroes = true;
            }

            // excludefactions is a comma-separated list, each entry trimmed and parsed as a
            // faction.
            var deckExFacts = new StarRealmsFaction[0];

            if (tradeDeck != null)
            {
                var exFacts = GetXmlAttr(tradeDeck, "excludefactions", string.Empty);
                if (!string.IsNullOrEmpty(exFacts))
                {
                    deckExFacts = exFacts.Split(',').Select(s => StarRealmsFaction.Parse(s.Trim())).ToArray();
                }
            }

            mCampaignSetting.CreateTradeDeck(this, mainDeck, expansions, deckExFacts);
        }
        else
        {
            // Otherwise the deck is exactly the listed cards, with no owner, shuffled unless
            // shuffle="false".
            foreach(XmlNode cn in tradeDeck.SelectNodes("card")) {
                var qty = int.Parse(cn.Attributes["qty"].Value);
                var name = cn.Attributes["name"].Value;
                CreateCards(null, mainDeck, qty, name, CardLoc.MainDeck);
            }
            if(GetXmlAttr(tradeDeck, "shuffle", "true")=="true") {
                mainDeck.Shuffle(rand);
            }
        }
        
        CreateCards(null, explorerRow, 2, "Explorer", CardLoc.ExplorerRow);
		var xmlLevel = doc.DocumentElement;

        // The first player element gets seat plIdx and seats alternate after that. "random" picks
        // seat 0 or 1 with equal chance, "player" and any other value give 0, and "ai" gives 1.
        var plIdx = 0;

        var startPlayer = xmlLevel.GetStringAttribute("startplayer");

        if ("random".Equals(startPlayer))
        {
            if(rand.Range(2) == 0)
            {
                plIdx = 1;
            }
        }
        else if ("player".Equals(startPlayer))
        {
            plIdx = 0;
        }
        else if ("ai".Equals(startPlayer))
        {
            plIdx = 1;
        }

        mLogger.Log("firstPlayer {0} idx {1}", startPlayer, plIdx);

		foreach(var pn in xmlLevel.GetElements("player")) {
            var pl = parseCampaignPlayer(pn);
            pl.PlayerId = plIdx;
            if (pn.Attributes["draw"] != null)
            {
                pl.StartGameDraw(pn.GetIntAttribute("draw"));
            }
            else
            {
                // Without a draw attribute, seat 0 draws 3 and seat 1 draws 5. Seat 0 always takes
                // the first turn, since currentPlayer is set to players[0] below.
                pl.StartGameDraw(plIdx == 0 ? 3 : 5);
            }
            players[plIdx] = pl;
            mLogger.Log("players[{0}] = {1}", plIdx, pl.name);
            plIdx = (plIdx == 1) ? 0 : 1;
		}
        
        // The initial row is dealt from the front of mainDeck and needs at least five cards there.
        for (int i = 0; i < centerRow.Length; i++)
        {
            centerRow[i] = mainDeck[0];
            mainDeck.RemoveAt(0);
            centerRow[i].loc = CardLoc.CenterRow;
        }
        currentPlayer = players[0];

        // One Lua script is shared by every hook, with game as a global. Card hooks overwrite the
        // card global before each run, and each hook re-executes its element's text through
        // DoString.
        var script = LuaScripting.CreateScript();
        script.Globals["game"] = this;
        GetElementText(doc, "luaStartGame").MatchAction(s => {
            mCampaignSetting.StartGameAction = (gs) => {
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaStartTurn").MatchAction(s => {
            mCampaignSetting.StartTurnAction = (gs) => {
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaCardStartTurn").MatchAction(s => {
            mCampaignSetting.StartTurnCardAction = (gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaEndTurn").MatchAction(s => {
            mCampaignSetting.EndTurnAction = (gs) => {
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaPlayCard").MatchAction(s => {
            mCampaignSetting.PostPlayCardAction = (gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaScrapCard").MatchAction(s => {
            mCampaignSetting.PostScrapCardAction = (gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaDestroyBase").MatchAction(s => {
            mCampaignSetting.PostDestroyBaseAction = (gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaSelfScrapCard").MatchAction(s => {
            mCampaignSetting.PostSelfScrapCardAction = (gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaScrapCardOverride").MatchAction(s => {
            mCampaignSetting.ScrapCardOverrideAction = (gs,gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaPostAcquire").MatchAction(s => {
            mCampaignSetting.PostAcquireCardAction = (gc) => {
                script.Globals["card"] = gc;
                script.DoString(s);
            };
        });
        GetElementText(doc, "luaIsAcquireToTopDeck").MatchAction(s => {
            mCampaignSetting.IsAcquireToTopDeck = (gc) => {
                script.Globals["card"] = gc;
                return script.DoString(s).Boolean;
            };
        });
        GetElementText(doc, "luaIsAcquireToHand").MatchAction(s => {
            mCampaignSetting.IsAcquireToHand = (gc) => {
                script.Globals["card"] = gc;
                var ret = script.DoString(s).Boolean;
                // A scripted acquire-to-hand marks the turn's allowance as used unless the card
                // also qualifies through its own ally rule.
                if (ret && !IsAcquireToHandAlly(gc)) {
                    mCampaignSetting.AcquireToHandUsedThisTurn = true;
                }
                return ret;
            };
        });
        GetElementText(doc, "luaIsPreventAllyAbility").MatchAction(s => {
            mCampaignSetting.IsPreventAllyAbility = (f) => {
                script.Globals["faction"] = f;
                return script.DoString(s).Boolean;
            };
        });
        GetElementText(doc, "luaIsPlayerAttackable").MatchAction(s => {
            mCampaignSetting.IsPlayerAttackable = () => {
                return script.DoString(s).Boolean;
            };
        });
        GetElementText(doc, "luaBaseIsOutpost").MatchAction(s => {
            mCampaignSetting.BaseIsOutpost = gc => {
                script.Globals["card"] = gc;
                return script.DoString(s).Boolean;
            };
        });
        GetElementText(doc, "luaAcquireDiscount").MatchAction(s => {
            mCampaignSetting.AcquireDiscount = gc => {
                script.Globals["card"] = gc;
                // The Lua number is cast to int, so a fractional discount is truncated toward
                // zero.
                return (int)script.DoString(s).CastToNumber().Value;
            };
        });
        // Called last, once the players, rows and hooks are all in place.
        mCampaignSetting.OnGameCreated(this);
    }

    /// <summary>
    /// Looks only at direct children of the root element; None when the element is absent.
    /// </summary>
    static Option<string> GetElementText(XmlDocument doc, string elementName) {
        var xmlEl = doc.DocumentElement.GetChildElement(elementName);
        if (xmlEl == null) {
            return Option<string>.None;
        }
        return Option.Some(xmlEl.InnerText);
    }

    /// <summary>
    /// Builds a shuffled pool from the gambit expansions in use and deals GambitsDealtToEachPlayer
    /// per seat. Deals alternate between those expansions by j % count, so with both in use each
    /// player gets one of each. First() throws when the needed expansion has no card left in the
    /// pool.
    /// </summary>
    void StartGambits(SelectedExpansions exp)
    {
        var possibleExpansions = new List<StarRealmsExpansion>();
        possibleExpansions.Add(StarRealmsExpansion.GambitCardsOnly);
        possibleExpansions.Add(StarRealmsExpansion.CosmicGambitsOnly);
        var gambitExpansionsUsed = possibleExpansions.Where(e=>exp.HasExpansion(e)).ToList();
        if (gambitExpansionsUsed.Count == 0)
        {
            return;
        }

        var cards = new List<GameCardDef>();
        foreach (var e in gambitExpansionsUsed)
        {
            cards.AddRange(CardDefs.Instance.cardDefs.Values.Where(d => d.expansion == e && !d.excludeWhileDealing));
        }
        cards.Shuffle(rand);
        mLogger.Log("Dealing " + cards.Count + " gambits");
        for(int i=0;i<players.Count();i++) {
            var gm = new List<GameCardDef>();
            for(int j=0;j<GambitsDealtToEachPlayer;j++) {
                var g = cards.Where(d=>d.expansion == gambitExpansionsUsed[j % gambitExpansionsUsed.Count]).First();
                cards.Remove(g);
                gm.Add(g);
            }
            DealGambitsToPlayer(gm, players[i], GambitsDealtToEachPlayer);
        }
    }

    /// <summary>
    /// Consumes qty defs from the front of g and places each as a base in the player's permanents.
    /// </summary>
    void DealGambitsToPlayer(List<GameCardDef> g, GamePlayer pl, int qty)
    {
        for (int i = 0; i < qty; i++)
        {
            CreateCards(pl, pl.mPermanents, 1, g[0].name, CardLoc.Base);
            g.RemoveAt(0);
        }
    }

    /// <summary>
    /// Deals missions from the pool of selected mission expansions. A player who already holds
    /// MissionsDealtToEachPlayer missions from the level is skipped, and only the number actually
    /// picked (gm.Count) is dealt.
    /// </summary>
    public void StartMissions(SelectedExpansions exp) {
        var possibleExpansions = new List<StarRealmsExpansion>();
        possibleExpansions.Add(StarRealmsExpansion.UnitedMissions);
        var missionExpansionsUsed = possibleExpansions.Where(e=>exp.HasExpansion(e)).ToList();
        usingMissions = usingMissions || missionExpansionsUsed.Count > 0;
        if (missionExpansionsUsed.Count == 0)
        {
            return;
        }

        var cards = new List<GameCardDef>();
        foreach (var e in missionExpansionsUsed)
        {
            cards.AddRange(CardDefs.Instance.cardDefs.Values.Where(d => d.expansion == e && !d.excludeWhileDealing));
        }
        cards.Shuffle(rand);
        mLogger.Log("Dealing " + cards.Count + " missions");
        for(int i=0;i<players.Count();i++) {
            var gm = new List<GameCardDef>();
            for(int j=0;j<MissionsDealtToEachPlayer;j++) {
                // A player who already holds a full set gets no new missions.
                if(players[i].mMissions.Count == MissionsDealtToEachPlayer) {
                    break;
                }
                var mn = cards.Where(d=>d.expansion == missionExpansionsUsed[j % missionExpansionsUsed.Count]).First();
                cards.Remove(mn);
                gm.Add(mn);
            }
            DealMissionsToPlayer(gm, players[i], gm.Count);
        }
    }

    /// <summary>
    /// Each new mission has the Lua trigger of its first ability initialised as it is created.
    /// </summary>
    void DealMissionsToPlayer(List<GameCardDef> m, GamePlayer pl, int qty) {
        for (int i = 0; i < qty; i++)
        {
            var mc = CreateCard(pl, -1, pl.mMissions, m[0].name, CardLoc.Missions);
            mc.Abilities[0].luaTriggerInit(this, mc.Abilities[0]);

            m.RemoveAt(0);
        }
    }


    /// <summary>
    /// The trade deck and explorers come first, then the players, then the center row, which needs
    /// at least five cards in mainDeck. Gambits and missions come last because they are dealt into
    /// players' lists. LevelStr records "VsAi-" plus the AI type for any AI seat.
    /// </summary>
    public void StartGame(GameMode mode, InitGamePlayerInfo[] initplayers, SelectedExpansions exp, int seed)
    {
        Tracker.Turn = 1;
        mGameMode = mode;
        rand = new QualeniaRandom(seed);
        mCampaignSetting = new CampaignSetter();
        mCampaignSetting.SetupCardDefs();
		mCampaignSetting.CreateTradeDeck(this, mainDeck, exp);

        CreateCards(null, explorerRow, 2, "Explorer", CardLoc.ExplorerRow);
		StartExpansions = new SelectedExpansions(exp.ToString().Split(';'));
        for(var i=0;i<2;i++) {
            players[i] = new GamePlayer();
            players[i].PlayerId = i;
            players[i].game = this;
            players[i].name = initplayers[i].Name;
            players[i].avatar = initplayers[i].Avatar;
            if (initplayers[i].aiType != null)
            {
                players[i].aiType = initplayers[i].aiType;
                LevelStr = "VsAi-" + initplayers[i].aiType;
            }
        }
        // Seat 0 gets 3 and seat 1 gets 5, the same counts the level path uses as its default
        // draws.
        players[0].StartGame(3);
        players[1].StartGame(5);
        for (int i = 0; i < centerRow.Length; i++)
        {
            centerRow[i] = mainDeck[0];
            mainDeck.RemoveAt(0);
            centerRow[i].loc = CardLoc.CenterRow;
        }
        currentPlayer = players[0];
        StartGambits(exp);
		StartMissions(exp);
    }

    /// <summary>
    /// Crisis events are cleared from the center row first. Then the start-game, start-turn and
    /// per-base start-turn hooks run for the current player, and ProcessAfterAction settles
    /// whatever they queued.
    /// </summary>
    public void StartGameEvents()
    {
        ReplaceCrisisEventCards();
        mCampaignSetting.StartGameAction(this);
        mCampaignSetting.StartTurnAction(this);
        foreach (var c in currentPlayer.mPermanents)
        {
            mCampaignSetting.StartTurnCardAction(c);
        }
        ProcessAfterAction();
    }

    /// <summary>
    /// Repeats full passes until one finds no event card, because refilling after an event can deal
    /// another event into the row.
    /// </summary>
    public void ReplaceCrisisEventCards()
    {
        while (true) {
            bool modified = false;
			for (int i = 0; i < centerRow.Length; i++) {
				var c = centerRow[i];
				if (c == null) {
					continue;
				}
				if (c.def.cardType == CardType.SrEvent) {
					HandleCrisisEvent(c);
					FillCenterRow();
					modified = true;
				}
			}
			if (!modified) {
				break;
			}
		}
    }

    /// <summary>
    /// Scraps slot 0, shifts the other slots down by one, empties the last slot and refills a
    /// single slot. It returns the refilled card, or null when mainDeck is empty.
    /// </summary>
    public GameCard RotateCenterRow(GamePlayer drawPlayer)
    {
		var movedCards = new List<GameCard>();

        if (centerRow[0] != null) {
            MoveCard(centerRow[0], CardLoc.Null, CardMovedReason.Scrap);
        }
        for (int i = 1; i < centerRow.Length; i++)
        {
			if (centerRow[i] != null) {
				movedCards.Add(centerRow[i]);
			}
			centerRow[i - 1] = centerRow[i];
		}
        centerRow[centerRow.Length-1] = null;

        ActionTaker.CardsMoved(movedCards, CardMovedReason.RotateCenterRow);
        var filledCard = RefillCenterRow();
		if (filledCard != null) {
			NotifyCardMoved(filledCard, CardMovedReason.FillCenterRow, CardLoc.MainDeck, -1, null);
		}
        return filledCard;
    }

    /// <summary>
    /// Appends the card to its owner's list for its current loc; owner must be set for player
    /// locations. Null goes into no list, Missions is added only once, and any other location, such
    /// as the rows or mainDeck, throws.
    /// </summary>
    void addCardToListInternal(GameCard gc)
    {
        switch (gc.loc)
        {
            case CardLoc.Discard:
                gc.owner.discard.Add(gc);
                break;
            case CardLoc.Base:
                gc.owner.mPermanents.Add(gc);
                break;
            case CardLoc.Deck:
                gc.owner.deck.Add(gc);
                break;
            case CardLoc.Hand:
                gc.owner.hand.Add(gc);
                break;
            case CardLoc.Played:
                gc.owner.played.Add(gc);
                break;
            case CardLoc.Missions:
                if(!gc.owner.mMissions.Contains(gc)) {
                    gc.owner.mMissions.Add(gc);
                }
                break;
            case CardLoc.Null:
                break;
            default:
                throw new InvalidOperationException("Invalid loc " + gc.loc.ToString());
        }
    }

    /// <summary>
    /// Reports the whole batch in one CardsMoved call, and resets each card after it has been added
    /// to its new list.
    /// </summary>
    void MoveCards(IEnumerable<GameCard> cards, CardLoc newLoc, CardMovedReason reason, bool resetCard=false)
    {
        foreach (var gc in cards) {
            gc.NullLoc();
            gc.loc = newLoc;
            addCardToListInternal(gc);
            if(resetCard)
                gc.ResetForPlay();
        }
        ActionTaker.CardsMoved(cards, reason);
    }

    /// <summary>
    /// NullLoc runs while the card still has its old location and owner; the new location, owner
    /// and optional reset all come before the card is added and reported.
    /// </summary>
    public void MoveCard(GameCard gc, CardLoc newLoc, CardMovedReason reason, GamePlayer newOwner = null, bool resetCard=false)
    {
        gc.NullLoc();
        gc.loc = newLoc;
        if (newOwner != null) {
            gc.owner = newOwner;
        }
        if (resetCard) {
            gc.ResetForPlay();
        }
        addCardToListInternal(gc);
        NotifyCardMoved(gc, reason);
    }


    /// <summary>
    /// The previous location is captured before MoveCard overwrites loc, so the campaign hook
    /// learns where the card came from; the card is reset on the way to discard.
    /// </summary>
    public void DiscardCard(GameCard gc, CardMovedReason reason=CardMovedReason.Discard)
    {
        var prevLoc = gc.loc;
        MoveCard(gc, CardLoc.Discard, reason, null, true);
        Campaign.OnCardDiscarded(this, gc, prevLoc);
    }

    /// <summary>
    /// The Where filter scraps scrapOnDiscard cards as ToList enumerates it, before the batch move.
    /// Redraws happen one by one through DrawCard, so cards just discarded can be reshuffled into
    /// the deck if it runs out.
    /// </summary>
    public void DiscardPlayerCards(GamePlayer player, int redraw, CardMovedReason reason)
    {
        var pl = players[player.PlayerId];
        var cards = new List<GameCard>();
        cards.AddRange(pl.hand);
        cards.AddRange(pl.played);
        cards = cards.Where(gc =>
                {
                    if (gc.scrapOnDiscard)
                    {
                        ScrapCard(gc);
                        return false;
                    }
                    return true;
                })
            .ToList();
        MoveCards(cards, CardLoc.Discard, reason, true);
        for(int i=0;i<redraw;i++) {
            DrawCard(pl);
        }
    }

    /// <summary>
    /// Does nothing with an empty discard; otherwise every discard card joins the deck and the
    /// whole deck, including cards already in it, is shuffled.
    /// </summary>
    void ShuffleDiscard(GamePlayer pl)
    {
        if (pl.discard.Count == 0)
        {
            return;
        }
        var movedCards = new List<GameCard>(pl.discard);
        foreach (var gc in pl.discard)
        {
            pl.deck.Add(gc);
            gc.loc = CardLoc.Deck;
        }
        pl.discard.Clear();
        pl.deck.Shuffle(rand);
        ActionTaker.CardsMoved(movedCards, CardMovedReason.Shuffle);
    }

    /// <summary>
    /// The top of the deck is the end of the list. Drawing stops early if the deck empties, and one
    /// CardsMoved call reports the batch, even when it is empty.
    /// </summary>
    void DrawCardsInternal(GamePlayer pl, int count)
    {
		var movedCards = new List<GameCard>();
        for (int i = 0; i < count; i++)
        {
            if (pl.deck.Count == 0)
            {
                break;
            }
            var top = pl.deck.Count - 1;
            var gc = pl.deck[top];
            pl.deck.RemoveAt(top);
            gc.loc = CardLoc.Hand;
            pl.hand.Add(gc);
			movedCards.Add(gc);
        }
        ActionTaker.CardsMoved(movedCards, CardMovedReason.Draw);
    }

    /// <summary>
    /// When the deck is short, it draws what is there, reshuffles the discard and draws the rest.
    /// E.g. deck 2, discard 6, count 5 draws 2, shuffles, then draws 3.
    /// </summary>
    public void DrawCards(GamePlayer pl, int count)
    {
        if (count <= 0)
        {
            return;
        }
        if (pl.deck.Count >= count)
        {
            DrawCardsInternal(pl, count);
        }
        else
        {
            var drawSz = pl.deck.Count;
            DrawCardsInternal(pl, drawSz);
            ShuffleDiscard(pl);
            if(pl.deck.Count > 0)
            {
                DrawCardsInternal(pl, count - drawSz);
            }
        }
    }

    /// <summary>
    /// Reshuffles the discard only when the deck is empty, and does nothing if both are empty.
    /// </summary>
    public void DrawCard(GamePlayer pl)
    {
        if (pl.deck.Count <= 0)
        {
            ShuffleDiscard(pl);
        }
        if (pl.deck.Count <= 0)
        {
            return;
        }
        var top = pl.deck.Count - 1;
        var gc = pl.deck[top];
        pl.deck.RemoveAt(top);
        gc.loc = CardLoc.Hand;
        pl.hand.Add(gc);
        NotifyCardMoved(gc, CardMovedReason.Draw, CardLoc.Deck, 0, null);
    }

    /// <summary>
    /// Pending effects are auto-resolved first so nothing carries into the next turn. Per-turn
    /// counters are folded into their maxima before being reset. The campaign's EndTurn may end the
    /// game, in which case the turn is not passed.
    /// </summary>
    public void EndTurn()
    {
        AutoResolveEffects();
        mCampaignSetting.EndTurnAction(this);

        if (Tracker.AddDrawnCardsThisTurn > Tracker.AdditionalDrawnCards)
        {
            Tracker.AdditionalDrawnCards = Tracker.AddDrawnCardsThisTurn;
        }
        if (Tracker.BasesDestroyedInThisTurn > Tracker.MaxBasesDestroyedInOneTurn)
        {
            Tracker.MaxBasesDestroyedInOneTurn = Tracker.BasesDestroyedInThisTurn;
        }

        if (Tracker.BaseFactionsPlayedThisTurn.Count > Tracker.MaxBaseFactionsPlayedInOneTurn)
        {
            Tracker.MaxBaseFactionsPlayedInOneTurn = Tracker.BaseFactionsPlayedThisTurn.Count;
        }
        if (Tracker.BaseFactionsInPlayThisTurn.Count > Tracker.MaxBaseFactionsInPlayInOneTurn)
        {
            Tracker.MaxBaseFactionsInPlayInOneTurn = Tracker.BaseFactionsInPlayThisTurn.Count;
        }
        if (Tracker.OppDiscardsInThisTurn > Tracker.MaxOppDiscardsInOneTurn)
        {
            Tracker.MaxOppDiscardsInOneTurn = Tracker.OppDiscardsInThisTurn;
        }
        if (Tracker.AllyAbilitiesInThisTurn > Tracker.MaxAllyAbilitiesInOneTurn)
        {
            Tracker.MaxAllyAbilitiesInOneTurn = Tracker.AllyAbilitiesInThisTurn;
        }
        if (Tracker.AuthorityGainedInThisTurn > Tracker.MaxAuthorityGainedInOneTurn)
        {
            Tracker.MaxAuthorityGainedInOneTurn = Tracker.AuthorityGainedInThisTurn;
        }

        Tracker.AddDrawnCardsThisTurn = 0;
        Tracker.CombatDealtInThisTurn = 0;
        Tracker.CombatGainedInThisTurn = 0;
        Tracker.TradeGainedInThisTurn = 0;
        Tracker.AuthorityGainedInThisTurn = 0;
        Tracker.BasesPlayedInThisTurn = 0;
        Tracker.BasesDestroyedInThisTurn = 0;
        Tracker.CardsAcquiredInThisTurn = new Dictionary<GameTracker.CardTypeFaction, int>();
        Tracker.FactionsAcquiredThisTurn = new HashSet<StarRealmsFaction>();
        Tracker.BaseFactionsPlayedThisTurn.Clear();
        Tracker.BaseFactionsInPlayThisTurn.Clear();
        Tracker.OppDiscardsInThisTurn = 0;
        Tracker.AllyAbilitiesInThisTurn = 0;
        PendingScrapHandDiscard = 0;
        Tracker.TypeAndFactionPlayedInThisTurn = new Dictionary<GameTracker.CardTypeFaction, int>();

        mCampaignSetting.EndTurn(this);

        if (IsEnded)
        {
            return;
        }

        foreach (var c in currentPlayer.played) {
            c.EndTurn();
        }
        foreach (var c in currentPlayer.Permanents) {
            c.EndTurn();
        }
        
        
        factionsPlayedThisTurnCount.Clear();
        acquireEffects.Clear();
        acquireCostEffects.Clear();
        GlobalAlly.Clear();
        Tracker.Turn++;
        // Trade and combat of the player whose turn ends are zeroed before the turn is passed.
        currentPlayer.trade = 0;
        currentPlayer.combat = 0;
        missionActivatedThisTurn = false;

        foreach (var t in EndTurnActions)
        {
            t();
        }

        foreach (var pl in players) {
            foreach (var m in pl.mMissions) {
                m.EndTurn();
            }
        }

        currentPlayer = NextPlayer;
        ActionTaker.PlayerTurnChanged(currentPlayer);

        mCampaignSetting.StartTurn(this);

        // Bases already in play at the start of the human's turn count toward that turn's base
        // factions in play.
        if (IsSinglePlayerHuman)
        {
            foreach (var bs in currentPlayer.Permanents.Where(c => c.def.IsBase))
            {
                foreach(var f in bs.def.factions)
                {
                    Tracker.BaseFactionsInPlayThisTurn.Add(f);
                }
            }
        }

        ProcessAfterAction();
    }

    /// <summary>
    /// Authority is set through SetAuthority, so the end of the game comes from the authority check
    /// in SetPlayerVar.
    /// </summary>
    public void Concede(GamePlayer pl)
    {
        ActionTaker.ShowMessage(pl.name + " concedes!", null, GameMessageType.Normal);
        SetAuthority(pl, 0, null);
    }

    public void AddGlobalAlly(StarRealmsFaction fact)
    {
        ActionTaker.ShowMessage("All " + fact + " ally triggers", new GameContext(this), GameMessageType.Normal);
        GlobalAlly.Add(fact);
    }

    /// <summary>
    /// Asks AttackCardLogic about NextPlayer with the current player's combat and returns only the
    /// flag saying whether that player can be hit directly.
    /// </summary>
    public bool IsPlayerAttackable(GamePlayer pl)
    {
        bool playerAttackable;
        AttackCardLogic.GetAttackables(this, NextPlayer, currentPlayer.combat, out playerAttackable);
        return playerAttackable;
    }

    public List<GameCard> GetAttackableCards(GamePlayer pl, int combat)
    {
        bool playerAttackable;
        var attackables = AttackCardLogic.GetAttackables(this, pl, combat, out playerAttackable);
        return attackables.ToList();
    }

    /// <summary>
    /// A null gc means attacking the opponent directly; either target must be allowed by
    /// AttackCardLogic or the call throws.
    /// </summary>
    public void AttackCard(GameCard gc)
    {
        bool playerAttackable;
        var attackables = AttackCardLogic.GetAttackables(this, NextPlayer, currentPlayer.combat, out playerAttackable);

        if ((gc == null && !playerAttackable) || (gc != null && !attackables.Contains(gc)))
        {
            throw new InvalidOperationException("Invalid attack target");
        }
        // The defender's PreOpponentAttack auto abilities run before damage. Combat is clamped at
        // zero and then zeroed, and the campaign may cancel the damage; e.g. combat 7 against
        // authority 20 leaves 13.
        if (gc == null)
        {
            foreach(var c in NextPlayer.Permanents)
            {
                ProcessAutoAbilities(c, c.Abilities.Where(h => h.trigger == CardAbilityTrigger.PreOpponentAttack));
            }

            var damage = currentPlayer.combat;
            damage = Math.Max(damage, 0);
            SetCombat(currentPlayer, 0, null);
            if (mCampaignSetting.IsCombatApplicable(this, damage)) {
                Tracker.CombatDealtInThisTurn += damage;
                if (Tracker.CombatDealtInThisTurn > Tracker.MaxCombatDealtInOneTurn)
                {
                    Tracker.MaxCombatDealtInOneTurn = Tracker.CombatDealtInThisTurn;
                }
                SetAuthority(NextPlayer, NextPlayer.authority - damage, null);
            }
        }
        else
        {
            // Destroying a base costs its health in combat, e.g. 7 combat against health 5 leaves
            // 2. The card goes to its owner's discard, and is then scrapped if it is flagged to
            // scrap.
            SetCombat(currentPlayer, currentPlayer.combat - gc.def.health, null);
            DiscardCard(gc, CardMovedReason.Destroy);
            if (gc.def.IsBase)
            {
                Tracker.BasesDestroyedInThisTurn++;
                {
                    mCampaignSetting.PostDestroyBaseAction(gc);
                }
            }
            if (gc.def.scrapOnDestroy || gc.scrapOnDiscard) {
                ScrapCard(gc);
            }
        }
    }

    public void AddAcquireEffect(AcquireEffect effect)
    {
        acquireEffects.Add(effect);
    }

    public void AddAcquireCostEffect(Func<GameCard,int,int> effect)
    {
        acquireCostEffects.Add(effect);
    }

    /// <summary>
    /// Fills only the first empty slot, taking the last card of mainDeck, and returns it. It
    /// returns null when the row is full or the deck is empty, so callers loop until null.
    /// </summary>
    GameCard RefillCenterRow()
    {
        for (int i = 0; i < centerRow.Length; i++)
        {
            // found empty slot, fill it
            if (centerRow[i] == null)
            {
                if(mainDeck.Count == 0) {
                    centerRow[i] = null;
                    return null;
                }
                centerRow[i] = mainDeck[mainDeck.Count - 1];
                mainDeck.RemoveAt(mainDeck.Count - 1);
                centerRow[i].loc = CardLoc.CenterRow;
                return centerRow[i];
            }
        }
        return null;

    }

    /// <summary>
    /// Deck cards are appended at the list end, which is where draws take from, so this card is
    /// drawn next.
    /// </summary>
    public void ToTopDeck(GameCard gc)
    {
        if (gc.owner == null)
            throw new InvalidOperationException();
        MoveCard(gc, CardLoc.Deck, CardMovedReason.ReturnToTopDeck);
    }
    /// <summary>
    /// Returns 0 for a faction not played this turn.
    /// </summary>
    public int GetPlayedFactionCountThisTurn(StarRealmsFaction f)
    {
        int count;
        var ret = factionsPlayedThisTurnCount.TryGetValue(f, out count) ? count : 0;
        mLogger.Log("GetPlayedFactionCountThisTurn() {0}={1}", f, ret);
        return ret;
    }

    public void IncrementPlayedFactionCountThisTurn(StarRealmsFaction f)
    {
        int val;
        if (factionsPlayedThisTurnCount.TryGetValue(f, out val))
        {
            factionsPlayedThisTurnCount[f] = val + 1;
            mLogger.Log("PlayedCount {0} = {1}", f, val+1);
        }
        else
        {
            factionsPlayedThisTurnCount.Add(f, 1);
            mLogger.Log("PlayedCount {0} = {1}", f, 1);
        }
    }

    /// <summary>
    /// Only the first faction listed in acquireToHandAlly is checked; it applies when a card of
    /// that faction has been played this turn.
    /// </summary>
    public bool IsAcquireToHandAlly(GameCard gc)
    {
        if (gc.def.acquireToHandAlly.Length == 0)
        {
            return false;
        }
        var faction = gc.def.acquireToHandAlly.First();
        mLogger.Log("IsAcquireToHandAlly faction={0}", faction.ToString());
        return GetPlayedFactionCountThisTurn(faction) > 0;
    }

    /// <summary>
    /// No match returns false with outApplicables null. One match, or several equal ones, is
    /// consumed from acquireEffects and sets dest. Differing matches return false and hand the list
    /// back so the caller can offer a choice.
    /// </summary>
    bool AutoResolveAcquireEffect(GameCard gc, ref CardLoc dest, out List<AcquireEffect> outApplicables)
    {
        outApplicables = null;
        var applicables = acquireEffects.Where(ae => AcquireEffectLogic.IsApplicable(ae.Filter, gc)).ToList();
        if (applicables.Count == 0)
        {
            return false;
        }
        if (applicables.Count == 1)
        {
            mLogger.Log("only one applicable");
            var applicable = applicables.First();
            acquireEffects.Remove(applicable);
            dest = applicable.Destination;
            return true;
        }
        if (applicables.Count > 1 && applicables.All(a => a.Equals(applicables.First())))
        {
            mLogger.Log("all applicables are the same");
            var applicable = applicables.First();
            acquireEffects.Remove(applicable);
            dest = applicable.Destination;
            return true;
        }
        mLogger.Log("Unable to auto resolve applicables");
        outApplicables = applicables;
        return false;
    }

    public void AcquireCard(GameCard gc)
    {
        // Uses the computed cost and the normal location checks.
        AcquireCard(gc, null, null);
    }

    /// <summary>
    /// Trade is checked and deducted before the destination is picked. Destination precedence:
    /// campaign or script acquire-to-hand, then top-deck (unless a hand acquire effect applies),
    /// then hero to base, then forced destination, then the ally rule, then acquire effects, with
    /// Discard as default.
    /// </summary>
    public void AcquireCard(GameCard gc, int? tradeCost=null, CardLoc? forceDestination = null, bool bypassChecks = false)
    {
        mLogger.Log("Acquiring " + gc.def.name + "(" + gc.CardId + ")");
        var cost = tradeCost.HasValue ? tradeCost.Value : GetAcquireCost(gc);
        if (cost > currentPlayer.trade)
        {
            throw new InvalidOperationException("Insufficient trade");
        }
        if (!bypassChecks && gc.loc != CardLoc.CenterRow && gc.loc != CardLoc.ExplorerRow)
        {
            throw new InvalidOperationException();
        }
        if (gc.owner != null)
        {
            throw new InvalidOperationException();
        }

        if (cost > 0)
        {
            SetTrade(currentPlayer, currentPlayer.trade - cost, null);
        }

        var dest = CardLoc.Discard;

        if (mCampaignSetting.AcquireToHand(this, gc) || mCampaignSetting.IsAcquireToHand(gc))
        {
            dest = CardLoc.Hand;
        }
        else if(mCampaignSetting.IsAcquireToTopDeck(gc) && acquireEffects.Where(ae=>ae.Destination == CardLoc.Hand && AcquireEffectLogic.IsApplicable(ae.Filter, gc)).Count()==0)
        {
            dest = (IsAcquireToHandAlly(gc) || (forceDestination.HasValue && forceDestination.Value == CardLoc.Hand)) ? CardLoc.Hand : CardLoc.Deck;
        }
        else if (gc.def.cardType == CardType.Hero)
        {
            dest = CardLoc.Base;
        }
        else if (forceDestination.HasValue)
        {
            dest = forceDestination.Value;
        }
        else if (IsAcquireToHandAlly(gc))
        {
           dest = CardLoc.Hand;
        }
        else
        {
            List<AcquireEffect> applicables;
            if (!AutoResolveAcquireEffect(gc, ref dest, out applicables))
            {
                // With differing effects the card still goes to Discard now, and a choice whose
                // options move it to an effect's destination is put on top of the effect stack.
                if (applicables != null)
                {
                    var opts = applicables.Select(a => new ChoiceItem(AcquireEffectLogic.GetDescription(a), new MoveCardAbility(gc, a.Destination, a)));
                    var ch = new ChoiceAbility(opts.ToArray());
                    ch.AbilityInstanceId = NextAbilityInstanceId();

                    PushEffect(currentPlayer, new AbilityEffect(ch, null), true);
                }
            }
        }
        var reason = dest.GetAcquireReasonFromDest();
        mLogger.Log("AcquireCard() dest=" + dest + " reason=" + reason);
        MoveCard(gc, dest, reason, currentPlayer);
        Tracker.TrackAcquireCard(gc);
        foreach (var f in gc.def.factions)
        {
            Tracker.FactionsAcquiredThisTurn.Add(f);
        }
        if (gc.def.cardType == CardType.Hero)
        {
            HandleHeroPurchased(gc);
        }
        // A card that lands in Base has its play processed immediately, as if played.
        if (dest == CardLoc.Base)
        {
            ProcessPlayCard(gc, CardAbilityInputMap.Empty);
        }
        FillCenterRow();
        Tracker.TrackPurchasedCard(gc);
        Campaign.OnPostCardAcquired(this, gc);
        ProcessAfterAction();
    }

    /// <summary>
    /// Starts from the campaign cost and chains every cost effect; e.g. base 5 with an effect
    /// subtracting 2 gives 3, which the next effect then receives.
    /// </summary>
    public int GetAcquireCost(GameCard gc)
    {
        var cost = mCampaignSetting.GetAcquireCost(gc);
        foreach (var e in acquireCostEffects)
        {
           cost = e(gc, cost);
        }
        return cost;
    }

    /// <summary>
    /// Shared static arrays returned by GetCardActions, so callers must not modify them.
    /// </summary>
    private static GameCardAction[] EMPTY_ACTION = new GameCardAction[0];
    private static GameCardAction[] ACQUIRE_ACTION = new[] { new GameCardAction{actionType=GameCardActionType.Acquire, Description = "Acquire"}};

    /// <summary>
    /// Checks run in order: row cards are acquirable if affordable, opponent cards attackable if
    /// AttackCardLogic allows, hand cards playable, and in-play or mission cards offer their usable
    /// abilities.
    /// </summary>
    public GameCardAction[] GetCardActions(GameCard gc)
    {
        if (gc.loc == CardLoc.CenterRow || gc.loc == CardLoc.ExplorerRow)
        {
            return GetAcquireCost(gc) <= currentPlayer.trade ? ACQUIRE_ACTION : EMPTY_ACTION;
        }
        if (gc.owner != null && gc.owner != currentPlayer)
        {
            var attackable = GetAttackableCards(gc.owner, currentPlayer.combat);
            if (attackable.Contains(gc))
            {
                return new[] {new GameCardAction {actionType = GameCardActionType.Attack, Description="Attack"}};
            }
            return EMPTY_ACTION;
        }
        if(gc.loc==CardLoc.Hand)
        {
            return new[] { new GameCardAction {actionType=GameCardActionType.Play, Description = "Play", AbilityHolder=gc.PlayAbilityHolder}};
        }
        if(gc.loc == CardLoc.Played || gc.loc == CardLoc.Base || gc.loc == CardLoc.Missions) {
            var acts = from h in CardAbilityLogic.GetAbilityActions(this, gc) select new GameCardAction{ actionType=GameCardActionType.Ability, Description=h.effect.GetDescription(), AbilityHolder = h};
            return acts.ToArray();
        }
        return EMPTY_ACTION;
    }

    /// <summary>
    /// The event leaves the row before its play ability runs directly, with empty inputs and
    /// without going onto the effect stack.
    /// </summary>
    void HandleCrisisEvent(GameCard gc)
    {
        mLogger.Log("Handling crisis event {0}", gc.def.name);
        MoveCard(gc, CardLoc.Null, CardMovedReason.CrisisEvent);
        var ctx = new GameContext(this, gc);
        ProcessAbility(ctx, gc.PlayAbilityHolder.effect, new CardAbilityInputMap());
    }

    /// <summary>
    /// Marks the play holder used before running it, so the same ability is not offered again.
    /// </summary>
    void HandleHeroPurchased(GameCard gc)
    {
        mLogger.Log("Handling hero {0}", gc.def.name);
        var ctx = new GameContext(this, gc);
        if (gc.PlayAbilityHolder != null)
        {
            gc.PlayAbilityHolder.Use();
            ProcessAbility(ctx, gc.PlayAbilityHolder.effect, new CardAbilityInputMap());
        }
    }

    /// <summary>
    /// Refills until RefillCenterRow returns null, then replaces any crisis events that were dealt,
    /// which may refill again.
    /// </summary>
    public void FillCenterRow()
    {
        while (explorerRow.Count < 2)
        {
            CreateCardIntoGame("Explorer", null, explorerRow, CardLoc.ExplorerRow);
        }
        while (true) {
			var filledCard = RefillCenterRow();
			if (filledCard != null) {
				NotifyCardMoved(filledCard, CardMovedReason.FillCenterRow, CardLoc.MainDeck, -1, null);
			} else {
				break;
			}
		}
		ReplaceCrisisEventCards();
    }

	public GameCard FindCard(int cardid) {
		if(mCardMap.ContainsKey(cardid)) {
			return mCardMap[cardid];
		}
		return null;
	}

    /// <summary>
    /// Searches replaced cards first, then the current player's cards in play, the opponent's, and
    /// finally everything outside mainDeck; null when nothing matches.
    /// </summary>
    public GameCard FindNamedCard(string cardName)
    {
        return  ReplacedCards.Where(c => c.def.name == cardName).FirstOrDefault() ??
                currentPlayer.AllCardsInPlay.Where(c => c.def.name == cardName).FirstOrDefault() ??
                OppPlayer(currentPlayer).AllCardsInPlay.Where(c => c.def.name == cardName).FirstOrDefault() ??
                AllCards.Where(c => c.def.name == cardName).FirstOrDefault();
    }

	public void NotifyCardMoved(GameCard c, CardMovedReason reason) {
        ActionTaker.CardsMoved(new List<GameCard> {c}, reason);
	}
	
	void NotifyCardMoved(GameCard c, CardMovedReason reason, CardLoc prevloc, int previdx, GameContext ctx) {
        ActionTaker.CardsMoved(new List<GameCard> {c}, reason);
	}

    /// <summary>
    /// Each level checks its own condition first. A sequence runs its parts in order with the same
    /// inputs, and a choice follows the index from its first input. A plain ability gets its
    /// inputs, or an empty array when inputs is null.
    /// </summary>
    void ProcessAbility(GameContext ctx, CardAbility ab, CardAbilityInputMap inputs)
    {
        if (!ab.condition.IsMet(ctx.game))
        {
            return;
        }
        if (ab is SeqAbility)
        {
            var seq = ab as SeqAbility;
            foreach (var sab in seq.Abilities)
            {
                ProcessAbility(ctx, sab, inputs);
            }
        }
        else if (ab is ChoiceAbility)
        {
            var choice = ab as ChoiceAbility;
            var idx = inputs.GetInput(ab, ctx.game)[0].SelectedIndex;
            mLogger.Log("Handling Choice {0} sel={1}", ab.GetDescription(), idx.ToString());
            ProcessAbility(ctx, choice.Choices[idx].Ability, inputs);
        }
        else
        {
            ab.Process(ctx, inputs == null ? new CardAbilityInput[0] : inputs.GetInput(ab, ctx.game));
        }
    }

    /// <summary>
    /// Use is called before the effect runs. A scrap trigger without a replacement scraps the card
    /// first; with a replacement, the card is swapped only after the effect. A mission trigger
    /// reveals the mission, and the current player's missions are told about the use at the end.
    /// </summary>
    void ProcessAbilityHolder(GameCard c, CardAbilityHolder h, CardAbilityInputMap inputs)
    {
        if (!h.IsUsable(this))
        {
            return;
        }
        var ctx = new GameContext(c);
        h.Use();
        if (h.trigger == CardAbilityTrigger.Scrap && h.replace == null) {
            ScrapCard(c);
            mCampaignSetting.PostSelfScrapCardAction(c);
        }
        if (h.trigger == CardAbilityTrigger.Mission) {
            SetMissionActivated(c);
        }
        ProcessAbility(ctx, h.effect, inputs);
        if (h.trigger == CardAbilityTrigger.Scrap && h.replace != null)
        {
            ReplaceCard(c, CardDefs.Instance.GetDef(h.replace));
        }

        // Notify all missions that ability has been used
        for (int i = 0; i < CurrentPlayer.mMissions.Count; i++) {
            var mission = CurrentPlayer.mMissions[i];
            foreach(var mh in mission.Abilities) {
                mh.CheckLuaUseAbility(this, h);
            }
        }
    }

    /// <summary>
    /// Where is lazy, so IsUsable is checked as each holder is reached, after earlier holders in
    /// the same loop have already run.
    /// </summary>
    void ProcessAutoAbilities(GameCard c, IEnumerable<CardAbilityHolder> holders)
    {
        var autoAbilities = holders.Where(h => h.effect.IsAuto() && h.IsUsable(this));
        foreach (var h in autoAbilities)
        {
            var ctx = new GameContext(c);
            h.Use();
            ProcessAbility(ctx, h.effect, CardAbilityInputMap.Empty);
        }
    }

    void ProcessAutoAbilities(IEnumerable<GameCard> cards, Func<CardAbilityHolder, bool> filter)
    {
        foreach (var c in cards)
        {
            ProcessAutoAbilities(c, c.Abilities.Where(filter));
        }
    }
    void TriggerSimpleActions()
    {
        ProcessAutoAbilities(currentPlayer.mPermanents, h => h.trigger == CardAbilityTrigger.Action);
    }

    /// <summary>
    /// True when any of the card's ally factions is among the holder's ally factions.
    /// </summary>
    static bool IsAllied(GameCard c, CardAbilityHolder ah)
    {
        return c.AllAllyFactions.Any(f => ah.allies.Contains(f));
    }

    
    /// <summary>
    /// Finds ally triggers over played cards and bases with the global allies. Each holder is
    /// triggered and counted, every ally hook is called once per ally faction (two factions and one
    /// hook give two calls), and missions are notified. Ally-triggered auto abilities run last.
    /// </summary>
    void TriggerAlly()
    {
        var cards = currentPlayer.played.Concat(currentPlayer.mPermanents).ToList();
        var triggers = AllyLogic.FindAllyTriggers(cards, GlobalAlly, this).ToList();
        foreach(var holder in triggers.SelectMany(g => g)) {
            holder.TriggerAlly();
            Tracker.AllyAbilitiesInThisTurn++;
            foreach (var allyAction in AllyActions) {
                for (int k = 0; k < holder.allies.Length; k++) {
                    allyAction(holder.allies[k]);
                }
            }
            for (int i = 0; i < CurrentPlayer.mMissions.Count; i++) {
                var mission = CurrentPlayer.mMissions[i];
                foreach(var mh in mission.Abilities) {
                    mh.CheckLuaUseAbility(this, holder);
                }
            }
        }
        ProcessAutoAbilities(cards, h => h.IsAllyTriggered);
    }

    /// <summary>
    /// Faction counts are updated before the play ability, so ally checks see this card.
    /// PlayAbilityHolderSafe is read again after a stealth ability, so that a play holder changed
    /// by it also runs. Action abilities, ship-played triggers on the owner's bases, hooks and
    /// mission checks follow.
    /// </summary>
    public void ProcessPlayCard(GameCard c, CardAbilityInputMap inputs)
    {
        if (c.def.IsBase)
        {
            Tracker.BasesPlayedInThisTurn++;
        }
        if (IsSinglePlayerHuman)
        {
            Tracker.TrackPlayedCard(c);
        }
        var factions = StarRealmsFaction.MAIN_FACTIONS.Where(f => c.def.IsFaction(f)).ToList();

        foreach (var f in factions)
        {
            IncrementPlayedFactionCountThisTurn(f);
            if (c.def.IsBase && IsSinglePlayerHuman)
            {
                Tracker.BaseFactionsPlayedThisTurn.Add(f);
                Tracker.BaseFactionsInPlayThisTurn.Add(f);
                Tracker.BaseFactionsPlayed.Add(f);
            }
        }

        c.PlayAbilityHolderSafe.MatchAction(h =>
        {
            ProcessAbilityHolder(c, h, inputs);
            if (h.effect is StealthShipAbility)
            {
                mLogger.Log("Processing StealthShipAbility");
                c.PlayAbilityHolderSafe.MatchAction(h2 =>
                {
                    ProcessAbilityHolder(c, h2, inputs);
                });
            }
        });
        ProcessAutoAbilities(c, c.Abilities.Where(h => h.trigger == CardAbilityTrigger.Action));

        if (c.def.cardType == CardType.Ship)
        {
            ProcessAutoAbilities(c.owner.mPermanents, h => h.trigger == CardAbilityTrigger.TriggerShipPlayed);
        }
        if (c.def.cardType == CardType.Ship && c.HasFaction(StarRealmsFaction.Star_Empire))
        {
            ProcessAutoAbilities(c.owner.mPermanents, h => h.trigger == CardAbilityTrigger.TriggerStarEmpireShipPlayed);
        }
        if (c.def.cardType == CardType.Ship && c.def.name == "Viper")
        {
            ProcessAutoAbilities(c.owner.mPermanents, h => h.trigger == CardAbilityTrigger.TriggerViperPlayed);
        }
        mCampaignSetting.PostPlayCardAction(c);

        for (int i = 0; i < CurrentPlayer.mMissions.Count; i++)
        {
            var mission = CurrentPlayer.mMissions[i];
            foreach (var mh in mission.Abilities)
            {
                mh.CheckLuaPlayCard(c);
            }
        }

        ProcessAfterAction();
    }

    /// <summary>
    /// Every card is moved into play before any of them is processed, so each card's abilities
    /// already see the others in play.
    /// </summary>
    public void PlayAll2(IEnumerable<GameCard> cards) {
        var ships = cards.Where(c => c.def.IsShip).ToList();
        var bases = cards.Where(c => !c.def.IsShip).ToList();
        MoveCards(ships, CardLoc.Played, CardMovedReason.PlayShip, false);
        MoveCards(bases, CardLoc.Base, CardMovedReason.PlayBase, false);
        foreach (var c in cards)
        {
            ProcessPlayCard(c, CardAbilityInputMap.Empty);
        }
    }

    public void PlayAll()
    {
        var res = PlayAllLogic.GetPlayAllCards(this);
        if(res.error != null) {
            throw new InvalidOperationException(res.error);
        }
        PlayAll2(res.cards);
    }
    
    /// <summary>
    /// Only a card in hand can be played; ships go to Played and everything else to Base.
    /// </summary>
    public void PlayCard2(GameCard gc, CardAbilityInputMap input)
    {
        if (gc.loc != CardLoc.Hand)
            throw new InvalidOperationException(String.Format("PlayCard2() {0} is in {1}", gc.def.name, gc.loc.ToString()));
        if (gc.def.IsShip)
        {
            MoveCard(gc, CardLoc.Played, CardMovedReason.PlayShip);
        }
        else
        {
            MoveCard(gc, CardLoc.Base, CardMovedReason.PlayBase);
        }
        ProcessPlayCard(gc, input);
    }

    public void UseAbilityHolder(GameCard gc, CardAbilityHolder holder, CardAbilityInputMap input)
    {
        ProcessAbilityHolder(gc, holder, input);
        ProcessAfterAction();
    }

    /// <summary>
    /// Loops until the stack is empty: input-free effects are resolved, then the top effect gets a
    /// default input.
    /// </summary>
    public void AutoResolveEffects()
    {
        while (currentPlayer.abilityEffects.Count > 0)
        {
            ResolveSimpleEffects();

            AutoResolveTargetedEffect();
        }
    }

    /// <summary>
    /// A choice picks option 0. A targeted effect takes the lowest card ids, up to MinCount; e.g.
    /// MinCount 2 with ids 140, 103, 120 picks 103 and 120. Any other effect needing input throws.
    /// </summary>
    public void AutoResolveTargetedEffect()
    {
        TopEffectSafe.MatchAction(eff => { 
                            var targeted = eff.Effect as TargetedCardAbility;
                            if (targeted == null)
                            {
                                if (eff.Effect is ChoiceAbility) {
                                    ResolveEffect(CardAbilityInputMap.Empty.AddInput(eff.Effect, new CardAbilityInput(0)));
                                    return;
                                } else {
                                    throw new InvalidOperationException("Unexpected complex effect");
                                }
                            }
                            var sel = targeted.GetSelection(new GameContext(this, eff.Source));
                            int count = Math.Min(sel.ValidTargets.Count, sel.MinCount);
                            var targets = sel.ValidTargets.OrderBy(t => t.CardId).Take(count).Select(c => new CardAbilityInput(c));
                            var input = CardAbilityInputMap.Empty.AddInput(targeted, targets.ToArray());
                            ResolveEffect(input);
        });
    }
    
    /// <summary>
    /// Index 0 is the top of the stack.
    /// </summary>
    public Option<AbilityEffect> TopEffectSafe {
        get {
            if (currentPlayer.abilityEffects.Count == 0)
            {
                return Option<AbilityEffect>.None;
            }
            return Option.Some(currentPlayer.abilityEffects[0]);
        }
    }
    /// <summary>
    /// The effect is removed before it runs, so any effects it pushes are not removed with it.
    /// </summary>
    public void ResolveEffect(CardAbilityInputMap input)
    {
        TopEffectSafe.MatchAction(eff => {
            currentPlayer.abilityEffects.RemoveAt(0);
            var ctx = new GameContext(this, eff.Source);
            ProcessAbility(ctx, eff.Effect, input);
            ProcessAfterAction();
        });
    }
    
    /// <summary>
    /// Recurses down the stack and stops at the first effect that needs input.
    /// </summary>
    void ResolveSimpleEffects()
    {
        TopEffectSafe.MatchAction(eff => { 
                var ctx = new GameContext(this, eff.Source);
                var ca = eff.Effect;
                if (!CardAbilityLogic.RequiresInput(ca, ctx))
                {
                    currentPlayer.abilityEffects.RemoveAt(0);
                    ca.Process(ctx, new CardAbilityInput[0]);
                    ResolveSimpleEffects();
                }
        });
    }
    
    /// <summary>
    /// Only one pending discard or return is pushed per call, and the call returns right after. The
    /// next call, such as from ResolveEffect, handles the other. Action and ally triggers fire only
    /// once the stack is empty.
    /// </summary>
    public void ProcessAfterAction()
    {
        if (currentPlayer.discardAtStart > 0)
        {
            if (IsSinglePlayerGame && currentPlayer != HumanPlayer)
            {
                Tracker.OppDiscardsInThisTurn = currentPlayer.discardAtStart;
            }
            PushEffect(currentPlayer, new AbilityEffect(new SelfDiscardAbility(currentPlayer.discardAtStart), null), true);
            currentPlayer.discardAtStart = 0;
            return;
        }
        if (currentPlayer.returnToDeck > 0)
        {
            PushEffect(currentPlayer, new AbilityEffect(new SelfReturnToTopDeckAbility(currentPlayer.returnToDeck), null), true);
            currentPlayer.returnToDeck = 0;
            return;
        }
        ResolveSimpleEffects();
        if (currentPlayer.abilityEffects.Count > 0)
        {
            return;
        }
        TriggerSimpleActions();
        TriggerAlly();
    }

    /// <summary>
    /// Checked in order: game over, then AI turn, then pending effects, then free input.
    /// </summary>
    public GameInputState OnInput()
    {
        if (IsEnded)
        {
            return GameInputState.GameEnded;
        }
        if (currentPlayer.IsAi)
        {
            return GameInputState.AiInput;
        }
        if (currentPlayer.abilityEffects.Count > 0)
        {
            return GameInputState.PlayerResolveEffect;
        }
        return GameInputState.PlayerInput;
    }

    /// <summary>
    /// In single-player human turns the "any" key counts every scrap next to the per-name counts;
    /// e.g. scrapping two Scouts gives Scout 2 and any 2.
    /// </summary>
    void TrackScrappedCard(GameCard gc, CardLoc prevloc)
    {
        if (prevloc == CardLoc.Hand || prevloc == CardLoc.Discard)
        {
            PendingScrapHandDiscard++;
        }
        if (IsSinglePlayerHuman)
        {
            if (prevloc == CardLoc.Hand || prevloc == CardLoc.Discard)
            {
                Tracker.TotalScrapHandDiscard++;
            }
            Tracker.ScrappedCards.Add(gc);
            if (Tracker.CardsScrappedInThisTurn.ContainsKey(gc.def.name))
            {
                Tracker.CardsScrappedInThisTurn[gc.def.name]++;
            }
            else
            {
                Tracker.CardsScrappedInThisTurn.Add(gc.def.name, 1);
            }
            if (Tracker.CardsScrappedInThisTurn.ContainsKey("any"))
            {
                Tracker.CardsScrappedInThisTurn["any"]++;
            }
            else
            {
                Tracker.CardsScrappedInThisTurn.Add("any", 1);
            }

            if (Tracker.CardLocScrappedInThisTurn.ContainsKey(prevloc))
            {
                Tracker.CardLocScrappedInThisTurn[prevloc]++;
            }
            else
            {
                Tracker.CardLocScrappedInThisTurn.Add(prevloc, 1);
            }
            if (gc.def.IsGambit && Tracker.TurnThatPlayedGambit == -1)
            {
                Tracker.TurnThatPlayedGambit = Tracker.Turn;
            }
            if (gc.def.cardType == CardType.Base && prevloc == CardLoc.Base)
            {
                Tracker.BasesScrappedInPlay++;
            }
        }
    }

    /// <summary>
    /// loc and owner are captured before the campaign scrap, which can swap c and, by returning
    /// false, runs the override hook. If the owner changed, hand and discard are reported as the
    /// other player's. A center or explorer row scrap causes one refill after the loop.
    /// </summary>
    public void ScrapCards(IEnumerable<GameCard> cards)
    {
        bool cardsMoved = false;

        foreach (var card in cards)
        {
            var c = card;
            var loc = c.loc;
            var prevowner = c.owner;
            if (!mCampaignSetting.ScrapCard(this, ref c))
            {
                mCampaignSetting.ScrapCardOverrideAction(this, c);
            }
            if (c.owner != prevowner)
            {
                if (loc == CardLoc.Hand)
                {
                    loc = CardLoc.OtherPlayerHand;
                }
                else if (loc == CardLoc.Discard)
                {
                    loc = CardLoc.OtherPlayerDiscard;
                }
            }
            if ( loc == CardLoc.CenterRow ||  loc == CardLoc.ExplorerRow)
            {
                cardsMoved = true;
            }
            mCampaignSetting.PostScrapCardAction(c);
            TrackScrappedCard(c, loc);

        }
        if (cardsMoved)
        {
            FillCenterRow();
        }
    }

    public void ScrapCard(GameCard gc)
    {
        ScrapCards(new[] {gc});
    }


    /// <summary>
    /// Moves the card within Missions so the reveal is reported, then checks for a mission win.
    /// </summary>
    public void SetMissionActivated(GameCard card) {
        MoveCard(card, CardLoc.Missions, CardMovedReason.RevealMission);
        missionActivatedThisTurn = true;
        CheckForMissionWin();
    }

    /// <summary>
    /// Using all MissionsDealtToEachPlayer missions wins unless disableMissionWin is set; at
    /// exactly two used, the first unused mission gets its final reward.
    /// </summary>
    public void CheckForMissionWin()
    {
        if (AllMissionsUsed(CurrentPlayer) && !CurrentPlayer.disableMissionWin)
        {
            missionWinner = CurrentPlayer;
            EndGame(CurrentPlayer, EndGameReason.MissionsCompleted);
        }
        else if (MissionsUsed(CurrentPlayer) == 2)
        {
            var available = CurrentPlayer.mMissions.Where(x => !x.Abilities[0].IsUsed).First();
            available.SetFinalMissionReward();
        }
    }

    public int MissionsUsed(GamePlayer pl) {
        return CurrentPlayer.mMissions.Where(x => x.Abilities[0].IsUsed).Count();
    }

    public bool AllMissionsUsed(GamePlayer pl) {
        return MissionsUsed(pl) == MissionsDealtToEachPlayer;
    }

    /// <summary>
    /// Each hook wraps a Lua closure; the ally hook passes the faction's mFaction value to Lua.
    /// </summary>
    public void AddTradeGainedHook(MoonSharp.Interpreter.Closure f)
    {
        TradeGainedActions.Add(t => f.Call(t));
    }

    public void AddCombatGainedHook(MoonSharp.Interpreter.Closure f)
    {
        CombatGainedActions.Add(t => f.Call(t));
    }

    public void AddAuthGainedHook(MoonSharp.Interpreter.Closure f)
    {
        AuthGainedActions.Add(t => f.Call(t));
    }

    public void AddEndTurnHook(MoonSharp.Interpreter.Closure f)
    {
        EndTurnActions.Add(() => f.Call());
    }

    public void AddAllyAbilityHook(MoonSharp.Interpreter.Closure f)
    {
        AllyActions.Add(s => f.Call(s.mFaction));
    }

	/// <summary>
	/// Per-player deal counts; MissionsDealtToEachPlayer also sets how many used missions win the
	/// game.
	/// </summary>
	public const int GambitsDealtToEachPlayer = 2;
	public const int MissionsDealtToEachPlayer = 3;
}
