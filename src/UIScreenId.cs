/// <summary>
/// Screens held by UIScreenManager, one of each.
/// </summary>
public enum UIScreenId
{
    /// <summary>
    /// Permanent overlay above the other screens; float texts and wait overlays go here.
    /// </summary>
    Top,
    Loading,
    MainMenu,
    SearchingOpponent,
    InGame
}
