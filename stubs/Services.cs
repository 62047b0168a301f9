// Stand-ins for two services: the store's purchase records (Registration), which answer unpaid
// unless a test marks a package bought, and analytics (SrAnalytics), which records each event and
// sends nothing anywhere.
using System;
using System.Collections.Generic;

public class Registration
{
    public static readonly Registration Instance = new Registration();

    HashSet<Enum> mPurchased = new HashSet<Enum>();

    public bool IsPurchase(Enum package)
    {
        return mPurchased.Contains(package);
    }

    /// <summary>For tests only: records a purchase.</summary>
    public void MarkPurchasedForTest(Enum package)
    {
        mPurchased.Add(package);
    }
}

public static class SrAnalytics
{
    public static readonly List<KeyValuePair<string, object[]>> Events = new List<KeyValuePair<string, object[]>>();

    public static void Track(string eventName, object[] args)
    {
        Events.Add(new KeyValuePair<string, object[]>(eventName, args));
    }
}
