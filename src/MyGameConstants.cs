/// <summary>
/// The PlayerPrefs keys that the menu and the mission scene share.
/// </summary>
public static class MyGameConstants {
    // The level the player picked in the menu, and the highest level unlocked so far.
    public const string currentLevelPref = "CurrentLevel";
    public const string unlockedLevelPref = "UnlockedLevel";
}
