/*
 * Serializable pair of package names: an expansion and its lock type.
 */
using System;

[Serializable]
public class StoreExpansionInfo
{
    public PackageNames expansionName;
    public PackageNames lockType;
}
