/*
 * Shows a tap target under each character standing in the current cafe area and opens the
 * interaction scene for the one tapped. Initialization instantiates the HUD prefab and moves every
 * passed character onto the UI layer. It then reparents one numbered button per area onto its
 * character and fades the symbols of characters with low interest. Disposal puts those characters
 * back on the Default layer. The static AddBlush attaches blush effects and records them in a
 * shared list, so that pressing a character hides them and unpausing shows them again along with
 * the HUD root.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Encounter;
using PRIRORA.UI;

public class InteractionHUD : Scene
{
	/// <summary>
	/// Static, so blushes added from any caller outlive a single HUD instance. Each blush adds two
	/// entries: the root attached to the head and its reparented sprite.
	/// </summary>
	private static List<GameObject> m_blushList;

	private GameObject m_rootObj;
	private Transform[] m_buttonObjs;
	private GameObject[] m_senpaiObjs;

    /// <summary>
    /// Loaded on the first AddBlush call; if Resources.Load finds nothing it stays null, and the
    /// check further down returns before anything is instantiated.
    /// </summary>
    static GameObject m_blushObj = null;
	public static void AddBlush(GameObject charObj, int charIndex)
	{
        if (m_blushObj == null)
        {
            m_blushObj = Resources.Load<GameObject>("Prefabs/blush root");
        }

		if(charObj == null)
		{
			return;
		}

		Transform tHead = charObj.transform.FindChild("torso/head");
		Transform tTorso = charObj.transform.FindChild("torso");

		if(tHead == null || tTorso == null)
		{
			return;
		}

        if (m_blushObj == null)
        {
            return;
        }

        if (m_blushList == null)
        {
            m_blushList = new List<GameObject>();
        }

        // The prefab's first child is the sprite. It is moved onto the character root, while the
        // blush root stays on the head at local (-6.11, 20.71, 0) and 0.2 scale.
        var newObj = GameObject.Instantiate(m_blushObj) as GameObject;
        var newSpriteObj = newObj.transform.GetChild(0);
        newObj.transform.parent = tHead;
        newObj.transform.localPosition = new Vector3(-6.11f, 20.71f, 0f);
        newObj.transform.localScale = Vector3.one * 0.2f;

        newSpriteObj.transform.parent = charObj.transform;
        newObj.transform.parent = tHead;
        Vector3 newPos = newObj.transform.localPosition;
        // Characters 25 and 19 keep that height but use their own x offsets, -17.5 and -11.79.
        if (charIndex == 25)
        {
            newPos.x = -17.5f;
        }
        else if (charIndex == 19)
        {
            newPos.x = -11.79f;
        }
        newObj.transform.localPosition = newPos;

        //set sorting layer
        var headSprite = tHead.GetComponent<SVGImporter.SVGRenderer>();
        // One above the head's order keeps the blush drawn over the face.
        if (headSprite != null)
        {
            var newSpriteRenderer = newObj.GetComponent<SVGImporter.SVGRenderer>();
            if (newSpriteRenderer != null)
                newSpriteRenderer.sortingOrder = headSprite.sortingOrder + 1;
        }

		m_blushList.Add(newObj);
		m_blushList.Add(newSpriteObj.gameObject);

        AnimationLib.AddSparkleAnimations(newSpriteObj.gameObject, 2f, 2.5f);
	}

	protected override void _InitializeScene (params object[] param)
	{
		if(param == null)
		{
			return;
		}

		m_rootObj = Resources.Load<GameObject>("Prefabs/interact hud root");

		if(m_rootObj != null)
		{
			m_rootObj = GameObject.Instantiate(m_rootObj) as GameObject;
			m_rootObj.transform.localScale = Main.Instance.AspectScale;
			m_rootObj.transform.parent = Root.transform;

            UILib.AutoPositionOnScreen(m_rootObj);
		}

        // Gives the background a world-space scale equal to the screen's pixel size.
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), 
            new Vector3(Screen.width, Screen.height, 1f));

		// The params are taken as the characters in area order, so entry i must match
		// CurrentAreaArray[i]. The area count must not exceed the 14 button slots.
		m_senpaiObjs = (GameObject[])(object)param;
		m_buttonObjs = new Transform[14];

		if(m_senpaiObjs != null)
		{
			foreach(GameObject obj in m_senpaiObjs)
			{
				if(obj != null)
				{
					Transform[] childArr = obj.GetComponentsInChildren<Transform>(true);

					if(childArr != null)
					{
						foreach(Transform child in childArr)
						{
							// Inactive children are included. _DisposeScene sets the same objects
							// back to Default, so both methods must see the same array.
							child.gameObject.layer = LayerMask.NameToLayer("UI");
						}
					}
				}
			}
		}

		for(int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; i++)
		{
            // A for-loop variable is one variable across all iterations, so the lambda below needs
            // this per-iteration copy to get its own index.
            int j = i;
			// Buttons are found by a child name equal to the area index, e.g. "0" for the first
			// area.
			m_buttonObjs[i] = m_rootObj.transform.FindChild(i.ToString());
			int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;

			if(m_senpaiObjs[i] != null)
			{
                Character charClass = CharacterManager.Instance.CharacterList[charIndex];

				m_buttonObjs[i].transform.parent = m_senpaiObjs[i].transform;
				// Reparented so the button follows its character, 230 units below its pivot.
				m_buttonObjs[i].transform.localPosition = Vector3.down * 230f;

				// tint symbol color to be lighter/darker based on level of interest
                var symbolSprite = m_buttonObjs[i].transform.transform.GetComponent<SVGImporter.SVGRenderer>();

                //make symbol appear behind the left thigh of senpais
                SVGImporter.SVGRenderer leftThighSR = (m_senpaiObjs[i].transform.FindChild("leftThigh")).GetComponent<SVGImporter.SVGRenderer>();
                // 200 below the thigh's order puts the symbol behind the legs.
                if (leftThighSR != null)
                    symbolSprite.sortingOrder = leftThighSR.sortingOrder - 200;

				Color tempCol = symbolSprite.color;
				// Interest 4 or more makes the symbol opaque; 3 or less leaves it at 0.3 alpha.
				// This is the same threshold _OnSenpaiPress uses to unlock interaction.
				if(charClass.InterestLevel > 3)
				{
					tempCol.a = 1f;
				}
				else
				{
                    tempCol.a = 0.3f;
				}
				symbolSprite.color = tempCol;

				// setup button
				UILib.AddDefaultButton(m_buttonObjs[i], 
				()=>
				{
                    _OnSenpaiPress(j, charIndex);
				});
			}
			else
			{
                // Areas with no character hide their button.
                m_buttonObjs[i].gameObject.SetActive(false);
			}
		}

		Transform backButtonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");

		if(backButtonTrans != null)
		{
			// The on-screen back button and the device back key both exit this scene.
			UIButton backButton = UILib.AddDefaultButton(backButtonTrans, OnDeviceBackButtonPress );
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}
	}

	protected override bool _HasInitializeScene ()
	{
		if(m_rootObj == null)
		{
			return false;
		}

		return true;
	}

	protected override void _UnpauseScene ()
	{
		Root.SetActive(true);

		if(m_blushList != null)
		{
			foreach(GameObject obj in m_blushList)
			{
				UtilityLib.SafeSetActive(obj, true);
			}
		}
	}

	protected override void _DisposeScene ()
	{
		if(m_senpaiObjs != null)
		{
			foreach(GameObject obj in m_senpaiObjs)
			{
				if(obj != null)
				{
					Transform[] childArr = obj.GetComponentsInChildren<Transform>(true);

					if(childArr != null)
					{
						foreach(Transform child in childArr)
						{
							child.gameObject.layer = LayerMask.NameToLayer("Default");
						}
					}
				}
			}
		}
	}

	protected override void _UpdateScene (float dt)
	{
		if(GameScene.Instance != null)
		{
			// Keeps the map scrolling while this HUD is the active scene.
			GameScene.Instance.UpdateMapScroll();
		}
	}

	public override void OnDeviceBackButtonPress ()
	{
        if (SceneManager.Instance != null)
            SceneManager.Instance.ExitCurrentScene();
	}

	private void _OnSenpaiPress(int index, int charIndex)
	{
        if (SceneManager.Instance == null || GameManager.Instance == null || CharacterManager.Instance == null)
        {
            return;
        }

		Character charClass = CharacterManager.Instance.CharacterList[charIndex];

        // Below 4 interest, a press only shows a locked notice and the HUD stays up.
        if (charClass.InterestLevel < 4)
		{
            SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
                "Feature Locked", 
				"Reach 5 hearts with " + charClass.CharacterName + " to interact with him!");
			return;
		}

        //check if first time user ever tries interaction
        bool doTutorial = false;
        // The tutorial runs when the flag is missing or 0. The flag is set to 1 right away, so
        // only the first unlocked press gets the tutorial, even if that interaction is left early.
        if (!PlayerPrefs.HasKey("hasLoveTutorial"))
        {
            doTutorial = true;
        }
        else
        {
            doTutorial = PlayerPrefs.GetInt("hasLoveTutorial") == 0;
        }

        //After first time user tries interaction, switch user pref flag
        if (doTutorial)
        {
            PlayerPrefs.SetInt("hasLoveTutorial", 1);
            PlayerPrefs.Save();
        }

        //hide blushes
		if(m_blushList != null)
		{
			foreach(GameObject obj in m_blushList)
			{
				UtilityLib.SafeSetActive(obj, false);
			}
		}

		// The HUD root and blushes are hidden before the child scene opens; _UnpauseScene
		// reactivates both.
		Root.SetActive(false);
        SceneManager.Instance.SetCurrentSceneChild<InteractionsScene>(doTutorial, false, 
            GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea);
	}
}
