/*
 * Runs the collections progress screen. It shows three progress bars (senpai met, CGs unlocked,
 * notes unlocked), a star rating, the cafe name, and buttons that open the detail scenes or share
 * a screenshot. _InitializeScene builds the buttons and registers the Facebook and Twitter
 * callbacks. _UpdateData computes every count and positions each bar's clip; it runs at start and
 * again on unpause so changes made in child scenes show on return. Sharing is a multi-step flow: a
 * button press captures a screenshot, calls a manager, and the manager's callback drives the next
 * step until a success or error popup appears.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using PRIRORA.UI;
using UnityEngine;

public class CollectionScene : Scene {

  /// <summary>
  /// Local x range of each progress clip along its bar: 38 marks an empty bar and 324 a full one.
  /// </summary>
  const float CLIP_MIN_LOCAL_XPOS = 38.0f;
  const float CLIP_MAX_LOCAL_XPOS = 324.0f;

  GameObject m_rootObj;
  /// <summary>
  /// Set once a share press gets a capture back. While it is null, the Twitter and Facebook
  /// handlers capture first and then call themselves again.
  /// </summary>
  Texture2D m_screenShot;
  /// <summary>
  /// Three slots, for the senpai, CG and notes clips in that order. _UpdateData fills them, and
  /// pause and unpause toggle them.
  /// </summary>
  GameObject[] m_clipObjs;

  protected override void _InitializeScene(params object[] param) {
    // Records a screen view in Google Analytics when that instance exists.
    if (GoogleAnalyticsV3.instance != null) {
      GoogleAnalyticsV3.instance.LogScreen("Collections/Progress Screen");
    }

    // Returning here leaves m_rootObj null, so _HasInitializeScene reports false.
    m_rootObj = ResourceLoader.GetResource(PrefabID.CollectionRoot, true);
    if (m_rootObj == null) {
      return;
    }

    UILib.AutoPositionOnScreen(m_rootObj.transform);

    Transform bgTrans = m_rootObj.transform.FindChild("bg");
    UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));

    m_clipObjs = new GameObject[3];

    Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
    if (backButton != null) {
      UIButton ui = UILib.AddDefaultButton(backButton, _OnExitScene);
      ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
    }

    Transform twitterButton = m_rootObj.transform.FindChild("LOWER_CENTER/twitter button");
    if (twitterButton != null) {
      UIButton ui = UILib.AddDefaultButton(twitterButton, _OnTwitterButtonPress);
      ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress));
    }

    Transform fbButton = m_rootObj.transform.FindChild("LOWER_CENTER/fb button");
    if (fbButton != null) {
      UIButton ui = UILib.AddDefaultButton(fbButton, _OnFBButtonPress);
      ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.FBButtonPress));
    }

    Transform changeButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/change button");
    if (changeButton != null) {
      UIButton ui = UILib.AddDefaultButton(changeButton, _OnShowChangeNameButtonPress);
      ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.ChangeButtonPress));
    }

    Transform senpaiTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai");
    if (senpaiTrans != null) {
      Transform infoButton = senpaiTrans.FindChild("info button");
      if (infoButton != null) {
        UIButton ui = UILib.AddDefaultButton(infoButton, _OnShowSenpaiInfoButtonPress);
        ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.CollectionViewButtonPress));
      }
    }

    _UpdateData();

    // The share flows continue in _FBCallback and _TwitterCallback, so both are registered here
    // for the manager calls made by the share buttons.
    if (FacebookManager.Instance != null) {
      FacebookManager.Instance.SetFBDelegate(_FBCallback);
    }

    if (TwitterManager.Instance != null) {
      TwitterManager.Instance.SetTwitterCallback(_TwitterCallback);
    }
  }

  protected override bool _HasInitializeScene() {
    if (UtilityLib.CheckIfOneIsNull(m_rootObj)) {
      return false;
    }

    // Once the root exists, the fade-out reveals the screen.
    TransitionAnimationManager.StartTransition(
        TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

    return true;
  }

  protected override void _UpdateScene(float dt) { }

  /// <summary>
  /// Hides the three clips while another scene or a loading screen sits over this one;
  /// _UnpauseScene shows them again.
  /// </summary>
  protected override void _PauseScene() {
    if (m_clipObjs != null) {
      foreach (GameObject clip in m_clipObjs) {
        clip.SetActive(false);
      }
    }
  }

  protected override void _UnpauseScene() {
    if (m_clipObjs != null) {
      foreach (GameObject clip in m_clipObjs) {
        clip.SetActive(true);
      }
    }

    // Recomputes everything because a child scene, such as a name change or a detail view, may
    // have changed the data.
    _UpdateData();

    UIManager.IsActive = true;
    // Fades in only when the returning transition left no animation recorded, so a fade already
    // under way is not restarted.
    if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
      TransitionAnimationManager.StartTransition(
          TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
    }
  }

  void _UpdateData() {
    Transform senpaiTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai");
    if (senpaiTrans != null) {
      // A character counts as met once its VisitCount is above zero.
      float unlockedCount = 0;
      foreach (Character c in CharacterManager.Instance.CharacterList) {
        if (c != null) {
          if (c.VisitCount > 0) {
            ++unlockedCount;
          }
        }
      }

      float value = (float)unlockedCount / CharacterManager.MAX_NUM_SENPAI;

      UtilityLib.ChangeText(senpaiTrans.FindChild("count"), ((int)unlockedCount).ToString()
          + "/" + (CharacterManager.MAX_NUM_SENPAI).ToString());

      // The met ratio maps linearly onto the clip range. For example, a ratio of 0.5 gives (324 -
      // 38) * 0.5 + 38 = 181.
      float clipPos = ((CLIP_MAX_LOCAL_XPOS - CLIP_MIN_LOCAL_XPOS) * value) + CLIP_MIN_LOCAL_XPOS;
      Transform clipTrans = senpaiTrans.FindChild("clip");
      if (clipTrans != null) {
        clipTrans.gameObject.SetActive(true);
        MeshRenderer mesh = clipTrans.GetComponent<MeshRenderer>();
        // Every clip is put in the Default layer at order 150 so it draws at a fixed depth, and
        // each is stored in its own slot for pause handling.
        mesh.sortingLayerName = "Default";
        mesh.sortingOrder = 150;
        clipTrans.localPosition = new Vector3(clipPos, -23.9f, -1.0f);

        m_clipObjs[0] = clipTrans.gameObject;
      }
    }

    Transform cgTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/cg");
    if (cgTrans != null) {
      Transform infoButton = cgTrans.FindChild("info button");
      if (infoButton != null) {
        UIButton ui = UILib.AddDefaultButton(infoButton, _OnShowCGButtonPress);
        ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
            ResourceLoader.GetResource(SVGAssetID.CollectionViewButtonPress));
      }

      float unlockedCount = 0;
      float totalCGCount = 0.0f;
      // Only the first MAX_NUM_SENPAI entries are read. A character with CGNum 1 adds one slot to
      // the total; any other value adds two and checks slots 0 and 1. For example, a two-CG
      // character with only slot 0 unlocked adds 1 to unlocked and 2 to the total.
      for (int i = 0; i < CharacterManager.MAX_NUM_SENPAI; ++i) {
        Character c = CharacterManager.Instance.CharacterList[i];
        if (c != null) {
          if (c.CGNum == 1) {
            if (c.IsCGUnlocked(0)) {
              ++unlockedCount;
            }
            ++totalCGCount;
          } else {
            if (c.IsCGUnlocked(0)) {
              ++unlockedCount;
            }
            if (c.IsCGUnlocked(1)) {
              ++unlockedCount;
            }
            totalCGCount = totalCGCount + 2.0f;
          }

          // Characters whose index is past S_HAZE can add one more unlocked CG through their
          // second-CG check. That CG adds nothing to the total here.
          if (i > (int)CharacterManager.SenpaiID.S_HAZE
              && c.IsSecondCGUnlocked(0)) {
            ++unlockedCount;
          }
        }
      }

      // A fixed 3 is added to the total after the loop, whatever the character data.
      totalCGCount = totalCGCount + 3.0f;

      float value = (float)unlockedCount / totalCGCount;

      // The unlocked count is truncated to an int and the total is rounded for display.
      UtilityLib.ChangeText(cgTrans.FindChild("count"), ((int)unlockedCount).ToString()
          + "/" + Mathf.RoundToInt(totalCGCount).ToString());

      float clipPos = ((CLIP_MAX_LOCAL_XPOS - CLIP_MIN_LOCAL_XPOS) * value) + CLIP_MIN_LOCAL_XPOS;
      Transform clipTrans = cgTrans.FindChild("clip");
      if (clipTrans != null) {
        clipTrans.gameObject.SetActive(true);
        MeshRenderer mesh = clipTrans.GetComponent<MeshRenderer>();
        mesh.sortingLayerName = "Default";
        mesh.sortingOrder = 150;
        clipTrans.localPosition = new Vector3(clipPos, -23.9f, -1.0f);

        m_clipObjs[1] = clipTrans.gameObject;
      }
    }

    Transform notesTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/notes");
    if (notesTrans != null) {
      Transform infoButton = notesTrans.FindChild("info button");
      if (infoButton != null) {
        UIButton ui = UILib.AddDefaultButton(infoButton, _OnShowNotesButtonPress);
        ui.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.CollectionViewButtonPress));
      }

      float unlockedCount = 0;
      foreach (Character c in CharacterManager.Instance.CharacterList) {
        if (c != null) {
          // A note counts as unlocked once the character's interest level passes QUESTIONS.
          if (c.InterestLevel > (int)Character.InterestLevels.QUESTIONS) {
            ++unlockedCount;
          }
        }
      }

      float value = (float)unlockedCount / CharacterManager.MAX_NUM_SENPAI;

      UtilityLib.ChangeText(notesTrans.FindChild("count"), ((int)unlockedCount).ToString()
          + "/" + (CharacterManager.MAX_NUM_SENPAI).ToString());

      float clipPos = ((CLIP_MAX_LOCAL_XPOS - CLIP_MIN_LOCAL_XPOS) * value) + CLIP_MIN_LOCAL_XPOS;
      Transform clipTrans = notesTrans.FindChild("clip");
      if (clipTrans != null) {
        clipTrans.gameObject.SetActive(true);
        MeshRenderer mesh = clipTrans.GetComponent<MeshRenderer>();
        mesh.sortingLayerName = "Default";
        mesh.sortingOrder = 150;
        clipTrans.localPosition = new Vector3(clipPos, -23.9f, -1.0f);

        m_clipObjs[2] = clipTrans.gameObject;
      }
    }

    Transform starRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/star root");
    if (starRoot != null) {
      float totalIL = 0.0f;

      foreach (Character c in CharacterManager.Instance.CharacterList) {
        if (c != null) {
          // Each character adds its interest level plus one, so even level 0 is worth one star.
          totalIL += (c.InterestLevel + 1);
        }
      }

      // The sum is averaged over MAX_NUM_SENPAI and rounded; for example, an average of 2.6 gives
      // 3. Star children are named "0" to "4", and child i is shown only when i is below that
      // count.
      int drawStarsCount = Mathf.RoundToInt(totalIL / CharacterManager.MAX_NUM_SENPAI);
      const int MAX_STARS_COUNT = 5;
      for (int i = 0; i < MAX_STARS_COUNT; ++i) {
        UtilityLib.SafeSetActive(starRoot.FindChild(i.ToString()), i < drawStarsCount);
      }
    }

    // The saved cafe name gets " Cafe" appended.
    UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/cafe name"),
        DataManager.Instance.Get(DataManager.DataID.CafeName).ToString() + " Cafe");
  }

  void _OnShowChangeNameButtonPress() {
    if (SceneManager.Instance != null) {
      // Opens the name-change popup as a child scene, leaving this scene underneath.
      SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.NAME_CHANGE,
          "Character Name", "Please enter your name:", null);
    }
  }

  void _OnShowSenpaiInfoButtonPress() {
    UIManager.IsActive = false;
    // Input is disabled during the fade. Afterwards the collections flags are set, this scene is
    // exited, and SenpaiScene opens.
    TransitionAnimationManager.StartTransition(
        TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
      if (SceneManager.Instance != null) {
        GameParam.IsFromCollections = true;
        GameParam.WillCloseMenu = true;
        SceneManager.Instance.ExitCurrentScene();
        SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>();
      }
    });
  }

  void _OnShowCGButtonPress() {
    UIManager.IsActive = false;
    TransitionAnimationManager.StartTransition(
        TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
      if (SceneManager.Instance != null) {
        SceneManager.Instance.SetCurrentSceneChild<CGScene>();
      }
    });
  }

  void _OnShowNotesButtonPress() {
    UIManager.IsActive = false;
    TransitionAnimationManager.StartTransition(
        TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
      if (SceneManager.Instance != null) {
        SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
      }
    });
  }

  /// <summary>
  /// The hardware back button plays the cancel sound, then leaves the same way as the on-screen
  /// back button.
  /// </summary>
  public override void OnDeviceBackButtonPress() {
    if (SoundManager.Instance != null) {
      SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
    }

    _OnExitScene();
  }

  /// <summary>
  /// Disables input and exits once the fade-in finishes.
  /// </summary>
  void _OnExitScene() {
    UIManager.IsActive = false;
    TransitionAnimationManager.StartTransition(
        TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate {
      if (SceneManager.Instance != null) {
        SceneManager.Instance.ExitCurrentScene();
      }
    });
    if (SoundManager.Instance != null) {
      SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
    }
  }

  /// <summary>
  /// Receives the PIN typed into the Twitter login popup and starts the login. The manager answers
  /// with LOGIN_USING_PIN in _TwitterCallback.
  /// </summary>
  void _PopupResult(string result) {
    if (TwitterManager.Instance != null) {
      // Next step will be called at Login Success part.
      TwitterManager.Instance.CallTwitterLogin(result);
      TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
    }
  }

  void _OnTwitterButtonPress() {
    // The capture arrives a frame later, so the UI is disabled until the callback stores it and
    // re-enters this handler.
    if (m_screenShot == null) {
      // Need to wait a frame to get screenshot
      UIManager.IsActive = false;
      UILib.CreateScreenshot((texture) => {
        m_screenShot = texture;
        _OnTwitterButtonPress();
        UIManager.IsActive = true;
      });

      return;
    }

    if (TwitterManager.Instance == null) {
      return;
    }

    // Load User Info From Data
    if (DataManager.Instance != null) {
      // Saved credentials are loaded on every press, so a previous login is reused.
      TwitterManager.Instance.LoadTwitterUserInfo(
          DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString(),
          DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString(),
          DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString(),
          DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString());
    }

    // With stored user info, the screenshot is uploaded straight away. Otherwise authentication
    // runs, which leads to the SHOW_AUTH_POPUP callback and the PIN popup.
    if (TwitterManager.Instance.HasTwitterUserInfo()) {
      TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());
    } else {
      TwitterManager.Instance.CallTwitterAuthentication();
    }

    // The clips are hidden before the loading screen covers the scene.
    _PauseScene();

    TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
  }

  void _TwitterCallback(Twitter.TwitterCallbackType type,
      Twitter.TwitterCallbackState state, string message) {
    // Any failed step, whatever its type, ends the flow with an error popup.
    if (state == Twitter.TwitterCallbackState.FAILED) {
      message = "Please check your internet connection and try again.";

      if (SceneManager.Instance != null) {
        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
            GenericScene.SetupType.GENERIC_ONE, "Error", message);
      }

      Debug.LogError(message);
      return;
    }

    switch (type) {
      // After a PIN login, the credentials are saved so later presses can skip authentication, and
      // then the screenshot upload starts.
      case Twitter.TwitterCallbackType.LOGIN_USING_PIN: {
          // Save user info into data.
          if (DataManager.Instance != null) {
            DataManager.Instance.Save(DataManager.DataID.TwitUserID,
                    TwitterManager.Instance.UserID);
            DataManager.Instance.Save(DataManager.DataID.TwitScreenName,
                TwitterManager.Instance.ScreenName);
            DataManager.Instance.Save(DataManager.DataID.TwitToken,
                TwitterManager.Instance.Token);
            DataManager.Instance.Save(DataManager.DataID.TwitTokenSecret,
                TwitterManager.Instance.TokenSecret);
          }

          TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());
          TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
        }

        break;

      case Twitter.TwitterCallbackType.SHOW_AUTH_POPUP: {
          if (SceneManager.Instance != null) {
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
                GenericScene.SetupType.TWITTER_LOGIN, "Login to Twitter",
                "Enter the PIN provided\nby Twitter below:", new GenericScene.ResultDeleg(_PopupResult));
          }
        }

        break;

      case Twitter.TwitterCallbackType.TWEET: {
          if (SceneManager.Instance != null) {
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
                GenericScene.SetupType.GENERIC_ONE, "Success", "Tweet success!");
          }
        }

        break;

      // The upload response is JSON. Its media_id_string value is attached to a tweet; the TWEET
      // callback then shows the success popup. A response without that key posts nothing.
      case Twitter.TwitterCallbackType.UPLOAD_MEDIA: {
          Dictionary<string, object> response = Json.Deserialize(message) as
              Dictionary<string, object>;
          if (response != null) {
            foreach (string key in response.Keys) {
              if (key != null && key == "media_id_string") {
                TwitterManager.Instance.CallPostTweet(
                    "Look at my progress! #NoticeMeSenpai! " +
                    "https://play.google.com/store/apps/details?id=com.solrario.NoticeMeSenpai",
                    (string)response[key]);

                break;
              }
            }
          }
        }

        break;
    }
  }

  void _FBCallback(FBCallbackType type,
      FBCallbackState state, string message) {
    // Any state other than SUCCESS ends the flow with an error popup.
    if (state != FBCallbackState.SUCCESS) {
      message = "Please check your internet connection and try again.";

      if (SceneManager.Instance != null) {
        SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
            GenericScene.SetupType.GENERIC_ONE, "Error", message);
      }

      Debug.Log(message);
      return;
    }

    switch (type) {
      // A LOGIN result comes from the popup's login button; publishing follows, and PUBLISH_POST
      // then reports success.
      case FBCallbackType.LOGIN:
        // Login finished. Move on to publishing the post.
        FacebookManager.Instance.CallFBPublishWithScreenshot(
            UICamera.Instance.Screenshot);
        break;

      case FBCallbackType.PUBLISH_POST: {
          // Publishing finished!
          if (SceneManager.Instance != null) {
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
                GenericScene.SetupType.GENERIC_ONE, "Success", "Photo posted!");
          }
        }

        break;
    }
  }

  void _OnFBButtonPress() {
    if (m_screenShot == null) {
      // Need to wait a frame to get screenshot
      UIManager.IsActive = false;
      UILib.CreateScreenshot((texture) => {
        m_screenShot = texture;
        _OnFBButtonPress();
        UIManager.IsActive = true;
      });

      return;
    }

    if (FacebookManager.Instance == null) {
      return;
    }

    // Publishing is attempted only when the SDK is initialized and a session exists.
    if (FB.IsInitialized && FB.IsLoggedIn) {
      // Logged in. Move on to publishing the post.
      FacebookManager.Instance.CallFBPublishWithScreenshot(
          UICamera.Instance.Screenshot);
      _PauseScene();

      TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
    } else if (SceneManager.Instance != null) {
      // Otherwise a popup offers login. Its delegate requests the listed permissions, and the
      // LOGIN callback carries on to publishing.
      SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
          GenericScene.SetupType.FACEBOOK_LOGIN, "Error",
          "You are not logged in to Facebook", new GenericScene.ResultDeleg(delegate(string a) {
        // Just press login button for them
        FacebookManager.Instance.CallFBLogin(
            "publish_actions, user_friends, email, public_profile",
            false);

        TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
      }));
    }
  }
}
