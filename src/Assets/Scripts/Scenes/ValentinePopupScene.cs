/*
 * Shows a result popup after a character is picked on the valentine screen: one or two characters
 * above a sparkling heart, with a line of text. The first parameter is a character index, and an
 * optional second index adds a second character. In the normal event the popup marks the
 * characters as given chocolate. In the white day event it instead rolls a return gift (theme,
 * item, coins or gems), pays it through DataManager and clears that character's given flag. Both
 * paths then load each character prefab, lift its renderers into the UI layer and start its idle
 * animation; the ok and back buttons both close the scene.
 */
using UnityEngine;
using PRIRORA.UI;
using SVGImporter;

public class ValentinePopupScene : Scene
{
    private GameObject m_rootObj = null;

    protected override void _InitializeScene(params object[] param)
    {
        // Without parameters nothing is built, so m_rootObj stays null and _HasInitializeScene
        // reports false.
        if (param == null) { return; }

        // -1 marks an absent index; parameters must be boxed ints, or the casts below throw.
        int characterIndex = -1;
        int characterIndex2 = -1;

        if (param.Length > 0)
            characterIndex = (int)param[0];
        if (param.Length > 1)
            characterIndex2 = (int)param[1];

        // Root
        m_rootObj = ResourceLoader.GetResource(PrefabID.ValentinePopupRoot, true);
        if (m_rootObj == null) { return; }

        Transform bgTrans   = m_rootObj.transform.FindChild("bg");
        Transform okTrans   = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button");
        Transform heartTrans= m_rootObj.transform.FindChild("MIDDLE_CENTER/heart root");
        Transform textTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/text");


        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));
        UILib.AutoPositionOnScreen(m_rootObj);

        // Ok button. Exit scene.
        if(okTrans!=null)
        {
            UIButton okButton = UILib.AddDefaultButton(okTrans, OnDeviceBackButtonPress);
            okButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, 
                null, 
                ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));

            Transform textTrans2 = okTrans.FindChild("text");
            MeshRenderer textMesh = textTrans2.GetComponent<MeshRenderer>();

            // Same pressed look as the other blue buttons: while held, the label moves to y -3.48
            // and its own renderer hides.
            okButton.HoverOffDeleg = () =>
            {
                textTrans2.localPosition = new Vector3(0f, 5f, 0f);
                textMesh.enabled = true;
            };
            okButton.HoverOverDeleg = () =>
            {
                textTrans2.localPosition = new Vector3(0f, -3.48f, 0f);
                textMesh.enabled = false;
            };

        }


        // Set Sparkle Animation
        if (heartTrans != null)
        {
            AnimationLib.AddSparkleAnimations(heartTrans.gameObject, 1f, 3f);
        }


        // Grab characters
        Character character2 = null;
        // The first index is passed on without a range check; the text, avatars and rewards below
        // run only when a character comes back.
        Character character = CharacterManager.Instance.GetCharacterFromIndex(characterIndex);
        // A second character is accepted only for indexes 0 to 22, the same 23 characters the
        // loops here iterate.
        if (characterIndex2 > -1 && characterIndex2 < 23)
        {
            character2 = CharacterManager.Instance.GetCharacterFromIndex(characterIndex2);
        }


        // Manage Avatars
        if ( character!=null && DataManager.Instance!=null)
        {
            if(textTrans!=null)
            {

                // Every outcome below writes its message through this wrapper on the "text" child.
                UIText okText = new UIText(textTrans, UIText.AnimType.NONE);
                
                if(characterIndex2!=-1)
                    character2 = CharacterManager.Instance.GetCharacterFromIndex(characterIndex2);

                // White day skin
                if (GameParam.IsWhiteDayEvent)
                {
                    // Update sprite
                    Transform iconTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/heart icon");
                    if (iconTrans != null)
                    {
                        SVGRenderer renderer = iconTrans.GetComponent<SVGRenderer>();
                        if (renderer != null)
                        {
                            renderer.vectorGraphics = 
                                ResourceLoader.GetResource(SVGAssetID.WhiteDayGift);
                        }
                    }
                    
                    // Check if player has the item.
                    bool hasTheme = DataManager.Instance.IsThemeBought((int)Theme.ThemeTypes.WHITEDAY);
                    // The bouquet item is fetched up front so the second roll can test and unlock
                    // it.
                    Item item = GameManager.Instance.GetCafe.ItemList[(int)Item.ItemTypes.SHRIVELED_BOUQUET];

                    // The count is taken before this character's flag is cleared at the end, so it
                    // includes the current character if that character is flagged.
                    int allGivenSenpaiCount = 0;
                    for (int ii = 0; ii < 23; ++ii)
                    {
                        if (DataManager.Instance.HasGivenSenpaiChoco(ii))
                        {
                            ++allGivenSenpaiCount;
                        }
                    }

                    bool gaveRareGift = false;

                    // Integer Random.Range excludes its maximum, so rand is 0 to 22 and rand == 5
                    // is a 1 in 23 chance. Having given all 23 characters forces the roll, but the
                    // theme is granted only if not already owned; otherwise the code falls through
                    // to the next roll.
                    int rand = Random.Range(0, 23);
                    if (rand == 5 || allGivenSenpaiCount == 23)
                    {
                        if (!hasTheme)
                        {
                            okText.text =
                                character.CharacterName + " gave you a rare Cafe Theme!";
                            DataManager.Instance.BuyTheme((int)Theme.ThemeTypes.WHITEDAY);

                            gaveRareGift = true;
                        }
                    }

                    if (!gaveRareGift)
                    {
                        rand = Random.Range(0, 23);
                        // Same 1 in 23 odds for the bouquet, forced when exactly 22 characters are
                        // flagged. The roll is skipped if the item is already unlocked.
                        if (rand == 5 || allGivenSenpaiCount == 22)
                        {
                            if (!item.IsUnlocked)
                            {
                                okText.text = character.CharacterName + " gave you a rare White Day Item!";
                                item.UnlockItem(true);

                                gaveRareGift = true;
                            }
                        }
                    }

                    if (!gaveRareGift)
                    {
                        rand = Random.Range(0, 23);
                        // Fallback roll: values 5 to 22 (18 of 23) give 100 coins, and values 0 to
                        // 4 (5 of 23) give 5 gems.
                        if (rand > 4)
                        {
                            okText.text =
                                character.CharacterName + " gave you 100 coins!";
                            DataManager.Instance.IncreaseCoins(100);
                        }
                        else
                        {
                            okText.text = character.CharacterName + " gave you 5 gems!";
                            DataManager.Instance.IncreaseGems(5);
                        }
                    }

                    // Clears this character's given flag after the reward, so the valentine grid
                    // hides its gift icon on the next refresh.
                    DataManager.Instance.SetGivenSenpaiChoco(characterIndex, false);
                }
                else
                {
                    if (character2 != null)
                    {
                        okText.text = "You gave " + character.CharacterName + " and " + character2.CharacterName + " Valentine's Chocolates!";
                        // With two characters, both flags are set: the second here and the first
                        // just below.
                        DataManager.Instance.SetGivenSenpaiChoco(characterIndex2, true);
                    }
                    else
                    {
                        okText.text = "You gave " + character.CharacterName + " a Valentine's Chocolate!";
                    }
                    DataManager.Instance.SetGivenSenpaiChoco(characterIndex, true);
                    GameParam.WillCloseMenu = true;
                }
            }

            // First character placeholder
            GameObject obj = ResourceLoader.GetResource(character.GetCharacterPrefabID(), true);
            // The first character is scaled to 0.4 times the horizontal aspect scale; the second
            // uses the same factor.
            obj.transform.localScale = Vector3.one * 0.4f * Main.Instance.AspectScale.x;

            // Second character placeholder
            if(character2!=null)
            {
                GameObject obj2 = ResourceLoader.GetResource(character2.GetCharacterPrefabID(), true);
                obj2.transform.localScale = Vector3.one * 0.4f * Main.Instance.AspectScale.x;
                // The second character is wrapped in a new empty parent, and that parent is
                // shifted 130 units right, so the prefab's own local position is left untouched.
                GameObject posObj2 = new GameObject();
                posObj2.transform.parent = obj2.transform.parent;
                obj2.transform.parent = posObj2.transform;
                posObj2.transform.localPosition += Vector3.right * 130;

                // Change layers
                SVGRenderer[] rends2 = obj2.GetComponentsInChildren<SVGRenderer>();
                if (rends2 != null)
                {
                    foreach (SVGRenderer renderer in rends2)
                    {
                        if (renderer != null)
                        {
                            // Adding 2000 to the sorting order and moving to the "UI" layer draws
                            // the character above the popup's sprites.
                            renderer.sortingOrder += 2000;
                            renderer.gameObject.layer = LayerMask.NameToLayer("UI");
                        }
                    }
                }
                
                Animator animator2 = obj2.GetComponent<Animator>();
                if (animator2 != null)
                {
                    // The idle animation name is looked up by character index, so the index must
                    // be valid for that table.
                    animator2.Play(CharacterManager.m_characterIdleAnimation[characterIndex2]);
                }
            }

            // Change layers on first character.
            SVGRenderer[] rends = obj.GetComponentsInChildren<SVGRenderer>();
            if (rends != null)
            {
                foreach (SVGRenderer renderer in rends)
                {
                    if (renderer != null)
                    {
                        renderer.sortingOrder += 2000;
                        renderer.gameObject.layer = LayerMask.NameToLayer("UI");
                    }
                }
            }

            // Update Animator.
            Animator animator = obj.GetComponent<Animator>();
            if(animator!=null)
            {
                animator.Play(CharacterManager.m_characterIdleAnimation[characterIndex]);
            }
        }
    }

    public override void OnDeviceBackButtonPress()
    {
        // Used by both the ok button and the device back button.
        if(SceneManager.Instance!=null)
            SceneManager.Instance.ExitCurrentScene();
    }

    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
            return false;

        // If the scene was entered with no transition running, starts the black fade transition
        // here.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }

        return true;
    }
}
