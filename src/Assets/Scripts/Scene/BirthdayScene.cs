/*
 * Shows a birthday popup for one character, chosen by the index in param[0], with an optional
 * countdown flag in param[1]. _InitializeScene instantiates the Birthday Root prefab under the
 * scene root. It puts the character's model in the middle, fills the ribbon and body text for
 * either a countdown or a cake-given message, and wires the OK button. Pressing OK exits the
 * scene. If the popup was not a countdown, it also unlocks that character's birthday CG and opens
 * CGEventScene.
 */
using System;
using PRIRORA.UI;
using UnityEngine;

public class BirthdayScene : Scene {

  /// <summary>
  /// Instance of the Birthday Root prefab, parented under Root. It stays null when no parameters
  /// arrive or the prefab fails to load, and _HasInitializeScene then reports false.
  /// </summary>
  GameObject m_rootObj;

  /// <summary>
  /// Read from the optional param[1]. False, the default, means the cake was already given; true
  /// means the screen announces an upcoming or same-day birthday.
  /// </summary>
  bool m_isCountdown;
  /// <summary>
  /// Stays -1 until param[0] sets it. It is used to look up the character and its idle animation,
  /// and later to unlock that character's birthday CG.
  /// </summary>
  int m_charIndex = -1;

  protected override void _InitializeScene(params object[] param) {
    if (param == null || param.Length < 1) {
      return;
    }

    GameParam.WillCloseMenu = true;
    m_charIndex = (int)param[0];
    if (param.Length == 2) {
      m_isCountdown = (bool)param[1];
    }

    m_rootObj = Resources.Load<GameObject>("Prefabs/Birthday Root");
    if (m_rootObj != null) {
      m_rootObj = UnityEngine.Object.Instantiate(m_rootObj) as GameObject;
      m_rootObj.transform.localScale = Main.Instance.AspectScale;
      m_rootObj.transform.parent = Root.transform;
    }

    UILib.AutoPositionOnScreen(m_rootObj);

    Transform bgTrans = m_rootObj.transform.FindChild("bg");
    Transform middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");
    if (middleCenter == null) {
      return;
    }

    Transform cakeTrans = middleCenter.FindChild("cake");
    Transform okButtonTrans = middleCenter.FindChild("ok button");
    Transform textTrans = middleCenter.FindChild("text");
    Transform ribbonTextTrans = middleCenter.FindChild("ribbon/text");

    Character character = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex);
    PrefabID charId = character.GetCharacterPrefabID();
    GameObject charObj = ResourceLoader.GetResource(charId, true);
    if (charObj != null) {
      charObj.transform.parent = middleCenter;
      charObj.transform.localPosition = Vector3.zero;
      charObj.transform.localScale = Vector3.one * 0.5f;

      // Adding 1000 to each SVG renderer's sorting order and moving it to the UI layer draws the
      // character model above the popup's own art.
      SVGImporter.SVGRenderer[] charSvgs =
          charObj.GetComponentsInChildren<SVGImporter.SVGRenderer>();
      if (charSvgs != null) {
        int layer = LayerMask.NameToLayer("UI");
        for (int i = 0; i < charSvgs.Length; ++i) {
          if (charSvgs[i] != null) {
            charSvgs[i].sortingOrder += 1000;
            charSvgs[i].gameObject.layer = layer;
          }
        }
      }

      Animator charAnimator = charObj.GetComponent<Animator>();
      if (charAnimator != null) {
        charAnimator.Play(CharacterManager.m_characterIdleAnimation[m_charIndex]);
      }
    }

    if (character != null) {
      string charName = character.CharacterName;
      if (m_isCountdown) {
        // The countdown hides the cake and picks wording by days left. 0 gives the "Today is"
        // text, 1 gives the singular "day left", and any other count, such as 3, gives "3 days
        // left".
        cakeTrans.gameObject.SetActive(false);
        int daysBeforeBday = character.DaysBeforeBday;
        if (daysBeforeBday == 0) {
          UtilityLib.ChangeText(ribbonTextTrans, "Today is\n" + charName + "'s\nBirthday!");
          UtilityLib.ChangeText(textTrans, "Tap and greet him when he visits\n"
              + "to get a special surprise!");
        } else if (daysBeforeBday == 1) {
          UtilityLib.ChangeText(ribbonTextTrans, daysBeforeBday.ToString()
              + " day left before\n" + charName + "'s Birthday!");
          UtilityLib.ChangeText(textTrans, "Be sure to greet him\nby then to get a "
              + "special surprise!");
        } else {
          UtilityLib.ChangeText(ribbonTextTrans, daysBeforeBday.ToString()
              + " days left before\n" + charName + "'s Birthday!");
          UtilityLib.ChangeText(textTrans, "Be sure to greet him\nby then to get a "
              + "special surprise!");
        }
      } else {
        UtilityLib.ChangeText(ribbonTextTrans, "It's " + charName + "'s\nBirthday!");
        UtilityLib.ChangeText(textTrans, "You gave " + charName + "\na birthday cake!");
      }
    }

    if (bgTrans != null) {
      // The background is stretched to the full screen size in pixels, so it covers the whole view
      // whatever the aspect.
      UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));
    }

    if (okButtonTrans != null) {
      UIButton okButton = UILib.AddDefaultButton(okButtonTrans, _OnOkButtonPress);
      okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
          ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

      Transform textTrans2 = okButtonTrans.FindChild("text");
      MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
      // The button swaps to the pressed sprite on hover. These handlers move the label from y 5
      // down to -3.48 and hide it while hovered, then restore it on hover off.
      okButton.HoverOffDeleg = () => {
        textTrans2.localPosition = new Vector3(0.0f, 5.0f, 0.0f);
        textMesh2.enabled = true;
      };
      okButton.HoverOverDeleg = () => {
        textTrans2.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
        textMesh2.enabled = false;
      };
    }
  }

  protected override bool _HasInitializeScene() {
    if (m_rootObj == null) {
      return false;
    }

    return true;
  }

  void _OnOkButtonPress() {
    if (SceneManager.Instance == null) {
      return;
    }

    // The scene is exited first in every case. Only the cake-given case then marks the birthday CG
    // as viewable and opens CGEventScene for this character with the BDAY_DATE type and
    // VIEWED_ONCE status.
    SceneManager.Instance.ExitCurrentScene();

    if (!m_isCountdown) {
      DatabaseManager.Instance.SetCanSeeBdayCG(m_charIndex, true);
      SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(m_charIndex, (int)CGType.BDAY_DATE,
          (int)EventViewerData.Status.VIEWED_ONCE);
    }
  }
}
