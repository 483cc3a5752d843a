// Stands in for the Facebook Unity SDK (FB, FBResult, Facebook.HttpMethod, Facebook.OGActionType): a plain
// sign-in stand-in. Init and Login succeed as a local player. What is posted (feed posts, photos, scores,
// app requests) is kept in memory in FB.Posted, not sent; the Graph API answers from that local state only
// (the app's scores, the requests sent to the player, no friends).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Facebook;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate(FBResult result);
    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { Send }
}

public class FBResult
{
    public string Text;
    public string Error;
    public Texture2D Texture;
}

public static class FB
{
    // One posted thing: its Graph path (me/feed, me/photos, me/scores, apprequests), its fields and its image.
    public class Item
    {
        public string Path;
        public Dictionary<string, string> Fields;
        public byte[] Image;
    }

    public const string LOCAL_USER_NAME = "Local Player";
    public static readonly List<Item> Posted = new List<Item>();
    private static int s_nextId = 1;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = "";
    /// <summary>
    /// AppId is a fixed string in this stub, while the Facebook SDK reads it from the app's
    /// settings.
    /// </summary>
    public static string AppId { get { return "local_app"; } }

    public static void Init(InitDelegate onInitComplete)
    {
        IsInitialized = true;
        onInitComplete();
    }

    /// <summary>
    /// Login here succeeds at once and ignores scope, unlike the Facebook SDK, which asks the user
    /// for the requested permissions and can fail or be cancelled.
    /// </summary>
    public static void Login(string scope, FacebookDelegate callback)
    {
        IsLoggedIn = true;
        UserId = "local_player";
        callback(new FBResult { Text = JsonSerializer.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } }) });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null, byte[] image = null)
    {
        string path = query.Split('?')[0].TrimStart('/');
        object answer = null;

        if (!IsLoggedIn)
        {
            callback(new FBResult { Error = "An active access token must be used." });
            return;
        }
        if (method == HttpMethod.POST)
            answer = new Dictionary<string, object> { { "id", _Post(path, formData, image) } };
        else if (method == HttpMethod.DELETE)
            answer = Posted.RemoveAll(item => item.Fields["id"] == path) > 0 ? new Dictionary<string, object> { { "success", true } } : null;
        else if (path == AppId + "/scores")
            answer = new Dictionary<string, object> { { "data", _Scores() } };
        else if (path == "me/invitable_friends")
            answer = new Dictionary<string, object> { { "data", new List<object>() } };
        else if (path == "me/apprequests")
            answer = new Dictionary<string, object> { { "data", Posted.FindAll(item => item.Path == "apprequests" && System.Array.IndexOf(item.Fields["to"].Split(','), UserId) >= 0).ConvertAll(item => item.Fields) } };
        else if (path.EndsWith("/picture"))
        {
            // Any picture request gets a new blank 50x50 texture here, not the profile picture the
            // Graph API returns.
            callback(new FBResult { Texture = new Texture2D(50, 50) });
            return;
        }

        if (answer == null)
            callback(new FBResult { Error = "Unsupported request: " + method + " " + query });
        else
            callback(new FBResult { Text = JsonSerializer.Serialize(answer) });
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
    {
        _AppRequest(new Dictionary<string, string> { { "message", message }, { "action_type", actionType.ToString() }, { "object_id", objectId }, { "data", data }, { "title", title } }, to, callback);
    }

    public static void AppRequest(string message, string[] to, string title, FacebookDelegate callback)
    {
        _AppRequest(new Dictionary<string, string> { { "message", message }, { "title", title } }, to, callback);
    }

    private static void _AppRequest(Dictionary<string, string> fields, string[] to, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            callback(new FBResult { Error = "An active access token must be used." });
            return;
        }
        fields["to"] = string.Join(",", to);
        fields["from"] = UserId;
        callback(new FBResult { Text = JsonSerializer.Serialize(new Dictionary<string, object> { { "request", _Post("apprequests", fields, null) }, { "to", to } }) });
    }

    private static string _Post(string path, Dictionary<string, string> formData, byte[] image)
    {
        string id = (s_nextId++).ToString();
        Dictionary<string, string> fields = formData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(formData);
        fields["id"] = id;
        Posted.Add(new Item { Path = path, Fields = fields, Image = image });
        return id;
    }

    // The app's scores: the local player's last posted score.
    private static List<object> _Scores()
    {
        List<object> scores = new List<object>();
        Item last = Posted.FindLast(item => item.Path == "me/scores");
        if (last != null)
            scores.Add(new Dictionary<string, object> { { "score", long.Parse(last.Fields["score"]) }, { "user", new Dictionary<string, object> { { "id", UserId }, { "name", LOCAL_USER_NAME } } } });
        return scores;
    }
}
