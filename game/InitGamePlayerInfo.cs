/// <summary>
/// Who sits at one side of a new game; a null aiType is a human.
/// </summary>
public class InitGamePlayerInfo
{
    public string Name;
    public string Avatar;
    public string aiType;

    public InitGamePlayerInfo(string name, string avatar, string aiType)
    {
        Name = name;
        Avatar = avatar;
        this.aiType = aiType;
    }
}
