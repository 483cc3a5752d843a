/*
 * Shows a reward pop-up that offers gems until a video has been watched and coins afterwards, then
 * credits the chosen prize. _InitializeScene decides the prize type from GameParam.HasWatchedVideo
 * and uses it for every icon, caption and reward amount in the prefab. It also wires three
 * buttons: cancel, watch and OK. Watching only starts the rewarded video; the ask part is swapped
 * for the win part through the public OnFocusScene. The OK handler is the only place that credits
 * currency and updates the shared GameParam flags before fading out.
 */
using UnityEngine;
using PRIRORA.UI;
using NotificationID = PRIRORA.Notification.NotificationID;

public class AdPopUpScene : Scene
{
    #region ENUM

    /// <summary>
    /// Selects which currency the pop-up offers; the same value drives the icons, texts, ribbon
    /// number and the amount credited on OK.
    /// </summary>
    public enum CurrencyType
    {
        Coin,
        Gem,
        Size
    }

    #endregion

    //===========================================================================================//
    #region Singleton

    private static AdPopUpScene m_instance = null;

    /// <summary>
    /// Return active Instance
    /// </summary>
    public static AdPopUpScene Instance
    {
        get
        {
            // Holds the instance set by the latest _InitializeScene call, so it is null until a
            // pop-up has been initialized.
            return m_instance;
        }
    }

    #endregion
    //===========================================================================================//

    private const int m_coinReward = 100;
    /// <summary>
    /// Ribbon amounts and credited amounts share these constants, so changing one keeps display and
    /// payout in step: the coin prize pays 100, the gem prize 5.
    /// </summary>
    private const int m_gemReward  = 5;

    /// <summary>
    /// Stays null if the prefab fails to load, which keeps _HasInitializeScene returning false.
    /// </summary>
    private GameObject m_rootObj   = null;

    /// <summary>
    /// Both parts are kept so _OnFocusScene can hide the offer and reveal the result; they remain
    /// null if the prefab lacks them.
    /// </summary>
    private Transform  m_askPart = null;
    private Transform  m_winPart = null;

    /// <summary>
    /// Fixed once during initialization and read again by _OnOKButtonPress, so the credited
    /// currency always matches what was displayed.
    /// </summary>
    private CurrencyType m_prizeType;

    private TouchScreenKeyboard m_keyBoard = null;

    protected override void _InitializeScene(params object[] param)
    {
        // Assigned first so Instance is set even when the root prefab is missing and the method
        // returns early.
        m_instance = this;

        // Preset code
        m_rootObj = ResourceLoader.GetResource(PrefabID.AdPopUpRoot);
        // Example: on a first visit HasWatchedVideo is false, so the pop-up offers gems and shows
        // "5!"; after OK sets the flag, the next pop-up offers coins and shows "100!".
        if (GameParam.HasWatchedVideo)
            m_prizeType = CurrencyType.Coin;
        else
            m_prizeType = CurrencyType.Gem;

        // Returning here skips all wiring, so m_askPart and m_winPart stay null.
        if (m_rootObj == null)
        {
            return;
        }

        // Position correction
        UILib.AutoPositionOnScreen(m_rootObj.transform);

        // Slot 0 is the "text" mesh and slot 1 its nested "text" child; both receive the same
        // caption.
        TextMesh[] t_textMesh = new TextMesh[2];
        
        Transform t_popUpTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");

        if (t_popUpTrans != null)
        {
            UILib.AutoPositionOnScreen(t_popUpTrans);

            // BG
            Transform t_bgTrans = t_popUpTrans.FindChild("bg");
            if(t_bgTrans != null)
            {
                // Stretches the background to the screen size in pixels so it covers the whole
                // view behind the frame.
                UtilityLib.SetLossyScale(t_bgTrans, new Vector3(Screen.width, Screen.height, 1.00f));
            }

            // Frame
            Transform t_frameTrans = t_popUpTrans.FindChild("frame");
            if (t_frameTrans != null)
            {

                Transform t_prizeTrans = t_frameTrans.FindChild("prize");

                if (t_prizeTrans != null)
                {
                    SVGImporter.SVGRenderer t_prizeRenderer = t_prizeTrans.GetComponent<SVGImporter.SVGRenderer>();

                    if (t_prizeRenderer != null)
                    {
                        if (m_prizeType == CurrencyType.Coin)
                            t_prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                        else
                            t_prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                    }
                }

                // Text
                Transform t_textTrans = t_frameTrans.FindChild("text");

                if (t_textTrans != null)
                {
                    t_textMesh[0] = t_textTrans.GetComponent<TextMesh>();
                    Transform t_textTrans2 = t_textTrans.FindChild("text");

                    if (t_textTrans2 != null)
                        t_textMesh[1] = t_textTrans2.GetComponent<TextMesh>();

                    // The caption is written only when both meshes exist, so one missing layer
                    // leaves both prefab texts unchanged.
                    if(t_textMesh[0] != null && t_textMesh[1] != null)
                    {
                        if(m_prizeType == CurrencyType.Gem)
                        {
                            t_textMesh[0].text = "Bonus Gem Chance!";
                            t_textMesh[1].text = "Bonus Gem Chance!";
                        }
                        else
                        {
                            t_textMesh[0].text = "Bonus Coin Chance!";
                            t_textMesh[1].text = "Bonus Coin Chance!";
                        }
                    }
                }

                // Ask Part
                m_askPart = t_frameTrans.FindChild("askPart");

                if(m_askPart != null)
                {
                    Transform t_promptTrans = m_askPart.FindChild("prompt");

                    if(t_promptTrans != null)
                    {
                        TextMesh t_prompt = t_promptTrans.GetComponent<TextMesh>();

                        if(t_prompt != null)
                        {
                            if(m_prizeType == CurrencyType.Gem)
                                t_prompt.text = " View ad for gems?";
                            else
                                t_prompt.text = " View ad for coins?";
                        }
                    }
                    
                    Transform t_buttonTrans = m_askPart.FindChild("cancel button"); /// Cancel button
                    if (t_buttonTrans != null)
                    {
                        // Cancel declines the offer; the pressed sprite replaces the normal one
                        // while held.
                        UIButton t_cancelButton = UILib.AddDefaultButton(t_buttonTrans, _OnRefuseButtonPress);
                        t_cancelButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

                        Transform textTrans = t_buttonTrans.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                        // On hover-over the label drops from y 5 to y -3.48 and its renderer is
                        // hidden; hover-off restores both. The watch and OK buttons repeat this
                        // pattern.
                        t_cancelButton.HoverOffDeleg =
                            delegate()
                            {
                                textTrans.localPosition = new Vector3(0.0f, 5f, 0.0f);
                                textMesh.enabled = true;
                            };

                        t_cancelButton.HoverOverDeleg =
                            delegate()
                            {
                                textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                                textMesh.enabled = false;
                            };
                    }

                    Transform t_watchButton = m_askPart.FindChild("watchButton"); /// Watch button
                    if (t_watchButton != null)
                    {
                        // Watch only starts the video; this scene stays on the ask part until
                        // OnFocusScene is called.
                        UIButton t_okButton = UILib.AddDefaultButton(t_watchButton, _OnWatchButtonPress);
                        t_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                        Transform textTrans = t_watchButton.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                        t_okButton.HoverOffDeleg =
                            delegate()
                            {
                                textTrans.localPosition = new Vector3(0.0f, 5f, 0.0f);
                                textMesh.enabled = true;
                            };

                        t_okButton.HoverOverDeleg =
                            delegate()
                            {
                                textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                                textMesh.enabled = false;
                            };
                    }
                }

                // Win Part
                m_winPart = t_frameTrans.FindChild("winPart");

                if (m_winPart != null)
                {
                    Transform t_buttonTrans = m_winPart.FindChild("okButton"); /// OK button
                    if (t_buttonTrans != null)
                    {
                        // OK lives in the win part, so it can be pressed only after OnFocusScene
                        // has revealed that part.
                        UIButton t_okButton = UILib.AddDefaultButton(t_buttonTrans, _OnOKButtonPress);
                        t_okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                        Transform textTrans = t_buttonTrans.FindChild("text");
                        MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
                        t_okButton.HoverOffDeleg =
                            delegate()
                            {
                                textTrans.localPosition = new Vector3(0.0f, 5f, 0.0f);
                                textMesh.enabled = true;
                            };

                        t_okButton.HoverOverDeleg =
                            delegate()
                            {
                                textTrans.localPosition = new Vector3(0.0f, -3.48f, 0.0f);
                                textMesh.enabled = false;
                            };
                    }

                    Transform t_numberTrans = m_winPart.FindChild("ribbon/number");
                    if(t_numberTrans != null)
                    {
                        TextMesh t_numberText = t_numberTrans.GetComponent<TextMesh>();

                        if(t_numberText != null)
                        {
                            // The ribbon shows the reward followed by "!", for example "100!" for
                            // coins.
                            if (m_prizeType == CurrencyType.Coin)
                                t_numberText.text = m_coinReward.ToString() + "!";
                            else
                                t_numberText.text = m_gemReward.ToString() + "!";
                        }
                    }

                    // Reuses the local declared for the frame's prize icon, this time for the
                    // ribbon icon in the win part.
                    t_prizeTrans = m_winPart.FindChild("ribbon/prizeIcon");
                    if (t_prizeTrans != null)
                    {
                        SVGImporter.SVGRenderer t_prizeRenderer = t_prizeTrans.GetComponent<SVGImporter.SVGRenderer>();
                        if (t_prizeRenderer != null)
                        {
                            if (m_prizeType == CurrencyType.Coin)
                                t_prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconCoin);
                            else
                                t_prizeRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);
                        }
                    }
                }
            }
        }

    } // End of - _InitializeScene -

    /// <summary>
    /// Uses UtilityLib.CheckIfOneIsNull on m_rootObj. While the root is missing it returns false
    /// and starts no transition. Once the root is present it starts the fade-out and returns true.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        // Wait until init is done
        if (UtilityLib.CheckIfOneIsNull(m_rootObj))
        {
            return false;
        }

        TransitionAnimationManager.StartTransition(
            TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        return true;
    } // End of - _HasInitializeScene -

    protected override void _UpdateScene(float dt)
    {
       
    } // End of - _UpdateScene -

    /// <summary>
    /// Swaps the offer for the result screen. It relies on both parts having been found during
    /// initialization, because neither is null-checked here.
    /// </summary>
    private void _OnFocusScene()
    {
        m_askPart.gameObject.SetActive(false);
        m_winPart.gameObject.SetActive(true);
    }

    private void _OnExitScene()
    {
        // UIManager.IsActive is set to false before the fade-in begins.
        // SceneManager.ExitCurrentScene runs only in the transition's completion callback.
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(
            TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
            delegate()
            {
                if (SceneManager.Instance != null)
                {
                    SceneManager.Instance.ExitCurrentScene();
                }
            });
    }

    /// <summary>
    /// Public entry point that switches the pop-up to its win state.
    /// </summary>
    public void OnFocusScene()
    {
        _OnFocusScene();
    }

    private void _OnRefuseButtonPress()
    {
        // Declining resets the ad status and leaves without crediting anything or touching the
        // GameParam flags.
        PRIRORA.Ads.AdManager.Instance.ResetVideoAdStatus();
        _OnExitScene();
    } // End of - _OnRefuseButtonPress()

    private void _OnWatchButtonPress()
    {
        // WillReset is cleared before the video plays; only _OnOKButtonPress sets it back to true.
        GameParam.WillReset = false;
        PRIRORA.Ads.AdManager.Instance.PlayRewardedVideo();
    } // End of - _OnWatchButtonPress()

    private void _OnOKButtonPress()
    {
        PRIRORA.Ads.AdManager.Instance.ResetVideoAdStatus();

        // Credits the currency chosen at initialization to the cafe: 100 coins or 5 gems.
        if (m_prizeType == CurrencyType.Coin)
            GameManager.Instance.GetCafe.AddCoins(m_coinReward);
        else
            GameManager.Instance.GetCafe.AddGems(m_gemReward);
        // HasWatchedVideo makes every later pop-up offer coins. WillReset is restored here, after
        // being cleared by the watch button.
        GameParam.HasWatchedVideo = true;
        GameParam.WillReset = true;
        _OnExitScene();
    }
    
}
