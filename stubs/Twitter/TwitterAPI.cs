// Stands in for Twitter's web service as the game uses it (OAuth request token and authorization page,
// access token with the PIN, media upload, status update): a plain sign-in stand-in. Any PIN for a request
// token that it gave signs in as the local player, and any access token is that player's. Uploaded media
// (TwitterAPI.Media, by media id) and tweets (TwitterAPI.Tweets) are kept in memory, not sent.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace TwitterService
{
    public class Tweet
    {
        public string Text;
        public byte[] Media;
    }

    public static class TwitterAPI
    {
        public const string LOCAL_USER_ID = "1";
        public const string LOCAL_SCREEN_NAME = "LocalPlayer";
        private const string REFUSED = "Invalid or expired token, or unknown media id.";

        public static readonly List<Tweet> Tweets = new List<Tweet>();
        public static readonly Dictionary<string, byte[]> Media = new Dictionary<string, byte[]>();
        private static readonly List<string> s_requestTokens = new List<string>();

        // callback(success, token, tokenSecret)
        public static void GetRequestToken(Action<bool, string, string> callback)
        {
            string token = Guid.NewGuid().ToString("N");
            s_requestTokens.Add(token);
            callback(true, token, Guid.NewGuid().ToString("N"));
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            Application.OpenURL("https://api.twitter.com/oauth/authorize?oauth_token=" + requestToken);
        }

        // callback(success, token, tokenSecret, userId, screenName)
        public static void GetAccessToken(string requestToken, string pin, Action<bool, string, string, string, string> callback)
        {
            if (string.IsNullOrEmpty(pin) || !s_requestTokens.Remove(requestToken))
                callback(false, null, null, null, null);
            else
                callback(true, Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"), LOCAL_USER_ID, LOCAL_SCREEN_NAME);
        }

        // callback(success, response)
        public static void UploadMedia(string token, string tokenSecret, byte[] media, Action<bool, string> callback)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(tokenSecret))
            {
                callback(false, REFUSED);
                return;
            }
            string id = (Media.Count + 1).ToString();
            Media[id] = media;
            callback(true, JsonSerializer.Serialize(new Dictionary<string, object> { { "media_id", long.Parse(id) }, { "media_id_string", id }, { "size", media.Length } }));
        }

        // callback(success, response)
        public static void PostTweet(string token, string tokenSecret, string status, string mediaId, Action<bool, string> callback)
        {
            byte[] media = null;
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(tokenSecret) || (mediaId != null && !Media.TryGetValue(mediaId, out media)))
            {
                callback(false, REFUSED);
                return;
            }
            Tweets.Add(new Tweet { Text = status, Media = media });
            callback(true, JsonSerializer.Serialize(new Dictionary<string, object> { { "id_str", Tweets.Count.ToString() }, { "text", status } }));
        }
    }
}
