using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// FacebookManager's own refusal of a post while logged out. The other services are played
/// through their screens: the store and the ad offer in EconomyTests, Twitter and the Facebook picture
/// post in SenpaiTests, the cloud save in MenuTests.
/// </summary>
public class ServicesTests
{
    /// <summary>
    /// Only compared for equality with what reaches FB.Posted.
    /// </summary>
    private static readonly byte[] PHOTO = { 137, 80, 78, 71, 1, 2, 3 };

    [Fact]
    public void AFacebookPhotoPostNeedsALoginThenReachesFacebook()
    {
        Game.Start();
        List<string> heard = new List<string>();
        // Records the type and state of every callback, in order.
        FacebookManager.Instance.SetFBDelegate((type, state, message) => heard.Add(type + " " + state));
        int posted = FB.Posted.Count;

        // Logged out, the post fails at once and nothing reaches FB.
        FacebookManager.Instance.CallFBPublishWithScreenshot(PHOTO);
        Assert.Equal(new[] { "PUBLISH_POST FAIL" }, heard);
        Assert.Equal(posted, FB.Posted.Count);

        FacebookManager.Instance.CallFBLogin();
        FacebookManager.Instance.CallFBPublishWithScreenshot(PHOTO);
        Assert.Equal(new[] { "PUBLISH_POST FAIL", "LOGIN SUCCESS", "PUBLISH_POST SUCCESS" }, heard);
        Assert.Equal("me/photos", FB.Posted.Last().Path);
        // The bytes given are the bytes posted.
        Assert.Equal(PHOTO, FB.Posted.Last().Image);
    }
}
