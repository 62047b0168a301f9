/*
 * Parse maps a name from card data to one of the four fixed instances; the private constructor
 * stops other instances being made, and ToString returns the same name, so Parse(f.ToString())
 * gives back f.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One instance per faction, so factions compare by reference.
/// </summary>
public class StarRealmsFaction
{
    public readonly string mFaction;

    StarRealmsFaction(string faction)
    {
        mFaction = faction;
    }

    public static readonly StarRealmsFaction Blob = new StarRealmsFaction("Blob");
    public static readonly StarRealmsFaction Trade_Federation = new StarRealmsFaction("Trade_Federation");
    public static readonly StarRealmsFaction Machine_Cult = new StarRealmsFaction("Machine_Cult");
    public static readonly StarRealmsFaction Star_Empire = new StarRealmsFaction("Star_Empire");

    public static readonly IEnumerable<StarRealmsFaction> MAIN_FACTIONS = new[] { Blob, Trade_Federation, Machine_Cult, Star_Empire };

    public static StarRealmsFaction Parse(string name)
    {
        // The match is exact and case-sensitive: "Blob" finds Blob, while "blob" throws.
        var f = MAIN_FACTIONS.FirstOrDefault(m => m.mFaction == name);
        if (f == null)
        {
            throw new ArgumentException("Unknown faction " + name);
        }
        return f;
    }

    public override string ToString()
    {
        return mFaction;
    }
}
