/*
 * Contract for objects that write their own state to a binary stream.
 */
using System.IO;

public interface ISaveTool
{
	void Write(BinaryWriter writer);
}
