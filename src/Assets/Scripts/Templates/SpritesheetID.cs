// Spritesheet IDs: no pack names one yet.
public enum SpritesheetID
{
}
