/*
 * Keeps the chosen expansions as a set; each boolean property reads or toggles one member, and
 * ToString joins the set with semicolons.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The expansions chosen for a game. The base game is always in.
/// </summary>
public class SelectedExpansions
{
    /// <summary>
    /// Core is in from the start; no property names it, so it stays unless the set is changed some
    /// other way.
    /// </summary>
    HashSet<StarRealmsExpansion> mExpansions = new HashSet<StarRealmsExpansion> { StarRealmsExpansion.Core };

    public SelectedExpansions()
    {
    }

    /// <summary>
    /// Each part must spell an expansion name exactly, or Enum.Parse throws; repeats collapse into
    /// one entry.
    /// </summary>
    public SelectedExpansions(string[] parts)
    {
        foreach (var p in parts)
        {
            mExpansions.Add((StarRealmsExpansion)Enum.Parse(typeof(StarRealmsExpansion), p));
        }
    }

    public bool HasExpansion(StarRealmsExpansion e)
    {
        return mExpansions.Contains(e);
    }

    /// <summary>
    /// Adding a member already there or removing one that is absent leaves the set unchanged.
    /// </summary>
    void Set(StarRealmsExpansion e, bool on)
    {
        if (on)
        {
            mExpansions.Add(e);
        }
        else
        {
            mExpansions.Remove(e);
        }
    }

    /// <summary>
    /// GambitCardsOnly, CosmicGambitsOnly and UnitedMissions have no property; only the string
    /// constructor can add them.
    /// </summary>
    public bool GambitsShipsOnly { get { return HasExpansion(StarRealmsExpansion.GambitsShipsOnly); } set { Set(StarRealmsExpansion.GambitsShipsOnly, value); } }
    public bool CrisisBasesAndShips { get { return HasExpansion(StarRealmsExpansion.CrisisBasesAndShips); } set { Set(StarRealmsExpansion.CrisisBasesAndShips, value); } }
    public bool CrisisEvents { get { return HasExpansion(StarRealmsExpansion.CrisisEvents); } set { Set(StarRealmsExpansion.CrisisEvents, value); } }
    public bool CrisisFleets { get { return HasExpansion(StarRealmsExpansion.CrisisFleets); } set { Set(StarRealmsExpansion.CrisisFleets, value); } }
    public bool CrisisHeroes { get { return HasExpansion(StarRealmsExpansion.CrisisHeroes); } set { Set(StarRealmsExpansion.CrisisHeroes, value); } }
    public bool ColonyWars { get { return HasExpansion(StarRealmsExpansion.ColonyWars); } set { Set(StarRealmsExpansion.ColonyWars, value); } }
    public bool CosmicShipsOnly { get { return HasExpansion(StarRealmsExpansion.CosmicShipsOnly); } set { Set(StarRealmsExpansion.CosmicShipsOnly, value); } }
    public bool UnitedAssault { get { return HasExpansion(StarRealmsExpansion.UnitedAssault); } set { Set(StarRealmsExpansion.UnitedAssault, value); } }
    public bool UnitedCommand { get { return HasExpansion(StarRealmsExpansion.UnitedCommand); } set { Set(StarRealmsExpansion.UnitedCommand, value); } }
    public bool UnitedHeroes { get { return HasExpansion(StarRealmsExpansion.UnitedHeroes); } set { Set(StarRealmsExpansion.UnitedHeroes, value); } }

    public override string ToString()
    {
        // Gives e.g. "Core;ColonyWars"; split on ';' it yields parts the string constructor
        // accepts, though HashSet order is not fixed.
        return string.Join(";", mExpansions);
    }
}
