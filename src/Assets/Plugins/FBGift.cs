/*
 * Plain holder for a gift request's message, object ID, data and title.
 */
namespace PRIRORA.GarriNo.Send
{
	public class FBGift
	{
		public string Message;
		public string ObjectID;
		public string Data;
		public string Title;
	}
}
