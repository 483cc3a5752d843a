/*
 * Runs an egg-care minigame as a scene driven by one state machine held in m_eggState.
 * Initialization reads the visit count and the egg colour from DatabaseManager. On a first visit
 * it loads the choice prefab; otherwise it loads the wipe prefab and starts in EGG_WIPE, or in
 * EGG_END if the PlayerPrefs key "hasWipedEgg" says today's wipe is done. _UpdateScene calls
 * animation and input helpers for the current state, and those helpers move the state on
 * themselves. Button callbacks can destroy and reload m_rootObj, so every cached transform must be
 * looked up again under the new root before use.
 */
using UnityEngine;
using PRIRORA.Animation;
using PRIRORA.UI;
using System;
using SVGImporter;

/// <summary>
/// Scene subclass. The base class calls _InitializeScene once and _UpdateScene each frame with the
/// frame time, and every transition in the flow happens inside those calls or the button delegates
/// wired up here.
/// </summary>
public class EggMinigameScene : Scene
{
	/// <summary>
	/// CHOICE_* states cover the first-visit pick, the HUD guide and the tutorial wipe. EGG_*
	/// states cover later daily wipes. COMPLETE_* states are reached only when a wipe finishes with
	/// m_eggVisits at 6. CHOICE_END and Size have no case in _UpdateScene, so the scene sits still
	/// in them until a button is pressed.
	/// </summary>
	public enum State
	{
		CHOICE_ANIMATE_BOTH, CHOICE_ANIMATE_YELLOW, CHOICE_ANIMATE_PINK, CHOICE_SHOW_HUD, CHOICE_WIPE_TUTORIAL, CHOICE_WIGGLE, CHOICE_END, EGG_WIPE, EGG_NEUTRAL, EGG_END, COMPLETE_EXCLAMATION, COMPLETE_FADE, COMPLETE_SUCCESS, Size
	}

    /// <summary>
    /// A stored visit count below this opens the choice prefab. With the value 1, only a count of 0
    /// does.
    /// </summary>
    private const int MAX_EGG_VISITS = 1;
    /// <summary>
    /// Used as the wiggle limit in degrees either side of upright. _CheckRubInput also uses it as
    /// the rub-progress total when it scales the heart bar.
    /// </summary>
    private const float ROTATION_MAX = 2.5f;

	/// <summary>
	/// Starts at Size, which _UpdateScene ignores, so nothing animates until initialization picks a
	/// real state.
	/// </summary>
	private State m_eggState = State.Size;
	/// <summary>
	/// Root of whichever prefab is live: choice, guide or game. _OnYes and _OnEggPress destroy it
	/// and load a new one, which leaves older child references pointing at destroyed objects.
	/// </summary>
	private GameObject m_rootObj;
	// Game Objects

	#region Choice
	private GameObject m_greetingTextObj;

    private GameObject m_yellowLightObj;
    private GameObject m_yellowEggObj;
    /// <summary>
    /// Because of this 2-second start delay, and because the pink delay starts at 0, pink wiggles
    /// first and the two eggs then take turns.
    /// </summary>
    private float m_yellowDelay = 2.0f;
    /// <summary>
    /// Wiggle speed in degrees per second for the pink egg; m_yellowSpeed below plays the same role
    /// for the yellow egg.
    /// </summary>
    private float m_pinkSpeed = 80f;

    private GameObject m_pinkLightObj;
    private GameObject m_pinkEggObj;
    private float m_yellowSpeed = 80f;

    private GameObject m_confirmTextObj;

    private GameObject m_yesObj;
    private GameObject m_noObj;

    private GameObject m_warningObj;
    // HUD
    private TextMesh m_dayCountText;
    private Transform m_headerHeart;
    private Transform m_heartBar;
    private Transform m_heart;
    #endregion

    #region Egg
    /// <summary>
    /// Big egg of the chosen colour. _AnimateEgg and _AnimateEggComplete rotate it, _AnimateFade
    /// darkens it, and it is hidden at the end of the choice and completion flows.
    /// </summary>
    private Transform m_eggToWipe;
    /// <summary>
    /// Its children are SpriteRenderers whose alpha _CheckRubInput lowers as rub progress grows.
    /// </summary>
    private Transform m_dirtGroup;
    private Transform m_heartsGroup;

    private UIButton m_yesBtn;
    private UIButton m_noBtn;
    #endregion

    // MetaData
    private bool m_chosenIsPink = false;    // default to yellow
    /// <summary>
    /// Number of days already completed, read from DAYS_EASTER_EVENT. It scales the wiggle speed,
    /// sets the header day text and, at 6, sends a finished wipe into the completion sequence.
    /// </summary>
    private int m_eggVisits = 0;

    // Choice State Vars
    private float m_pinkDelay = 0.0f;
    /// <summary>
    /// Counts active wiggle time for the pink egg; the pause delay is not counted.
    /// </summary>
    private float m_pinkTimer = 0.0f;
    private float m_yellowTimer = 0.0f;
    /// <summary>
    /// +1 rotates toward positive z, -1 toward negative z; the choice wiggle flips it at the tilt
    /// limits.
    /// </summary>
    private float m_pinkDirection = 1f;
    private float m_yellowDirection = 1f;

    // Choice Animate HUD
    private Transform m_guide;
    /// <summary>
    /// HUD egg button in the guide prefab. m_bop pulses it, and pressing it starts the tutorial
    /// wipe.
    /// </summary>
    private Transform m_eggBop;
	/// <summary>
	/// Elapsed time of the current guide-finger slide, from 0 to just over 1 second.
	/// </summary>
	private float m_animTimer;
	/// <summary>
	/// Pause left before the next guide-finger slide starts.
	/// </summary>
	private float m_delayTimer;
    /// <summary>
    /// Start and end local positions of the guide finger, which points the player toward the HUD
    /// egg.
    /// </summary>
    private Vector3 m_startPos = new Vector3(0, -360, 0);
    private Vector3 m_endPos = new Vector3(-300, -100, 0);

    //Egg Wipe Animation
    private PRIRORA.Animation.AnimationBehavior m_bop;

    private GameObject m_okObj;
    private UIButton m_okBtn;

    private Transform m_fingerGuide;
    private GameObject m_wipeInstrucion;
    private GameObject m_takeCare;
    private GameObject m_questionMark;
    private GameObject m_eggShadow;

	// Guide Animation
	private float m_verticalTimer = 0f;
	private float m_vertMax = 0;
	private float m_vertDirection = -1f;
	private float m_vertMin = -250;
	private float m_bopSpeed = 10f;
	private float m_horizontalTimer = 0f;
	private float m_horDirection = 1f;
	private float m_horMax = 150;
	private float m_horMin = -150;
	// Input
	private TapHandler.Touch m_touch;
	/// <summary>
	/// Recomputed from the first touch on every frame that _CheckRubInput runs.
	/// </summary>
	private bool b_isRubbing;
	/// <summary>
	/// Rub progress. It only grows, and a wipe finishes once it passes 2.5.
	/// </summary>
	private float m_rubTimer = 0.0f;
	/// <summary>
	/// Progress gained per second of qualifying rubbing. At 2, the 2.5 threshold takes just over
	/// 1.25 seconds of rubbing.
	/// </summary>
	private float m_rubbingRate = 2f;

    /// <summary>
    /// Handle to the heart pulse, kept so the CHOICE_WIGGLE exit in _AnimateEgg can delete it.
    /// </summary>
    private PRIRORA.Animation.AnimationBehavior m_heartBop;
    private PRIRORA.Animation.AnimationBehavior m_eggWiggle;

    /// <summary>
    /// Found lazily in _GenerateSparkles under the current root. Each group needs at least two
    /// children, because m_childIndex alternates between 0 and 1.
    /// </summary>
    private Transform m_sparkleGroup1;
    private Transform m_sparkleGroup2;
    private Transform m_sparkleGroup3;

	/// <summary>
	/// Index of the child in each sparkle group that is currently growing. It flips between 0 and 1
	/// after each sparkle.
	/// </summary>
	private int m_childIndex;

    private float m_eggDelay = 0f;
    private float m_eggTimer = 0f;
    private float m_eggDirection = 1f;
    /// <summary>
    /// Base speed in degrees per second for the wiggle of m_eggToWipe. It is multiplied by
    /// m_visitModifier, which is 1 + 0.01 × visits, so 6 visits give 106.
    /// </summary>
    private float m_eggSpeed = 100f;
    private float m_visitModifier = 1f;

    /// <summary>
    /// Shared by _AnimateFade and _SuccessAnimation. _AnimateFade resets it to 0 on exit, so each
    /// phase times its own second.
    /// </summary>
    private float m_fadeTimer = 0f;
    /// <summary>
    /// Starts at the end of a cycle (0.5), so no sparkle grows until a call with spawnNew resets it
    /// to 0.
    /// </summary>
    private float m_sparkleTime = .5f;
	/// <summary>
	/// Character preview shown during the completion fade. It is looked up once, halfway through
	/// _AnimateFade.
	/// </summary>
	private GameObject m_senpaiPreview;

	/// <summary>
	/// Colours captured when the exclamation phase ends; _AnimateFade lerps from m_originalEggColor
	/// to black.
	/// </summary>
	private Color m_originalBGColor = Color.white;
	private Color m_originalEggColor = Color.white;
	private Color m_originalSenpaiColor = Color.white;

	public EggMinigameScene()
	{
	}

	/// <summary>
	/// Nothing is preloaded; prefabs are fetched from ResourceLoader during initialization and in
	/// the button handlers.
	/// </summary>
	public override void LoadResources()
	{
	}

	protected override void _InitializeScene(params object[] param)
	{
		// Starts the black fade-out transition before any content is built.
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);

		// Read meta data from the database.
		if (DatabaseManager.Instance != null)
		{
			// Without a DatabaseManager the defaults stay (0 visits, yellow), so the first-visit
			// choice flow runs.
			m_eggVisits = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.DAYS_EASTER_EVENT);
			// A stored 2 means pink, matching the values _OnYes writes (2 for pink, 1 for yellow).
			// Any other value selects yellow.
			m_chosenIsPink = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.EASTER_NONE_BLUE_PINK) == 2;
		}

        // With MAX_EGG_VISITS at 1, only a visit count of 0 loads the choice prefab.
        if (m_eggVisits < MAX_EGG_VISITS)
        {
            m_rootObj = ResourceLoader.GetResource(PrefabID.EggChoice, true);
		    m_eggState = State.CHOICE_ANIMATE_BOTH;
        }
        else
        {
            m_rootObj = ResourceLoader.GetResource(PrefabID.EggGame, true);
			// The flag is 1 after a finished wipe, so a return visit that already has progress
			// shows the finished egg with its OK button instead of another wipe.
			if(PlayerPrefs.HasKey("hasWipedEgg") && PlayerPrefs.GetInt("hasWipedEgg") == 1 && m_eggVisits > 0)
			{
				m_eggState = State.EGG_END;
			}  
			else if((PlayerPrefs.HasKey("hasWipedEgg")&& PlayerPrefs.GetInt("hasWipedEgg") == 0) || !PlayerPrefs.HasKey("hasWipedEgg")) 
			{
				// A missing flag, or a stored 0, means a wipe is still due.
				m_eggState = State.EGG_WIPE;
			}

        }


        // An early return leaves the scene without content; _HasInitializeScene reports false
        // while m_rootObj is null.
        if (m_rootObj == null ||
            DataManager.Instance == null)
        {
            return;
        }

        // Positions the prefab's anchor groups for the screen, then stretches the background to
        // cover the full screen size.
        UILib.AutoPositionOnScreen(m_rootObj);
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height,1));
        // Intialize Variables and state.
        if (m_eggState == State.CHOICE_ANIMATE_BOTH)
        {
			// Choice setup. Each big egg becomes a button that selects it, and the yes/no groups
			// get hover delegates that hide and show the group's first child to give a pressed
			// look.
			m_greetingTextObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/choose_text_group").gameObject;

			m_yellowEggObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big").gameObject;
			UILib.AddDefaultButton(m_yellowEggObj.transform, _OnYellowEggPress);

			m_pinkEggObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big").gameObject;
			UILib.AddDefaultButton(m_pinkEggObj.transform, _OnPinkEggPress);

			m_yellowLightObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_light").gameObject;
			m_pinkLightObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_light").gameObject;

			m_confirmTextObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/confirm_text_group").gameObject;
           
            m_yesObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/yes_btn_group").gameObject;
            m_yesBtn = UILib.AddDefaultButton(m_yesObj.transform.FindChild("btn_blue_med_pressed"), _OnYes);
            m_yesBtn.HoverOverDeleg = _OnYesHold;
            m_yesBtn.HoverOffDeleg = _OnYesRelease;

            m_noObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/no_btn_group").gameObject;
            m_noBtn = UILib.AddDefaultButton(m_noObj.transform.FindChild("btn_red_med_pressed"), _OnNo);
            m_noBtn.HoverOverDeleg = _OnNoHold;
           m_noBtn.HoverOffDeleg = _OnNoRelease;

			// Start view: greeting and both eggs visible; lights, confirm text and the yes/no
			// buttons hidden until an egg is tapped.
			UtilityLib.SafeSetActive(m_greetingTextObj, true);
			UtilityLib.SafeSetActive(m_yellowEggObj, true);
			UtilityLib.SafeSetActive(m_pinkEggObj, true);
			UtilityLib.SafeSetActive(m_yellowLightObj, false);
			UtilityLib.SafeSetActive(m_pinkLightObj, false);
			UtilityLib.SafeSetActive(m_confirmTextObj, false);
			UtilityLib.SafeSetActive(m_yesObj, false);
			UtilityLib.SafeSetActive(m_noObj, false);
        }
        else if (m_eggState == State.EGG_WIPE)
        {
            m_dayCountText = m_rootObj.transform.FindChild("UPPER_CENTER/frame_header_small/text").GetComponent<TextMesh>();
            // Shows the day being wiped, so 2 stored visits give "Day 3 of 7". The EGG_END branch
            // shows the stored count, because finishing a wipe already incremented it.
            m_dayCountText.text = "Day " + (1+m_eggVisits) + " of 7" ;
            m_headerHeart = m_rootObj.transform.FindChild("UPPER_CENTER/frame_header_small/heart");

            m_heart = m_rootObj.transform.FindChild("MIDDLE_CENTER/heart") ;
            m_heartBar = m_rootObj.transform.FindChild("MIDDLE_CENTER/heartbar");
			// The warning is switched on first; _WarningText then sets its text or hides it again,
			// depending on the current date.
			m_warningObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/warning").gameObject;
			UtilityLib.SafeSetActive(m_warningObj, true);
			_WarningText();
            // Only the egg, dirt and HUD icon that match the chosen colour are enabled; the other
            // colour's objects are hidden.
            if (m_chosenIsPink)
            {
                m_eggToWipe = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big");
                m_dirtGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt");
				m_eggShadow = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_shadow").gameObject;
				//hud
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny"),true);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick"),false);
				//egg  
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big"),true);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big"),false);
				//dirt
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt"),true);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt"),false);
            }
            else
            {
                m_eggToWipe = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big");
                m_dirtGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt");
				m_eggShadow = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_shadow").gameObject;
				//hud
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick"),true);
				//egg  
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big"),true);
				//dirt
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt"),true);
            }

            // The OK button is wired now but stays hidden until the wipe finishes and the egg has
            // wiggled.
            m_okObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok_btn_group").gameObject;
            m_okBtn = UILib.AddDefaultButton(m_okObj.transform.FindChild("btn_blue_med_pressed"), _OnOkPress);
			m_okBtn.HoverOffDeleg = _OnOkRelease;
			m_okBtn.HoverOverDeleg = _OnOkHold;
            m_fingerGuide = m_rootObj.transform.FindChild("MIDDLE_CENTER/finger"); 
			// Daily wipes use the wipe_instruction2 object; the tutorial in _OnEggPress uses
			// wipe_instruction.
			m_wipeInstrucion = m_rootObj.transform.FindChild("MIDDLE_CENTER/wipe_instruction2").gameObject;
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT").gameObject, false); 
            UtilityLib.SafeSetActive(m_headerHeart.transform.FindChild("heart_outline").gameObject, false);
            UtilityLib.SafeSetActive(m_headerHeart.transform.FindChild("heart_filled").gameObject, false);
			UtilityLib.SafeSetActive(m_okObj,false);
			UtilityLib.SafeSetActive(m_fingerGuide,true);
			UtilityLib.SafeSetActive(m_wipeInstrucion,true);
			// The filled heart appears only when _CheckRubInput reaches full progress.
			UtilityLib.SafeSetActive(m_heart.transform.FindChild("heart_filled"),false);
        }
		else if(m_eggState == State.EGG_END)
		{
			// Finished-day setup. It makes the same lookups as EGG_WIPE, but hides both dirt
			// groups and shows filled hearts, sparkles and the OK button at once.
			m_dayCountText = m_rootObj.transform.FindChild("UPPER_CENTER/frame_header_small/text").GetComponent<TextMesh>();
			m_dayCountText.text = "Day " + m_eggVisits + " of 7" ;
			m_headerHeart = m_rootObj.transform.FindChild("UPPER_CENTER/frame_header_small/heart");
			
			m_heart = m_rootObj.transform.FindChild("MIDDLE_CENTER/heart") ;
			m_heartBar = m_rootObj.transform.FindChild("MIDDLE_CENTER/heartbar");
			m_warningObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/warning").gameObject;
			UtilityLib.SafeSetActive(m_warningObj, true);
			_WarningText();

			// And the Button group
			m_okObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok_btn_group").gameObject;
			m_okBtn = UILib.AddDefaultButton(m_okObj.transform.FindChild("btn_blue_med_pressed"), _OnOkPress);
			m_okBtn.HoverOffDeleg = _OnOkRelease;
			m_okBtn.HoverOverDeleg = _OnOkHold;

			if (m_chosenIsPink)
			{
				m_eggToWipe = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big");
				m_dirtGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt");
				m_eggShadow = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_shadow").gameObject;
				//hud
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny"),true);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick"),false);
				//egg  
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big"),true);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big"),false);
				//dirt
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt"),false);
			}
			else
			{
				m_eggToWipe = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big");
				m_dirtGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt");
				m_eggShadow = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_shadow").gameObject;
				//hud
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick"),true);
				//egg  
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big"),true);
				//dirt
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt"),false);
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt"),false);
			}

			// Adds sparkle animations to the heart root object, with 1.0 and 3.0 passed as the
			// timing arguments.
			AnimationLib.AddSparkleAnimations(m_rootObj.transform.FindChild("MIDDLE_CENTER/heart root").gameObject,1.0f,3.0f);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT").gameObject, false);
			UtilityLib.SafeSetActive(m_headerHeart.transform.FindChild("heart_outline").gameObject, true);
			UtilityLib.SafeSetActive(m_headerHeart.transform.FindChild("heart_filled").gameObject, true);
			
			UtilityLib.SafeSetActive(m_okObj,true);
			UtilityLib.SafeSetActive(m_warningObj, false);
			m_fingerGuide = m_rootObj.transform.FindChild("MIDDLE_CENTER/finger"); 
			UtilityLib.SafeSetActive(m_fingerGuide,false);
			UtilityLib.SafeSetActive(m_wipeInstrucion,false);
			UtilityLib.SafeSetActive(m_heart.transform.FindChild("heart_filled"),true);
			// The heart pulses between 0.9 and full scale, with 1 second passed as the period.
			AnimationLib.PingPongLocalScaleGameObject(m_heart.gameObject,Vector3.one*.9f,Vector3.one,1f);
			UtilityLib.SafeSetActive(m_heartBar.FindChild("bar_inside").gameObject,false);
			UtilityLib.SafeSetActive(m_heartBar.FindChild("bar_inside_cut").gameObject,false);
		}

    }

	/// <summary>
	/// Reports whether initialization loaded a prefab; a null root means the load or the early
	/// return in _InitializeScene failed.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if(UtilityLib.CheckIfOneIsNull(m_rootObj))
		{
			return false;
		}
		return true;
	}

    /// <summary>
    /// Per-frame dispatch on m_eggState. The helpers called here change the state themselves when
    /// their phase ends.
    /// </summary>
    protected override void _UpdateScene(float dt)
    {
        switch (m_eggState)
        {
            case State.CHOICE_ANIMATE_BOTH:
                // While nothing is picked, both eggs wiggle; after a tap, only the picked egg
                // wiggles.
                _AnimatePinkAndYellow(true, true, dt);
                break;
            case State.CHOICE_ANIMATE_PINK:
                _AnimatePinkAndYellow(true, false, dt);
                break;
            case State.CHOICE_ANIMATE_YELLOW:
                _AnimatePinkAndYellow(false, true, dt);
                break;
            // Loops the guide finger toward the HUD egg until that egg is pressed.
            case State.CHOICE_SHOW_HUD:  
				_AnimateGuideAndEgg(dt);
                break;
            // The tutorial wipe and the daily wipe share the finger animation and the rub input.
            // _CheckRubInput branches on the state to decide what a finished wipe does.
            case State.CHOICE_WIPE_TUTORIAL:
				_AnimateWipe(dt);
				_CheckRubInput(dt);
                break;
            // After a wipe the egg wiggles and sparkles keep spawning; _AnimateEgg ends the phase
            // once its timer passes 2 seconds.
            case State.CHOICE_WIGGLE:
                _AnimateEgg(dt);
                _GenerateSparkles(dt,true);
                break;
            case State.EGG_WIPE:
				_AnimateWipe(dt);
				_CheckRubInput(dt);
                break;
			case State.EGG_NEUTRAL:
				_AnimateEgg(dt);
				_GenerateSparkles(dt,true);
                break;
            case State.EGG_END:
				_AnimateEgg(dt);
				_GenerateSparkles(dt,true);
				break;
            // Wiggles the egg while the exclamation mark shows. The phase ends 1.5 seconds later,
            // because m_eggTimer was preset to 0.5.
            case State.COMPLETE_EXCLAMATION:
				_AnimateEggComplete(dt);
				_GenerateSparkles(dt,true);
				break;
            case State.COMPLETE_FADE:
				_AnimateFade(dt);
				_GenerateSparkles(dt,true);
				break;
            case State.COMPLETE_SUCCESS:
				_SuccessAnimation(dt);
				break;
        }
    }
    #region State Machine Methods
    /// <summary>
    /// Unity reports eulerAngles.z in the range [0, 360), so a tilt to the negative side shows up
    /// near 360. Moving positive: rotation continues while z is at most 2.5 or still above 180, and
    /// the direction flips once z passes 2.5 below 180. The negative direction mirrors this around
    /// 357.5. Example: z at 2.0, speed 80 and dt 0.016 give z of about 3.28, so the next frame
    /// reverses.
    /// </summary>
    private void _AnimatePinkAndYellow(bool pink, bool yellow, float dt)
    {
        if (pink)
        {
            if (m_pinkDelay > 0)
                m_pinkDelay -= dt;
            else
            {
                if (m_pinkDirection > 0)
                {
                    if(m_pinkEggObj.transform.rotation.eulerAngles.z > ROTATION_MAX)
                    {
                        if(m_pinkEggObj.transform.rotation.eulerAngles.z < 180)
                        {
                            m_pinkDirection = -1;
                        }
                        else
                        {
                            m_pinkEggObj.transform.Rotate(new Vector3(0,0,m_pinkSpeed)*dt);
                        }
                    }
                    else
                    {
                        m_pinkEggObj.transform.Rotate(new Vector3(0,0,m_pinkSpeed)*dt);
                    }
                }
                else if (m_pinkDirection < 0)
                {
                    if(m_pinkEggObj.transform.rotation.eulerAngles.z < 360-ROTATION_MAX)
                    {
                        if(m_pinkEggObj.transform.rotation.eulerAngles.z > 180)
                        {
                            m_pinkDirection = 1;
                        }
                        else
                        {
                            m_pinkEggObj.transform.Rotate(new Vector3(0,0,-m_pinkSpeed)*dt);
                        }
                    }
                    else
                    {
                        m_pinkEggObj.transform.Rotate(new Vector3(0,0,-m_pinkSpeed)*dt);
                    }
                }
                // After more than 1 second of active wiggle the egg pauses for 2 seconds wherever
                // its rotation stopped, so the wiggles come in bursts.
                m_pinkTimer += dt;
                if (m_pinkTimer > 1f)
                {
                    m_pinkTimer = 0f;
                    m_pinkDelay = 2.0f;
                }

            }
        }

        // The yellow egg follows the same logic with its own delay, timer, direction and speed
        // fields.
        if (!yellow)
            return;
        if (m_yellowDelay > 0)
            m_yellowDelay -= dt;
        else
        {
            if (m_yellowDirection > 0)
            {
                if(m_yellowEggObj.transform.rotation.eulerAngles.z > ROTATION_MAX)
                {
                    if(m_yellowEggObj.transform.rotation.eulerAngles.z < 180)
                    {
                        m_yellowDirection = -1;
                    }
                    else
                    {
                        m_yellowEggObj.transform.Rotate(new Vector3(0,0,m_yellowSpeed)*dt);
                    }
                }
                else
                {
                    m_yellowEggObj.transform.Rotate(new Vector3(0,0,m_yellowSpeed)*dt);
                }
            }
            else if (m_yellowDirection < 0)
            {
                if(m_yellowEggObj.transform.rotation.eulerAngles.z < 360-ROTATION_MAX)
                {
                    if(m_yellowEggObj.transform.rotation.eulerAngles.z > 180)
                    {
                        m_yellowDirection = 1;
                    }
                    else
                    {
                        m_yellowEggObj.transform.Rotate(new Vector3(0,0,-m_yellowSpeed)*dt);
                    }
                }
                else
                {
                    m_yellowEggObj.transform.Rotate(new Vector3(0,0,-m_yellowSpeed)*dt);
                }
            }
            m_yellowTimer += dt;
            if (m_yellowTimer > 1f)
            {
                m_yellowTimer = 0f;
                m_yellowDelay = 2.0f;
            }
        }
    }

	/// <summary>
	/// Slides the guide finger from m_startPos to m_endPos over 1 second, then waits 1 second and
	/// restarts. Lerp clamps t, so the frame that passes 1 lands exactly on the end. Halfway, at
	/// 0.5 seconds, the finger is at (-150, -230, 0).
	/// </summary>
	private void _AnimateGuideAndEgg(float dt)
	{
		if(m_delayTimer > 0)
		{
            m_delayTimer -= dt;
		}
		else
		{
			m_animTimer += dt;
			m_guide.localPosition = Vector3.Lerp(m_startPos,m_endPos,m_animTimer/1.0f);
			if(m_animTimer > 1.0f)
			{
				m_delayTimer = 1.0f;
				m_animTimer = 0f;
			}
		}
	}

	/// <summary>
	/// Two independent ping-pong sweeps drive the finger. The vertical one starts moving downward
	/// from 0, because m_vertDirection starts at -1. Example: 1.5 seconds into an upward sweep, the
	/// vertical position is lerp(-250, 0, 0.5) = -125.
	/// </summary>
	private void _AnimateWipe(float dt)
	{
		if(m_fingerGuide == null)
			return;
		float horPosition = 0;
		float verPosition = 0;
		// animate between vertical
		m_verticalTimer += dt;
		m_horizontalTimer += dt;
		if(m_vertDirection > 0)
		{
			verPosition = Mathf.Lerp(m_vertMin,m_vertMax,m_verticalTimer/3f);
			if(m_verticalTimer > 3f)
			{
				m_verticalTimer = 0f;
				m_vertDirection = -1;
			}
		}
		else
		{
			verPosition = Mathf.Lerp(m_vertMax,m_vertMin,m_verticalTimer/3f);
			if(m_verticalTimer > 3f)
			{
				m_verticalTimer = 0f;
				m_vertDirection = 1;
			}
		}
		
		if(m_horDirection > 0)
		{
			horPosition = Mathf.Lerp(m_horMin,m_horMax,m_horizontalTimer/.5f);
			if(m_horizontalTimer > .5f)
			{
				m_horizontalTimer = 0f;
				m_horDirection = -1;
			}
		}
		else
		{
			horPosition = Mathf.Lerp(m_horMax,m_horMin,m_horizontalTimer/.5f);
			if(m_horizontalTimer > .5f)
			{
				m_horizontalTimer = 0f;
				m_horDirection = 1;
			}
		}
		
		m_fingerGuide.localPosition = new Vector3(horPosition,verPosition,0);
	}

	/// <summary>
	/// A frame counts as rubbing only if the first touch is in the Moved phase and moved more than
	/// 20 units on either axis during that frame. Slow drags, stationary touches and no touch at
	/// all clear the flag. Progress only grows, so rubbing can be done in several goes.
	/// </summary>
	private void _CheckRubInput(float dt)
	{
        if (TapHandler.TouchCount > 0)
        {
            m_touch = TapHandler.GetTouch(0);
            if (m_touch.phase == TouchPhase.Moved)
            {
                if (m_touch.deltaPosition.x > 20 || m_touch.deltaPosition.x < -20)
                {
                    b_isRubbing = true;
                }
                else if (m_touch.deltaPosition.y > 20 || m_touch.deltaPosition.y < -20)
                {
                    b_isRubbing = true;
                }
                else
                {
                    b_isRubbing = false;
                }

            }
            else
            {
                b_isRubbing = false;
            }

        }
        else
        {
            b_isRubbing = false;
        }

		if(b_isRubbing)
		{
			// Example: 0.5 seconds of qualifying rubbing at rate 2 adds 1.0 to the progress.
			m_rubTimer += m_rubbingRate*dt;
			_GenerateSparkles(dt,true);
            // The solid bar is hidden once there is any progress, leaving only the shrinking cut
            // bar visible.
            if (m_rubTimer > 0)
            {
                UtilityLib.SafeSetActive(m_heartBar.FindChild("bar_inside").gameObject, false);
            }
            // The cut bar's x scale is (2.5 − progress) / 2.5. A progress of 1.0 gives 0.6, and
            // 2.5 gives 0.
            m_heartBar.FindChild("bar_inside_cut").localScale = new Vector3((ROTATION_MAX - m_rubTimer) / ROTATION_MAX, 1f, 1f);
            for(int i = 0; i < m_dirtGroup.childCount;++i)
			{
                // The alpha is (255 − 102 × progress) / 255, so a progress of 1.0 gives 0.6 and
                // 2.5 gives 0. The dirt fades in step with the bar.
                float op = 255f - (m_rubTimer * 102);
                m_dirtGroup.GetChild(i).GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,op/255f);
			}

			// This block runs once. Every state it switches to (CHOICE_WIGGLE, EGG_NEUTRAL,
			// COMPLETE_EXCLAMATION) no longer calls _CheckRubInput.
			if(m_rubTimer > 2.5f)
			{
				// End of the tutorial wipe: shows the HUD icon for the chosen colour, pulses the
				// heart, stores one visit and moves to the wiggle phase.
				if(m_eggState == State.CHOICE_WIPE_TUTORIAL)
				{
					UtilityLib.SafeSetActive(m_heart.transform.FindChild("heart_filled"),true);
					m_heartBop = AnimationLib.PingPongLocalScaleGameObject(m_heart.gameObject,Vector3.one,Vector3.one*1.25f,1.0f);
					// Tutorial ends and its returned to normal
					UtilityLib.SafeSetActive(m_wipeInstrucion.gameObject,false);
					UtilityLib.SafeSetActive(m_fingerGuide,false);
					// Show the hud
					UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER").gameObject, true);
					if(m_chosenIsPink)
					{
						UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny").gameObject,true);
						UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick").gameObject,false);
					}
					else
					{
						UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny").gameObject,false);
						UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick").gameObject,true);
					}
					AnimationLib.AddSparkleAnimations(m_rootObj.transform.FindChild("MIDDLE_CENTER/heart root").gameObject,1.0f,3.0f);
					// set for next time we open this game
					if(DatabaseManager.Instance != null)
					{
						DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_EASTER_EVENT,1);
					}
					m_eggState = State.CHOICE_WIGGLE;
				}
				else
				{
					// End of a daily wipe: fills the header and centre hearts and picks the next
					// phase from the visit count.
					UtilityLib.SafeSetActive(m_headerHeart.transform.FindChild("heart_outline").gameObject, true);
					UtilityLib.SafeSetActive(m_headerHeart.transform.FindChild("heart_filled").gameObject, true);
					UtilityLib.SafeSetActive(m_heart.transform.FindChild("heart_filled"),true);
					UtilityLib.SafeSetActive(m_wipeInstrucion.gameObject,false);
					UtilityLib.SafeSetActive(m_fingerGuide,false);
					m_heartBop = AnimationLib.PingPongLocalScaleGameObject(m_heart.gameObject,Vector3.one*.9f,Vector3.one,1f);
					// A count of 6 means this wipe completes the seventh day, so the completion
					// sequence starts. Presetting m_eggTimer to 0.5 shortens the exclamation
					// wiggle to 1.5 seconds.
					if(m_eggVisits == 6)
					{
						m_eggState = State.COMPLETE_EXCLAMATION;
						m_eggTimer = .5f;
						UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/exclamationpoint").gameObject,true);
                        UtilityLib.SafeSetActive(m_heartBar.gameObject, false);
                        UtilityLib.SafeSetActive(m_heart.gameObject, false);
						UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER").gameObject, false);
					}
					else
					{
						m_eggState = State.EGG_NEUTRAL;
                    }
					AnimationLib.AddSparkleAnimations(m_rootObj.transform.FindChild("MIDDLE_CENTER/heart root").gameObject,1.0f,3.0f);
                    // set for next time we open this game
                    if(DatabaseManager.Instance != null)
                    {
						// Stores the incremented visit count. The next time the scene opens,
						// EGG_END shows it as the day number.
						DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.DAYS_EASTER_EVENT,m_eggVisits+1);
                    }
				}
                // Marks today's wipe as done; initialization reads this key on the next visit to
                // choose EGG_END over EGG_WIPE.
                PlayerPrefs.SetInt("hasWipedEgg", 1);
                PlayerPrefs.Save();
			}
		}
		else
		{
			// When not rubbing, no new sparkle starts, but the one already growing finishes its
			// cycle.
			_GenerateSparkles(dt,false);
		}
	}

    // We have to generate the heart, sparkle points at a somewhat uniform rate per shape
    private void _GenerateSparkles(float dt, bool spawnNew)
    {
        if (m_sparkleGroup1 == null)
        {
			m_sparkleGroup1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/sparkles/group1");
        }
        if (m_sparkleGroup2 == null)
        {
			m_sparkleGroup2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/sparkles/group2");
        }
        if (m_sparkleGroup3 == null)
        {
			m_sparkleGroup3 = m_rootObj.transform.FindChild("MIDDLE_CENTER/sparkles/group3");
        }

        if (m_sparkleTime < .5f)
        {
			m_sparkleTime += dt;
			float onePointScale = Mathf.Lerp(0f,1f,m_sparkleTime/.5f);
			float twoPointScale = Mathf.Lerp(0f,2f,m_sparkleTime/.5f);	
			m_sparkleGroup1.GetChild(m_childIndex).localScale = new Vector3(onePointScale, onePointScale, 1f);
			m_sparkleGroup2.GetChild(m_childIndex).localScale = new Vector3(onePointScale, onePointScale, 1f);
			m_sparkleGroup3.GetChild(m_childIndex).localScale = new Vector3(twoPointScale, twoPointScale, 1f);
            // The frame that overshoots 0.5 seconds collapses the sparkle, so no partial scale is
            // left behind.
            if (m_sparkleTime > .5f)
            {
                m_sparkleGroup1.GetChild(m_childIndex).localScale = new Vector3(0, 0, 1f);
				m_sparkleGroup2.GetChild(m_childIndex).localScale = new Vector3(0f, 0f, 1f);
				m_sparkleGroup3.GetChild(m_childIndex).localScale = new Vector3(0f, 0f, 1f);
                if (m_childIndex == 0)
                {
                    m_childIndex = 1;
                }
                else
                {
                    m_childIndex = 0;
                }
            }
		}
		else if(spawnNew)
		{
			m_sparkleTime = 0f;
		}
    }

	private void _GenerateHearts(float dt)
	{
	}

    /// <summary>
    /// Same tilt-limit wiggle as _AnimatePinkAndYellow, applied to m_eggToWipe at m_eggSpeed ×
    /// m_visitModifier. Example: 3 visits give a modifier of 1.03, so 103 degrees per second. Once
    /// m_eggTimer passes 2 seconds, the phase exit for the current state runs. In EGG_END no exit
    /// matches, so the egg keeps wiggling.
    /// </summary>
    private void _AnimateEgg(float dt)
    {
        if (m_eggVisits > 0)
        {
            m_visitModifier = 1f + ((m_eggVisits) * .01f);
        }

		if(m_eggDelay > 0)
		{
			m_eggDelay -= dt;
		}
		else
		{
            if (m_eggDirection > 0)
            {
                if (m_eggToWipe.transform.rotation.eulerAngles.z > ROTATION_MAX)
                {
                    if (m_eggToWipe.transform.rotation.eulerAngles.z < 180)
                        m_eggDirection = -1;
                    else
                        m_eggToWipe.transform.Rotate(new Vector3(0, 0, m_eggSpeed * m_visitModifier) * dt);
                }
                else
                    m_eggToWipe.transform.Rotate(new Vector3(0, 0, m_eggSpeed * m_visitModifier) * dt);
            }
            else if (m_eggDirection < 0)
            {
                if (m_eggToWipe.transform.rotation.eulerAngles.z < 360 - ROTATION_MAX)
                {
                    if (m_eggToWipe.transform.rotation.eulerAngles.z > 180)
                        m_eggDirection = 1;
                    else
                        m_eggToWipe.transform.Rotate(new Vector3(0, 0, -m_eggSpeed * m_visitModifier) * dt);
                }
                else
                    m_eggToWipe.transform.Rotate(new Vector3(0, 0, -m_eggSpeed * m_visitModifier) * dt);
            }

			m_eggTimer += dt;
			if(m_eggTimer > 2f)
			{
				// On leaving CHOICE_WIGGLE the heart UI is swapped out for the take-care message,
				// the question mark and the shadow, and the egg itself is hidden.
				if (m_eggState == State.CHOICE_WIGGLE)
                {
                    m_heartBop.Delete();
                    UtilityLib.SafeSetActive(m_heartBar, false);
                    UtilityLib.SafeSetActive(m_heart, false);
					UtilityLib.SafeSetActive(m_takeCare, true);
					UtilityLib.SafeSetActive(m_eggToWipe, false);
					UtilityLib.SafeSetActive(m_questionMark, true);
					UtilityLib.SafeSetActive(m_takeCare, true);
					UtilityLib.SafeSetActive(m_eggShadow, true);
				}
                // The OK button appears and the flow rests in CHOICE_END, which has no update
                // case.
                if (m_eggState == State.CHOICE_WIGGLE)
                {
					UtilityLib.SafeSetActive(m_okObj, true);
					UtilityLib.SafeSetActive(m_warningObj, false);
                    m_eggState = State.CHOICE_END;
                }
				else if(m_eggState == State.EGG_NEUTRAL)
				{
                    // A direction of 0 matches neither rotation branch, so in the EGG_END state
                    // that follows the egg stays still.
                    m_eggDirection = 0;
                    m_eggState = State.EGG_END;
					UtilityLib.SafeSetActive(m_okObj, true);
					UtilityLib.SafeSetActive(m_warningObj, false);
                    // Re-binds the OK button to _OnOkPress, with the hold and release delegates
                    // for the pressed look.
                    m_okBtn = UILib.AddDefaultButton(m_okObj.transform.FindChild("btn_blue_med_pressed"), _OnOkPress);
                    m_okBtn.HoverOffDeleg = _OnOkRelease;
                    m_okBtn.HoverOverDeleg = _OnOkHold;
                }
			}
		}
    }

	/// <summary>
	/// Copy of _AnimateEgg with an extra exit for COMPLETE_EXCLAMATION. That exit hides the
	/// exclamation mark, captures the current background and egg colours, and starts the fade.
	/// </summary>
	private void _AnimateEggComplete(float dt)
	{
		if (m_eggVisits > 0)
		{
			m_visitModifier = 1f + ((m_eggVisits) * .01f);
		}
		
		if(m_eggDelay > 0)
		{
			m_eggDelay -= dt;
		}
		else
		{
			if (m_eggDirection > 0)
			{
				if (m_eggToWipe.transform.rotation.eulerAngles.z > ROTATION_MAX)
				{
					if (m_eggToWipe.transform.rotation.eulerAngles.z < 180)
						m_eggDirection = -1;
					else
						m_eggToWipe.transform.Rotate(new Vector3(0,0, m_eggSpeed * m_visitModifier) * dt);
				}
				else
					m_eggToWipe.transform.Rotate(new Vector3(0,0, m_eggSpeed * m_visitModifier) * dt);
			}
			else if (m_eggDirection < 0)
			{
				if (m_eggToWipe.transform.rotation.eulerAngles.z < 360 - ROTATION_MAX)
				{
					if (m_eggToWipe.transform.rotation.eulerAngles.z > 180)
						m_eggDirection = 1;
					else
						m_eggToWipe.transform.Rotate(new Vector3(0,0, -m_eggSpeed * m_visitModifier) * dt);
				}
				else
					m_eggToWipe.transform.Rotate(new Vector3(0,0, -m_eggSpeed * m_visitModifier) * dt);
			}
			
			m_eggTimer += dt;
			if(m_eggTimer > 2f)
			{
				if (m_eggState == State.CHOICE_WIGGLE)
				{
					m_heartBop.Delete();
					UtilityLib.SafeSetActive(m_heartBar, false);
					UtilityLib.SafeSetActive(m_heart, false);
					UtilityLib.SafeSetActive(m_takeCare, true);
					UtilityLib.SafeSetActive(m_eggToWipe, false);
					UtilityLib.SafeSetActive(m_questionMark, true);
					UtilityLib.SafeSetActive(m_takeCare, true);
					UtilityLib.SafeSetActive(m_eggShadow, true);
				}
				if (m_eggState == State.CHOICE_WIGGLE)
				{
					UtilityLib.SafeSetActive(m_okObj, true);
					UtilityLib.SafeSetActive(m_warningObj, false);
					m_eggState = State.CHOICE_END;
				}
				else if(m_eggState == State.EGG_NEUTRAL)
				{
					m_eggDirection = 0;
					m_eggState = State.EGG_END;
					UtilityLib.SafeSetActive(m_okObj, true);
					UtilityLib.SafeSetActive(m_warningObj, false);
					m_okBtn = UILib.AddDefaultButton(m_okObj.transform.FindChild("btn_blue_med_pressed"), _OnOkPress);
					m_okBtn.HoverOffDeleg = _OnOkRelease;
					m_okBtn.HoverOverDeleg = _OnOkHold;
				}
                else if (m_eggState == State.COMPLETE_EXCLAMATION)
                {
					UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/exclamationpoint").gameObject,false);
					// These colours are captured before the fade starts so _AnimateFade can lerp
					// from the egg's current tint.
					m_originalBGColor = m_rootObj.transform.FindChild("bg").GetComponent<SpriteRenderer>().color;
					m_originalEggColor = m_eggToWipe.GetComponent<SpriteRenderer>().color;
                    m_eggState = State.COMPLETE_FADE;
                }
			}
		}
	}

	/// <summary>
	/// A 1-second fade. In the first half the egg goes from its captured colour to black. In the
	/// second half the character preview is shown and every SVGRenderer under it goes from black to
	/// white. Example: at 0.75 seconds the lerp factor is 0.5, giving mid grey. After 1 second the
	/// state moves to COMPLETE_SUCCESS, the ribbon shows, the egg hides and the timer resets.
	/// </summary>
	private void _AnimateFade(float dt)
	{
		// fade the egg to black, then the character in
		m_fadeTimer +=dt;
		if(m_fadeTimer <= 1f)
		{
			if(m_fadeTimer <= .5f)
			{
				m_eggToWipe.GetComponent<SpriteRenderer>().color = Color.Lerp(m_originalEggColor,Color.black,m_fadeTimer/.5f);

			}
			else
			{
				// Done once: the preview object depends on the chosen colour and on whether the
				// character with index 1 (pink) or 8 (yellow) has been seen. If not, the hooded
				// variant is used.
				if(m_senpaiPreview == null)
				{
                    if (m_chosenIsPink)
                    {
                        if (DataManager.Instance.IsSenpaiSeen(1) == true)
                        {
							m_senpaiPreview = m_rootObj.transform.FindChild("MIDDLE_CENTER/Young").gameObject;
                            if (m_senpaiPreview != null)
                            {
                                // Only this non-hooded pink preview gets an explicit Play call,
                                // using index 1 of CharacterManager.m_characterIdleAnimation.
                                Animator anim = m_senpaiPreview.GetComponent<Animator>();
                                if (anim != null)
                                {
                                    anim.Play(CharacterManager.m_characterIdleAnimation[1]);
                                }
                            }
                        }
                        else
                        {
							m_senpaiPreview = m_rootObj.transform.FindChild("MIDDLE_CENTER/Young_hood").gameObject;
                        }
                        
                    }
                    else
                    {
                        if (DataManager.Instance.IsSenpaiSeen(8) == true)
                        {
							m_senpaiPreview = m_rootObj.transform.FindChild("MIDDLE_CENTER/Delin").gameObject;
                        }
                        else
                        {
							m_senpaiPreview = m_rootObj.transform.FindChild("MIDDLE_CENTER/Delin_hood").gameObject;
                        }
                    }

					UtilityLib.SafeSetActive(m_senpaiPreview, true);
					m_originalSenpaiColor = m_senpaiPreview.transform.GetChild(0).GetComponent<SVGRenderer>().color;
				}
				// fade the character in
				foreach(SVGRenderer svgComponent in m_senpaiPreview.GetComponentsInChildren<SVGRenderer>())
				{
					// Every renderer in the preview, including nested ones, is set to the same
					// lerped colour.
					svgComponent.color = Color.Lerp(Color.black,Color.white,(m_fadeTimer - .5f)/(.5f));
				}
			}
		}
		else
		{
			m_eggState = State.COMPLETE_SUCCESS;
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/ribbon").gameObject, true);
            UtilityLib.SafeSetActive(m_eggToWipe.gameObject, false);
			m_fadeTimer = 0f;
		}
	}

	/// <summary>
	/// Grows the preview from scale 0.3 to 0.5 over 1 second; example: at 0.5 seconds the scale is
	/// 0.4. After that, it builds the unlock message once. The message names the character when the
	/// matching index has been seen and is generic otherwise. The activeSelf check stops this from
	/// repeating, because the same block shows the OK object.
	/// </summary>
	private void _SuccessAnimation(float dt)
	{
		m_fadeTimer += dt;
		if(m_fadeTimer <= 1f)
		{
			m_senpaiPreview.transform.localScale = Vector3.Lerp(new Vector3(.3f,.3f,1f),new Vector3(.5f,.5f,1f),m_fadeTimer/1f);
		}
		else
		{
			if(!m_okObj.activeSelf)
			{
				string displayText = string.Empty;
				if (m_chosenIsPink)
				{
                    if (DataManager.Instance.IsSenpaiSeen(1) == true)
                    {
                        displayText = "You have unlocked " + CharacterManager.Instance.GetCharacterFromIndex(1).CharacterName + "'s\nbunny costume!";
                    }
                    else
                    {
						displayText = "You've unlocked a costume!\nYou will be able to use it when the\nsenpai who owns it finally visits!";
                    }
				}
				else
				{
                    if (DataManager.Instance.IsSenpaiSeen(8))
                    {
                        displayText = "You have unlocked " + CharacterManager.Instance.GetCharacterFromIndex(8).CharacterName + "'s\nchick costume!";
                    }
                    else
                    {
						displayText = "You've unlocked a costume!\nYou will be able to use it when the\nsenpai who owns it finally visits!";
                    }
				}
				UtilityLib.SafeSetActive(m_okObj,true);
				UtilityLib.SafeSetActive(m_warningObj, false);
				// set success text
				UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/unlock").gameObject,true);
				// The unlock object is enabled before its TextMesh text is set from displayText.
				m_rootObj.transform.FindChild("MIDDLE_CENTER/unlock").gameObject.GetComponent<TextMesh>().text = displayText;
				m_okBtn = UILib.AddDefaultButton(m_okObj.transform.FindChild("btn_blue_med_pressed"), _OnSuccessPress);
				m_okBtn.HoverOffDeleg = _OnOkRelease;
				m_okBtn.HoverOverDeleg = _OnOkHold;
			}
		}
	}

	/// <summary>
	/// Reads the device's local clock. Inside the month/day window tested below, the switch maps
	/// the day of the month to a fixed countdown string; for example, day 5 selects the five-day
	/// message. Outside the window the warning object is hidden.
	/// </summary>
	private void _WarningText()
	{
		if(m_warningObj != null)
		{
			string warningString = string.Empty;
			System.DateTime newTime = System.DateTime.Now;
			if((newTime.Month == 3 && newTime.Day >= 31) || (newTime.Month == 4 && newTime.Day < 10))
			{
				switch(newTime.Day)
				{
				case 31:
					warningString = "Easter event ends in 10 days.";
					break;
				case 1:
					warningString = "Easter event ends in 9 days.";
					break;
				case 2:
					warningString = "Easter event ends in 8 days.";
					break;
				case 3:
					warningString = "Easter event ends in 7 days.";
					break;
				case 4:
					warningString = "Easter event ends in 6 days.";
					break;
				case 5:
					warningString = "Easter event ends in 5 days.";
					break;
				case 6:
					warningString = "Easter event ends in 4 days.";
					break;
				case 7:
					warningString = "Easter event ends in 3 days.";
					break;
				case 8:
					warningString = "Easter event ends in 2 days.";
					break;
				case 9:
					warningString = "Easter event ends in 1 day.";
					break;
				}
				m_warningObj.transform.FindChild("text").GetComponent<TextMesh>().text = warningString;
			}
			else
			{
				UtilityLib.SafeSetActive(m_warningObj,false);
			}
        }
    }

    #endregion

    #region Input Methods
    /// <summary>
    /// Egg Choice Challenges
    /// </summary>
    private void _OnPinkEggPress()
    {
        // A repeated tap on the already selected egg is ignored. Otherwise only the pink egg
        // wiggles, its light turns on, and the confirm text with the yes/no buttons appears.
        if (m_eggState == State.CHOICE_ANIMATE_PINK)
            return;

        m_eggState = State.CHOICE_ANIMATE_PINK;
			UtilityLib.SafeSetActive(m_greetingTextObj,false);
			UtilityLib.SafeSetActive(m_yellowEggObj,true);
			UtilityLib.SafeSetActive(m_pinkEggObj,true);
			UtilityLib.SafeSetActive(m_yellowLightObj,false);
			UtilityLib.SafeSetActive(m_pinkLightObj,true);
			UtilityLib.SafeSetActive(m_confirmTextObj,true);
			UtilityLib.SafeSetActive(m_confirmTextObj.transform.FindChild("pink_egg"),true);
			UtilityLib.SafeSetActive(m_confirmTextObj.transform.FindChild("yellow_egg"),false);
			UtilityLib.SafeSetActive(m_yesObj,true);
			UtilityLib.SafeSetActive(m_noObj,true);
    }

    /// <summary>
    /// Mirror of _OnPinkEggPress for the yellow egg.
    /// </summary>
    private void _OnYellowEggPress()
    {
        if (m_eggState == State.CHOICE_ANIMATE_YELLOW)
            return;

        m_eggState = State.CHOICE_ANIMATE_YELLOW;
			UtilityLib.SafeSetActive(m_greetingTextObj,false);
			UtilityLib.SafeSetActive(m_yellowEggObj,true);
			UtilityLib.SafeSetActive(m_pinkEggObj,true);
			UtilityLib.SafeSetActive(m_yellowLightObj,true);
			UtilityLib.SafeSetActive(m_pinkLightObj,false);
			UtilityLib.SafeSetActive(m_confirmTextObj,true);
			UtilityLib.SafeSetActive(m_confirmTextObj.transform.FindChild("pink_egg"),false);
			UtilityLib.SafeSetActive(m_confirmTextObj.transform.FindChild("yellow_egg"),true);
			UtilityLib.SafeSetActive(m_yesObj,true);
			UtilityLib.SafeSetActive(m_noObj,true);
    }

    /// <summary>
    /// The choice comes from the selection state at the moment of the press. The yes/no buttons are
    /// only visible after an egg is tapped, so one of those two states normally applies.
    /// </summary>
    private void _OnYes()
    {
        if (m_eggState == State.CHOICE_ANIMATE_PINK)
            m_chosenIsPink = true;
        else if (m_eggState == State.CHOICE_ANIMATE_YELLOW)
            m_chosenIsPink = false;

		// bunny is 2
		// chick is 1

        m_eggState = State.CHOICE_SHOW_HUD;
        // Destroying the choice root discards every reference found under it. Only the objects
        // looked up below, under the guide prefab, are valid afterwards.
        UtilityLib.SafeDestroy(m_rootObj);
        m_rootObj = ResourceLoader.GetResource(PrefabID.EggGuide, true);
        UILib.AutoPositionOnScreen(m_rootObj);
        m_guide = m_rootObj.transform.FindChild("UPPER_CENTER/finger");
        if (m_chosenIsPink)
        {
            m_eggBop = m_rootObj.transform.FindChild("UPPER_LEFT/btn_egg_bunny_HUD");
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT/btn_egg_chick_HUD"),false);

            // Set and save our choice
			if(DatabaseManager.Instance != null)
			{
				// Stores 2 for pink; initialization treats 2 as pink and any other value as
				// yellow.
				DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.EASTER_NONE_BLUE_PINK, 2);
			}
        }
        else
        {
            m_eggBop = m_rootObj.transform.FindChild("UPPER_LEFT/btn_egg_chick_HUD");
            UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT/btn_egg_bunny_HUD"),false);
            // Set and save our choice
			if(DatabaseManager.Instance != null)
			{
				DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.EASTER_NONE_BLUE_PINK, 1);
			}
        }

        PlayerPrefs.Save();
        // The pulse handle is kept so _OnEggPress can delete it before the guide root is
        // destroyed.
        m_bop =AnimationLib.PingPongLocalScaleGameObject(m_eggBop.gameObject, Vector3.one * .9f, Vector3.one, 1f);
        UILib.AddDefaultButton(m_eggBop, _OnEggPress);
    }

    /// <summary>
    /// Hover on: hides the group's first child to give a pressed look. _OnYesRelease shows it
    /// again.
    /// </summary>
    private void _OnYesHold()
    {
        UtilityLib.SafeSetActive(m_yesObj.transform.GetChild(0),false);
    }

    private void _OnYesRelease()
    {
        UtilityLib.SafeSetActive(m_yesObj.transform.GetChild(0),true);
    }

    /// <summary>
    /// Returns to the both-eggs view. The stored colour is left unchanged, because only _OnYes
    /// writes it.
    /// </summary>
    private void _OnNo()
    {
        if (m_eggState == State.CHOICE_ANIMATE_BOTH)
            return;

		m_eggState = State.CHOICE_ANIMATE_BOTH;
			UtilityLib.SafeSetActive(m_greetingTextObj,true);
			UtilityLib.SafeSetActive(m_yellowEggObj,true);
			UtilityLib.SafeSetActive(m_pinkEggObj,true);
			UtilityLib.SafeSetActive(m_yellowLightObj,false);
			UtilityLib.SafeSetActive(m_pinkLightObj,false);
			UtilityLib.SafeSetActive(m_confirmTextObj,false);
			UtilityLib.SafeSetActive(m_yesObj,false);
			UtilityLib.SafeSetActive(m_noObj,false);
    }

    private void _OnNoHold()
    {
        UtilityLib.SafeSetActive(m_noObj.transform.GetChild(0),false);
    }

    private void _OnNoRelease()
    {
        UtilityLib.SafeSetActive(m_noObj.transform.GetChild(0),true);
    }

    /// <summary>
    /// Egg Wipe Challenges
    /// </summary>
    private void _OnEggPress()
    {
        m_eggState = State.CHOICE_WIPE_TUTORIAL;
        m_bop.Delete();
        UtilityLib.SafeDestroy(m_rootObj);
        m_rootObj = ResourceLoader.GetResource(PrefabID.EggGame, true);
        UILib.AutoPositionOnScreen(m_rootObj);
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height,1));
		m_warningObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/warning").gameObject;
		UtilityLib.SafeSetActive(m_warningObj, true);
		_WarningText();
        m_dayCountText = m_rootObj.transform.FindChild("UPPER_CENTER/frame_header_small/text").GetComponent<TextMesh>();
        m_headerHeart = m_rootObj.transform.FindChild("UPPER_CENTER/frame_header_small/heart");
        m_heart = m_rootObj.transform.FindChild("MIDDLE_CENTER/heart");
        m_heartBar = m_rootObj.transform.FindChild("MIDDLE_CENTER/heartbar");
        if (m_chosenIsPink)
        {
            m_eggToWipe = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big");
            m_dirtGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt");
			m_eggShadow = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_shadow").gameObject;
			//hud
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny"),true);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick"),false);
			//egg  
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big"),true);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big"),false);
			//dirt
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt"),true);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt"),false);
        }
        else
        {
            m_eggToWipe = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big");
            m_dirtGroup = m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt");
			m_eggShadow = m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_shadow").gameObject;
			//hud
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/bunny"),false);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER/chick"),true);
			//egg  
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_bunny_big"),false);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/egg_chick_big"),true);
			//dirt
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bunny_dirt"),false);
			UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/chick_dirt"),true);
        }

        m_okObj = m_rootObj.transform.FindChild("MIDDLE_CENTER/ok_btn_group").gameObject;
        m_okBtn = UILib.AddDefaultButton(m_okObj.transform.FindChild("btn_blue_med_pressed"), _OnOkPress);
		m_okBtn.HoverOffDeleg = _OnOkRelease;
		m_okBtn.HoverOverDeleg = _OnOkHold;
        m_fingerGuide = m_rootObj.transform.FindChild("MIDDLE_CENTER/finger");
        m_wipeInstrucion = m_rootObj.transform.FindChild("MIDDLE_CENTER/wipe_instruction").gameObject;
        m_takeCare = m_rootObj.transform.FindChild("MIDDLE_CENTER/take_care").gameObject;
        m_questionMark = m_rootObj.transform.FindChild("MIDDLE_CENTER/question_mark").gameObject;
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_CENTER").gameObject, false);
        UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("UPPER_LEFT").gameObject, false);
		UtilityLib.SafeSetActive(m_okObj,false);
		UtilityLib.SafeSetActive(m_fingerGuide,true);
		UtilityLib.SafeSetActive(m_wipeInstrucion,true);
		UtilityLib.SafeSetActive(m_takeCare,false);
		UtilityLib.SafeSetActive(m_questionMark,false);
		UtilityLib.SafeSetActive(m_heart.transform.FindChild("heart_filled"),false);
    }

    /// <summary>
    /// Always leaves the current scene first. In COMPLETE_SUCCESS it then moves to the senpai scene
    /// for index 1 (pink) or 8 (yellow), but only if that character has been seen.
    /// </summary>
    private void _OnOkPress()
    {
        if (m_eggState == State.COMPLETE_SUCCESS)
		{
			SceneManager.Instance.ExitCurrentScene();
			int senpaiId = 0;
			if(m_chosenIsPink)
			{
				senpaiId = 1;
			}
			else
			{
				senpaiId = 8;
			}
			if(DataManager.Instance.IsSenpaiSeen(senpaiId))
			{
				GameScene.Instance.MoveToSenpaiScene(senpaiId);
			}
		}
		else
		{
			SceneManager.Instance.ExitCurrentScene();
		}
    }

    private void _OnSuccessPress()
    {

    }

	/// <summary>
	/// Hover on and off for the OK button: hides and then restores the group's first child to give
	/// a pressed look.
	/// </summary>
	private void _OnOkHold()
	{
		UtilityLib.SafeSetActive(m_okObj.transform.GetChild(0),false);
	}
	
	private void _OnOkRelease()
	{
		UtilityLib.SafeSetActive(m_okObj.transform.GetChild(0),true);
	}
    #endregion
}
