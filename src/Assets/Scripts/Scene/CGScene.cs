/*
 * Shows the CG album, one page per senpai. Initialization loads the album root prefab, places it,
 * wires the back and arrow buttons, and shows page 0. Each page shows the name (or "???" if not
 * yet seen), an "n/total" page number and two CG slots. A slot shows its image once unlocked and
 * an empty frame before.
 */
using UnityEngine;

/// <summary>
/// The CG album: one page per senpai, his dates' CGs shown once unlocked, an empty frame before.
/// </summary>
public class CGScene : Scene {
  GameObject m_rootObj;
  int m_pageIndex;

  protected override void _InitializeScene(params object[] param) {
    // If the prefab is missing, initialization stops here, and _HasInitializeScene keeps reporting
    // false.
    m_rootObj = ResourceLoader.GetResource(PrefabID.AlbumRoot, true);
    if (m_rootObj == null) {
      return;
    }

    _SetUpRoot(m_rootObj);

    _AddButton(m_rootObj, "UPPER_LEFT/back button", _ExitThroughBlack, SVGAssetID.BackButtonPress);
    _AddButton(m_rootObj, "MIDDLE_CENTER/left arrow", () => _ShowPage(m_pageIndex - 1), SVGAssetID.ArrowButtonPress);
    _AddButton(m_rootObj, "MIDDLE_CENTER/right arrow", () => _ShowPage(m_pageIndex + 1), SVGAssetID.ArrowButtonPress);

    _ShowPage(0);
  }

  /// <summary>
  /// Starts the fade from black only once the root exists.
  /// </summary>
  protected override bool _HasInitializeScene() {
    if (m_rootObj == null) {
      return false;
    }

    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

    return true;
  }

  public override void OnDeviceBackButtonPress() {
    _ExitThroughBlack();
  }

  void _ShowPage(int pageIndex) {
    // Wraps both ways: -1 becomes MAX_NUM_SENPAI-1 and MAX_NUM_SENPAI becomes 0. Adding MAX first
    // keeps the operand non-negative, since C# % keeps the sign of a negative dividend.
    m_pageIndex = (pageIndex + CharacterManager.MAX_NUM_SENPAI) % CharacterManager.MAX_NUM_SENPAI;
    Character character = CharacterManager.Instance.GetCharacterFromIndex(m_pageIndex);
    Transform middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER");

    UtilityLib.ChangeText(middleCenter.FindChild("name"),
      DataManager.Instance.IsSenpaiSeen(m_pageIndex) ? character.CharacterName : "???");
    UtilityLib.ChangeText(middleCenter.FindChild("page number"),
      (m_pageIndex + 1).ToString() + "/" + CharacterManager.MAX_NUM_SENPAI.ToString());

    // Slot 1 holds his second date, or his second CG for the senpais that have one.
    bool hasSecondCG = CGEventScene.s_secondDateSprites.ContainsKey(m_pageIndex);
    // With CGNum 2, slots 0 and 1 are his two dates. With CGNum 1, slot 1 is the second CG, and it
    // is hidden unless s_secondDateSprites has his index.
    for (int i = 0; i < 2; ++i) {
      Transform slot = middleCenter.FindChild("cg " + i.ToString());
      bool isSecondCG = i >= character.CGNum;
      UtilityLib.SafeSetActive(slot, !isSecondCG || hasSecondCG);

      // A second CG needs both a sprite entry and IsSecondCGUnlocked; a first-date CG depends on
      // interest level through IsCGUnlocked.
      bool isUnlocked = isSecondCG ? hasSecondCG && character.IsSecondCGUnlocked(0) : character.IsCGUnlocked(i);
      UtilityLib.SafeSetActive(slot.FindChild("frame"), !isUnlocked);
      UtilityLib.SafeSetActive(slot.FindChild("image"), isUnlocked);
      if (isUnlocked) {
        // The sprite comes from s_secondDateSprites for the second CG, or from
        // s_dateSprites[page][slot] for his dates.
        UtilityLib.ChangeSprite(slot.FindChild("image"), ResourceLoader.GetResource(isSecondCG
          ? CGEventScene.s_secondDateSprites[m_pageIndex] : CGEventScene.s_dateSprites[m_pageIndex][i]));
      }
    }
  }
}
