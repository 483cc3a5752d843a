/*
 * Message and link of a feed post, sent by FBPublisher.CallFBPublishPost.
 */
namespace PRIRORA.GarriNo.Publish
{
	public class FBPost
	{
		public string Message;
		public string Link;
	}
}
