/*
 * Builds the friend-rewards screen and opens its popups as child scenes. The info button sets
 * m_willShowRulesTwo and opens the first rules popup; when this scene is next unpaused,
 * _UnpauseScene sees the flag and opens the second. The redeem button opens the code-entry popup,
 * and back leaves through black.
 */
using UnityEngine;

/// <summary>
/// Friend rewards, from the café menu: the player's ID to give to a friend, how the rewards work, and
/// the code that redeems them.
/// </summary>
public class ReferralScene : Scene
{
    private GameObject m_rootObj;
    private bool m_willShowRulesTwo = false;

    protected override void _InitializeScene(params object[] param)
    {
        // Loaded straight from Resources rather than through ResourceLoader, so it is instantiated
        // and parented to Root here by hand.
        m_rootObj = Resources.Load<GameObject>("Prefabs/Referral Root");
        if (m_rootObj == null)
        {
            return;
        }

        m_rootObj = Object.Instantiate(m_rootObj) as GameObject;
        m_rootObj.transform.parent = Root.transform;

        _SetUpRoot(m_rootObj);

        // The ID shown is Unity's SystemInfo.deviceUniqueIdentifier for this device.
        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/id/text"), SystemInfo.deviceUniqueIdentifier);

        _AddButton(m_rootObj, "UPPER_LEFT/back button", _ExitThroughBlack, SVGAssetID.BackButtonPress);

        _AddButton(m_rootObj, "MIDDLE_CENTER/info button", () =>
        {
            m_willShowRulesTwo = true;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REFERRAL_POPUP_ONE,
                "Friend Rewards", string.Empty);
        }, SVGAssetID.BlueButtonPress);

        _AddButton(m_rootObj, "MIDDLE_CENTER/redeem button", () =>
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REDEEM_CODE,
                "Redeem Code", "Enter your Friend\nReward Code:"), SVGAssetID.BlueButtonPress);
    }

    protected override bool _HasInitializeScene()
    {
        return _HasLoadedRoot(m_rootObj);
    }

    protected override void _UnpauseScene()
    {
        // the rules' "Next" leads to their second page
        if (m_willShowRulesTwo)
        {
            // Cleared before the second popup opens, so later unpauses, including the one after
            // that popup, open nothing.
            m_willShowRulesTwo = false;
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REFERRAL_POPUP_TWO,
                "Friend Rewards", string.Empty);
        }
    }

    public override void OnDeviceBackButtonPress()
    {
        _ExitThroughBlack();
    }
}
