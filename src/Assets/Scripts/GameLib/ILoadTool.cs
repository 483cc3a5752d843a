/*
 * Contract for objects that restore their own state from a binary stream.
 */
using System.IO;

public interface ILoadTool
{
	void Read(BinaryReader reader);
}
