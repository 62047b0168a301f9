/// <summary>
/// A pref's key, and whether it is kept in ObscuredPrefs instead of PlayerPrefs.
/// </summary>
public class PrefBase
{
    public bool secure;

    public PrefBase(string key, bool secure)
    {
        Key = key;
        this.secure = secure;
    }

    public string Key { get; private set; }
}

/// <summary>
/// A plain string pref that reads its default until set. Nothing is read before Value is used.
/// </summary>
public class PrefBackedVar : PrefString
{
    readonly string mDefault;

    public PrefBackedVar(string key, string defaultValue) : base(key)
    {
        mDefault = defaultValue;
    }

    public string Value
    {
        get { return StringValue ?? mDefault; }
        set { StringValue = value; }
    }
}
