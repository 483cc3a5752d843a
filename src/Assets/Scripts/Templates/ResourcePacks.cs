/// <summary>
/// Resource packs grouped by screen or content area; the trailing Size equals eight, the pack
/// count.
/// </summary>
public enum ResourcePack
{
	Main,
	Title,
	Options,
	Game,
	Character,
	Item,
	Egg,
	Interaction,
	Size
}
