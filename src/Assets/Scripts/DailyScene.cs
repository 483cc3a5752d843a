/*
 * Runs the daily-reward screen. It loads one prefab and wires four panels under MIDDLE_CENTER: an
 * intro with an ok button, a grid of numbered doors, a reward card and a final-present card, plus
 * a no-internet panel. DataManager's day count picks today's door and reward. Setup builds a
 * paused shake animation on today's door and stores the matching grant in m_deleg. Pressing ok, or
 * the automatic press used when offline or when all rewards are done, swaps the intro for the
 * doors and resumes that shake; its chain of star and fade animations ends in _OnFinishAnim, which
 * shows the reward or final card, grants or resets progress and saves, and the cards' ok buttons
 * leave through _OnExitScene.
 */
using UnityEngine;
using System;

public class DailyScene : Scene
{

    /// <summary>
    /// Instantiated DailyRoot prefab. Every panel below is found under it by path, and
    /// _HasInitializeScene needs it to be set.
    /// </summary>
    private GameObject m_rootObj;
    
    /// <summary>
    /// Intro panel MIDDLE_CENTER/0. It is hidden when the door sequence starts, or at the end of
    /// setup when all rewards are already done.
    /// </summary>
    private GameObject m_firstObj;
    /// <summary>
    /// Door grid MIDDLE_CENTER/1. It is built hidden, shown by _OnOkButtonPress and hidden again by
    /// _OnFinishAnim.
    /// </summary>
    private GameObject m_secondObj;
    /// <summary>
    /// Reward card MIDDLE_CENTER/2, shown by _OnFinishAnim for every index except the last.
    /// </summary>
    private GameObject m_thirdObj;
    /// <summary>
    /// Frame under MIDDLE_CENTER, switched off together with the door grid when the unlock chain
    /// ends.
    /// </summary>
    private GameObject m_frameObj;
    /// <summary>
    /// Final-present card MIDDLE_CENTER/3, shown instead of the reward card when m_isLast is set.
    /// </summary>
    private GameObject m_fourthObj;
    /// <summary>
    /// No-internet panel. _OnOkButtonPress opens it when offline, and _UpdateScene closes it once a
    /// check finds a connection.
    /// </summary>
    private GameObject m_errorObj;

    /// <summary>
    /// True when today's index is 15. _OnFinishAnim then shows the final card, marks the set
    /// complete and resets the day count instead of calling m_deleg.
    /// </summary>
    private bool m_isLast;

    private delegate void AddReward();
    /// <summary>
    /// Grant for today's reward, chosen by the switch on the day index. Nothing is granted at
    /// setup; it runs once, from _OnFinishAnim.
    /// </summary>
    private AddReward m_deleg;
    
    /// <summary>
    /// Holds only the intro panel's ok button. _UpdateScene requires it to be set before it reacts
    /// to a finished internet check.
    /// </summary>
    private PRIRORA.UI.UIButton m_okButton;

    /// <summary>
    /// Shake on today's door, created paused during setup and resumed by _OnOkButtonPress. It stays
    /// null when no door matches the index.
    /// </summary>
    private PRIRORA.Animation.AnimationBehavior m_unlockAnim;
    
    protected override void _InitializeScene(params System.Object[] param)
    {
        // Cleared on entry; _OnExitScene and _OnFinishAnim set it true again.
        GameParam.WillReset = false;

        m_rootObj = ResourceLoader.GetResource(PrefabID.DailyRoot, true);

        // Without the prefab or DataManager, all panel fields stay null, so _HasInitializeScene
        // reports false.
        if (m_rootObj == null || DataManager.Instance == null)
        {
            return;
        }
        
        UILib.AutoPositionOnScreen(m_rootObj);

        // Stretches the backdrop's world scale to the screen size in pixels.
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT"), false);

        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/1/menu"), false);

        Transform frame = m_rootObj.transform.FindChild("MIDDLE_CENTER/frame");

        if (frame != null)
        {
            m_frameObj = frame.gameObject;
        }

        Transform firstObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/0");

        if (firstObj != null)
        {
            Transform okButtonObj = firstObj.FindChild("ok button");

            if (okButtonObj != null)
            {
                // The intro ok button starts the door sequence rather than leaving; it is kept in
                // m_okButton for _UpdateScene.
                m_okButton = UILib.AddDefaultButton(okButtonObj, _OnOkButtonPress);
                // Swaps to the blue pressed sprite while the button is held.
                m_okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans = okButtonObj.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                // Hover off puts the label back at y 5 and shows it. Hover over moves it to y
                // -3.48 and hides it, so the label only shows on the resting sprite. The same pair
                // is repeated for every button in this scene.
                m_okButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };

                m_okButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
            }

            m_firstObj = firstObj.gameObject;
        }

        // Raw day count. Below it is mapped to a door index so that a count above 15, or one of
        // -1, still lands on a door.
        int index = DataManager.Instance.GetDaysPlaying();

        // Past the last door: if the set was finished, the count is reset and index becomes 1;
        // otherwise index is held at 15 so the final door plays again. Example: a count of 20 with
        // HasCompletedDailyRewards false gives index 15, and m_isLast becomes true further down.
        if (index > 15 && DataManager.Instance != null)
        {
            if (DataManager.Instance.HasCompletedDailyRewards)
            {
                DataManager.Instance.ResetDaysPlaying();
                index = 1;
            }
            else
            {
                index = 15;
            }
        }

        // -1 marks a first visit. It is recorded through SetHasGotFirstReward and mapped to door
        // 0, whose reward is three Premium Beans.
        if (index == -1)
        {
            DataManager.Instance.SetHasGotFirstReward();

            index = 0;
        }

        // Read after the possible reset above. At the end of setup it decides whether the intro is
        // skipped.
        bool hasCompletedAll = DataManager.Instance.HasCompletedDailyRewards;

        Transform secondObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/1");

        if (secondObj != null)
        {
            m_secondObj = secondObj.gameObject;

            // root1 holds doors 0 to 8 and root2 holds doors 9 to 15, each child named by its
            // number. Only one set is shown at a time.
            Transform doorOne = secondObj.FindChild("root1");
            Transform doorTwo = secondObj.FindChild("root2");
            Transform starRoot = secondObj.FindChild("star root");
            Transform lastDoor = doorTwo.FindChild("15");

            // Index 15 is the final present; _OnFinishAnim branches on this flag.
            if (index == 15)
            {
                m_isLast = true;
            }

            //16th door will not be recycled if user gets raib on first play
            if (hasCompletedAll && lastDoor.gameObject != null)
            {
                lastDoor.gameObject.SetActive(false);
            }

            //play 1 to 9
            if (index < 9)
            {
                //hide last set of doors
                if (doorTwo.gameObject != null)
                {
                    doorTwo.gameObject.SetActive(false);
                }

                // Doors before today lose their closed cover, so they show as opened. Every door
                // from today on keeps its cover, sorted 10 steps higher and labelled with its
                // 1-based number; for example, door 3 reads 4.
                for (int i = 0; i < 9; i++)
                {
                    Transform tChild = doorOne.FindChild(i.ToString());

                    Transform closeTrans = tChild.FindChild("closed");

                    SVGImporter.SVGRenderer block = null;

                    // The third child of the closed cover is the piece that is faded out at the
                    // end of the unlock.
                    if (closeTrans != null && closeTrans.GetChild(2) != null)
                    {
                        block = closeTrans.GetChild(2).GetComponent<SVGImporter.SVGRenderer>();
                    }

                    if (i < index)
                    {
                        if (closeTrans.gameObject != null)
                        {
                            closeTrans.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (closeTrans != null)
                        {
                            SVGImporter.SVGRenderer[] closedAssets = closeTrans.GetComponentsInChildren<SVGImporter.SVGRenderer>();
                            
                            //bring closed part up front so that we can do unlock anim
                            if (closedAssets != null)
                            {
                                foreach (SVGImporter.SVGRenderer closedAsset in closedAssets)
                                {
                                    if (closedAsset != null)
                                    {
                                        closedAsset.sortingOrder += 10;
                                    }
                                }
                            }

                            TextMesh closedText = closeTrans.GetComponentInChildren<TextMesh>();

                            if (closedText != null)
                            {
                                closedText.renderer.sortingOrder += 10;

                                closedText.text = (i + 1).ToString();
                            }
                        }

                        //play a reward anim
                        if (i == index)
                        {
                            // The star is moved onto today's door at zero scale, so it stays
                            // invisible until the unlock grows it.
                            starRoot.parent = tChild;
                            starRoot.localScale = Vector3.zero;
                            starRoot.localPosition = Vector3.zero;

                            // Rocks the cover between +2.5 and -2.5 about the z axis, with 20 as
                            // passed. It is paused straight after creation, so nothing moves until
                            // the intro ok press.
                            m_unlockAnim = AnimationLib.PingPongRotationGameObject(closeTrans.gameObject, Vector3.forward * 2.5f, Vector3.forward * -2.5f, 20f);
                            // When the shake ends, the cover's first two children are hidden and
                            // the star grows to full size over one second. Meanwhile the
                            // LerpAlphaColorChange at the end of this callback runs on block. When
                            // the star finishes, it is hidden again and a second fade on block
                            // starts, and that fade's end calls _OnFinishAnim.
                            m_unlockAnim.onEnd = () =>
                                {
                                    UtilityLib.SafeSetActive(closeTrans.GetChild(0), false);
                                    UtilityLib.SafeSetActive(closeTrans.GetChild(1), false);

                                    PRIRORA.Animation.AnimationBehavior star = AnimationLib.LerpLocalScaleGameObject(starRoot.gameObject, Vector3.one, 1f);
                                    star.onEnd = () =>
                                        {
                                            starRoot.localScale = Vector3.zero;

                                            //fade out the frame, close-up and reveal the interior
                                            PRIRORA.Animation.AnimationBehavior fade = AnimationLib.LerpAlphaColorChange(block, 0f, 0.001f, 0.3f);
                                            fade.onEnd = _OnFinishAnim;
                                        };

                                    AnimationLib.LerpAlphaColorChange(block, 1f, 0f, 0.3f);
                                };

                            m_unlockAnim.Pause();
                        }
                    }
                }
            }
            //play 10 to 16
            else
            {
                //hide first set of doors
                if (doorOne.gameObject != null)
                {
                    doorOne.gameObject.SetActive(false);
                }

                //assumes that there is 16 doors in root 2
                for (int i = 9; i < 16; i++)
                {
                    // Same pass as the first set for doors 9 to 15, whose labels read 10 to 16
                    // when set.
                    Transform tChild = doorTwo.FindChild(i.ToString());

                    Transform closeTrans = tChild.FindChild("closed");

                    SVGImporter.SVGRenderer block = null;

                    // A door with no child named closed uses its first child as the cover, and
                    // that child's own renderer as block. Otherwise block is the third child of
                    // closed, as in the first set.
                    if (closeTrans == null)
                    {
                        closeTrans = tChild.GetChild(0);

                        if (closeTrans != null)
                        {
                            block = closeTrans.GetComponent<SVGImporter.SVGRenderer>();
                        }
                    }
                    else
                    {
                        block = closeTrans.GetChild(2).GetComponent<SVGImporter.SVGRenderer>();
                    }

                    if (i < index)
                    {
                        if (closeTrans != null)
                        {
                            closeTrans.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Door 15 keeps its sorting order and label as they are in the prefab.
                        if (i != 15 && closeTrans != null)
                        {
                            SVGImporter.SVGRenderer[] closedAssets = closeTrans.GetComponentsInChildren<SVGImporter.SVGRenderer>();

                            //bring closed part up front so that we can do unlock anim
                            if (closedAssets != null)
                            {
                                foreach (SVGImporter.SVGRenderer closedAsset in closedAssets)
                                {
                                    if (closedAsset != null)
                                    {
                                        closedAsset.sortingOrder += 10;
                                    }
                                }
                            }

                            TextMesh closedText = closeTrans.GetComponentInChildren<TextMesh>();

                            if (closedText != null)
                            {
                                closedText.renderer.sortingOrder += 10;

                                closedText.text = (i + 1).ToString();
                            }
                        }

                        //play a reward anim
                        if (i == index)
                        {
                            starRoot.parent = tChild;
                            starRoot.localScale = Vector3.zero;
                            starRoot.localPosition = Vector3.zero;

                            // Copies i because a for-loop variable is one variable shared by every
                            // iteration. The callback runs after the loop ends, when i would
                            // already read 16.
                            int counter = i;

                            m_unlockAnim = AnimationLib.PingPongRotationGameObject(closeTrans.gameObject, Vector3.forward * 2.5f, Vector3.forward * -2.5f, 20f);
                            m_unlockAnim.onEnd = () =>
                                {
                                    // On door 15 the cover's first two children are left visible
                                    // when the shake ends.
                                    if (counter != 15)
                                    {
                                        UtilityLib.SafeSetActive(closeTrans.GetChild(0), false);
                                        UtilityLib.SafeSetActive(closeTrans.GetChild(1), false);
                                    }
                                    PRIRORA.Animation.AnimationBehavior star = AnimationLib.LerpLocalScaleGameObject(starRoot.gameObject, Vector3.one, 1f);
                                    star.onEnd = () =>
                                        {
                                            starRoot.localScale = Vector3.zero;

                                            //fade out the frame, close-up and reveal the interior
                                            PRIRORA.Animation.AnimationBehavior fade = AnimationLib.LerpAlphaColorChange(block, 0f, 0.001f, 0.3f);
                                            fade.onEnd = _OnFinishAnim;
                                        };

                                    AnimationLib.LerpAlphaColorChange(block, 1f, 0f, 0.3f);
                                };

                            m_unlockAnim.Pause();
                        }
                    }
                }
            }
            

            // The door grid stays hidden until _OnOkButtonPress shows it.
            m_secondObj.SetActive(false);
        }

        Transform thirdObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/2");

        if (thirdObj != null)
        {
            m_thirdObj = thirdObj.gameObject;

            // This card's ok button leaves the scene; the reward itself is already granted by
            // then.
            Transform okButtonObj = thirdObj.FindChild("ok button");

            if (okButtonObj != null)
            {
                PRIRORA.UI.UIButton okButton = UILib.AddDefaultButton(okButtonObj, _OnExitScene);
                okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans = okButtonObj.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                okButton.HoverOffDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, 5f, 0f);
                        textMesh.enabled = true;
                    };

                okButton.HoverOverDeleg = () =>
                    {
                        textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                        textMesh.enabled = false;
                    };
            }

            // icon and count show a currency amount, while text and item show a named bean pack.
            // Most cases hide the pair they do not use.
            Transform iconTrans = thirdObj.FindChild("icon");
            Transform countTrans = thirdObj.FindChild("count");

            Transform descText = thirdObj.FindChild("text");

            Transform imgTrans = thirdObj.FindChild("item");

            SVGImporter.SVGRenderer iconRenderer = iconTrans.GetComponent<SVGImporter.SVGRenderer>();
            SVGImporter.SVGRenderer imgRenderer = imgTrans.GetComponent<SVGImporter.SVGRenderer>();

            // Each case only fills the card and stores the grant in m_deleg. Example: index 2
            // shows a gem icon with 30, and _OnFinishAnim later calls IncreaseGems(30).
            switch (index)
            {
                case 0:
                    iconTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(descText, "Premium Beans x3");

                    m_deleg = () =>
                        {
                            if (GameManager.Instance != null)
                            {
                                // Adds three beans to CoffeeList entry 1, one call per bean. The
                                // Gourmet, Golden and Magic packs below do the same on entries 2,
                                // 3 and 4.
                                for (int i = 0; i < 3; i++)
                                {
                                    GameManager.Instance.GetCafe.CoffeeList[1].AddCount(1);
                                }
                            }
                        };
                    
                    break;
                case 1:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "150");

                    m_deleg = () =>
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseCoins(150);
                            }
                        };
                    
                    break;
                case 2:
                    imgTrans.gameObject.SetActive(false);
                    
                    // Replaces the icon graphic with the gem; cases that leave it alone keep the
                    // prefab's icon with a coin amount.
                    iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);

                    UtilityLib.ChangeText(countTrans, "30");

                    m_deleg = () =>
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseGems(30);
                            }
                        };
                    
                    break;
                case 3:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "200");

                    m_deleg = () =>
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseCoins(200);
                            }
                        };
                    
                    break;
                case 4:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "250");

                    m_deleg = () =>
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseCoins(250);
                            }
                        };
                    
                    break;
                case 5:
                    iconTrans.gameObject.SetActive(false);

                    //show 3x Gourmet Beans
                    UtilityLib.ChangeText(descText, "Gourmet Beans x3");
                    imgRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Gourmet_Beans);

                    m_deleg = () =>
                        {
                            if (GameManager.Instance != null)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    GameManager.Instance.GetCafe.CoffeeList[2].AddCount(1);
                                }
                            }
                        };
                    
                    break;
                case 6:
                    imgTrans.gameObject.SetActive(false);

                    iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);

                    UtilityLib.ChangeText(countTrans, "30");

                    m_deleg = () =>
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseGems(30);
                            }
                        };
                   
                    break;
                case 7:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "200");

                    m_deleg = () =>
                        {
                            if (DataManager.Instance != null)
                            {
                                DataManager.Instance.IncreaseCoins(200);
                            }
                        };
                    
                    break;
                case 8:
                    iconTrans.gameObject.SetActive(false);

                    //show 3x Golden Beans
                    UtilityLib.ChangeText(descText, "Golden Beans x3");
                    imgRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Golden_Beans);

                    m_deleg = () =>
                        {
                            if (GameManager.Instance != null)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    GameManager.Instance.GetCafe.CoffeeList[3].AddCount(1);
                                }
                            }
                        };
                    
                    break;
                case 9:
                    iconTrans.gameObject.SetActive(false);

                    //show 3x Magic Beans
                    UtilityLib.ChangeText(descText, "Magic Beans x3");
                    imgRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.Magic_Beans);

                    m_deleg = () =>
                        {
                            if (GameManager.Instance != null)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    GameManager.Instance.GetCafe.CoffeeList[4].AddCount(1);
                                }
                            }
                        };
                    
                    break;
                case 10:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "300");

                    m_deleg = () =>
                    {
                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.IncreaseCoins(300);
                        }
                    };
                    
                    break;
                case 11:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "500");

                    m_deleg = () =>
                    {
                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.IncreaseCoins(500);
                        }
                    };
                    
                    break;
                case 12:
                    imgTrans.gameObject.SetActive(false);

                    iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);

                    UtilityLib.ChangeText(countTrans, "50");
                    
                    m_deleg = () =>
                    {
                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.IncreaseGems(50);
                        }
                    };
                    
                    break;
                case 13:
                    imgTrans.gameObject.SetActive(false);

                    iconRenderer.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.IconGem);

                    UtilityLib.ChangeText(countTrans, "50");

                    m_deleg = () =>
                    {
                        if (DataManager.Instance != null)
                        {
                            DataManager.Instance.IncreaseGems(50);
                        }
                    };
                    
                    break;
                case 14:
                    imgTrans.gameObject.SetActive(false);

                    UtilityLib.ChangeText(countTrans, "1000");

                    m_deleg = () =>
                    {
                        if (DataManager.Instance != null)
                        {
                            // The last regular reward also resets the day count when the whole set
                            // had already been finished before.
                            if (DataManager.Instance.HasCompletedDailyRewards)
                            {
                                DataManager.Instance.ResetDaysPlaying();
                            }

                            DataManager.Instance.IncreaseCoins(1000);
                        }
                    };
                   
                    break;
                case 15:
                    m_deleg = () =>
                        {
                            DataManager.Instance.ResetDaysPlaying();
                        };
                        break;
                // Any other index leaves m_deleg null, so _OnFinishAnim grants nothing.
                default:
                    break;
            }

            m_thirdObj.SetActive(false);
        }

        Transform fourthObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/3");

        if (fourthObj != null)
        {
            m_fourthObj = fourthObj.gameObject;

            Transform okButtonObj = fourthObj.FindChild("ok button");

            if (okButtonObj != null)
            {
                // Like the reward card, the final card's ok button leaves the scene.
                PRIRORA.UI.UIButton okButton = UILib.AddDefaultButton(okButtonObj, _OnExitScene);
                okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

                Transform textTrans = okButtonObj.FindChild("text");
                MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();

                okButton.HoverOffDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, 5f, 0f);
                    textMesh.enabled = true;
                };

                okButton.HoverOverDeleg = () =>
                {
                    textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                    textMesh.enabled = false;
                };
            }

            m_fourthObj.SetActive(false);
        }

        //no internet connection obj
        Transform errorObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/no internet");

        if (errorObj != null)
        {
            m_errorObj = errorObj.gameObject;

            // Stretches the panel's backdrop to the full screen, like the root backdrop.
            UtilityLib.SetLossyScale(errorObj.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

            Transform redBgTrans = errorObj.FindChild("bg2");

            // bg2 is stretched to screen width only. Its y scale is saved before SetLossyScale and
            // written back afterwards.
            Vector3 holder = redBgTrans.localScale;

            UtilityLib.SetLossyScale(redBgTrans, new Vector3(Screen.width, Screen.height, 1f));

            Vector3 tVect = redBgTrans.localScale;
            tVect.y = holder.y;
            redBgTrans.localScale = tVect;

            //try again button
            PRIRORA.UI.UIButton okButton = UILib.AddDefaultButton(errorObj.FindChild("ok button"), _OnTryAgainButtonPress);
            okButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

            Transform okTextTrans = errorObj.FindChild("ok button").FindChild("text");
            MeshRenderer okTextMesh = okTextTrans.GetComponent<MeshRenderer>();

            okButton.HoverOffDeleg = () =>
            {
                okTextTrans.localPosition = new Vector3(0f, 5f, 0f);
                okTextMesh.enabled = true;
            };

            okButton.HoverOverDeleg = () =>
            {
                okTextTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                okTextMesh.enabled = false;
            };

            //return to lobby button
            PRIRORA.UI.UIButton cancelButton = UILib.AddDefaultButton(errorObj.FindChild("cancel button"), () =>
                    {
                        // Returns from the scene through the same exit as the result cards.
                        _OnExitScene();
                    });

            cancelButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));

            Transform cancelTextTrans = errorObj.FindChild("cancel button").FindChild("text");
            MeshRenderer cancelTextMesh = cancelTextTrans.GetComponent<MeshRenderer>();

            cancelButton.HoverOffDeleg = () =>
            {
                cancelTextTrans.localPosition = new Vector3(0f, 5f, 0f);
                cancelTextMesh.enabled = true;
            };

            cancelButton.HoverOverDeleg = () =>
            {
                cancelTextTrans.localPosition = new Vector3(0f, -3.48f, 0f);
                cancelTextMesh.enabled = false;
            };

            m_errorObj.SetActive(false);
        }

        // While an internet check is still running, a loading screen covers the scene.
        // _UpdateScene closes it once the check ends while the error panel is up.
        if (GameParam.IsCheckingInternet)
        {
            TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
        }

        // Fades in from black only when no earlier transition is recorded.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }

        // When all rewards are done, the intro is skipped.
        if (hasCompletedAll)
        {
            m_firstObj.SetActive(false);
        }

        // Offline, this press only opens the error panel. Online, it starts the door sequence
        // without waiting for the intro button.
        if (!GameParam.IsInternetAvailable || hasCompletedAll)
        {
            _OnOkButtonPress();
        }
    }

    /// <summary>
    /// Ready only when the root, intro and door panels were all found; the cards and error panel
    /// are optional here.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(new object[] {m_rootObj, m_firstObj, m_secondObj}))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Polls each frame for the end of an internet check while the error panel is showing.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        if (!GameParam.IsCheckingInternet && m_errorObj != null && m_okButton != null && m_errorObj.activeSelf)
        {
            // The loading screen closes whether or not a connection was found. Without one, the
            // error panel stays up with its buttons.
            TransitionAnimationManager.CloseLoadingScreen();

            if (GameParam.IsInternetAvailable)
            {
                m_errorObj.SetActive(false);

                // Only a finished set restarts the sequence automatically here. Otherwise the
                // player gets back to the intro and presses its ok button again.
                if (DataManager.Instance.HasCompletedDailyRewards)
                {
                    _OnOkButtonPress();
                }
            }
        }
    }

    /// <summary>
    /// Intro ok handler, also called directly from setup and from _UpdateScene. Offline, it opens
    /// the error panel and changes nothing else, so the door shake stays paused.
    /// </summary>
    private void _OnOkButtonPress()
    {
        if (!GameParam.IsInternetAvailable)
        {
            m_errorObj.SetActive(true);

            return;
        }

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        
        m_firstObj.SetActive(false);

        m_secondObj.SetActive(true);

        // When no door matched the index, the grid shows but no unlock runs, and _OnFinishAnim is
        // never reached.
        if (m_unlockAnim != null)
        {
            m_unlockAnim.Resume();
        }
    }

    /// <summary>
    /// Try again leaves the scene rather than retrying in place. _OnExitScene then plays its own
    /// confirm sound after this one.
    /// </summary>
    private void _OnTryAgainButtonPress()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        _OnExitScene();
    }

    /// <summary>
    /// Shared exit for the result cards and the error panel. Without a SceneManager it returns at
    /// once, before the save.
    /// </summary>
    private void _OnExitScene()
    {
        if (SceneManager.Instance == null)
        {
            return;
        }

        GameParam.WillReset = true;

        if (DataManager.Instance != null)
        {
            // Saves before the fade starts; the scene itself is only left when the fade-in
            // completes.
            DataManager.Instance.SaveToDevice();
        }

        UIManager.IsActive = false;

        // The exit runs from the transition's completion callback, so the scene stays alive for
        // the length of the fade.
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
            {
                SceneManager.Instance.ExitCurrentScene();
            });
        
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
    }

    /// <summary>
    /// End of the unlock chain. It replaces the door grid with the reward card or the final card,
    /// then records that today's reward was received.
    /// </summary>
    private void _OnFinishAnim()
    {
        if (m_secondObj != null)
        {
            m_secondObj.SetActive(false);
        }

        if (m_frameObj != null)
        {
            m_frameObj.SetActive(false);
        }
        
        //if not the last reward
        if (!m_isLast)
        {
            if (m_thirdObj != null)
            {
                m_thirdObj.SetActive(true);
            }

            if (m_deleg != null)
            {
                // Grants the reward stored during setup; for index 1, that adds 150 coins.
                m_deleg();
            }
        }
        //show last present
        else
        {
            if (m_fourthObj != null)
            {
                m_fourthObj.SetActive(true);
            }

            //save progress
            if (DataManager.Instance != null)
            {
                // Marks the whole set done and resets the day count. On a later visit a count
                // above 15 then takes the reset branch in setup.
                DataManager.Instance.HasCompletedDailyRewards = true;
                DataManager.Instance.ResetDaysPlaying();
            }
        }

        //save progress to player prefs for backup
        try
        {
            // The flag is written and flushed at once. A UnityException from PlayerPrefs is only
            // logged, so the steps below still run.
            PlayerPrefs.SetInt("hasReceivedDaily", 1);
            PlayerPrefs.Save();
        }
        catch (UnityException exc)
        {
            Debug.Log(exc);
        }

        //save date to database
        if (DatabaseManager.Instance != null)
        {
            DateTime tSave = DateTime.Now;
            // Stores the local time as a string in the current culture's default format.
            DatabaseManager.Instance.SetStringValue(DatabaseManager.StringID.DATE_TIME, tSave.ToString());
        }

        // Clears GameParam.IsNewDayRewards and sets WillReset, which _OnExitScene also sets when
        // leaving.
        GameParam.IsNewDayRewards = false;

        GameParam.WillReset = true;
    }
}
