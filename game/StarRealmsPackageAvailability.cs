using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Whether each package exists in this build: all of them do.
/// </summary>
public static class StarRealmsPackageAvailability
{
    public static readonly Dictionary<PackageNames, bool> IsAvailable =
        Enum.GetValues(typeof(PackageNames)).Cast<PackageNames>().ToDictionary(p => p, p => true);
}
