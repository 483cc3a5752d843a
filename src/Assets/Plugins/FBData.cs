/*
 * Builds the score-sharing feed post that FBPublisher.CallFBPublishPost sends; the score string
 * goes into the message exactly as the caller formatted it.
 */
namespace PRIRORA.GarriNo.Publish
{
	public class FBData
	{
		public const string CALLBACK_UNINITIALIZED_MANAGER = "Facebook Manager is Uninitialized";

    /* High Score Post */
    public static FBPost CreateHighScorePost( string score, string link ) {
      FBPost post = new FBPost();
      post.Message = "I scored " + score + " in Notice Me Senpai!";
      post.Link = link;

      return post;
    }
}
}
