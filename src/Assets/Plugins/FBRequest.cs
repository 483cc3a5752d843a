/*
 * Holds only the ID of an app request read by FBNotifier, which is enough to delete it.
 */
namespace PRIRORA.GarriNo.Notify
{
	public class FBRequest
	{
		public string ID;
	}
}
