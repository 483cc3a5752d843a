using System.Collections.Generic;
using System.Linq;
using PRIRORA.Security;
using Soomla.Store;
using TwitterService;
using Xunit;

/// <summary>Issue 5: the managers that talk to Facebook, Twitter, the store, ads and the cloud save.</summary>
public class ServicesTests
{
    private static readonly byte[] PHOTO = { 137, 80, 78, 71, 1, 2, 3 };

    private static int _Gems()
    {
        return (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems);
    }

    [Fact]
    public void AFacebookPhotoPostNeedsALoginThenReachesFacebook()
    {
        Game.Start();
        List<string> heard = new List<string>();
        FacebookManager.Instance.SetFBDelegate((type, state, message) => heard.Add(type + " " + state));
        int posted = FB.Posted.Count;

        FacebookManager.Instance.CallFBPublishWithScreenshot(PHOTO);
        Assert.Equal(new[] { "PUBLISH_POST FAIL" }, heard);
        Assert.Equal(posted, FB.Posted.Count);

        FacebookManager.Instance.CallFBLogin();
        FacebookManager.Instance.CallFBPublishWithScreenshot(PHOTO);
        Assert.Equal(new[] { "PUBLISH_POST FAIL", "LOGIN SUCCESS", "PUBLISH_POST SUCCESS" }, heard);
        Assert.Equal("me/photos", FB.Posted.Last().Path);
        Assert.Equal(PHOTO, FB.Posted.Last().Image);
    }

    [Fact]
    public void ATwitterLoginWithAPinKeepsTheUserAndATweetCarriesItsMedia()
    {
        Game.Start();
        TwitterManager twitter = TwitterManager.Instance;
        string mediaID = null;
        List<string> heard = new List<string>();
        twitter.SetTwitterCallback((type, state, message) =>
        {
            heard.Add(type + " " + state);
            if (type == Twitter.TwitterCallbackType.UPLOAD_MEDIA)   // as PictureSaveScene reads it
                mediaID = (string)((Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(message))["media_id_string"];
        });

        twitter.CallTwitterAuthentication();
        twitter.CallTwitterLogin("1234567");
        Assert.True(twitter.HasTwitterUserInfo());
        Assert.Equal(twitter.ScreenName, DataManager.Instance.Get(DataManager.DataID.TwitScreenName));
        Assert.Equal(twitter.TokenSecret, DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret));

        int tweets = TwitterAPI.Tweets.Count;
        twitter.CallUploadMedia(PHOTO);
        twitter.CallPostTweet("#NoticeMeSenpai!", mediaID);
        Assert.Equal(new[] { "SHOW_AUTH_POPUP SUCCESS", "LOGIN_USING_PIN SUCCESS", "UPLOAD_MEDIA SUCCESS", "TWEET SUCCESS" }, heard);
        Assert.Equal(tweets + 1, TwitterAPI.Tweets.Count);
        Assert.Equal("#NoticeMeSenpai!", TwitterAPI.Tweets.Last().Text);
        Assert.Equal(PHOTO, TwitterAPI.Tweets.Last().Media);
    }

    [Fact]
    public void AGemPurchaseEndsUnpaidWithNoGemsUnlessTheStorePays()
    {
        Game.Start();
        int gems = _Gems();
        List<string> heard = new List<string>();
        SoomlaIAPManager.OnPurchaseSuccess onSuccess = id => { heard.Add("success " + id); DataManager.Instance.IncreaseGems(50); };

        SoomlaIAPManager.Instance.PurchaseItem(ProductID.FewGems, null, onSuccess,
            () => heard.Add("cancelled"), () => heard.Add("failed"), id => heard.Add("restored"), () => heard.Add("restricted"));
        Game.Frames(10);
        Assert.Equal(new[] { "cancelled" }, heard);
        Assert.Equal(gems, _Gems());

        SoomlaStore.PayNextPurchase();
        SoomlaIAPManager.Instance.PurchaseItem(ProductID.FewGems, null, onSuccess,
            () => heard.Add("cancelled"), () => heard.Add("failed"), id => heard.Add("restored"), () => heard.Add("restricted"));
        Game.Frames(10);
        Assert.Equal(new[] { "cancelled", "success FewGems" }, heard);
        Assert.Equal(gems + 50, _Gems());
    }

    [Fact]
    public void ARewardedVideoWatchedFromTheAdPopupGivesItsPrize()
    {
        FrameworkTests.StartReturningPlayer();
        int coins = (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins);
        SceneManager.Instance.SetCurrentSceneChild<AdPopUpScene>();
        Game.Frames(10);

        Game.Tap("askPart/watchButton");
        Assert.True(PRIRORA.Ads.AdManager.Instance.FinishedVideoAd);
        Assert.False(Game.Exists("askPart/watchButton"));

        Game.Tap("winPart/okButton", 30);
        Assert.False(PRIRORA.Ads.AdManager.Instance.FinishedVideoAd);
        Assert.Equal(coins + 100, (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));   // GameParam.HasWatchedVideo: coins
        Assert.IsType<GameScene>(Game.Current);
    }

    private static string _Drive(System.Action<GoogleDriveManager.GoogleCallBack> call)
    {
        string result = null;
        call((success, message) => result = success + " " + message);
        Game.Frames(120);                        // the manager waits 2 s after clearing the last upload
        return result;
    }

    [Fact]
    public void TheCloudSaveBringsBackWhatWasUploaded()
    {
        string folder = Game.Start();
        GoogleDriveManager drive = GoogleDriveManager.Instance;
        Assert.Equal("False No Save data found.", _Drive(drive.DownloadData));

        DataManager.Instance.DecreaseCoins(100);
        Assert.Equal("True Upload success!", _Drive(drive.UploadData));
        DataManager.Instance.DecreaseCoins(500);
        Assert.Equal("True Download success!", _Drive(drive.DownloadData));

        Game.Start(folder);
        Assert.Equal(900, (int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins));
    }
}
