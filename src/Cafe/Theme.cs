/// <summary>
/// The café themes (GameDatabase.CAFE_THEME_NAMES by index).
/// </summary>
public class Theme
{
    public enum ThemeTypes
    {
        WHITEDAY = 7
    }
}
