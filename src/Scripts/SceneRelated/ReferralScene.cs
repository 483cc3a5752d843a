using UnityEngine;
using PRIRORA.UI;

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
        m_rootObj = Resources.Load<GameObject>("Prefabs/Referral Root");
        if (m_rootObj == null)
        {
            return;
        }

        m_rootObj = Object.Instantiate(m_rootObj) as GameObject;
        m_rootObj.transform.parent = Root.transform;

        UILib.AutoPositionOnScreen(m_rootObj);
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1.0f));

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/id/text"), SystemInfo.deviceUniqueIdentifier);

        Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButton != null)
        {
            UIButton button = UILib.AddDefaultButton(backButton, _ExitThroughBlack);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }

        Transform infoButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/info button");
        if (infoButton != null)
        {
            UIButton button = UILib.AddDefaultButton(infoButton, () =>
            {
                m_willShowRulesTwo = true;
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REFERRAL_POPUP_ONE,
                    "Friend Rewards", string.Empty);
            });
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
        }

        Transform redeemButton = m_rootObj.transform.FindChild("MIDDLE_CENTER/redeem button");
        if (redeemButton != null)
        {
            UIButton button = UILib.AddDefaultButton(redeemButton, () =>
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.REDEEM_CODE,
                    "Redeem Code", "Enter your Friend\nReward Code:"));
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
        }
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
