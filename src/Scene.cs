/// <summary>
/// Scene identifiers; GetName maps each one by its enum order to a matching name string.
/// </summary>
public enum Scene
{
    Logo,
    Title,
    Setting,
    Clear,
    Select,
    Game,
    Credit
}

public static class SceneList
{
    public static string GetName(this Scene v)
    {
        string[] arr = { "Logo", "Title", "Setting", "Clear", "Select", "Game", "Credit" };
        return arr[(int)v];
    }
}
