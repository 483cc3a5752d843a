/// <summary>
/// Holds the app's package name and one string identifier per achievement as compile-time
/// constants, so code that refers to an achievement uses a named field instead of repeating its
/// literal text.
/// </summary>
public static class GPGConstants
{
	// Package Name
	public const string package_name = "com.solrario.NoticeMeSenpai";

	// GPG Achievements
	public const string achievement_reverse_harem_level_2 = "ACHIEVEMENT_ID_REVERSE_HAREM_LEVEL_2";
	public const string achievement_reverse_harem_level_3 = "ACHIEVEMENT_ID_REVERSE_HAREM_LEVEL_3";
	public const string achievement_reverse_harem_level_4 = "ACHIEVEMENT_ID_REVERSE_HAREM_LEVEL_4";
	public const string achievement_high_5_senpai = "ACHIEVEMENT_ID_HIGH_5_SENPAI";
	public const string achievement_reverse_harem_beginner = "ACHIEVEMENT_ID_REVERSE_HAREM_BEGINNER";
}
