// filename: AprilFoolsPopUpScene.cs
public class AprilFoolsPopUpScene : Scene {
    /// <summary>
    /// Root object of the popup prefab. _HasInitializeScene treats the scene as ready only once
    /// this holds a value.
    /// </summary>
    private UnityEngine.GameObject m_rootObj;
	/// <summary>
	/// OK button transform. It is hidden during setup and shown only when the first pie's drip
	/// animation ends.
	/// </summary>
	private UnityEngine.Transform m_okTransform = null;
	private UnityEngine.Transform m_textTransform = null;
	private UnityEngine.Transform m_splatRoot = null;
	private UnityEngine.Transform m_flyingPie1 = null;
	private UnityEngine.Transform m_flyingPie2 = null;
	
	/// <summary>
	/// Head transforms of the shown characters. _InitializeScene stores them and _OnPieContact
	/// reads them to attach the pies.
	/// </summary>
	private UnityEngine.Transform m_head1 = null;
	private UnityEngine.Transform m_head2 = null;

    /// <summary>
    /// param[0] is the first character index and param[1] the optional second; each cast to int
    /// throws if the value is not a boxed int. A null param returns at once, so m_rootObj stays
    /// null and _HasInitializeScene keeps returning false.
    /// </summary>
    protected override void _InitializeScene(params object[] param) {
        if(param == null) {
            return;
        }
        
        // -1 marks a character that was not passed in.
        int charId=-1;
        int charId2=-1;
        if(param.Length > 0)
            charId = (int)param[0];
        if(param.Length > 1)
            charId2 = (int)param[1];

        //--- find resources
        m_rootObj = ResourceLoader.GetResource(PrefabID.AprilFoolsPopupRoot);
        if(m_rootObj == null) {
            return;
        }

        UnityEngine.Transform bgTrans = m_rootObj.transform.FindChild("bg");
        m_okTransform = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok button");
        m_textTransform = m_rootObj.transform.FindChild("MIDDLE_CENTER/text");
        m_splatRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/splatRoot");
        m_flyingPie1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/pie1");
        m_flyingPie2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/pie2");

        //--- set positions
		UtilityLib.SetLossyScale(bgTrans, new UnityEngine.Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1));
        UILib.AutoPositionOnScreen(m_rootObj);

        //--- button
        if(m_okTransform != null) {
            // Kept hidden until the first pie's drip animation ends, so the popup cannot be
            // dismissed mid-animation.
            m_okTransform.gameObject.SetActive(false);
            
            // setup button
			PRIRORA.UI.UIButton buttonBtn = UILib.AddDefaultButton(m_okTransform, OnDeviceBackButtonPress);
			buttonBtn.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
			
			UnityEngine.Transform textTrans2 = m_okTransform.FindChild("text");
			UnityEngine.MeshRenderer textMesh = textTrans2.GetComponent<UnityEngine.MeshRenderer>();
			// Hovering moves the label down to -3.48 and hides its mesh; leaving restores it to y
			// 5 and shows it again.
			buttonBtn.HoverOffDeleg = delegate() {
				textTrans2.localPosition = new UnityEngine.Vector3(0, 5, 0);
				textMesh.enabled = true;
			};
			buttonBtn.HoverOverDeleg = delegate() {
				textTrans2.localPosition = new UnityEngine.Vector3(0, -3.48f, 0);
				textMesh.enabled = false;
			};
		}
		
		// Both targets default to the world origin, so a pie still flies there when its head is
		// not found.
		UnityEngine.Vector3 head1pos = UnityEngine.Vector3.zero;
		UnityEngine.Vector3 head2pos = UnityEngine.Vector3.zero;
		
		Character character1 = CharacterManager.Instance.GetCharacterFromIndex(charId);
		Character character2 = null;
		// The second character is only looked up for indices 0 through 22; any other value leaves
		// character2 null and the popup shows one character.
		if(charId2 > -1 && charId2 < 23)
			character2 = CharacterManager.Instance.GetCharacterFromIndex(charId2);
		
        // When the first character does not resolve, all label and prefab setup is skipped, but
        // the first pie still animates toward the origin.
        if(character1 != null) {
        	//--- label
        	if(m_textTransform != null) {
        		PRIRORA.UI.UIText titleText = new PRIRORA.UI.UIText(m_textTransform, PRIRORA.UI.UIText.AnimType.NONE);
        		
				if(charId2 != -1)
					character2 = CharacterManager.Instance.GetCharacterFromIndex(charId2);
        		
        		// The wording depends on whether character2 resolved, and every character named in
        		// it gets IsPied set.
        		if(character2 != null) {
					titleText.text = "You threw pies at " + character1.CharacterName + " and " + character2.CharacterName + "!";
					character2.IsPied = true;
				} else {
					titleText.text = "You threw a pie at " +  character1.CharacterName + "!";
				}
				character1.IsPied = true;
				// The label is filled in now but stays hidden until the drip animation in
				// _OnPieContact reveals it.
				m_textTransform.gameObject.SetActive(false);
				
				// WillCloseMenu is set only on this path, when the label transform exists.
				GameParam.WillCloseMenu = true;
			}
			
			//--- prefab 1
			UnityEngine.GameObject prefab = ResourceLoader.GetResource(character1.GetCharacterPrefabID());
			// Swaps the head graphic only when SPECIALFACES has an entry for this index,
			// InterestLevel is 4 and CurrentCostume is 0. The change is made on the object that
			// GetResource returned.
			if(GameDatabase.SPECIALFACES.ContainsKey(charId) && character1.InterestLevel == 4 && character1.CurrentCostume == 0) {
				UnityEngine.Transform headTrans = prefab.transform.FindChild("torso/head");
				if(headTrans != null) {
					SVGImporter.SVGRenderer headSVG  = headTrans.GetComponent<SVGImporter.SVGRenderer>();
					if(headSVG != null) {
						headSVG.vectorGraphics = ResourceLoader.GetResource(GameDatabase.SPECIALFACES[charId]);
					}
				}
			}

			m_head1 = prefab.transform.FindChild("torso/head");
            if(m_head1 != null) {
				head1pos = m_head1.position;
				// The pie target is the head's world position shifted 10 units left, for example
				// (50, 20, 0) becomes (40, 20, 0). It is read before the scale change on the next
				// line.
				head1pos.x -= 10;
            }
			// The scale is 0.4 times the horizontal aspect scale; for example, an AspectScale.x of
			// 1.5 gives 0.6.
			prefab.transform.localScale = UnityEngine.Vector3.one * 0.4f * Main.Instance.AspectScale.x;

			//--- prefab 2
			if(character2 != null) {
				UnityEngine.GameObject prefab2 = ResourceLoader.GetResource(character2.GetCharacterPrefabID());
				
				if(GameDatabase.SPECIALFACES.ContainsKey(charId2) && character2.InterestLevel == 4 && character2.CurrentCostume == 0) {
					UnityEngine.Transform headTrans = prefab2.transform.FindChild("torso/head");
					if(headTrans != null) {
						SVGImporter.SVGRenderer headSVG  = headTrans.GetComponent<SVGImporter.SVGRenderer>();
						if(headSVG != null) {
							headSVG.vectorGraphics = ResourceLoader.GetResource(GameDatabase.SPECIALFACES[charId2]);
						}
					}
				}

				m_head2 = prefab2.transform.FindChild("torso/head");
				if(m_head2 != null) {
					head2pos = m_head2.position;
					head2pos.x -= 10;
				}
				prefab2.transform.localScale = UnityEngine.Vector3.one * 0.4f * Main.Instance.AspectScale.x;
				
				// set the position
				UnityEngine.GameObject parentObj2 = new UnityEngine.GameObject();
				parentObj2.transform.parent = prefab2.transform.parent;
				prefab2.transform.parent = parentObj2.transform;
				parentObj2.transform.localPosition += UnityEngine.Vector3.right * 130f;
				
				SVGImporter.SVGRenderer[] svgRends2 = prefab2.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
				if(svgRends2 != null) {
					foreach(SVGImporter.SVGRenderer rend in svgRends2) {
						if(rend != null) {
							rend.sortingOrder += 2000;	// move them up in the queue so that they are on top of the question text and jeopardy board
							rend.gameObject.layer = UnityEngine.LayerMask.NameToLayer("UI");
						}
					}
				}

				// Turning off the Animator stops animation updates on the second character.
				UnityEngine.Animator anim2 = prefab2.GetComponent<UnityEngine.Animator>();
				if(anim2 != null) anim2.enabled = false;
			}

            //--- svg renderers
			SVGImporter.SVGRenderer[] svgRends = prefab.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
			if(svgRends != null) {
				foreach(SVGImporter.SVGRenderer rend in svgRends) {
					if(rend != null) {
						rend.sortingOrder += 2000;	// move them up in the queue so that they are on top of the question text and jeopardy board
						rend.gameObject.layer = UnityEngine.LayerMask.NameToLayer("UI");
					}
				}
			}

			UnityEngine.Animator anim = prefab.GetComponent<UnityEngine.Animator>();
			// The first character's Animator is turned off in the same way.
			if(anim != null) anim.enabled = false;
		}
		
		//--- splat
		PRIRORA.Animation.AnimationBehavior pie1Move = null, pie2Move = null;
		if(m_flyingPie1 != null) {
			if(m_splatRoot != null) {
				// The splat root grows to 1.2 over 0.15 seconds, the same time the pie takes to
				// fly.
				AnimationLib.LerpLocalScaleGameObject(m_splatRoot.gameObject, UnityEngine.Vector3.one * 1.2f, 0.15f);
			}
			
			pie1Move = AnimationLib.LerpWorldPosGameObject(m_flyingPie1.gameObject, head1pos, 0.15f);
			// When the first pie arrives, _OnPieContact attaches it to the first head.
			pie1Move.onEnd = _OnPieContact;
		}
		
        if(character2 != null) {
			if(m_flyingPie2 != null) {
				pie2Move = AnimationLib.LerpWorldPosGameObject(m_flyingPie2.gameObject, head2pos, 0.15f);
				pie2Move.onEnd = _OnPieContact;
			}
        }
    }

    /// <summary>
    /// Each pie is parented to its head, scaled to 0.7 and placed at local (-14, 60); the z value
    /// becomes 0 because the Vector2 is converted to a Vector3.
    /// </summary>
    private void _OnPieContact() {
    	// attach to the heads and move to the correct position
		if(m_head1 != null && m_flyingPie1 != null) {
			m_flyingPie1.transform.parent = m_head1;
			m_flyingPie1.transform.localScale = UnityEngine.Vector3.one * 0.7f;
			m_flyingPie1.transform.localPosition = new UnityEngine.Vector2(-14, 60);
			
			// show "surprised" bubble
			UnityEngine.Transform surpriseBubble = m_flyingPie1.FindChild("surpriseBubble");
			if(surpriseBubble != null) {
				surpriseBubble.gameObject.SetActive(true);
			}

			// move dripline
			UnityEngine.Transform dripline = m_flyingPie1.FindChild("dreadline");
			if(dripline != null) {
				dripline.gameObject.SetActive(true);
				// The drip line slides to (90, 30) over 0.5 seconds. Its end is the only point
				// where the OK button and label become visible.
				PRIRORA.Animation.AnimationBehavior animBeh = AnimationLib.LerpLocalPosGameObject(dripline.gameObject,new UnityEngine.Vector2(90,30), 0.5f);
				
				animBeh.onEnd = delegate() {
					if(m_okTransform != null) {
						m_okTransform.gameObject.SetActive(true);
					}
					
					if(m_textTransform != null) {
						m_textTransform.gameObject.SetActive(true);
					}
				};
			}
		}
		
		// Repeats the attach step for the second pie when a second head was found.
		if(m_head2 != null && m_flyingPie2 != null) {
			m_flyingPie2.transform.parent = m_head2;
			m_flyingPie2.transform.localScale = UnityEngine.Vector3.one * 0.7f;
			m_flyingPie2.transform.localPosition = new UnityEngine.Vector2(-14, 60);
			
			// show "surprised" bubble
			UnityEngine.Transform surpriseBubble = m_flyingPie2.FindChild("surpriseBubble");
			if(surpriseBubble != null) {
				surpriseBubble.gameObject.SetActive(true);
			}

			// move dripline
			UnityEngine.Transform dripline = m_flyingPie2.FindChild("dreadline");
			if(dripline != null) {
				dripline.gameObject.SetActive(true);
				// The second drip line has no end handler, so it never reveals the button or
				// label.
				AnimationLib.LerpLocalPosGameObject(dripline.gameObject,new UnityEngine.Vector2(90,30), 0.5f);
			}
		}
    }

    /// <summary>
    /// Exits the current scene, if a scene manager exists; the OK button uses this same method.
    /// </summary>
    public override void OnDeviceBackButtonPress() {
        if(SceneManager.Instance != null) {
            SceneManager.Instance.ExitCurrentScene();
        }
    }

    /// <summary>
    /// Reports whether setup has finished; it returns false as long as the root prefab has not
    /// loaded.
    /// </summary>
    protected override bool _HasInitializeScene() {

        //--- make sure the resources have loaded.
        if(m_rootObj == null) {
            return false;
        }

        //--- black fade when first start
        if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        return true;
    }
}
