/*
 * Runs the interaction screen for one character, chosen by index, as a state machine held in
 * m_state. _InitializeScene reads saved heart progress, wires the buttons found under the loaded
 * root prefab and picks the starting state: tutorial, heart-rubbing minigame or love mode. On each
 * frame _UpdateScene runs the handler for the current state and then the shared explosion, input,
 * finger-guide and throb animations. Button callbacks move the state on between frames. Progress
 * is stored through DataManager as heart segments, three per heart. Leaving calls ExitCurrentScene
 * once, or twice when the scene was opened from the game scene.
 */
using PRIRORA.Animation;
using PRIRORA.Security;
using PRIRORA.UI;
using SVGImporter;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// As a Scene subclass, the scene manager drives it through LoadResources, _InitializeScene,
/// _UpdateScene and the pause hooks. Its state lives in instance fields that those calls and the
/// button delegates all share, so a delegate firing between frames sees and changes the same values
/// the next _UpdateScene will read.
/// </summary>
public class InteractionsScene : Scene
{
	/// <summary>
	/// TUTORIAL_* steps run from START to FINISH. Some are advanced by _UpdateScene handlers and
	/// others by the OK and buy buttons. MINIGAME_* is the everyday loop, and it comes back to
	/// MINIGAME_TAPPING. LOVEMODE_* follows once seven hearts are full. Size is not a step: it is
	/// the value m_state holds before _InitializeScene picks a real one.
	/// </summary>
	private enum State
	{
		TUTORIAL_START,
		TUTORIAL_TAPPING,
		TUTORIAL_EXPLODE,
		TUTORIAL_BLUSH,
		TUTORIAL_REVISIT,
		TUTORIAL_HEARTS,
		TUTORIAL_HEARTBAR,
		TUTORIAL_CAFESPECIAL,
		TUTORIAL_CAFEBUY,
		TUTORIAL_EATINGDONE,
		TUTORIAL_FINISH,
		MINIGAME_TAPPING,
		MINIGAME_BLUSH,
		MINIGAME_CAKEBUY,
		MINIGAME_CAKEDRAG,
		MINIGAME_EATINGDONE,
		LOVEMODE_INTRO,
		LOVEMODE_RUBBING,
		LOVEMODE_TEXT,
		Size
	}

	/// <summary>
	/// Starting at Size means that no per-state case in _UpdateScene, _OnPressOk or _OnPressBuy
	/// matches until _InitializeScene assigns a real state.
	/// </summary>
	private InteractionsScene.State m_state = InteractionsScene.State.Size;

	private const float TIME_PER_HEARTRAY_PULSE = 1f;

	private const float DELAY_PER_HEARTRAY_PULSE = 0.25f;

	private GameObject m_rootObj;

	private GameObject m_makeDokiText;

	private GameObject m_blushText;

	private GameObject m_toContinueText;

	private GameObject m_oneADayText;

	private GameObject m_7HeartsText;

	private GameObject m_cafeSpecialText;

	private GameObject m_SLMText;

	private Transform m_senpaiTransform;

	private Transform m_heartHeader;

	private Transform m_activeHeartToTap;

	private Transform m_activeHeartRay;

	/// <summary>
	/// Parallel to m_heartRays and m_heartsButtons: entry i of each list belongs to the same heart,
	/// filled in child order under hearts_root and heartray_root. _PickRandomHeart indexes all
	/// three lists with values 0 to 11, so each root must have at least twelve children in matching
	/// order.
	/// </summary>
	private List<Transform> m_heartsToTap = new List<Transform>();

	private List<Transform> m_heartRays = new List<Transform>();

	private List<UIButton> m_heartsButtons = new List<UIButton>();

	private UIButton m_activeHeartButton;

	private Vector3 m_senpaiHeadPos = new Vector3(2f, -227.8f, 1f);

	/// <summary>
	/// The heart being rubbed scales from this size toward m_maxHeartScale in proportion to
	/// m_currentHeartCharge / m_chargePerHeart. For example, 2.5 charge out of 5 gives a scale of
	/// 1.0 on x and y.
	/// </summary>
	private Vector3 m_baseHeartScale = new Vector3(0.5f, 0.5f, 1f);

	private Vector3 m_maxHeartScale = new Vector3(1.5f, 1.5f, 1f);

	/// <summary>
	/// The active ray pulses between this scale and m_maxHeartRayScale. _HeartRaysAnimation starts
	/// each pulse at the large value and shrinks it toward this one.
	/// </summary>
	private Vector3 m_baseHeartRayScale = new Vector3(10f, 10f, 1f);

	private Vector3 m_maxHeartRayScale = new Vector3(60f, 60f, 1f);

	/// <summary>
	/// Set inside the fade callback of _OnContinuePress just before the SenpaiScene child is
	/// pushed. _UnpauseScene checks it when control returns, then closes this scene as well and
	/// clears the flag.
	/// </summary>
	private bool b_isTutorialEnd;

	private bool b_isTutorial;

	/// <summary>
	/// A replay starts from zero segments. _OnRubbingHearts skips its save calls while this is set,
	/// so filling segments during a replay leaves the stored progress and visit number as they
	/// were.
	/// </summary>
	private bool b_isReplayTutorial;

	private int m_senpaiIndex;

	/// <summary>
	/// Segments of the current heart already filled, normally 0 to 2; reaching 3 completes a heart.
	/// It starts as the saved segments modulo 3, so 14 saved segments give 2 here and 4 in
	/// m_filledHearts.
	/// </summary>
	private int m_heartBarFilled;

	private int m_totalHeartPoints;

	/// <summary>
	/// Only the latest love-mode bar tween is kept. _UpdateInput deletes it before starting a new
	/// one on each rubbing frame, so two tweens never fight over the bar scale.
	/// </summary>
	private AnimationBehavior m_barMoveAnim;

	private AnimationBehavior m_heartScaleAnim;

	/// <summary>
	/// Elapsed time in the current ray pulse, rising from 0 to just past 1 second. The 0.25 second
	/// pause between pulses is counted in m_heartRayDelay.
	/// </summary>
	private float m_heartRayTimer;

	private float m_heartRayDelay;

	/// <summary>
	/// Charge for one whole heart: three segments of 25. In the rubbing minigame it only decides
	/// whether _HeartExplosion picks another heart. In love mode the bar must pass it before the
	/// closing text can appear.
	/// </summary>
	private float m_barChargeMax = 75f;

	/// <summary>
	/// Charge at which the current segment counts as filled. It is the next multiple of 25 above
	/// the saved segments: 25 when starting empty, 50 with one saved segment, 75 with two.
	/// </summary>
	private float m_barChargeTarget;

	private float m_barChargeCurrent;

	/// <summary>
	/// Charge one tap heart needs before it bursts. Rubbing adds m_rubbingChargeRate, 2 per second,
	/// so a heart bursts after 2.5 seconds of rubbing, and a 25-point segment takes five hearts and
	/// 12.5 seconds.
	/// </summary>
	private float m_chargePerHeart = 5f;

	/// <summary>
	/// Charge on the current heart only. _HeartExplosion resets it to zero, while
	/// m_barChargeCurrent keeps rising across hearts.
	/// </summary>
	private float m_currentHeartCharge;

	/// <summary>
	/// Seconds left of the blush reaction, set to 2 after a segment fills. _Transformation reuses
	/// it as the wait before the love-mode fade and caps it at 1 second.
	/// </summary>
	private float m_blushCountdown;

	/// <summary>
	/// True when the character's visit count has risen since the last saved visit, which allows one
	/// segment to be filled on this visit. It turns false once that segment fills, and after that
	/// _PickRandomHeart shows no new heart.
	/// </summary>
	private bool b_canPlayBecauseNewVisit = true;

	private Transform m_fingerGuide;

	private Transform m_barMoving;

	private Transform m_activeFace;

	private Transform m_activeBubble;

	private Transform m_activeSfx;

	private Transform m_cover;

	private Transform m_okButton;

	private Transform m_okButtonPressed;

	private Transform m_heartsSparkles;

	private Transform m_buyButton;

	private Transform m_buyPopup;

	private Transform m_tutorialComplete;

	private UIButton m_infoButton;

	private Transform m_backButton;

	/// <summary>
	/// Visit count read at start. It is saved as the last visit number when a segment fills, so the
	/// next segment needs the count to rise again.
	/// </summary>
	private int m_newVisitNum;

	/// <summary>
	/// When true, every exit path pops two scenes instead of one. It is set from the optional
	/// fourth init parameter and stays true when that parameter is absent.
	/// </summary>
	private bool m_isFromGameScene = true;

	private bool b_loveModeTutorialDone;

	/// <summary>
	/// Saved flag that today's heart is already complete. In MINIGAME_TAPPING it switches the
	/// update to free rubbing with random faces instead of offering a target heart.
	/// </summary>
	private bool b_hasCompletedHeartForToday;

	private Transform m_explosionRoot;

	private Transform m_explosion2Root;

	private SpriteRenderer m_whiteCover;

	/// <summary>
	/// Shared by _LightDarkFlash and _FuschiaFlash. They run in different tutorial states, so only
	/// one of them counts it down in any frame.
	/// </summary>
	private float m_flashTimer;

	/// <summary>
	/// Index of the last heart picked. It starts at 0, so a first roll of 0 is moved on to heart 1.
	/// </summary>
	private int m_lastHeartIndex;

	private int m_currentHeartIndex;

	/// <summary>
	/// Latches once three segments are filled. From then on, any touch in MINIGAME_TAPPING leaves
	/// the scene.
	/// </summary>
	private bool hasSetTapToExit;

	private Transform m_blushTrans;

	private Transform m_textSpace;

	private Transform m_superLoveMode;

	private Transform m_headerLoveMode;

	private Transform m_barMovingLoveMode;

	private Transform m_heartsForRubbing;

	private Transform m_infoPopup;

	private UIText m_infoText;

	private Transform m_buyTextGroup;

	private UIButton m_senpaiIIButton;

	private Transform m_senpaiIIFrame;

	private Transform m_senpaiIIpage1;

	private Transform m_senpaiIIpage2;

	private Transform m_senpaiIIOKButton;

	/// <summary>
	/// Page of the two-page info frame that is showing. _SenpaiIIOKButton moves it from 1 to 2,
	/// then closes the frame and rewinds it to 1.
	/// </summary>
	private int m_senpaiIIPageNumber = 1;

	private Transform m_lightFlash;

	private Transform m_darkFlash;

	private Transform m_fuschiaFlash;

	private Transform m_fuschiaFlash2;

	private Transform m_fuschiaFill;

	private float m_fillHeartsTimer;

	private Transform m_barLevel;

	private Transform m_headGlow;

	private TextMesh m_currentLevelTextMesh;

	/// <summary>
	/// Whole hearts filled, from 0 to 7. Seven switches the scene to love mode. The level label
	/// shows this value plus one, out of 8.
	/// </summary>
	private int m_filledHearts;

	private AnimationBehavior m_scaleLevelAnim;

	private float m_scaleBuyTimer;

	private Vector3 m_cakeMinScale = new Vector3(0.8f, 0.8f, 1f);

	private Vector3 m_cakeMaxScale = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// The ghost-cake hint loops as a 1 second slide, timed by m_cakeTutorialTimer, followed by a 1
	/// second rest counted here.
	/// </summary>
	private float m_cakeTutorialRest;

	private float m_cakeTutorialTimer;

	/// <summary>
	/// These starting values are overwritten on the first frame of the hint loop with the cake's
	/// start position and the head glow's world position, so only those live positions matter.
	/// </summary>
	private Vector3 m_cakeDragStartPos = new Vector3(-250f, -375f, 0f);

	private Vector3 m_cakeDragEndPos = new Vector3(-65f, -300f, 0f);

	/// <summary>
	/// Idle time in the minigame before the ghost-cake hint reappears. Each drag movement resets it
	/// to 1 second.
	/// </summary>
	private float m_cakeDragDelay = 1f;

	private Transform m_buyPopupButton;

	private Transform m_cancelPopupButton;

	private Transform m_cakeRoot;

	private Transform m_cakeToDrag;

	private Transform m_cakeAlpha;

	private UIButton m_cakeButton;

	private UIButton m_uiBuyPopup;

	private UIButton m_uiClosePopup;

	/// <summary>
	/// World position of the cake when the scene loaded. Every reset of the cake, after a drop,
	/// purchase or completed meal, returns it here.
	/// </summary>
	private Vector3 m_cakeButtonInitPos = Vector3.zero;

	/// <summary>
	/// The first touch, stored by _UpdateInput or _CakeDrag. _RubbingEffects reads it during the
	/// state dispatch, which runs before _UpdateInput, so there it sees the touch stored on the
	/// previous frame.
	/// </summary>
	private TapHandler.Touch m_touch;

	/// <summary>
	/// Set by hovering over the cake button and cleared when the touch ends. While it is set, the
	/// cake follows the finger.
	/// </summary>
	private bool b_isDragging;

	private AnimationBehavior m_eatingAnim;

	/// <summary>
	/// Seconds the cake must stay over the head target. It counts down only while the cake is
	/// inside the target, and leaving keeps what is left, so a meal can be finished over several
	/// drags. The bite sprites change at 1.2, 0.9, 0.6 and 0.3 seconds left.
	/// </summary>
	private float m_eatingTime = 1.5f;

	/// <summary>
	/// Time since eating finished. _EatingDone waits until this passes 3 seconds before it acts.
	/// </summary>
	private float m_initialDoneAnim;

	/// <summary>
	/// The first burst grows from 0.5 to 2 in 0.25 seconds and hides at 0.3 seconds. The second
	/// burst, set by the fields below, grows from 0.25 to 1 in 0.5 seconds.
	/// </summary>
	private Vector3 m_explosionMin = new Vector3(0.5f, 0.5f, 1f);

	private Vector3 m_explosionMax = new Vector3(2f, 2f, 1f);

	private float m_explosionTimer;

	private Vector3 m_explosionMin2 = new Vector3(0.25f, 0.25f, 1f);

	private Vector3 m_explosionMax2 = new Vector3(1f, 1f, 1f);

	private float m_explosionTimer2;

	/// <summary>
	/// Peak scale of the level-badge throb. _LevelThrob goes 1 → 1.4 → 1 over the one second in
	/// m_throbTimer. m_throbMax2 and m_throbTimer2 do the same for the filled heart bubble.
	/// </summary>
	private Vector3 m_throbMax = new Vector3(1.4f, 1.4f, 1f);

	private float m_throbTimer;

	private Vector3 m_throbMax2 = new Vector3(1.4f, 1.4f, 1f);

	private float m_throbTimer2;

	/// <summary>
	/// The love-mode banner grows from 2 to 3 times its scale during the 1.5 second white fade-in
	/// in _Transformation.
	/// </summary>
	private Vector3 m_loveModeMinScale = new Vector3(2f, 2f, 1f);

	private Vector3 m_loveModeMaxScale = new Vector3(3f, 3f, 1f);

	private float m_whiteCountdown;

	private Sprite m_CG;

	private Sprite m_CGEyes;

	private Transform m_CGblush;

	/// <summary>
	/// Grace time before the CG's closed eyes reopen when the finger moves outside the rub zones.
	/// Any rub refills it to 1 second.
	/// </summary>
	private float m_eyeCharge = 1f;

	/// <summary>
	/// The love-mode finger guide bounces in world space between x 0 and 150 (m_horizontalMin/Max)
	/// and y -200 and 0 (m_verticalMin/Max). These direction signs flip at each edge.
	/// </summary>
	private int m_verticalDirection = 1;

	private float m_verticalMax;

	private float m_verticalMin = -200f;

	private int m_horizontalDirection = 1;

	private float m_horizontalMin;

	private float m_horizontalMax = 150f;

	/// <summary>
	/// Counts down only after the love bar has passed its maximum. A touch release can close the
	/// text only once this is below zero, 1.5 seconds later, so a tap right after the text appears
	/// does not skip it.
	/// </summary>
	private float m_afterRubLock = 1.5f;

	/// <summary>
	/// Seconds without rubbing before the love-mode finger guide is shown again. Each rubbing frame
	/// in _UpdateInput resets it to 1.
	/// </summary>
	private float m_rubTutorialDelay = 1f;

	/// <summary>
	/// Seconds without rubbing before the tap-heart finger guide reappears. Each rubbing frame in
	/// _OnRubbingHearts resets it to 1.
	/// </summary>
	private float m_fingerGuideDelay = 1f;

	/// <summary>
	/// Directions of the tap-heart finger guide, kept separate from the love-mode pair so the two
	/// guides move independently.
	/// </summary>
	private float m_horizontalDirection2 = 1f;

	private float m_verticalDirection2 = 1f;

	private float m_rubbingChargeRate = 2f;

	/// <summary>
	/// Half-width of the square around the active heart that counts as rubbing it, scaled by the
	/// horizontal aspect factor; for example 150 × 1.2 gives 180 units each way. It is read from
	/// Main.Instance when this object is constructed, so Main must exist by then.
	/// </summary>
	private float m_rubbingSpace = 150f * Main.Instance.AspectScale.x;

	/// <summary>
	/// Limits the swipe sound to one play every 0.5 seconds. _UpdateInput counts it down, and both
	/// rubbing handlers share it.
	/// </summary>
	private float m_swipeSoundTimer = 0.5f;

	private Transform m_starRoot;

	/// <summary>
	/// Pause between star pulses on the tutorial-complete panel. _StarAnimation sets it to 0.5
	/// seconds after each pulse.
	/// </summary>
	private float m_starDelay;

	private Vector3 m_starAnimationMin = Vector3.one;

	private Vector3 m_starAnimationMax = new Vector3(1.3f, 1.3f, 1f);

	private float m_starAnimTimer;

	/// <summary>
	/// Alpha lost per second by the rub hearts, in 0–255 units. 250 / 255 ≈ 0.98 per second, so
	/// each spawned heart fades out in just over one second.
	/// </summary>
	private float m_effectSpeed = 250f;

	private float m_draggingEffectDelay;

	/// <summary>
	/// Next pool slot in STORAGE/Hearts. _RubbingEffects wraps it after 9, so ten slots are used.
	/// </summary>
	private int m_itemToAppearIndex;

	/// <summary>
	/// Short lines shown after a segment fills, indexed by m_senpaiIndex. _OnRubbingHearts picks
	/// one of the three small arrays at random. Entry order must follow the character index order
	/// used everywhere else in this class.
	/// </summary>
	private static string[] m_smallText1 = new string[]
	{
		"O-Oh. Hello to you too.",
		"Wah! That tickles! Haha!",
		"Hmn? Did you need something?",
		"Hmn? Did you want to watch me paint?",
		"What is it? You wanna touch my biceps?",
		"What? Is this an experiment?",
		"I guess this is like essential otome game mechanics.",
		"You're so sweet to me!",
		"H-hey! Where are you touching?",
		"Hey! Catch ya later at the game?",
		"Hello there, my princess.",
		"Baa baa black sheep. Hehe. Just kidding. Baaaa.",
		"I-I'm getting quite flustered. Please refrain from doing that.",
		"Yes, my lady? What is it?",
		"Uhm. May I ask what you think you're doing?",
		"U-uhm. I'm trying to type my paper.",
		"You want my autograph?",
		"You wanna hear my newest song?",
		"Got to admit. That's pretty relaxing.",
		"A-ah. Y-yes? What is it?",
		"Why, hello my dear!",
		"Hehe. I guess you like me. ",
		"That was a shot to my heart!",
		"W-Wah! Y-you touched me.",
		"Bullseye! Straight to my heart!",
		"Gems? Coins? My love?"
	};

	private static string[] m_smallText2 = new string[]
	{
		"U-uhm. P-Please stop tickling me.",
		"That feels sort of nice :3",
		"Thanks for waking me up.",
		"Care to join me in making art?",
		"HAH! I feel so energized! Thanks!",
		"Of course you'd trigger a reaction! It's only natural!",
		"Hey! Wanna play video games with me?",
		"Let me cook you for you!",
		"Yo! Wanna hang out?",
		"Y-yo! Whatcha doin???",
		"Princess, I'm glad you are here with me.",
		"Got any nice tea leaves I can chew on?",
		"Hello, my dear. How have you been?",
		"Do you require my services, my lady?",
		"W-what? I'm not blushing!",
		"Y-yeah. My thesis research is finally done!",
		"C-Careful!!! My fans might see us! ",
		"H-Hey! W-watch it! ",
		"W-what are you doing? We're in school!",
		"H-here! Pet the teddy bear instead!",
		"Do you need medical assistance?",
		"Hey, sweetheart. Care to join me for tea?",
		"Why yes, my wings are extra fluffy!",
		"Are you mine yet?",
		"How are you, my dear?",
		"Whoa! You found me!"
	};

	private static string[] m_smallText3 = new string[]
	{
		"It's nice to talk to you like this.",
		"Why are you petting me? It's not because I'm cute, is it???",
		"That feels so nice and relaxing.",
		"You're so beautiful! Indeed a work of art!",
		"I'm on fire! AHHHH!",
		"That feels quite nice. Thanks.",
		"Spending time with you is so much fun!",
		"Hey! I made you bento!",
		"Ouch. Sorry, had a fight earlier. Just a bruise.",
		"Hey! How's my favorite cheerleader?",
		"Princess, I reserved seats for you at the show!",
		"Aren't you glad I'm human?",
		"Hello! I've made you another painting!",
		"My lady, I am glad to serve you.",
		"P-please. I need to concentrate on my work.",
		"Thanks for the tea!",
		"Superstar Suzuki at your service!~",
		"Careful! You're messing up my hair!",
		"H-Hey. You need help with school work again?",
		"It's always nice to see you!",
		"Don't push yourself too hard okay?",
		"Do you enjoy petting my silky smooth hair?",
		"Are you in love with me yet?",
		"Want some home-brewed tea?",
		"W-well. This was a nice distraction.",
		"Got any shurikens?"
	};

	/// <summary>
	/// Long lines for love mode, indexed by m_senpaiIndex like the short ones. _UpdateInput picks
	/// one of the three big arrays at random when the love bar has been filled.
	/// </summary>
	private static string[] m_bigText1 = new string[]
	{
		"I'm so glad I can share my favorite books with you. I have never had someone to talk to about them before. I'm grateful to have met you.",
		"You know people keep telling me I'm cute. But that's because they probably haven't seen you. You're the cutest person I know!",
		"I take the best naps when you're around. Your presence makes me feel so comfortable and at home. I might get addicted to this.",
		"Spending time with you always inspires me to make art! There's so many feelings I need to express. You are my greatest muse.",
		"Knowing that I'll get to see you at school is what helps me get up in the morning! Every day is a great day when I see you!",
		"Hmn. So this is what happens when you talk to someone you like eh? It is quite the interesting experience. What a rush of endorphins you have given me!",
		"You're amazing, you know that? I'm really glad you're the person that I like. In this game of love, I'm happy you're my Player 2. ",
		"You know, cooking meals with you combines two of my favorite things! Spending time with you and food! Let's do it again sometime!",
		"Whoa. Slow down there. I'm trying to exercise some self control here. I want to show you that delinquents can be gentlemen too. ",
		"Thanks for attending all my matches! It really means a lot to me. I'm a really lucky guy to have you by my side. I'm glad you're the one I fell for.",
		"No amount of gold or gems can surmount to what you mean to me. You are my greatest treasure, princess. Nothing in this world is more important. ",
		"Hey! Thanks for hanging out with me on the bleachers at the last game. Being a mascot on the sidelines gets lonely! I really appreciate it! Baaaaa!",
		"I've got a big gallery event soon. I would really appreciate it if you went. I want to show my most important person the work I'm proud of!",
		"P-pardon me for not being able to maintain proper butler behavior. My heart is beating so fast. Apparently, it's quite difficult to maintain a professional demeanor around you. ",
		"I'm always at the cafe because it's a nice and quiet place to work.  What are you saying? I-I don't just go because I like you or anything! Although I do, that is, like you.",
		"Now that my thesis is completed, I have free time more or less. And I'd like to spend that free time with you, if it's okay? Just tell me when you have a day off and I can plan where we'll go. ",
		"Hey! Hey! When are you free? Let's go out! I'll take you to anywhere in the world! Just tell me where you wanna go! But for me, anywhere is fine as long as I'm with you!",
		"You know, I've never really understood why people listened to all these love songs.  But when I met you, all the love songs started to make sense.",
		"Uhh, please don't do that in public.You know I'm a man, right? And I'm your teacher too. If you keep doing that, I won't be able to control myself. Gotta be a bit more careful!",
		"H-hey! You can't keep acting like when we did when we were kids. It's different now that we're older. I don't dislike it but you should be more aware of your actions.",
		"U-uhm. Y-you almost gave me a heart attack there. Please refrain from doing that in school. It's not appropriate behavoir between doctor and patient.",
		"Hey. You know I've been trying to change my ways. I'm trying not to be overly forward with my actions. But if you keep doing that, I'll have a difficult time in keeping my promise.",
		"So this is what it's like to have someone you love. Being with you is the best feeling in the world. Everyday is like Valentine's day when I'm with you! ",
		"I prepared this new brew of tea for you! N-no! It's not like the last one. I swear. There's nothing dubious mixed into it. I think. No, really!",
		"H-hey. Hold back a little. I'm getting quite flustered. Sorry, I can't seem concentrate on anything else when you're around.",
		"D-do you want some extra coins and gems? W-what? No! I didn't hoard all of this loot just for you! W-what are you talking about? What do you mean no else received anything today?"
	};

	private static string[] m_bigText2 = new string[]
	{
		"Oh gosh. Are my cheeks that red? Sorry, I really can't help it when I'm around you. I get so nervous. I just like you so much.",
		"I have all these stuffed animals to cuddle. But my favorite person to cuddle with is you! Your hugs are the best!",
		"You ask why I look so tired? It's because recently I've been having trouble sleeping. I can't sleep when I'm not using you as a pillow.",
		"I am grateful that I get to see a beautiful work of art everyday. Eh? Which artwork am I talking about? You of course!",
		"My feelings for you burn hotter than a thousand suns! You are the fire in my soul! It feels great to be alive when I'm with you!",
		"After some careful observation, I have come to the conclusion that one of the constants in my life is you. Thank you for always being here for me! ",
		"I must admit, spending the day with you is as great as spending a day playing video games, if not better! We should go out more!",
		"Hey! When are you free? I wanna take you to my favorite restaurant! Getting to share the things you like with the person you like is the best feeling in the world.",
		"I know I look like someone people tell you that you shouldn't hang out with. But somehow you still choose to spend time with me. It makes me happy, knowing that you chose me.",
		"Whenever I hear your voice, cheering for me from the stands, I feel so motivated! Even if I'm tired, I am able to carry on and do my best!",
		"I swear, by all my power as the rightful heir to the throne, I will make you the happiest girl alive. Please continue to be my one and only princess.",
		"I'm thankful that you aren't bothered by the fact that people might think strangely of you for hanging out with me. You're a really cool person, you know that? Baaa.",
		"My dream is to be able to capture the same level of elegance and beauty in my work as you exude in the way you carry yourself . You are truly beautiful, my dear.",
		"Whatever it is that you require of me, do not hesitate to ask for it. I only live to serve you, to treasure you. It is what you deserve, my lady.",
		"Thank you for being a model student and a hardworker. Truly, I have made my choice wisely by falling for someone like you. I hope you find me satisfactory as well.",
		"I think I was lucky that you were the one who ended up managing the cafe! Without you waking me up on time to write my thesis, I don't think I would've been able to finish it. You're the greatest!",
		"I'm so fortunate to have someone like you. I don't have to be the perfect, amazing, celestial being that people expect me to be. I can be myself. Thank you for accepting me for who I am.",
		"Oh? You liked my band's newest single? I'm happy to hear that. I knew I fell for a person with great taste in music! By the way, that song was written about you.",
		"I have to wait three years until you graduate. Three years. But that's okay. For you, I can wait a lifetime. What do you mean you didn't think I was a romantic?",
		"I can't believe I found you after all this time. When I saw you again, I remembered all the times we spent playing together as kids. I've really missed you, you know?",
		"If you feel tired, you are always welcome to rest at the infirmary. You are very precious to me and I care about your well-being. So don't ever hesitate to depend on me. ",
		"You're really something special, you know that? I swear to you, you're my one and only. There's no one else I'd rather spend all my time with.",
		"I can't wait for next Valentine's day! I can finally celebrate it with someone I like! l promise, you'll have the best Valentine's day ever! I'm an expert at celebrating it, you know!",
		"I'm sorry if I come across as a bit possessive. I'm just not so comfortable with anyone else hanging around you. I'm scared that they might take you away from me.",
		"Hey. Let's go out some time. We can sail the seas on our family yacht. I hope you don't mind that I'm a bit forward with my advances. I am, after all, aiming for your heart!",
		"I am truly happy to be able to spend time with my master like this. Not all ninjas are able to have such a close, familiar relationship with the person they serve. I am grateful that you treat me as an equal."
	};

	private static string[] m_bigText3 = new string[]
	{
		"I could write a thousand poems about you. You inspire me to no end. My world has become a bigger, brighter place because of you.",
		"I don't just go to the cafe because you bake my favorite sweets for me. I really really love spending time with you! I like soooo much!",
		"I may look lazy. But if it's for you, I will do anything. Of course I'll help out the person I like. You know you can depend on me right?",
		"You know I don't just hang around you because I think you look beautiful right? You also have a good heart. I think that's where your real beauty lies.",
		"My love for you is stronger than I am! I feel like nothing can bring me down when you're around! Thank you for being my inspiration to celebrate life!",
		"You know spending time with you makes me happier than finding out my latest experiment works! I really like you! That is one fact that I know to be true!",
		"Whoa! Did you just beat my high score in my favorite game? Guess I've got some serious competition here! I knew you were a keeper! ",
		"Let me make you dinner! I've always wanted to serve you a full course meal! I'll make an amazing meal befitting someone as amazing as you!",
		"If anybody causes you any trouble, don't hesitate to come to me! I'll show them what it means to mess with someone important to me!",
		"You're really supportive of me and my basketball dreams.  I also want to support you in all the things that you do. I'm always here for you!",
		"How lucky am I, as a prince, to have a princess who supports me and goes to every one of my plays? Clearly I am the luckiest man in all the kingdom!",
		"Hey! Wanna go out with me? Not to anything mascot or goat-related! Promise! Just a real nice, normal date! What do you say? Ba-- I mean, yep!",
		"I've got a big family gathering soon. It's going to be a really entertaining event! I'd be glad if you'd be my date! I'll introduce you to everybody!",
		"Would you like it if we spend time together outside of school? As more than just a lady and her butler? I think I would also like that very much. ",
		"I know I'm always busy with my student council work. But please don't hesitate to come spend time with me. Your company truly makes me happy.",
		"Despite my messy hair and clothes, you still talked to me and spent time with me. You never thought I was strange or creepy. I'm glad the person I like is a kind-hearted human being.",
		"It's so nice just spending the day talking to you like this. These are my favorite moments. Just being able to hang out and get to know the person I like.",
		"Listening to my favorite records with you is definitely one of my favorite things to do. It's always a pleasure to be in good company while listening to good music. I hope we do this more often!",
		"Meeting you was a little bit unexpected, and falling for you even more so. But no matter how complicated our situation is, I don't regret any second of it.",
		"Know that I'm always here for you. Just as I was then, I forever will be from now on. I'll never leave your side again. You are my most important person.",
		"Darling, it would be my greatest joy to take care of you. Being able to give you strength would truly make me happy. And I'm not just saying that because you're my patient.",
		"Hey. Will you go out on a date with me? I just want to talk to you over dinner and maybe catch a movie. I want to have the chance to show you that I'm serious about you.",
		"Do you believe in true love? Well, I do. It's the only thing that explains what I feel when I look at you. ",
		"I really like you, you know. I hope you feel the same way about me. I'd do anything for you to be mine and mine alone. ",
		"Thank you for attending my last archery competition. It really meant a lot to me that you were there. I won that trophy to impress you! Did it work?",
		"If you need anything from me, just say the word. I will do all that I can to be of service to you. You are my number one priority. Everything else is secondary."
	};

	/// <summary>
	/// Assigned only as the last step of _InitializeScene, so a reader of Instance gets a fully
	/// wired scene.
	/// </summary>
	private static InteractionsScene m_instance = null;

	/// <summary>
	/// Delay before the next random face while a finger is down and today's heart is done. It is
	/// refilled with a random 1 to 2.5 seconds after each change.
	/// </summary>
	private float m_changeFaceTimer = 1f;

	public static InteractionsScene Instance
	{
		get
		{
			return InteractionsScene.m_instance;
		}
	}

	public override void LoadResources()
	{
	}

	/// <summary>
	/// Readiness depends entirely on ResourceLoader's global loading flag. LoadResources queues
	/// nothing of its own.
	/// </summary>
	public override bool HasLoadedResources()
	{
		return ResourceLoader.HasFinishedLoading;
	}

	/// <summary>
	/// Ready only when an instance is published and this instance's root prefab exists. An init
	/// call with fewer than three parameters sets neither, so this keeps returning false.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		return InteractionsScene.m_instance && this.m_rootObj;
	}

	/// <summary>
	/// Expects param[0] as the tutorial flag, param[1] as the replay flag, param[2] as the
	/// character index, and optionally param[3] as the from-game-scene flag; the casts throw if the
	/// types differ. Progress is read and adjusted first, then the UI is found and wired, the
	/// character is spawned, the start state is chosen, and the instance is published last.
	/// </summary>
	protected override void _InitializeScene(params object[] param)
	{
		// With fewer than three parameters nothing is set up, and the scene reports itself as not
		// initialised.
		if (param.Length < 3)
		{
			return;
		}
		this.b_isTutorial = (bool)param[0];
		this.b_isReplayTutorial = (bool)param[1];
		this.m_senpaiIndex = (int)param[2];
		if (param.Length > 3)
		{
			this.m_isFromGameScene = (bool)param[3];
		}
		this.m_rootObj = ResourceLoader.GetResource(PrefabID.InteractionRoot, true);
		this.b_hasCompletedHeartForToday = DataManager.Instance.HasSenpaiInteractionHeart(this.m_senpaiIndex);
		bool hasCafeInteraction = DataManager.Instance.HasSenpaiInteractionCafe(this.m_senpaiIndex);
		Character character = CharacterManager.Instance.CharacterList[this.m_senpaiIndex];
		this.m_newVisitNum = character.VisitCount;
		// A visit counts as new when its visit count is above the number saved when a segment was
		// last filled. For example, saved 4 and current 5 allows one segment.
		this.b_canPlayBecauseNewVisit = (DataManager.Instance.GetSenpaiLastVisitNum(this.m_senpaiIndex) < this.m_newVisitNum);
		// Cheat builds ignore today's saved limits, so every branch below can be reached on every
		// entry.
		if (GameParam.IsCheatBuild)
		{
			this.b_hasCompletedHeartForToday = false;
			hasCafeInteraction = false;
			this.b_canPlayBecauseNewVisit = true;
		}
		int heartSegments = DataManager.Instance.GetSenpaiHeartSegments(this.m_senpaiIndex);
		// 21 segments means seven full hearts, the love-mode level. Unless the player counts as a
		// consecutive interaction player, this is cut to 18 (six hearts, empty bar) and saved, so
		// the next heart has to be filled again before love mode returns.
		if (!DataManager.Instance.IsSenpaiConsecutiveInteractionPlayer(this.m_senpaiIndex) && heartSegments == 21)
		{
			heartSegments = 18;
			DataManager.Instance.SetSenpaiHeartSegments(this.m_senpaiIndex, heartSegments);
		}
		// Whole hearts and leftover segments come from the same saved count at three segments per
		// heart: 20 gives 6 hearts here and 2 in m_heartBarFilled.
		int filledHearts = heartSegments / 3;
		// A replay wipes the limits and the progress only in memory. Nothing here saves the zeros
		// back.
		if (this.b_isReplayTutorial)
		{
			this.b_hasCompletedHeartForToday = false;
			hasCafeInteraction = false;
			this.b_canPlayBecauseNewVisit = true;
			heartSegments = 0;
			filledHearts = 0;
		}
		if (this.m_rootObj != null)
		{
			// Background, covers and popup backdrops are scaled to the screen size, so they fill
			// the display at any resolution.
			UILib.AutoPositionOnScreen(this.m_rootObj);
			UtilityLib.SetLossyScale(this.m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(this.m_rootObj.transform.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(this.m_rootObj.transform.FindChild("whiteCover"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete/cover"), new Vector3(Screen.width, Screen.height, 1f));
			UtilityLib.SetLossyScale(this.m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup/bg"), new Vector3(Screen.width, Screen.height, 1f));
			Transform textRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/text_root");
			this.m_makeDokiText = this.m_rootObj.transform.FindChild("UPPER_CENTER/MakeDokiDoki").gameObject;
			this.m_blushText = this.m_rootObj.transform.FindChild("UPPER_CENTER/Blush").gameObject;
			this.m_toContinueText = textRoot.FindChild("ToContinue").gameObject;
			this.m_oneADayText = textRoot.FindChild("OneADay").gameObject;
			this.m_7HeartsText = textRoot.FindChild("7Hearts").gameObject;
			this.m_cafeSpecialText = textRoot.FindChild("CafeSpecial").gameObject;
			this.m_SLMText = textRoot.FindChild("SuperLoveMode").gameObject;
			this.m_heartHeader = this.m_rootObj.transform.FindChild("UPPER_CENTER/header");
			Transform levelTextTrans = this.m_rootObj.transform.FindChild("UPPER_CENTER/header/level/text");
			if (levelTextTrans != null)
			{
				this.m_currentLevelTextMesh = levelTextTrans.GetComponent<TextMesh>();
			}
			this.m_lightFlash = this.m_heartHeader.FindChild("bar/tutorial_stuff/light_flash");
			this.m_darkFlash = this.m_heartHeader.FindChild("bar/tutorial_stuff/dark_flash");
			this.m_fuschiaFlash = this.m_heartHeader.FindChild("bar/tutorial_stuff/fuschia_flash");
			this.m_fuschiaFlash2 = this.m_heartHeader.FindChild("bar/tutorial_stuff/fuschia_flash2");
			this.m_fuschiaFill = this.m_heartHeader.FindChild("bar/tutorial_stuff/fuschia_fill");
			this.m_barLevel = this.m_heartHeader.FindChild("level");
			this.m_filledHearts = filledHearts;
			// _UpdateLevelCount reads m_filledHearts, so it must be assigned first, just above.
			this._UpdateLevelCount();
			this.m_heartBarFilled = heartSegments % 3;
			Transform heartsRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/hearts_root");
			// Each heart gets a button whose hover swaps to the heart's own graphic. The loop
			// below disables them all, and _PickRandomHeart enables only the active one, so only
			// that heart takes input.
			for (int i = 0; i < heartsRoot.childCount; i++)
			{
				this.m_heartsToTap.Add(heartsRoot.GetChild(i));
				UIButton heartButton = UILib.AddDefaultButton(heartsRoot.GetChild(i), null);
				SVGRenderer heartRenderer = heartsRoot.GetChild(i).GetComponent<SVGRenderer>();
				if (heartRenderer != null)
				{
					heartButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, heartRenderer.vectorGraphics);
				}
				this.m_heartsButtons.Add(heartButton);
			}
			Transform heartRaysRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/heartray_root");
			for (int j = 0; j < heartRaysRoot.childCount; j++)
			{
				this.m_heartRays.Add(heartRaysRoot.GetChild(j));
			}
			for (int k = 0; k < this.m_heartsButtons.Count; k++)
			{
				this.m_heartsButtons[k].IsEnabled = false;
			}
			this.m_fingerGuide = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/fingerGuide");
			this.m_barMoving = this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner_moving");
			// The default target is the first 25-point segment. The block below moves both values
			// up when a partial heart is saved: one segment gives current 25, target 50, and
			// shrinks the moving bar by a third. Two segments force the bar's scale to 0.3.
			this.m_barChargeTarget = 25f;
			if (this.m_heartBarFilled > 0 && this.m_heartBarFilled < 3 && filledHearts < 7)
			{
				this.m_barChargeCurrent = this.m_heartBarFilled * 25;
				this.m_barChargeTarget = (this.m_heartBarFilled + 1) * 25;
				UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), false);
				float filledSegments = this.m_heartBarFilled;
				this.m_barMoving.localScale = new Vector3(this.m_barMoving.localScale.x - this.m_barMoving.localScale.x * (filledSegments / 3f), 1.015f, 1f);
				if (this.m_heartBarFilled == 2)
				{
					this.m_barMoving.localScale = new Vector3(0.3f, 1.015f, 1f);
				}
			}
			this.m_cover = this.m_rootObj.transform.FindChild("cover");
			this.m_okButton = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok");
			this.m_okButtonPressed = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/buttons/ok_pressed");
			// ok_pressed carries the button, and the plain ok sprite lies over it. Hovering hides
			// the plain sprite so the pressed look shows through; see _OnHoverOk and _OnOffOk.
			UIButton okPressedButton = UILib.AddDefaultButton(this.m_okButtonPressed, new UIButton.ButtonDelegate(this._OnPressOk));
			okPressedButton.HoverOverDeleg = new UIButton.ButtonDelegate(this._OnHoverOk);
			okPressedButton.HoverOffDeleg = new UIButton.ButtonDelegate(this._OnOffOk);
			this.m_heartsSparkles = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/heartsSparkles");
			this.m_buyButton = this.m_rootObj.transform.FindChild("UPPER_RIGHT/buttons/buy button");
			UIButton buyButton = UILib.AddDefaultButton(this.m_buyButton, new UIButton.ButtonDelegate(this._OnPressBuy));
			SVGAsset buyPressedSprite = Resources.Load<SVGAsset>("Source/UI/General/btn_wooden_square_pressed");
			buyButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, buyPressedSprite);
			this.m_buyPopup = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup");
			UILib.AutoPositionOnScreen(this.m_buyPopup);
			// The popup backdrop is sized to the screen and moved to the world origin, so it
			// covers the whole display no matter where the popup is anchored.
			UtilityLib.SetLossyScale(this.m_buyPopup.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));
			this.m_buyPopup.transform.FindChild("bg").position = Vector3.zero;
			this.m_infoButton = UILib.AddDefaultButton(this.m_buyPopup.FindChild("info button"), new UIButton.ButtonDelegate(this._OnCakeInfoPress));
			this.m_infoPopup = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/Info Popup");
			UILib.AddDefaultButton(this.m_infoPopup.FindChild("ok button"), new UIButton.ButtonDelegate(this._OnPressInfoOK));
			UtilityLib.SetLossyScale(this.m_infoPopup.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));
			this.m_infoPopup.transform.FindChild("bg").position = Vector3.zero;
			// The label wrapper is created once here. _CreateInfoPanel also creates it on demand
			// if it is still missing.
			if (this.m_infoPopup != null && this.m_infoText == null)
			{
				this.m_infoText = new UIText(this.m_infoPopup.FindChild("popup/label"), UIText.AnimType.NONE);
			}
			UtilityLib.SafeSetActive(this.m_infoPopup, false);
			this.m_buyTextGroup = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/Popup/popup/buyTextGroup");
			UtilityLib.SafeSetActive(this.m_buyTextGroup, false);
			this.m_cakeRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/cake");
			this.m_cakeButton = UILib.AddDefaultButton(this.m_cakeRoot.FindChild("cake"), new UIButton.ButtonDelegate(this._OnCakePress));
			// Stored before any drag, so later resets put the cake back where the layout placed
			// it.
			this.m_cakeButtonInitPos = this.m_cakeButton.transform.position;
			this.m_cakeButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics);
			this.m_cakeButton.HoverOverDeleg = new UIButton.ButtonDelegate(this._OnCakeOver);
			this.m_cakeButton.HoverOffDeleg = new UIButton.ButtonDelegate(this._OnCakeOff);
			// Same path as the cake button found above, so m_cakeToDrag and m_cakeButton.transform
			// refer to one object.
			this.m_cakeToDrag = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/cake/cake");
			this.m_cakeAlpha = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/cake/cake_alpha");
			this.m_tutorialComplete = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/Complete");
			// The continue button on the tutorial-complete panel passes true to SenpaiScene. The
			// links on the info frame pass false through _ProceedToSenpaiPage.
			UILib.AddDefaultButton(this.m_tutorialComplete.FindChild("continue button"), delegate
			{
				this._OnContinuePress(true);
			});
			this.m_backButton = this.m_rootObj.transform.FindChild("UPPER_LEFT/back button");
			UIButton backButton = UILib.AddDefaultButton(this.m_backButton, new UIButton.ButtonDelegate(this._OnPressBack));
			backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
			this.m_explosionRoot = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/explosion");
			this.m_explosion2Root = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/explosion2");
			this.m_whiteCover = this.m_rootObj.transform.FindChild("whiteCover").GetComponent<SpriteRenderer>();
			this.m_textSpace = this.m_rootObj.transform.FindChild("LOWER_CENTER/text_space");
			this.m_superLoveMode = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/SuperLoveMode");
			this.m_headerLoveMode = this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode");
			this.m_barMovingLoveMode = this.m_headerLoveMode.transform.FindChild("bar/bar_inner_moving");
			this.m_heartsForRubbing = this.m_rootObj.transform.FindChild("STORAGE/Hearts");
		}
		// Managers are created on demand, so the CharacterManager lookups below always have an
		// instance to query.
		if (GameManager.Instance == null)
		{
			UtilityLib.CreateManager<GameManager>(this);
		}
		if (CharacterManager.Instance == null)
		{
			UtilityLib.CreateManager<CharacterManager>(this);
		}
		// Uses the character's first outfit. The Animator speed of zero holds the figure in a
		// still pose, and it is scaled 1.3× under senpai_spot.
		PrefabID prefabId = CharacterManager.Instance.GetCharacterFromIndex(this.m_senpaiIndex).CharacterOutfitList[0];
		GameObject senpaiObj = ResourceLoader.GetResource(prefabId, true);
		senpaiObj.transform.parent = this.m_rootObj.transform.FindChild("LOWER_CENTER/senpai_spot");
		senpaiObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		senpaiObj.GetComponent<Animator>().speed = 0f;
		this.m_senpaiTransform = senpaiObj.transform;
		SVGAssetID headGearId = CharacterManager.Instance.GetCharacterFromIndex(this.m_senpaiIndex).CharacterHeadGearList[0][0];
		// For character indices 8, 11 and 15, the second entry of the first head-gear set replaces
		// the first entry.
		if (this.m_senpaiIndex == 8 || this.m_senpaiIndex == 11 || this.m_senpaiIndex == 15)
		{
			headGearId = CharacterManager.Instance.GetCharacterFromIndex(this.m_senpaiIndex).CharacterHeadGearList[0][1];
		}
		this.m_senpaiTransform.transform.FindChild("torso/head").GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(headGearId);
		// Layering must happen after the head sprite is set and before any face is parented onto
		// the head.
		this._FixSenpaiLayering(senpaiObj);
		// The head glow is the drop target for the cake. It stays hidden until a cake popup
		// positions and shows it.
		if (this.m_headGlow == null)
		{
			this.m_headGlow = this.m_rootObj.transform.FindChild("LOWER_CENTER/senpai_spot/glow");
			UtilityLib.SafeSetActive(this.m_headGlow, false);
		}
		// The tutorial starts on a random heart with the finger guide and the first prompt, and
		// hides the back button so the player cannot leave early.
		if (this.b_isTutorial || this.b_isReplayTutorial)
		{
			this.m_state = InteractionsScene.State.TUTORIAL_START;
			this._PickRandomHeart(UnityEngine.Random.Range(0, 12));
			UtilityLib.SafeSetActive(this.m_fingerGuide, true);
			UtilityLib.SafeSetActive(this.m_makeDokiText, true);
			UtilityLib.SafeSetActive(this.m_backButton, false);
		}
		// This block runs whenever b_isTutorial is false, a replay included. In that case its
		// state choice replaces the TUTORIAL_START set above.
		if (!this.b_isTutorial)
		{
			// Seven hearts skip the minigame: the love-mode header and CG replace the normal
			// header and the character, and the state starts directly at LOVEMODE_RUBBING.
			if (this.m_filledHearts >= 7)
			{
				this.m_heartBarFilled = 0;
				this.m_barChargeCurrent = 0f;
				UtilityLib.SafeSetActive(this.m_headerLoveMode, true);
				UtilityLib.SafeSetActive(this.m_heartHeader, false);
				UtilityLib.SafeSetActive(this.m_senpaiTransform.gameObject, false);
				this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/colored_bars/0").GetComponent<SVGRenderer>().sortingOrder = 891;
				this._SwitchFace(0, false, false);
				this._AddSenpaiCG();
				if (!this.b_loveModeTutorialDone)
				{
					UtilityLib.SafeSetActive(this.m_fingerGuide, true);
				}
				this.m_state = InteractionsScene.State.LOVEMODE_RUBBING;
			}
			else
			{
				this.m_state = InteractionsScene.State.MINIGAME_TAPPING;
				// There are three minigame starts. If today's heart is done, the finished look
				// shows: sparkles, a filled bubble and an emptied moving bar. A visit without a
				// new visit count shows only the smile and sparkles. A new visit picks a heart to
				// rub. In all three, the Feed button appears only if no cafe interaction is
				// recorded.
				if (this.b_hasCompletedHeartForToday || heartSegments > 20)
				{
					UtilityLib.SafeSetActive(this.m_heartsSparkles, true);
					UtilityLib.SafeSetActive(this.m_heartHeader, true);
					if (!hasCafeInteraction)
					{
						UtilityLib.SafeSetActive(this.m_buyButton, true);
						this.m_buyButton.transform.FindChild("text").GetComponent<TextMesh>().text = "Feed";
						this.m_buyButton.transform.FindChild("text/text").GetComponent<TextMesh>().text = "Feed";
					}
					AnimationLib.AddSparkleAnimations(this.m_heartsSparkles.gameObject, 2f, 2.5f);
					this._SwitchFace(1, true, true);
					UtilityLib.SafeSetActive(this.m_activeHeartToTap, false);
					UtilityLib.SafeSetActive(this.m_activeHeartRay, false);
					this.m_barMoving.localScale = new Vector3(0f, 1.015f, 1f);
					UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), false);
					UtilityLib.SafeSetActive(this.m_heartHeader.transform.FindChild("bar/bubble/filled"), true);
					this.m_blushCountdown = 2f;
				}
				else if (!this.b_canPlayBecauseNewVisit)
				{
					UtilityLib.SafeSetActive(this.m_heartsSparkles, true);
					AnimationLib.AddSparkleAnimations(this.m_heartsSparkles.gameObject, 2f, 2.5f);
					this._SwitchFace(1, true, true);
					UtilityLib.SafeSetActive(this.m_activeHeartToTap, false);
					UtilityLib.SafeSetActive(this.m_activeHeartRay, false);
					UtilityLib.SafeSetActive(this.m_heartHeader, true);
					if (!hasCafeInteraction)
					{
						UtilityLib.SafeSetActive(this.m_buyButton, true);
						this.m_buyButton.transform.FindChild("text").GetComponent<TextMesh>().text = "Feed";
						this.m_buyButton.transform.FindChild("text/text").GetComponent<TextMesh>().text = "Feed";
					}
				}
				else
				{
					UtilityLib.SafeSetActive(this.m_heartHeader, true);
					if (!hasCafeInteraction)
					{
						UtilityLib.SafeSetActive(this.m_buyButton, true);
						this.m_buyButton.transform.FindChild("text").GetComponent<TextMesh>().text = "Feed";
						this.m_buyButton.transform.FindChild("text/text").GetComponent<TextMesh>().text = "Feed";
					}
					this._PickRandomHeart(UnityEngine.Random.Range(0, 12));
				}
			}
		}
		// The info button is optional in the prefab, so it is only wired when found.
		Transform infoButtonTrans = this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/infoButton");
		if (infoButtonTrans != null)
		{
			this.m_senpaiIIButton = UILib.AddDefaultButton(infoButtonTrans, new UIButton.ButtonDelegate(this._ShowInteractionInfoPopUp));
		}
		// Any of the three page-two elements leads to the character page through
		// _ProceedToSenpaiPage. The frame starts closed and rewound to page one.
		this.m_senpaiIIFrame = this.m_rootObj.transform.FindChild("MIDDLE_CENTER/SenpaiInteractionInfo");
		if (this.m_senpaiIIFrame != null)
		{
			this.m_senpaiIIOKButton = this.m_senpaiIIFrame.FindChild("ok button");
			UIButton senpaiIIOkButton = UILib.AddDefaultButton(this.m_senpaiIIOKButton, new UIButton.ButtonDelegate(this._SenpaiIIOKButton));
			if (senpaiIIOkButton != null)
			{
				senpaiIIOkButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
			}
			this.m_senpaiIIpage1 = this.m_senpaiIIFrame.FindChild("popup/page1");
			this.m_senpaiIIpage2 = this.m_senpaiIIFrame.FindChild("popup/page2");
			Transform labelButtonTrans = this.m_senpaiIIFrame.FindChild("popup/page2/labelButton");
			if (labelButtonTrans != null)
			{
				UILib.AddDefaultButton(labelButtonTrans, new UIButton.ButtonDelegate(this._ProceedToSenpaiPage));
			}
			Transform iconATrans = this.m_senpaiIIFrame.FindChild("popup/page2/iconA");
			if (iconATrans != null)
			{
				UILib.AddDefaultButton(iconATrans, new UIButton.ButtonDelegate(this._ProceedToSenpaiPage));
			}
			Transform iconBTrans = this.m_senpaiIIFrame.FindChild("popup/page2/iconB");
			if (iconBTrans != null)
			{
				UILib.AddDefaultButton(iconBTrans, new UIButton.ButtonDelegate(this._ProceedToSenpaiPage));
			}
			UtilityLib.SafeSetActive(this.m_senpaiIIpage1, true);
			UtilityLib.SafeSetActive(this.m_senpaiIIpage2, false);
			UtilityLib.SafeSetActive(this.m_senpaiIIFrame, false);
		}
		// The info button is hidden in the tutorial and in love mode.
		if (this.b_isTutorial || this.m_filledHearts >= 7)
		{
			UtilityLib.SafeSetActive(this.m_senpaiIIButton.transform, false);
		}
		// If the scene arrived behind a black fade-in, fading back out here reveals it once setup
		// is done.
		if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
		}
		InteractionsScene.m_instance = this;
	}

	/// <summary>
	/// While the two-page info frame is open, the whole update is skipped, input included. This
	/// freezes every timer until the frame closes.
	/// </summary>
	protected override void _UpdateScene(float dt)
	{
		if (this.m_senpaiIIFrame.gameObject.activeSelf)
		{
			return;
		}
		switch (this.m_state)
		{
		case InteractionsScene.State.TUTORIAL_START:
			this._LightDarkFlash(dt);
			this._AdjustSenpaiPosition();
			this._HeartRaysAnimation(dt);
			break;
		case InteractionsScene.State.TUTORIAL_TAPPING:
			break;
		case InteractionsScene.State.TUTORIAL_EXPLODE:
			break;
		case InteractionsScene.State.TUTORIAL_BLUSH:
			this._BlushCountdown(dt);
			break;
		case InteractionsScene.State.TUTORIAL_REVISIT:
			this._FuschiaFlash(dt);
			break;
		case InteractionsScene.State.TUTORIAL_HEARTS:
			this._FillHearts(dt);
			break;
		case InteractionsScene.State.TUTORIAL_HEARTBAR:
			this._HeaderTutorial(dt);
			break;
		case InteractionsScene.State.TUTORIAL_CAFESPECIAL:
			this._BuyTutorial(dt);
			break;
		case InteractionsScene.State.TUTORIAL_CAFEBUY:
			this._CakeTutorial(dt);
			this._CakeDrag(dt);
			this._CheckCakePosition(dt);
			break;
		case InteractionsScene.State.TUTORIAL_EATINGDONE:
			this._EatingDone(dt);
			break;
		case InteractionsScene.State.TUTORIAL_FINISH:
			this._StarAnimation(dt);
			break;
		case InteractionsScene.State.MINIGAME_TAPPING:
			this._AdjustSenpaiPosition();
			this._HeartRaysAnimation(dt);
			this._CheckExitScene();
			// Any hidden buy button is shown again on each frame of this state.
			if (this.m_buyButton != null && !this.m_buyButton.gameObject.activeSelf)
			{
				UtilityLib.SafeSetActive(this.m_buyButton, true);
			}
			// With today's heart done there is no target heart. Rubbing only spawns the trail
			// hearts, and while a finger is down the face changes at random every 1 to 2.5
			// seconds. Face 0 shows no blush; faces 1 to 3 show blush and their sound-effect
			// sprite.
			if (this.b_hasCompletedHeartForToday)
			{
				this._RubbingEffects(dt);
				if (TapHandler.TouchCount > 0)
				{
					if (this.m_changeFaceTimer > 0f)
					{
						this.m_changeFaceTimer -= dt;
					}
					else
					{
						switch (UnityEngine.Random.Range(0, 4))
						{
						case 0:
							this._SwitchFace(0, true, false);
							break;
						case 1:
							this._SwitchFace(1, true, true);
							break;
						case 2:
							this._SwitchFace(2, true, true);
							break;
						case 3:
							this._SwitchFace(3, true, true);
							break;
						}
						this.m_changeFaceTimer = UnityEngine.Random.Range(1f, 2.5f);
					}
				}
			}
			break;
		case InteractionsScene.State.MINIGAME_BLUSH:
			this._BlushCountdown(dt);
			break;
		case InteractionsScene.State.MINIGAME_CAKEDRAG:
			this._CakeDrag(dt);
			this._CheckCakePosition(dt);
			break;
		case InteractionsScene.State.MINIGAME_EATINGDONE:
			this._EatingDone(dt);
			break;
		case InteractionsScene.State.LOVEMODE_INTRO:
			this._Transformation(dt);
			break;
		case InteractionsScene.State.LOVEMODE_RUBBING:
			this._RubbingTutorial(dt);
			this._RubbingAnimations(dt);
			this._RubbingEffects(dt);
			break;
		case InteractionsScene.State.LOVEMODE_TEXT:
			break;
		}
		// These run in every state after the state handler, in this order. _UpdateInput therefore
		// sees any state change the handler made this frame.
		this._ExplosionAnimation(dt);
		this._ExplosionAnimation2(dt);
		this._UpdateInput(dt);
		this._ShowFingerGuide(dt);
		this._LevelThrob(dt);
		this._HeartThrob(dt);
	}

	protected override void _PauseScene()
	{
	}

	/// <summary>
	/// Reached when the SenpaiScene child pushed by _OnContinuePress hands control back. The root
	/// is shown again only long enough to exit, and the black fade is reversed if it was the last
	/// transition.
	/// </summary>
	protected override void _UnpauseScene()
	{
		if (this.b_isTutorialEnd)
		{
			this.Root.SetActive(true);
			this._OnTutorialFinish();
			this.b_isTutorialEnd = false;
			if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
			{
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
			}
		}
	}

	protected override void _DisposeScene()
	{
	}

	/// <summary>
	/// Alternates the light and dark flash every 0.5 seconds while the bar is still at zero. Each
	/// branch fires only when the timer has run out and its own sprite is hidden, so the light
	/// shows first and each expiry then swaps to the other. Once any charge exists, both are
	/// hidden.
	/// </summary>
	private void _LightDarkFlash(float dt)
	{
		if (this.m_barChargeCurrent == 0f)
		{
			if (!this.m_lightFlash.gameObject.activeSelf && this.m_flashTimer <= 0f)
			{
				UtilityLib.SafeSetActive(this.m_lightFlash, true);
				UtilityLib.SafeSetActive(this.m_darkFlash, false);
				this.m_flashTimer = 0.5f;
			}
			else if (!this.m_darkFlash.gameObject.activeSelf && this.m_flashTimer <= 0f)
			{
				UtilityLib.SafeSetActive(this.m_lightFlash, false);
				UtilityLib.SafeSetActive(this.m_darkFlash, true);
				this.m_flashTimer = 0.5f;
			}
		}
		else
		{
			UtilityLib.SafeSetActive(this.m_darkFlash, false);
			UtilityLib.SafeSetActive(this.m_lightFlash, false);
		}
		if (this.m_flashTimer > 0f)
		{
			this.m_flashTimer -= dt;
		}
	}

	/// <summary>
	/// Same alternation as _LightDarkFlash, but without the charge condition. It runs for the whole
	/// TUTORIAL_REVISIT state, and _OnPressOk hides both flashes on leaving.
	/// </summary>
	private void _FuschiaFlash(float dt)
	{
		if (!this.m_fuschiaFlash.gameObject.activeSelf && this.m_flashTimer <= 0f)
		{
			UtilityLib.SafeSetActive(this.m_fuschiaFlash, true);
			UtilityLib.SafeSetActive(this.m_fuschiaFlash2, false);
			this.m_flashTimer = 0.5f;
		}
		else if (!this.m_fuschiaFlash2.gameObject.activeSelf && this.m_flashTimer <= 0f)
		{
			UtilityLib.SafeSetActive(this.m_fuschiaFlash, false);
			UtilityLib.SafeSetActive(this.m_fuschiaFlash2, true);
			this.m_flashTimer = 0.5f;
		}
		if (this.m_flashTimer > 0f)
		{
			this.m_flashTimer -= dt;
		}
	}

	/// <summary>
	/// Puts every body part on layer 5, Unity's built-in UI layer, and sets sorting orders 800–807.
	/// The right arm and hand draw over the torso and head, while the left limbs, thighs and feet
	/// draw under the torso. The covers set elsewhere in this class use 830 and above. The cupid
	/// back part is optional and is only set when present.
	/// </summary>
	private void _FixSenpaiLayering(GameObject charObj)
	{
		if (charObj == null)
		{
			return;
		}
		charObj.transform.FindChild("torso").GetComponent<SVGRenderer>().sortingOrder = 803;
		charObj.transform.FindChild("torso").gameObject.layer = 5;
		charObj.transform.FindChild("torso/head").GetComponent<SVGRenderer>().sortingOrder = 804;
		charObj.transform.FindChild("torso/head").gameObject.layer = 5;
		charObj.transform.FindChild("torso/rightShoulder").GetComponent<SVGRenderer>().sortingOrder = 805;
		charObj.transform.FindChild("torso/rightShoulder").gameObject.layer = 5;
		charObj.transform.FindChild("torso/rightShoulder/rightArm").GetComponent<SVGRenderer>().sortingOrder = 806;
		charObj.transform.FindChild("torso/rightShoulder/rightArm").gameObject.layer = 5;
		charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGRenderer>().sortingOrder = 807;
		charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand").gameObject.layer = 5;
		charObj.transform.FindChild("torso/leftShoulder").GetComponent<SVGRenderer>().sortingOrder = 802;
		charObj.transform.FindChild("torso/leftShoulder").gameObject.layer = 5;
		charObj.transform.FindChild("torso/leftShoulder/leftArm").GetComponent<SVGRenderer>().sortingOrder = 801;
		charObj.transform.FindChild("torso/leftShoulder/leftArm").gameObject.layer = 5;
		charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGRenderer>().sortingOrder = 800;
		charObj.transform.FindChild("torso/leftShoulder/leftArm/leftHand").gameObject.layer = 5;
		charObj.transform.FindChild("rightThigh").GetComponent<SVGRenderer>().sortingOrder = 802;
		charObj.transform.FindChild("rightThigh").gameObject.layer = 5;
		charObj.transform.FindChild("leftThigh").GetComponent<SVGRenderer>().sortingOrder = 801;
		charObj.transform.FindChild("leftThigh").gameObject.layer = 5;
		charObj.transform.FindChild("rightThigh/rightFoot").GetComponent<SVGRenderer>().sortingOrder = 801;
		charObj.transform.FindChild("rightThigh/rightFoot").gameObject.layer = 5;
		charObj.transform.FindChild("leftThigh/leftFoot").GetComponent<SVGRenderer>().sortingOrder = 800;
		charObj.transform.FindChild("leftThigh/leftFoot").gameObject.layer = 5;
		if (charObj.transform.FindChild("torso/cupid back") != null)
		{
			charObj.transform.FindChild("torso/cupid back").GetComponent<SVGRenderer>().sortingOrder = 800;
			charObj.transform.FindChild("torso/cupid back").gameObject.layer = 5;
		}
	}

	/// <summary>
	/// Picks the next tap heart, moves the finger guide onto it and makes it the only enabled heart
	/// button. A roll equal to the last index takes the next one, wrapping 11 to 0; for example
	/// last 11 and roll 11 give 0. The previous heart is reset to base scale, hidden and disabled,
	/// and its ray is hidden. Nothing happens once this visit's segment is used.
	/// </summary>
	private void _PickRandomHeart(int index)
	{
		if (!this.b_canPlayBecauseNewVisit)
		{
			return;
		}
		if (index == this.m_lastHeartIndex)
		{
			this.m_currentHeartIndex = index + 1;
			if (this.m_currentHeartIndex > 11)
			{
				this.m_currentHeartIndex = 0;
			}
		}
		else
		{
			this.m_currentHeartIndex = index;
		}
		this.m_lastHeartIndex = this.m_currentHeartIndex;
		if (this.m_heartScaleAnim != null)
		{
			this.m_heartScaleAnim.Delete();
			this.m_heartScaleAnim = null;
		}
		if (this.m_activeHeartToTap != null)
		{
			this.m_activeHeartToTap.localScale = this.m_baseHeartScale;
			UtilityLib.SafeSetActive(this.m_activeHeartToTap, false);
			this.m_activeHeartButton.IsEnabled = false;
		}
		if (this.m_activeHeartRay != null)
		{
			UtilityLib.SafeSetActive(this.m_activeHeartRay, false);
		}
		UtilityLib.SafeSetActive(this.m_heartsToTap[this.m_currentHeartIndex], true);
		this.m_heartsToTap[this.m_currentHeartIndex].localScale = this.m_baseHeartScale;
		UtilityLib.SafeSetActive(this.m_heartRays[this.m_currentHeartIndex], true);
		this.m_activeHeartToTap = this.m_heartsToTap[this.m_currentHeartIndex];
		this.m_activeHeartRay = this.m_heartRays[this.m_currentHeartIndex];
		this.m_activeHeartButton = this.m_heartsButtons[this.m_currentHeartIndex];
		this.m_activeHeartButton.IsEnabled = true;
		this.m_fingerGuide.localPosition = this.m_activeHeartToTap.localPosition;
	}

	/// <summary>
	/// Each pulse shrinks the ray from scale 60 to 10 over 1 second, holds it for 0.25 seconds,
	/// then snaps back to 60. The timer keeps rising during the hold, and Vector3.Lerp clamps the
	/// negative t to 0. For example, timer 0.25 gives Lerp(10, 60, 0.75) = 47.5.
	/// </summary>
	private void _HeartRaysAnimation(float dt)
	{
		if (this.m_activeHeartRay == null)
		{
			return;
		}
		if (this.m_heartRayDelay <= 0f)
		{
			this.m_heartRayTimer += dt;
			if (this.m_heartRayTimer > 1f)
			{
				this.m_heartRayDelay = 0.25f;
			}
		}
		else
		{
			this.m_heartRayDelay -= dt;
			if (this.m_heartRayDelay <= 0f)
			{
				this.m_heartRayTimer = 0f;
			}
		}
		this.m_activeHeartRay.localScale = Vector3.Lerp(this.m_baseHeartRayScale, this.m_maxHeartRayScale, (1f - this.m_heartRayTimer) / 1f);
	}

	/// <summary>
	/// After the third segment, the "continue" prompt appears once. From the next frame, any touch
	/// in any phase leaves the scene, popping the calling scene too when it came from the game
	/// scene.
	/// </summary>
	private void _CheckExitScene()
	{
		if (!this.hasSetTapToExit && this.m_heartBarFilled >= 3)
		{
			UtilityLib.SafeSetActive(this.m_textSpace.FindChild("continue"), true);
			this.hasSetTapToExit = true;
		}
		if (TapHandler.TouchCount > 0 && this.hasSetTapToExit)
		{
			SceneManager.Instance.ExitCurrentScene();
			if (this.m_isFromGameScene)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
		}
	}

	/// <summary>
	/// Bursts the active heart with sound and the first explosion, and clears its charge. When this
	/// is called from the segment-filled branch of _OnRubbingHearts, that caller hides the heart
	/// picked here again.
	/// </summary>
	private void _HeartExplosion()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
		}
		this.m_explosionRoot.localPosition = this.m_activeHeartToTap.transform.localPosition;
		UtilityLib.SafeSetActive(this.m_explosionRoot.gameObject, true);
		this.m_currentHeartCharge = 0f;
		UtilityLib.SafeSetActive(this.m_fingerGuide, false);
		if (this.m_barChargeCurrent <= this.m_barChargeMax)
		{
			this._PickRandomHeart(UnityEngine.Random.Range(0, 12));
		}
	}

	/// <summary>
	/// Reparents the shared second burst to the target, so it plays centred on it and follows it.
	/// It stays parented to the last target.
	/// </summary>
	private void _HeartExplosion2(Transform heart)
	{
		this.m_explosion2Root.parent = heart;
		this.m_explosion2Root.localPosition = Vector3.zero;
		UtilityLib.SafeSetActive(this.m_explosion2Root.gameObject, true);
	}

	/// <summary>
	/// Faces 0 to 4 are none, smile, pout, gasp and eating. Mouths are taken from STORAGE and
	/// parented onto the head. Before a new one is chosen, the old mouth goes back to the mouths
	/// folder it came from, using the subfolder for indices 0, 3, 4, 5, 9 and 11, so later path
	/// lookups find it again. Bubbles and sfx stay in storage and are only toggled.
	/// </summary>
	private void _SwitchFace(int face, bool blush, bool sfx)
	{
		if (this.m_blushTrans == null)
		{
			this.m_blushTrans = this.m_rootObj.transform.FindChild("STORAGE/Expressions/blush");
		}
		UtilityLib.SafeSetActive(this.m_blushTrans, blush);
		this.m_blushTrans.parent = this.m_senpaiTransform.transform.FindChild("torso/head");
		if (this.m_activeFace != null)
		{
			UtilityLib.SafeSetActive(this.m_activeFace, false);
			string mouthsSubPath = string.Empty;
			switch (this.m_senpaiIndex)
			{
			case 0:
				mouthsSubPath = "/nerd";
				break;
			case 3:
				mouthsSubPath = "/art";
				break;
			case 4:
				mouthsSubPath = "/matsuri";
				break;
			case 5:
				mouthsSubPath = "/science";
				break;
			case 9:
				mouthsSubPath = "/basketball";
				break;
			case 11:
				mouthsSubPath = "/goat";
				break;
			}
			this.m_activeFace.parent = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths" + mouthsSubPath);
		}
		UtilityLib.SafeSetActive(this.m_activeBubble, false);
		UtilityLib.SafeSetActive(this.m_activeSfx, false);
		// The generic mouth, bubble and sfx are chosen first. Face 0 clears all three, so later
		// checks for null, such as in _CheckCakePosition, read it as "no face".
		switch (face)
		{
		case 0:
			this.m_activeFace = null;
			this.m_activeBubble = null;
			this.m_activeSfx = null;
			break;
		case 1:
			this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/smile");
			this.m_activeBubble = this.m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/smile");
			this.m_activeSfx = this.m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/smile");
			break;
		case 2:
			this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/pout");
			this.m_activeBubble = this.m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/pout");
			this.m_activeSfx = this.m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/pout");
			break;
		case 3:
			this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/gasp");
			this.m_activeBubble = this.m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/gasp");
			this.m_activeSfx = this.m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/gasp");
			break;
		case 4:
			this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/eating");
			this.m_activeBubble = this.m_rootObj.transform.FindChild("STORAGE/Expressions/bubbles/eating");
			this.m_activeSfx = this.m_rootObj.transform.FindChild("STORAGE/Expressions/sfx/eating");
			break;
		}
		// Characters with their own mouth sets swap only the mouth for their version. The bubble
		// and sfx stay generic.
		switch (this.m_senpaiIndex)
		{
		case 0:
			switch (face)
			{
			case 1:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/smile");
				break;
			case 2:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/pout");
				break;
			case 3:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/gasp");
				break;
			case 4:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/nerd/eating");
				break;
			}
			break;
		case 3:
			switch (face)
			{
			case 1:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/smile");
				break;
			case 2:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/pout");
				break;
			case 3:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/gasp");
				break;
			case 4:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/art/eating");
				break;
			}
			break;
		case 4:
			switch (face)
			{
			case 1:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/smile");
				break;
			case 2:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/pout");
				break;
			case 3:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/gasp");
				break;
			case 4:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/matsuri/eating");
				break;
			}
			break;
		case 5:
			switch (face)
			{
			case 1:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/smile");
				break;
			case 2:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/pout");
				break;
			case 3:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/gasp");
				break;
			case 4:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/science/eating");
				break;
			}
			break;
		case 9:
			switch (face)
			{
			case 1:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/smile");
				break;
			case 2:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/pout");
				break;
			case 3:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/gasp");
				break;
			case 4:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/basketball/eating");
				break;
			}
			break;
		case 11:
			switch (face)
			{
			case 1:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/smile");
				break;
			case 2:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/pout");
				break;
			case 3:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/gasp");
				break;
			case 4:
				this.m_activeFace = this.m_rootObj.transform.FindChild("STORAGE/Expressions/mouths/goat/eating");
				break;
			}
			break;
		}
		// The default mouth sits at (-10, 15) and the blush at the head origin, at scale 0.8. The
		// switch then applies per-character offsets on the head. For indices 11 and 25 the mouth
		// is hidden again, so only the blush shows.
		if (this.m_activeFace != null)
		{
			UtilityLib.SafeSetActive(this.m_activeFace, true);
			this.m_activeFace.parent = this.m_senpaiTransform.transform.FindChild("torso/head");
			this.m_activeFace.localScale = new Vector3(1f, 1f, 1f);
			this.m_activeFace.localPosition = new Vector3(-10f, 15f, 1f);
			this.m_blushTrans.localScale = new Vector3(0.8f, 0.8f, 1f);
			this.m_blushTrans.localPosition = new Vector3(0f, 0f, 1f);
			switch (this.m_senpaiIndex)
			{
			case 0:
				this.m_activeFace.localPosition = new Vector3(-8f, 14f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
				break;
			case 1:
				this.m_activeFace.localPosition = new Vector3(-10f, 18f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-7f, 22f, 1f);
				break;
			case 2:
				this.m_blushTrans.localPosition = new Vector3(-9f, 18f, 1f);
				break;
			case 3:
				this.m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
				break;
			case 4:
				this.m_activeFace.localPosition = new Vector3(-8f, 18f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-6f, 20f, 1f);
				break;
			case 5:
				this.m_activeFace.localPosition = new Vector3(-8f, 16f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
				break;
			case 6:
				this.m_activeFace.localPosition = new Vector3(-5f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-6f, 20f, 1f);
				break;
			case 7:
				this.m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-5f, 20f, 1f);
				break;
			case 8:
				this.m_activeFace.localPosition = new Vector3(-6.5f, 14f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-7f, 20f, 1f);
				break;
			case 9:
				this.m_activeFace.localPosition = new Vector3(-8f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-6f, 19f, 1f);
				break;
			case 10:
				this.m_activeFace.localPosition = new Vector3(-7f, 14f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-7f, 19f, 1f);
				break;
			case 11:
				UtilityLib.SafeSetActive(this.m_activeFace, false);
				this.m_blushTrans.localPosition = new Vector3(-8f, 18f, 1f);
				break;
			case 12:
				this.m_blushTrans.localPosition = new Vector3(-8f, 18f, 1f);
				break;
			case 13:
				this.m_activeFace.localPosition = new Vector3(-8f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-5f, 18f, 1f);
				break;
			case 14:
				this.m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-3f, 17f, 1f);
				break;
			case 15:
				this.m_activeFace.localPosition = new Vector3(-7f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
				break;
			case 16:
				this.m_activeFace.localPosition = new Vector3(-6f, 16f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-5f, 20f, 1f);
				break;
			case 17:
				this.m_activeFace.localPosition = new Vector3(-6f, 14f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-3f, 16f, 1f);
				break;
			case 18:
				this.m_activeFace.localPosition = new Vector3(-8f, 15f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-4f, 18f, 1f);
				break;
			case 19:
				this.m_blushTrans.localPosition = new Vector3(-9f, 18f, 1f);
				break;
			case 20:
				this.m_blushTrans.localPosition = new Vector3(-7f, 16f, 1f);
				break;
			case 21:
				this.m_activeFace.localPosition = new Vector3(-8f, 14f, 1f);
				this.m_blushTrans.localPosition = new Vector3(-6f, 16f, 1f);
				break;
			case 22:
				this.m_blushTrans.localPosition = new Vector3(-8f, 18f, 1f);
				break;
			case 23:
				this.m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
				break;
			case 24:
				this.m_blushTrans.localPosition = new Vector3(-8f, 20f, 1f);
				break;
			case 25:
				UtilityLib.SafeSetActive(this.m_activeFace, false);
				this.m_blushTrans.localPosition = new Vector3(-16f, 18f, 1f);
				break;
			}
		}
		if (this.m_activeBubble != null)
		{
			UtilityLib.SafeSetActive(this.m_activeBubble, true);
		}
		// The sound-effect sprite is shown only when the caller asks for it. It is still tracked
		// as active, which is enough for the null check in _CheckCakePosition.
		if (this.m_activeSfx != null)
		{
			UtilityLib.SafeSetActive(this.m_activeSfx, sfx);
		}
	}

	private void _AdjustSenpaiPosition()
	{
	}

	/// <summary>
	/// Waits out the 2 second blush. In the tutorial it then dims the screen with the cover at
	/// order 830, shows the OK prompt and moves to TUTORIAL_REVISIT. In the minigame it clears the
	/// face and sparkles and returns to MINIGAME_TAPPING.
	/// </summary>
	private void _BlushCountdown(float dt)
	{
		if (this.m_blushCountdown > 0f)
		{
			this.m_blushCountdown -= dt;
		}
		else if (this.m_state == InteractionsScene.State.TUTORIAL_BLUSH)
		{
			this._SwitchFace(0, false, false);
			UtilityLib.SafeSetActive(this.m_heartsSparkles, false);
			UtilityLib.SafeSetActive(this.m_blushText, false);
			UtilityLib.SafeSetActive(this.m_cover, true);
			UtilityLib.SafeSetActive(this.m_toContinueText, true);
			UtilityLib.SafeSetActive(this.m_okButton, true);
			UtilityLib.SafeSetActive(this.m_okButtonPressed, true);
			this.m_cover.GetComponent<SpriteRenderer>().sortingOrder = 830;
			this.m_state = InteractionsScene.State.TUTORIAL_REVISIT;
		}
		else
		{
			UtilityLib.SafeSetActive(this.m_heartsSparkles, false);
			this._SwitchFace(0, false, false);
			this.m_state = InteractionsScene.State.MINIGAME_TAPPING;
		}
	}

	/// <summary>
	/// Loops the fuschia fill from empty to 0.7 width every 1.5 seconds; at 0.75 seconds it is 0.35
	/// wide. _OnPressOk hides it when the step ends.
	/// </summary>
	private void _FillHearts(float dt)
	{
		this.m_fillHeartsTimer += dt;
		this.m_fuschiaFill.localScale = Vector3.Lerp(new Vector3(0f, 1.01f, 1f), new Vector3(0.7f, 1.01f, 1f), this.m_fillHeartsTimer / 1.5f);
		if (this.m_fillHeartsTimer > 1.5f)
		{
			this.m_fillHeartsTimer = 0f;
		}
	}

	/// <summary>
	/// For example, 3 full hearts show "Level 4 of 8". It returns quietly when the prefab has no
	/// level text.
	/// </summary>
	private void _UpdateLevelCount()
	{
		if (this.m_currentLevelTextMesh == null)
		{
			return;
		}
		this.m_currentLevelTextMesh.text = "Level " + (this.m_filledHearts + 1) + " of 8";
	}

	/// <summary>
	/// Runs its body once on entering TUTORIAL_HEARTBAR, because the cover stays active until OK.
	/// The level-badge pulse it starts is stored so that _OnPressOk can delete it.
	/// </summary>
	private void _HeaderTutorial(float dt)
	{
		if (!this.m_cover.gameObject.activeSelf)
		{
			UtilityLib.SafeSetActive(this.m_cover, true);
			this.m_cover.GetComponent<SpriteRenderer>().sortingOrder = 830;
			UtilityLib.SafeSetActive(this.m_7HeartsText, true);
			UtilityLib.SafeSetActive(this.m_okButton, true);
			UtilityLib.SafeSetActive(this.m_okButtonPressed, true);
			this.m_scaleLevelAnim = AnimationLib.PingPongLerpLocalScaleGameObject(this.m_barLevel.gameObject, Vector3.one * 1.4f, 0.75f);
		}
	}

	/// <summary>
	/// First grows the buy button from 0.5 to 0.8 over 0.25 seconds. Then, once, it raises the
	/// cover to order 859 with the cafe prompt and starts a 0.8–1 pulse on the button. After that
	/// it waits for _OnPressBuy.
	/// </summary>
	private void _BuyTutorial(float dt)
	{
		if (this.m_buyButton.localScale.x < 0.8f)
		{
			this.m_scaleBuyTimer += dt;
			this.m_buyButton.localScale = Vector3.Lerp(new Vector3(0.5f, 0.5f, 1f), new Vector3(0.8f, 0.8f, 1f), this.m_scaleBuyTimer / 0.25f);
		}
		else if (!this.m_cover.gameObject.activeSelf)
		{
			UtilityLib.SafeSetActive(this.m_cover, true);
			this.m_cover.GetComponent<SpriteRenderer>().sortingOrder = 859;
			UtilityLib.SafeSetActive(this.m_cafeSpecialText, true);
			AnimationLib.PingPongLocalScaleGameObject(this.m_buyButton.gameObject, this.m_cakeMinScale, this.m_cakeMaxScale, 1f);
		}
	}

	/// <summary>
	/// The ghost cake slides from the cake's start to the head glow in 1 second, then rests for 1
	/// second. Both endpoints are refreshed every frame, so moving the glow moves the hint. Halfway
	/// through a slide, the ghost sits midway between them.
	/// </summary>
	private void _CakeTutorial(float dt)
	{
		if (this.m_cakeDragStartPos != this.m_cakeButtonInitPos)
		{
			this.m_cakeDragStartPos = this.m_cakeButtonInitPos;
		}
		if (this.m_cakeDragEndPos != this.m_headGlow.position)
		{
			this.m_cakeDragEndPos = this.m_headGlow.position;
		}
		if (this.m_cakeTutorialRest > 0f)
		{
			this.m_cakeTutorialRest -= dt;
		}
		else
		{
			this.m_cakeTutorialTimer += dt;
			this.m_cakeAlpha.position = Vector3.Lerp(this.m_cakeDragStartPos, this.m_cakeDragEndPos, this.m_cakeTutorialTimer / 1f);
			if (this.m_cakeTutorialTimer >= 1f)
			{
				this.m_cakeTutorialTimer = 0f;
				this.m_cakeTutorialRest = 1f;
			}
		}
	}

	/// <summary>
	/// Once any touch lands, the finger guide hides. Moving while dragging puts the cake under the
	/// finger in world space and holds off the hint. Releasing drops the drag and snaps the cake
	/// back to its start, and clears the face if the meal is unfinished.
	/// </summary>
	private void _CakeDrag(float dt)
	{
		if (TapHandler.TouchCount > 0)
		{
			if (this.m_fingerGuide.gameObject.activeSelf)
			{
				UtilityLib.SafeSetActive(this.m_fingerGuide, false);
			}
			this.m_touch = TapHandler.GetTouch(0);
			if (this.m_touch.phase == TouchPhase.Moved && this.b_isDragging)
			{
				this.m_cakeButton.transform.position = Camera.main.ScreenToWorldPoint(this.m_touch.position);
				this.m_cakeDragDelay = 1f;
				UtilityLib.SafeSetActive(this.m_cakeAlpha, false);
			}
			if (this.m_touch.phase == TouchPhase.Ended)
			{
				this.b_isDragging = false;
				this.m_cakeToDrag.transform.position = this.m_cakeButtonInitPos;
				if (this.m_eatingTime > 0f)
				{
					this._SwitchFace(0, false, false);
				}
			}
		}
		// Only in the minigame drag state: after 1 second idle, the ghost reappears at the cake
		// and replays the same slide-and-rest loop as _CakeTutorial.
		if (!this.b_isDragging && this.m_state == InteractionsScene.State.MINIGAME_CAKEDRAG)
		{
			if (this.m_cakeDragDelay > 0f)
			{
				this.m_cakeDragDelay -= dt;
			}
			else if (!this.m_cakeAlpha.gameObject.activeSelf)
			{
				this.m_cakeTutorialTimer = 0f;
				this.m_cakeTutorialRest = 1f;
				UtilityLib.SafeSetActive(this.m_cakeAlpha, true);
				this.m_cakeAlpha.position = this.m_cakeButtonInitPos;
			}
			else
			{
				if (this.m_cakeDragStartPos != this.m_cakeButtonInitPos)
				{
					this.m_cakeDragStartPos = this.m_cakeButtonInitPos;
				}
				if (this.m_cakeDragEndPos != this.m_headGlow.position)
				{
					this.m_cakeDragEndPos = this.m_headGlow.position;
				}
				if (this.m_cakeTutorialRest > 0f)
				{
					this.m_cakeTutorialRest -= dt;
				}
				else
				{
					this.m_cakeTutorialTimer += dt;
					this.m_cakeAlpha.position = Vector3.Lerp(this.m_cakeDragStartPos, this.m_cakeDragEndPos, this.m_cakeTutorialTimer / 1f);
					if (this.m_cakeTutorialTimer >= 1f)
					{
						this.m_cakeTutorialTimer = 0f;
						this.m_cakeTutorialRest = 1f;
					}
				}
			}
		}
	}

	/// <summary>
	/// The target box around the head glow spans ±100 on x, 100 above and 200 below. With the glow
	/// at (0, 50), the cake counts only for x in (-100, 100) and y in (-150, 150). With no glow,
	/// all bounds are 0 and the cake can never be inside.
	/// </summary>
	private void _CheckCakePosition(float dt)
	{
		float rightBound = 0f;
		float leftBound = 0f;
		float topBound = 0f;
		float bottomBound = 0f;
		if (this.m_headGlow != null)
		{
			rightBound = this.m_headGlow.position.x + 100f;
			leftBound = this.m_headGlow.position.x - 100f;
			topBound = this.m_headGlow.position.y + 100f;
			bottomBound = this.m_headGlow.position.y - 200f;
		}
		if (this.m_cakeButton.transform.position.x > leftBound && this.m_cakeButton.transform.position.x < rightBound && this.m_cakeButton.transform.position.y > bottomBound && this.m_cakeButton.transform.position.y < topBound)
		{
			// Switches to the eating face only when no face is active. Face 4 sets the sfx, so the
			// switch happens once per entry into the box.
			if (this.m_activeSfx == null)
			{
				this._SwitchFace(4, false, true);
			}
			if (this.m_eatingAnim == null)
			{
				this.m_eatingAnim = AnimationLib.PingPongRotationGameObject(this.m_senpaiTransform.FindChild("torso/head").gameObject, Vector3.zero, new Vector3(0f, 0f, 10f), 1f);
			}
			// Each bite sprite is swapped only when it differs from the current one, so each bite
			// sound plays once per stage. Stages fall at 1.2, 0.9, 0.6 and 0.3 seconds left.
			this.m_eatingTime -= dt;
			if (this.m_eatingTime < 0.3f)
			{
				if (this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_4))
				{
					this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_4);
				}
			}
			else if (this.m_eatingTime < 0.6f)
			{
				if (this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_3))
				{
					this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_3);
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Bite);
				}
			}
			else if (this.m_eatingTime < 0.9f)
			{
				if (this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_2))
				{
					this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_2);
				}
			}
			else if (this.m_eatingTime < 1.2f && this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics != ResourceLoader.GetResource(SVGAssetID.CakeBitten_1))
			{
				this.m_cakeButton.transform.GetComponent<SVGRenderer>().vectorGraphics = ResourceLoader.GetResource(SVGAssetID.CakeBitten_1);
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Bite);
			}
			if (this.m_eatingTime <= 0f)
			{
				// In the tutorial the meal only triggers the reaction and TUTORIAL_EATINGDONE. No
				// progress is saved on this path.
				if (this.m_state == InteractionsScene.State.TUTORIAL_CAFEBUY)
				{
					this.m_eatingTime = 1.5f;
					this._SwitchFace(3, true, false);
					UtilityLib.SafeSetActive(this.m_cakeRoot, false);
					UtilityLib.SafeSetActive(this.m_heartsSparkles, true);
					AnimationLib.AddSparkleAnimations(this.m_heartsSparkles.gameObject, 1.5f, 2.5f);
					this.m_state = InteractionsScene.State.TUTORIAL_EATINGDONE;
					UtilityLib.SafeSetActive(this.m_heartHeader, true);
					if (SoundManager.Instance != null)
					{
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
					}
				}
				else
				{
					// A cake gives a whole heart and keeps the partial segments. With 2 segments
					// and hearts rising to 5, the saved value is 2 + 5 × 3 = 17.
					this._HeartExplosion2(this.m_barLevel);
					this.m_filledHearts++;
					this.m_throbTimer = 1f;
					this._UpdateLevelCount();
					DataManager.Instance.SetSenpaiHeartSegments(this.m_senpaiIndex, this.m_heartBarFilled + this.m_filledHearts * 3);
					UtilityLib.SafeSetActive(this.m_cakeRoot, false);
					UtilityLib.SafeSetActive(this.m_heartsSparkles, true);
					AnimationLib.AddSparkleAnimations(this.m_heartsSparkles.gameObject, 1.5f, 2.5f);
					UtilityLib.SafeSetActive(this.m_buyButton, false);
					this.m_state = InteractionsScene.State.MINIGAME_EATINGDONE;
					if (SoundManager.Instance != null)
					{
						SoundManager.Instance.PlaySFX(SoundManager.SfxID.Sparkle);
					}
					UtilityLib.SafeSetActive(this.m_heartHeader, true);
					// Reaching seven hearts saves 21 segments with a timestamp, shows the white
					// cover and starts the love-mode intro. Otherwise the cake and timer are reset
					// for another purchase.
					if (this.m_filledHearts >= 7)
					{
						UtilityLib.SafeSetActive(this.m_heartHeader, false);
						UtilityLib.SafeSetActive(this.m_buyButton, false);
						UtilityLib.SafeSetActive(this.m_infoButton.transform, false);
						UtilityLib.SafeSetActive(this.m_whiteCover.gameObject, true);
						DataManager.Instance.SetSenpaiHeartSegments(this.m_senpaiIndex, 21);
						DataManager.Instance.SetSenpaiInteractionTimeStamp(this.m_senpaiIndex);
						this.m_state = InteractionsScene.State.LOVEMODE_INTRO;
					}
					else
					{
						this.m_eatingTime = 1.5f;
						this.m_initialDoneAnim = 0f;
						if (this.m_cakeButton != null)
						{
							this.m_cakeButton.transform.position = this.m_cakeButtonInitPos;
						}
						if (this.m_cakeToDrag != null)
						{
							this.m_cakeToDrag.transform.position = this.m_cakeButtonInitPos;
						}
					}
				}
				UtilityLib.SafeSetActive(this.m_headGlow, false);
			}
		}
		else
		{
			// Leaving the box clears the face and stops the head sway, restoring the head's
			// rotation. The remaining eating time is kept.
			this._SwitchFace(0, false, false);
			if (this.m_eatingAnim != null)
			{
				this.m_eatingAnim.Delete();
				this.m_eatingAnim = null;
				this.m_senpaiTransform.FindChild("torso/head").rotation = Quaternion.Euler(Vector3.zero);
			}
		}
	}

	/// <summary>
	/// Lets the reaction play for 3 seconds. The tutorial then shows the full-screen complete
	/// panel. The minigame restores the tap heart only if this visit can still fill a segment, then
	/// returns to MINIGAME_TAPPING.
	/// </summary>
	private void _EatingDone(float dt)
	{
		this.m_initialDoneAnim += dt;
		if (this.m_initialDoneAnim < 1f)
		{
			return;
		}
		if (this.m_initialDoneAnim > 3f)
		{
			if (this.m_state == InteractionsScene.State.TUTORIAL_EATINGDONE)
			{
				UtilityLib.SafeSetActive(this.m_tutorialComplete, true);
				UtilityLib.SetLossyScale(this.m_tutorialComplete.FindChild("cover"), new Vector3(Screen.width, Screen.height, 1f));
				this.m_tutorialComplete.FindChild("cover").position = Vector3.zero;
				this.m_state = InteractionsScene.State.TUTORIAL_FINISH;
			}
			else
			{
				UtilityLib.SafeSetActive(this.m_heartsSparkles, false);
				this._SwitchFace(0, false, false);
				if (this.b_canPlayBecauseNewVisit)
				{
					UtilityLib.SafeSetActive(this.m_activeHeartToTap, true);
					if (this.m_activeHeartButton != null)
					{
						this.m_activeHeartButton.IsEnabled = true;
					}
					UtilityLib.SafeSetActive(this.m_activeHeartRay, true);
				}
				// These sets make heart, button and ray visibility match the flag whether it is
				// true or false, not only when it is true.
				UtilityLib.SafeSetActive(this.m_activeHeartToTap, this.b_canPlayBecauseNewVisit);
				if (this.m_activeHeartButton != null)
				{
					this.m_activeHeartButton.IsEnabled = this.b_canPlayBecauseNewVisit;
				}
				UtilityLib.SafeSetActive(this.m_activeHeartRay, this.b_canPlayBecauseNewVisit);
				this.m_state = InteractionsScene.State.MINIGAME_TAPPING;
			}
		}
	}

	/// <summary>
	/// Grows the first burst toward 2× over 0.25 seconds. At 0.3 seconds it hides it and resets the
	/// scale, so the next _HeartExplosion starts small.
	/// </summary>
	private void _ExplosionAnimation(float dt)
	{
		if (this.m_explosionRoot.gameObject.activeSelf)
		{
			this.m_explosionTimer += dt;
			this.m_explosionRoot.localScale = Vector3.Lerp(this.m_explosionMin, this.m_explosionMax, this.m_explosionTimer / 0.25f);
			if (this.m_explosionTimer >= 0.3f)
			{
				this.m_explosionTimer = 0f;
				this.m_explosionRoot.localScale = this.m_explosionMin;
				UtilityLib.SafeSetActive(this.m_explosionRoot.gameObject, false);
			}
		}
	}

	/// <summary>
	/// The same pattern for the second burst: 0.25× to 1× over 0.5 seconds, then hidden and reset.
	/// </summary>
	private void _ExplosionAnimation2(float dt)
	{
		if (this.m_explosion2Root.gameObject.activeSelf)
		{
			this.m_explosionTimer2 += dt;
			this.m_explosion2Root.localScale = Vector3.Lerp(this.m_explosionMin2, this.m_explosionMax2, this.m_explosionTimer2 / 0.5f);
			if (this.m_explosionTimer2 >= 0.5f)
			{
				this.m_explosionTimer2 = 0f;
				this.m_explosion2Root.localScale = this.m_explosionMin2;
				UtilityLib.SafeSetActive(this.m_explosion2Root.gameObject, false);
			}
		}
	}

	/// <summary>
	/// The timer runs from 1 down to 0. Above 0.5 the badge grows from 1 to 1.4, and below 0.5 it
	/// shrinks back. For example, 0.75 gives t = 0.5 and a scale of 1.2; 0.5 gives the peak of 1.4.
	/// </summary>
	private void _LevelThrob(float dt)
	{
		if (this.m_throbTimer > 0f)
		{
			this.m_throbTimer -= dt;
			if (this.m_throbTimer > 0.5f)
			{
				this.m_barLevel.localScale = Vector3.Lerp(this.m_throbMax, Vector3.one, (this.m_throbTimer - 0.5f) / 0.5f);
			}
			else
			{
				this.m_barLevel.localScale = Vector3.Lerp(Vector3.one, this.m_throbMax, this.m_throbTimer / 0.5f);
			}
		}
	}

	/// <summary>
	/// The same throb as _LevelThrob, applied to the filled bubble in the heart header.
	/// </summary>
	private void _HeartThrob(float dt)
	{
		if (this.m_throbTimer2 > 0f)
		{
			this.m_throbTimer2 -= dt;
			if (this.m_throbTimer2 > 0.5f)
			{
				this.m_heartHeader.transform.FindChild("bar/bubble/filled").localScale = Vector3.Lerp(this.m_throbMax2, Vector3.one, (this.m_throbTimer2 - 0.5f) / 0.5f);
			}
			else
			{
				this.m_heartHeader.transform.FindChild("bar/bubble/filled").localScale = Vector3.Lerp(Vector3.one, this.m_throbMax2, this.m_throbTimer2 / 0.5f);
			}
		}
	}

	/// <summary>
	/// Waits out up to 1 second of blush with the banner shown. It then fades the white cover up to
	/// about 0.78 alpha over 1.5 seconds while the banner grows. At the peak it swaps the character
	/// for the love-mode CG and header, and fades the cover back down over 1.5 seconds. The whole
	/// intro takes about 4 seconds.
	/// </summary>
	private void _Transformation(float dt)
	{
		if (this.m_blushCountdown > 1f)
		{
			this.m_blushCountdown = 1f;
			UtilityLib.SafeSetActive(this.m_superLoveMode, true);
		}
		if (this.m_blushCountdown > 0f)
		{
			this.m_blushCountdown -= dt;
		}
		else if (this.m_whiteCountdown < 1.5f)
		{
			this.m_whiteCountdown += dt;
			if (this.m_senpaiTransform.gameObject.activeSelf)
			{
				Color fadeInColor = this.m_whiteCover.color;
				fadeInColor.a = Mathf.Lerp(0f, 0.78431374f, this.m_whiteCountdown / 1.5f);
				this.m_whiteCover.color = fadeInColor;
				if (!this.m_superLoveMode.gameObject.activeSelf)
				{
					UtilityLib.SafeSetActive(this.m_superLoveMode, true);
				}
				this.m_superLoveMode.localScale = Vector3.Lerp(this.m_loveModeMinScale, this.m_loveModeMaxScale, this.m_whiteCountdown / 1.5f);
				if (this.m_whiteCountdown > 1.5f)
				{
					UtilityLib.SafeSetActive(this.m_senpaiTransform.gameObject, false);
					this._SwitchFace(0, false, false);
					UtilityLib.SafeSetActive(this.m_headerLoveMode, true);
					UtilityLib.SafeSetActive(this.m_heartHeader, false);
					this._AddSenpaiCG();
					UtilityLib.SafeSetActive(this.m_backButton, true);
					this.m_whiteCountdown = 0f;
				}
			}
			else
			{
				Color fadeOutColor = this.m_whiteCover.color;
				fadeOutColor.a = Mathf.Lerp(0.78431374f, 0f, this.m_whiteCountdown / 1.5f);
				this.m_whiteCover.color = fadeOutColor;
				UtilityLib.SafeSetActive(this.m_superLoveMode, false);
				if (this.m_whiteCountdown > 1.5f)
				{
					UtilityLib.SafeSetActive(this.m_whiteCover.gameObject, false);
				}
			}
		}
		// Hiding the white cover is the signal that the intro is over. The bar is reset to zero
		// for love-mode rubbing.
		if (!this.m_whiteCover.gameObject.activeSelf)
		{
			this.m_heartBarFilled = 0;
			this.m_barChargeCurrent = 0f;
			DataManager.Instance.SetSenpaiInteractionTimeStamp(this.m_senpaiIndex);
			this.m_state = InteractionsScene.State.LOVEMODE_RUBBING;
			return;
		}
	}

	/// <summary>
	/// Loads the love-mode CG and its closed-eyes overlay for the character index. Indices outside
	/// 0–25 leave the previous sprites. A few characters move the blush, and both the blush and the
	/// overlay start hidden until rubbing shows them.
	/// </summary>
	private void _AddSenpaiCG()
	{
		if (this.m_CGblush == null)
		{
			this.m_CGblush = this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/blush");
		}
		UtilityLib.SafeSetActive(this.m_CGblush, false);
		switch (this.m_senpaiIndex)
		{
		case 0:
			this.m_CG = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.NERD_Interaction_CG_Eyes);
			break;
		case 1:
			this.m_CG = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.YOUNG_Interaction_CG_Eyes);
			this.m_CGblush.localPosition = new Vector3(5f, 240f, 0f);
			break;
		case 2:
			this.m_CG = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.LAZY_Interaction_CG_Eyes);
			break;
		case 3:
			this.m_CG = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.ART_Interaction_CG_Eyes);
			break;
		case 4:
			this.m_CG = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.FESTIVAL_Interaction_CG_Eyes);
			break;
		case 5:
			this.m_CG = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.SCIENCE_Interaction_CG_Eyes);
			break;
		case 6:
			this.m_CG = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.GAMER_Interaction_CG_Eyes);
			break;
		case 7:
			this.m_CG = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.GOURMET_Interaction_CG_Eyes);
			this.m_CGblush.localPosition = new Vector3(15f, 250f, 0f);
			break;
		case 8:
			this.m_CG = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.DELINQUENT_Interaction_CG_Eyes);
			break;
		case 9:
			this.m_CG = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.BASKETBALL_Interaction_CG_Eyes);
			break;
		case 10:
			this.m_CG = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.DRAMA_Interaction_CG_Eyes);
			break;
		case 11:
			this.m_CG = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.GOAT_Interaction_CG_Eyes);
			break;
		case 12:
			this.m_CG = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.CALLIGRAPHY_Interaction_CG_Eyes);
			break;
		case 13:
			this.m_CG = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.BUTLER_Interaction_CG_Eyes);
			break;
		case 14:
			this.m_CG = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.COUNCIL_Interaction_CG_Eyes);
			break;
		case 15:
			this.m_CG = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.CRAMMER_Interaction_CG_Eyes);
			break;
		case 16:
			this.m_CG = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.IDOL_Interaction_CG_Eyes);
			break;
		case 17:
			this.m_CG = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.ROCKER_Interaction_CG_Eyes);
			break;
		case 18:
			this.m_CG = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.SENSEI_Interaction_CG_Eyes);
			break;
		case 19:
			this.m_CG = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.CHILDHOOD_Interaction_CG_Eyes);
			break;
		case 20:
			this.m_CG = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.DOCSENSEI_Interaction_CG_Eyes);
			break;
		case 21:
			this.m_CG = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.PLAYBOY_Interaction_CG_Eyes);
			break;
		case 22:
			this.m_CG = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.CUPID_Interaction_CG_Eyes);
			break;
		case 23:
			this.m_CG = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.TEA_Interaction_CG_Eyes);
			this.m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			break;
		case 24:
			this.m_CG = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.ARCHERY_Interaction_CG_Eyes);
			this.m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			break;
		case 25:
			this.m_CG = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG);
			this.m_CGEyes = ResourceLoader.GetResource(SpriteID.NINJA_Interaction_CG_Eyes);
			this.m_CGblush.localPosition = new Vector3(0f, 250f, 0f);
			break;
		}
		this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot").GetComponent<SpriteRenderer>().sprite = this.m_CG;
		this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").GetComponent<SpriteRenderer>().sprite = this.m_CGEyes;
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
	}

	/// <summary>
	/// Reads the first touch each frame. Movement drives the cake drag, heart rubbing or love-mode
	/// rubbing, depending on state. Touch end and touch begin handle the love-mode text and exit.
	/// </summary>
	private void _UpdateInput(float dt)
	{
		if (this.m_swipeSoundTimer > 0f)
		{
			this.m_swipeSoundTimer -= dt;
		}
		if (TapHandler.TouchCount > 0)
		{
			this.m_touch = TapHandler.GetTouch(0);
			// Only frames where the touch actually moved count as rubbing, so holding still adds
			// no charge.
			if (this.m_touch.deltaPosition.sqrMagnitude != 0f)
			{
				if (this.b_isDragging)
				{
					// Adds the touch delta to the cake's local position. In drag states, _CakeDrag
					// has already placed the cake under the finger earlier in this frame.
					this.m_cakeButton.transform.localPosition = new Vector3(this.m_cakeButton.transform.localPosition.x + this.m_touch.deltaPosition.x, this.m_cakeButton.transform.localPosition.y + this.m_touch.deltaPosition.y, 0f);
				}
				if (this.m_state == InteractionsScene.State.MINIGAME_TAPPING || this.m_state == InteractionsScene.State.TUTORIAL_START)
				{
					this._OnRubbingHearts(dt, Camera.main.ScreenToWorldPoint(this.m_touch.position));
				}
				// There are two rub zones, expressed as screen ratios. On a 1000 × 1000 screen,
				// the lower zone covers x 78–742 with y below 220, and the narrower upper zone
				// covers x 195–586 with y below 462. Both add charge in the same way.
				if (this.m_state == InteractionsScene.State.LOVEMODE_RUBBING)
				{
					float lowerMaxXRatio = 0.7421875f;
					float lowerMinXRatio = 0.078125f;
					float lowerMaxYRatio = 0.22007042f;
					float upperMaxXRatio = 0.5859375f;
					float upperMinXRatio = 0.1953125f;
					float upperMaxYRatio = 0.4621479f;
					if (this.m_touch.position.y < lowerMaxYRatio * Screen.height && this.m_touch.position.x < lowerMaxXRatio * Screen.width && this.m_touch.position.x > lowerMinXRatio * Screen.width)
					{
						if (this.m_barChargeCurrent == 0f)
						{
							UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/bar_inner"), false);
							this.m_barMoving.localScale = new Vector3(1f, 1.01f, 1f);
							this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/colored_bars").GetChild(0).GetComponent<SVGRenderer>().sortingOrder = 891;
						}
						if (!this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, true);
						}
						// 15 charge per second against a maximum of 75 means 5 seconds of rubbing
						// fill the love bar. Each rubbing frame restarts a 0.3 second tween toward
						// the new scale.
						this.m_barChargeCurrent += 15f * dt;
						this.m_eyeCharge = 1f;
						float barScaleX = Mathf.Lerp(1f, 0f, this.m_barChargeCurrent / this.m_barChargeMax);
						if (this.m_barMoveAnim != null)
						{
							this.m_barMoveAnim.Delete();
						}
						this.m_barMoveAnim = AnimationLib.LerpLocalScaleGameObject(this.m_barMovingLoveMode.gameObject, new Vector3(barScaleX, 1.015f, 1f), 0.3f);
						this.m_rubTutorialDelay = 1f;
						if (this.m_fingerGuide.gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(this.m_fingerGuide, false);
						}
					}
					else if (this.m_touch.position.y < upperMaxYRatio * Screen.height && this.m_touch.position.x < upperMaxXRatio * Screen.width && this.m_touch.position.x > upperMinXRatio * Screen.width)
					{
						if (this.m_barChargeCurrent == 0f)
						{
							UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/bar_inner"), false);
							this.m_barMoving.localScale = new Vector3(1f, 1.01f, 1f);
							this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/colored_bars").GetChild(0).GetComponent<SVGRenderer>().sortingOrder = 891;
						}
						if (!this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, true);
						}
						this.m_barChargeCurrent += 15f * dt;
						this.m_eyeCharge = 1f;
						float barScaleX = Mathf.Lerp(1f, 0f, this.m_barChargeCurrent / this.m_barChargeMax);
						if (this.m_barMoveAnim != null)
						{
							this.m_barMoveAnim.Delete();
						}
						this.m_barMoveAnim = AnimationLib.LerpLocalScaleGameObject(this.m_barMovingLoveMode.gameObject, new Vector3(barScaleX, 1.015f, 1f), 0.3f);
						this.m_rubTutorialDelay = 1f;
						if (this.m_fingerGuide.gameObject.activeSelf)
						{
							UtilityLib.SafeSetActive(this.m_fingerGuide, false);
						}
					}
					else if (this.m_eyeCharge > 0f)
					{
						this.m_eyeCharge -= dt;
					}
					else if (this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
					{
						UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
					}
				}
			}
			if (this.m_touch.phase == TouchPhase.Ended)
			{
				switch (this.m_state)
				{
				case InteractionsScene.State.LOVEMODE_INTRO:
					break;
				case InteractionsScene.State.LOVEMODE_RUBBING:
					if (this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject.activeSelf)
					{
						UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_CENTER/cg_spot/eyes_closed").gameObject, false);
					}
					// Once the text shows and the 1.5 second lock has passed, a release exits if
					// the love-mode tutorial is done. Otherwise, the first time for this character
					// per PlayerPrefs, the super-love-mode explanation is shown above everything
					// and the state moves to LOVEMODE_TEXT. If the key already exists, the release
					// does nothing.
					if (this.m_textSpace.gameObject.activeSelf && this.m_afterRubLock < 0f)
					{
						if (this.b_loveModeTutorialDone)
						{
							SceneManager.Instance.ExitCurrentScene();
							if (this.m_isFromGameScene)
							{
								SceneManager.Instance.ExitCurrentScene();
							}
						}
						else if (!PlayerPrefs.HasKey("FirstSLM" + this.m_senpaiIndex))
						{
							if (this.m_textSpace.gameObject.activeSelf && !this.m_SLMText.gameObject.activeSelf)
							{
								UtilityLib.SafeSetActive(this.m_textSpace, false);
								UtilityLib.SafeSetActive(this.m_SLMText, true);
								UtilityLib.SafeSetActive(this.m_okButton, true);
								UtilityLib.SafeSetActive(this.m_okButtonPressed, true);
								UtilityLib.SafeSetActive(this.m_cover, true);
								this.m_cover.GetComponent<SpriteRenderer>().sortingOrder = 900;
								this.m_okButton.gameObject.GetComponent<SVGRenderer>().sortingOrder = 1010;
								this.m_okButton.FindChild("text").GetComponent<MeshRenderer>().sortingOrder = 1015;
								this.m_okButtonPressed.gameObject.GetComponent<SVGRenderer>().sortingOrder = 1005;
								PlayerPrefs.SetInt("FirstSLM" + this.m_senpaiIndex, 1);
								this.m_state = InteractionsScene.State.LOVEMODE_TEXT;
							}
						}
					}
					// The closing line appears on the first release after the bar passes its
					// maximum. One of the three big arrays is picked at random and indexed by
					// character.
					if (this.m_barChargeCurrent > this.m_barChargeMax && !this.m_textSpace.gameObject.activeSelf)
					{
						UtilityLib.SafeSetActive(this.m_textSpace, true);
						UtilityLib.SafeSetActive(this.m_textSpace.FindChild("continue"), false);
						UIText speechText = null;
						int textVariant = UnityEngine.Random.Range(0, 3);
						if (textVariant != 0)
						{
							if (textVariant != 1)
							{
								if (textVariant == 2)
								{
									speechText = new UIText(this.m_textSpace.FindChild("text"), UIText.AnimType.NONE);
									speechText.SetText(InteractionsScene.m_bigText3[this.m_senpaiIndex]);
								}
							}
							else
							{
								speechText = new UIText(this.m_textSpace.FindChild("text"), UIText.AnimType.NONE);
								speechText.SetText(InteractionsScene.m_bigText2[this.m_senpaiIndex]);
							}
						}
						else
						{
							speechText = new UIText(this.m_textSpace.FindChild("text"), UIText.AnimType.NONE);
							speechText.SetText(InteractionsScene.m_bigText1[this.m_senpaiIndex]);
						}
					}
					break;
				}
			}
			// In LOVEMODE_TEXT, the next touch down leaves the scene. The OK button shown with
			// that text is not handled by _OnPressOk in this state.
			if (this.m_touch.phase == TouchPhase.Began)
			{
				switch (this.m_state)
				{
				case InteractionsScene.State.LOVEMODE_RUBBING:
					break;
				case InteractionsScene.State.LOVEMODE_TEXT:
					SceneManager.Instance.ExitCurrentScene();
					if (this.m_isFromGameScene)
					{
						SceneManager.Instance.ExitCurrentScene();
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Moves the love-mode finger guide in a zigzag, 150 units per second across and 25 per second
	/// up and down, within the fixed bounds. It stays hidden once the text shows.
	/// </summary>
	private void _RubbingTutorial(float dt)
	{
		if (this.m_textSpace.gameObject.activeSelf)
		{
			UtilityLib.SafeSetActive(this.m_fingerGuide, false);
		}
		if (!this.m_fingerGuide.gameObject.activeSelf)
		{
			return;
		}
		if (this.m_horizontalDirection > 0)
		{
			this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x + 150f * dt, this.m_fingerGuide.position.y, this.m_fingerGuide.position.z);
			if (this.m_fingerGuide.position.x > this.m_horizontalMax)
			{
				this.m_horizontalDirection = -1;
			}
		}
		else
		{
			this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x - 150f * dt, this.m_fingerGuide.position.y, this.m_fingerGuide.position.z);
			if (this.m_fingerGuide.position.x < this.m_horizontalMin)
			{
				this.m_horizontalDirection = 1;
			}
		}
		if (this.m_verticalDirection > 0)
		{
			this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x, this.m_fingerGuide.position.y + 25f * dt, this.m_fingerGuide.position.z);
			if (this.m_fingerGuide.position.y > this.m_verticalMax)
			{
				this.m_verticalDirection = -1;
			}
		}
		else
		{
			this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x, this.m_fingerGuide.position.y - 25f * dt, this.m_fingerGuide.position.z);
			if (this.m_fingerGuide.position.y < this.m_verticalMin)
			{
				this.m_verticalDirection = 1;
			}
		}
	}

	/// <summary>
	/// Shows the finger guide again after 1 second without rubbing. Once the bar passes its
	/// maximum, the blush, sparkles, header heart and interaction timestamp are applied. These
	/// steps repeat on every frame until a touch release shows the text, while the exit lock counts
	/// down.
	/// </summary>
	private void _RubbingAnimations(float dt)
	{
		if (this.m_rubTutorialDelay > 0f)
		{
			this.m_rubTutorialDelay -= dt;
		}
		else if (this.m_barChargeCurrent <= this.m_barChargeMax)
		{
			UtilityLib.SafeSetActive(this.m_fingerGuide, true);
		}
		if (this.m_barChargeCurrent > this.m_barChargeMax)
		{
			if (!this.m_textSpace.gameObject.activeSelf)
			{
				UtilityLib.SafeSetActive(this.m_fingerGuide, false);
				UtilityLib.SafeSetActive(this.m_CGblush, true);
				UtilityLib.SafeSetActive(this.m_heartsSparkles, true);
				AnimationLib.AddSparkleAnimations(this.m_heartsSparkles.gameObject, 2f, 2.5f);
				UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/headerLoveMode/bar/heart").GetChild(0), true);
				DataManager.Instance.SetSenpaiInteractionTimeStamp(this.m_senpaiIndex);
			}
			this.m_afterRubLock -= dt;
		}
	}

	/// <summary>
	/// Runs in every state but acts only while a tap heart is visible. The guide stays hidden while
	/// the rub delay runs. It then appears on the heart and wanders within ±m_rubbingSpace across
	/// and from 20 units above the lower edge to the upper edge vertically.
	/// </summary>
	private void _ShowFingerGuide(float dt)
	{
		if (this.m_activeHeartToTap != null && this.m_activeHeartToTap.gameObject.activeSelf)
		{
			if (this.m_fingerGuideDelay > 0f)
			{
				UtilityLib.SafeSetActive(this.m_fingerGuide, false);
				this.m_fingerGuideDelay -= dt;
			}
			else
			{
				if (!this.m_fingerGuide.gameObject.activeSelf)
				{
					UtilityLib.SafeSetActive(this.m_fingerGuide, true);
					this.m_fingerGuide.position = this.m_activeHeartToTap.position;
				}
				if (this.m_horizontalDirection2 > 0f)
				{
					this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x + 150f * dt, this.m_fingerGuide.position.y, this.m_fingerGuide.position.z);
					if (this.m_fingerGuide.position.x > this.m_activeHeartToTap.position.x + this.m_rubbingSpace)
					{
						this.m_horizontalDirection2 = -1f;
					}
				}
				else
				{
					this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x - 150f * dt, this.m_fingerGuide.position.y, this.m_fingerGuide.position.z);
					if (this.m_fingerGuide.position.x < this.m_activeHeartToTap.position.x - this.m_rubbingSpace)
					{
						this.m_horizontalDirection2 = 1f;
					}
				}
				if (this.m_verticalDirection2 > 0f)
				{
					this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x, this.m_fingerGuide.position.y + 25f * dt, this.m_fingerGuide.position.z);
					if (this.m_fingerGuide.position.y > this.m_activeHeartToTap.position.y + this.m_rubbingSpace)
					{
						this.m_verticalDirection2 = -1f;
					}
				}
				else
				{
					this.m_fingerGuide.position = new Vector3(this.m_fingerGuide.position.x, this.m_fingerGuide.position.y - 25f * dt, this.m_fingerGuide.position.z);
					if (this.m_fingerGuide.position.y < this.m_activeHeartToTap.position.y - this.m_rubbingSpace + 20f)
					{
						this.m_verticalDirection2 = 1f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Pulses the star group on the complete panel from 1× to 1.3× over 1 second. It then hides the
	/// group for 0.5 seconds and starts again.
	/// </summary>
	private void _StarAnimation(float dt)
	{
		if (this.m_starRoot == null)
		{
			this.m_starRoot = this.m_tutorialComplete.FindChild("StarRoot");
		}
		if (this.m_starDelay > 0f)
		{
			this.m_starDelay -= dt;
		}
		else if (!this.m_starRoot.gameObject.activeSelf)
		{
			this.m_starAnimTimer = 0f;
			this.m_starRoot.localScale = this.m_starAnimationMin;
			UtilityLib.SafeSetActive(this.m_starRoot, true);
		}
		if (this.m_starRoot.gameObject.activeSelf)
		{
			this.m_starAnimTimer += dt;
			this.m_starRoot.localScale = Vector3.Lerp(this.m_starAnimationMin, this.m_starAnimationMax, this.m_starAnimTimer / 1f);
			if (this.m_starAnimTimer >= 1f)
			{
				this.m_starAnimTimer = 0f;
				this.m_starDelay = 0.5f;
				UtilityLib.SafeSetActive(this.m_starRoot, false);
			}
		}
	}

	/// <summary>
	/// While the stored touch is moving, spawns the next pooled heart at the finger with ±25 jitter
	/// every 0.1–0.25 seconds, if that slot is free, and plays the swipe sound at most every 0.5
	/// seconds. Every active heart then fades and grows, and is reset and returned to the pool once
	/// its alpha falls below zero.
	/// </summary>
	private void _RubbingEffects(float dt)
	{
		if (this.m_touch.phase == TouchPhase.Moved)
		{
			if (this.m_draggingEffectDelay <= 0f && !this.m_heartsForRubbing.GetChild(this.m_itemToAppearIndex).gameObject.activeSelf)
			{
				Transform spawnedHeart = this.m_heartsForRubbing.GetChild(this.m_itemToAppearIndex);
				spawnedHeart.position = Camera.main.ScreenToWorldPoint(this.m_touch.position);
				spawnedHeart.localPosition = new Vector3(spawnedHeart.localPosition.x + UnityEngine.Random.Range(-25f, 25f), spawnedHeart.localPosition.y + UnityEngine.Random.Range(-25f, 25f), 1f);
				UtilityLib.SafeSetActive(spawnedHeart.gameObject, true);
				this.m_draggingEffectDelay = UnityEngine.Random.Range(0.1f, 0.25f);
				this.m_itemToAppearIndex++;
				if (this.m_itemToAppearIndex > 9)
				{
					this.m_itemToAppearIndex = 0;
				}
			}
			if (this.m_swipeSoundTimer <= 0f)
			{
				if (SoundManager.Instance != null)
				{
					SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swipe);
				}
				this.m_swipeSoundTimer = 0.5f;
			}
		}
		if (this.m_draggingEffectDelay > 0f)
		{
			this.m_draggingEffectDelay -= dt;
			if (this.m_draggingEffectDelay < 0f)
			{
				this.m_draggingEffectDelay = 0f;
			}
		}
		for (int i = 0; i < this.m_heartsForRubbing.childCount; i++)
		{
			Transform rubHeart = this.m_heartsForRubbing.GetChild(i);
			if (rubHeart != null && rubHeart.gameObject.activeSelf)
			{
				Color heartColor = rubHeart.GetComponent<SVGRenderer>().color;
				// At 60 frames per second each frame removes about 0.016 alpha, so a heart spawned
				// at 1 vanishes after about 62 frames, having grown by about 1 on x and y.
				heartColor.a -= dt * this.m_effectSpeed / 255f;
				rubHeart.GetComponent<SVGRenderer>().color = heartColor;
				rubHeart.localScale = new Vector3(rubHeart.localScale.x + dt, rubHeart.localScale.y + dt, rubHeart.localScale.z);
				if (heartColor.a < 0f)
				{
					rubHeart.localScale = new Vector3(1.5f, 1.5f, 1f);
					Color resetColor = rubHeart.GetComponent<SVGRenderer>().color;
					resetColor.a = 1f;
					rubHeart.GetComponent<SVGRenderer>().color = resetColor;
					UtilityLib.SafeSetActive(rubHeart.gameObject, false);
				}
			}
		}
	}

	/// <summary>
	/// The title is written to both the text mesh and its child copy, so the two stay in sync.
	/// </summary>
	private void _CreateInfoPanel(string title, string message)
	{
		if (this.m_infoText == null)
		{
			this.m_infoText = new UIText(this.m_infoPopup.FindChild("popup/label"), UIText.AnimType.NONE);
		}
		UtilityLib.SafeSetActive(this.m_infoPopup, true);
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
		this.m_infoText.SetText(message);
		this.m_infoPopup.FindChild("popup/text").GetComponent<TextMesh>().text = title;
		this.m_infoPopup.FindChild("popup/text/text").GetComponent<TextMesh>().text = title;
	}

	/// <summary>
	/// Opening the frame pauses _UpdateScene, and _OnPressBuy ignores presses while it stays open.
	/// </summary>
	private void _ShowInteractionInfoPopUp()
	{
		UtilityLib.SafeSetActive(this.m_senpaiIIFrame, true);
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
	}

	/// <summary>
	/// The OK button steps through the two pages. On page two it closes the frame and rewinds to
	/// page one, so the next opening starts from the beginning.
	/// </summary>
	private void _SenpaiIIOKButton()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
		if (this.m_senpaiIIPageNumber == 1)
		{
			UtilityLib.SafeSetActive(this.m_senpaiIIpage1, false);
			UtilityLib.SafeSetActive(this.m_senpaiIIpage2, true);
			this.m_senpaiIIPageNumber = 2;
		}
		else
		{
			this.m_senpaiIIPageNumber = 1;
			UtilityLib.SafeSetActive(this.m_senpaiIIpage1, true);
			UtilityLib.SafeSetActive(this.m_senpaiIIpage2, false);
			UtilityLib.SafeSetActive(this.m_senpaiIIFrame, false);
		}
	}

	private void _ProceedToSenpaiPage()
	{
		this._OnContinuePress(false);
	}

	/// <summary>
	/// Advances the tutorial steps REVISIT → HEARTS → HEARTBAR → CAFESPECIAL, hiding each prompt
	/// and showing the next. In love-mode intro and rubbing, OK leaves the scene. All other states
	/// ignore it.
	/// </summary>
	private void _OnPressOk()
	{
		switch (this.m_state)
		{
		case InteractionsScene.State.TUTORIAL_START:
			break;
		case InteractionsScene.State.TUTORIAL_TAPPING:
			break;
		case InteractionsScene.State.TUTORIAL_EXPLODE:
			break;
		case InteractionsScene.State.TUTORIAL_BLUSH:
			break;
		case InteractionsScene.State.TUTORIAL_REVISIT:
			UtilityLib.SafeSetActive(this.m_toContinueText, false);
			this.m_cover.GetComponent<SpriteRenderer>().sortingOrder = 830;
			UtilityLib.SafeSetActive(this.m_oneADayText, true);
			UtilityLib.SafeSetActive(this.m_fuschiaFill, true);
			UtilityLib.SafeSetActive(this.m_fuschiaFlash, false);
			UtilityLib.SafeSetActive(this.m_fuschiaFlash2, false);
			this.m_state = InteractionsScene.State.TUTORIAL_HEARTS;
			break;
		case InteractionsScene.State.TUTORIAL_HEARTS:
			UtilityLib.SafeSetActive(this.m_oneADayText, false);
			UtilityLib.SafeSetActive(this.m_okButton, false);
			UtilityLib.SafeSetActive(this.m_okButtonPressed, false);
			UtilityLib.SafeSetActive(this.m_cover, false);
			UtilityLib.SafeSetActive(this.m_fuschiaFill, false);
			UtilityLib.SafeSetActive(this.m_heartHeader, true);
			this.m_state = InteractionsScene.State.TUTORIAL_HEARTBAR;
			break;
		case InteractionsScene.State.TUTORIAL_HEARTBAR:
			UtilityLib.SafeSetActive(this.m_7HeartsText, false);
			UtilityLib.SafeSetActive(this.m_okButton, false);
			UtilityLib.SafeSetActive(this.m_okButtonPressed, false);
			UtilityLib.SafeSetActive(this.m_cover, false);
			UtilityLib.SafeSetActive(this.m_buyButton, true);
			this.m_buyButton.localScale = new Vector3(0.5f, 0.5f, 1f);
			// The pulse was started by _HeaderTutorial, which must have run in TUTORIAL_HEARTBAR
			// before this press arrives.
			this.m_scaleLevelAnim.Delete();
			this.m_barLevel.localScale = Vector3.one;
			this.m_state = InteractionsScene.State.TUTORIAL_CAFESPECIAL;
			break;
		case InteractionsScene.State.TUTORIAL_CAFESPECIAL:
			break;
		case InteractionsScene.State.TUTORIAL_CAFEBUY:
			break;
		case InteractionsScene.State.TUTORIAL_EATINGDONE:
			break;
		case InteractionsScene.State.TUTORIAL_FINISH:
			break;
		case InteractionsScene.State.MINIGAME_TAPPING:
			break;
		case InteractionsScene.State.MINIGAME_BLUSH:
			break;
		case InteractionsScene.State.MINIGAME_CAKEBUY:
			break;
		case InteractionsScene.State.MINIGAME_CAKEDRAG:
			break;
		case InteractionsScene.State.MINIGAME_EATINGDONE:
			break;
		case InteractionsScene.State.LOVEMODE_INTRO:
			SceneManager.Instance.ExitCurrentScene();
			if (this.m_isFromGameScene)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
			break;
		case InteractionsScene.State.LOVEMODE_RUBBING:
			SceneManager.Instance.ExitCurrentScene();
			if (this.m_isFromGameScene)
			{
				SceneManager.Instance.ExitCurrentScene();
			}
			break;
		}
	}

	/// <summary>
	/// The plain OK sprite lies over the pressed one; hiding it while hovered shows the pressed
	/// look.
	/// </summary>
	private void _OnHoverOk()
	{
		UtilityLib.SafeSetActive(this.m_okButton, false);
	}

	private void _OnOffOk()
	{
		UtilityLib.SafeSetActive(this.m_okButton, true);
	}

	/// <summary>
	/// Called on moving touches in TUTORIAL_START and MINIGAME_TAPPING. Charge is added only while
	/// the finger is inside the square of ±m_rubbingSpace around the active heart. Each heart
	/// bursts at 5 charge. When the bar reaches the segment target, the segment is counted and
	/// saved, the face reacts, and the visit's heart is used up.
	/// </summary>
	private void _OnRubbingHearts(float dt, Vector3 touchWorldPos)
	{
		if (this.m_activeHeartToTap == null || !this.m_activeHeartToTap.gameObject.activeSelf)
		{
			return;
		}
		if (touchWorldPos.x > this.m_activeHeartToTap.position.x + this.m_rubbingSpace || touchWorldPos.x < this.m_activeHeartToTap.position.x - this.m_rubbingSpace)
		{
			return;
		}
		if (touchWorldPos.y > this.m_activeHeartToTap.position.y + this.m_rubbingSpace || touchWorldPos.y < this.m_activeHeartToTap.position.y - this.m_rubbingSpace)
		{
			return;
		}
		if (this.m_swipeSoundTimer <= 0f)
		{
			if (SoundManager.Instance != null)
			{
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Swipe);
			}
			this.m_swipeSoundTimer = 0.5f;
		}
		// The static inner bar is hidden on the first charge, and the first colored bar is raised
		// to order 835 so the filling shows.
		if (this.m_barChargeCurrent == 0f)
		{
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), false);
			this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/colored_bars").GetChild(0).GetComponent<SVGRenderer>().sortingOrder = 835;
		}
		this.m_currentHeartCharge += this.m_rubbingChargeRate * dt;
		this.m_barChargeCurrent += this.m_rubbingChargeRate * dt;
		this.m_fingerGuideDelay = 1f;
		float barScaleX = Mathf.Lerp(1f, 0f, this.m_barChargeCurrent / this.m_barChargeMax);
		// With two segments already full, the moving bar never shows wider than 0.3 during the
		// last segment. At charge 55 the lerp gives 0.27 and is kept; at 52 it gives 0.31 and is
		// cut to 0.3.
		if (this.m_heartBarFilled == 2 && barScaleX > 0.3f)
		{
			barScaleX = 0.3f;
		}
		this.m_barMoving.localScale = new Vector3(barScaleX, 1f, 1f);
		this.m_activeHeartToTap.localScale = Vector3.Lerp(this.m_baseHeartScale, this.m_maxHeartScale, this.m_currentHeartCharge / this.m_chargePerHeart);
		if (this.m_currentHeartCharge >= this.m_chargePerHeart)
		{
			this._HeartExplosion();
		}
		// Charge is clamped to the target, so the saved bar position stays on a segment boundary.
		// Clearing b_canPlayBecauseNewVisit ends rubbing for this visit.
		if (this.m_barChargeCurrent >= this.m_barChargeTarget)
		{
			this._HeartExplosion();
			this.m_barChargeCurrent = this.m_barChargeTarget;
			this.b_canPlayBecauseNewVisit = false;
			if (this.m_state == InteractionsScene.State.TUTORIAL_START)
			{
				this.m_state = InteractionsScene.State.TUTORIAL_BLUSH;
				UtilityLib.SafeSetActive(this.m_lightFlash, false);
				UtilityLib.SafeSetActive(this.m_darkFlash, false);
				UtilityLib.SafeSetActive(this.m_makeDokiText, false);
				UtilityLib.SafeSetActive(this.m_blushText, true);
			}
			else
			{
				this.m_state = InteractionsScene.State.MINIGAME_BLUSH;
			}
			UtilityLib.SafeSetActive(this.m_heartsSparkles, true);
			AnimationLib.AddSparkleAnimations(this.m_heartsSparkles.gameObject, 2f, 2.5f);
			this.m_heartBarFilled++;
			if (this.m_heartBarFilled == 2)
			{
				this.m_barMoving.localScale = new Vector3(0.3f, 1f, 1f);
			}
			// The third segment completes a heart: the bubble fills, the level badge bursts and
			// throbs, and today's heart is recorded unless this is a replay.
			if (this.m_heartBarFilled >= 3)
			{
				UtilityLib.SafeSetActive(this.m_heartHeader.transform.FindChild("bar/bubble/filled"), true);
				this._HeartExplosion2(this.m_barLevel);
				this.m_filledHearts++;
				this.m_throbTimer = 1f;
				this.m_throbTimer2 = 1f;
				this._UpdateLevelCount();
				if (!this.b_isReplayTutorial)
				{
					DataManager.Instance.SetSenpaiInteractionHeart(this.m_senpaiIndex, true);
				}
				// The seventh heart saves 21 segments and starts the love-mode intro. It resets
				// the normal bar to empty and hides buy, info and back buttons for the transition.
				if (this.m_filledHearts >= 7)
				{
					UtilityLib.SafeSetActive(this.m_buyButton, false);
					UtilityLib.SafeSetActive(this.m_infoButton.transform, false);
					UtilityLib.SafeSetActive(this.m_backButton, false);
					UtilityLib.SafeSetActive(this.m_whiteCover.gameObject, true);
					DataManager.Instance.SetSenpaiHeartSegments(this.m_senpaiIndex, 21);
					DataManager.Instance.SetSenpaiInteractionTimeStamp(this.m_senpaiIndex);
					this.m_state = InteractionsScene.State.LOVEMODE_INTRO;
					this.m_heartBarFilled = 0;
					this.m_barChargeCurrent = 0f;
					UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("UPPER_CENTER/header/bar/bar_inner"), true);
					this.m_barMoving.localScale = new Vector3(1f, 1.015f, 1f);
				}
				else
				{
					// Below seven hearts, a random short line from the three small arrays is shown
					// and the buy button is hidden. _CheckExitScene then latches the continue
					// prompt.
					UtilityLib.SafeSetActive(this.m_textSpace, true);
					UtilityLib.SafeSetActive(this.m_textSpace.FindChild("continue"), false);
					UtilityLib.SafeSetActive(this.m_buyButton, false);
					UIText speechText = null;
					int textVariant = UnityEngine.Random.Range(0, 3);
					if (textVariant != 0)
					{
						if (textVariant != 1)
						{
							if (textVariant == 2)
							{
								speechText = new UIText(this.m_textSpace.FindChild("text"), UIText.AnimType.NONE);
								speechText.SetText(InteractionsScene.m_smallText3[this.m_senpaiIndex]);
							}
						}
						else
						{
							speechText = new UIText(this.m_textSpace.FindChild("text"), UIText.AnimType.NONE);
							speechText.SetText(InteractionsScene.m_smallText2[this.m_senpaiIndex]);
						}
					}
					else
					{
						speechText = new UIText(this.m_textSpace.FindChild("text"), UIText.AnimType.NONE);
						speechText.SetText(InteractionsScene.m_smallText1[this.m_senpaiIndex]);
					}
				}
			}
			// Saves segments as heartBarFilled % 3 + hearts × 3, together with the visit number.
			// Finishing the third segment of heart 5 stores 0 + 5 × 3 = 15.
			if (!this.b_isReplayTutorial)
			{
				DataManager.Instance.SetSenpaiHeartSegments(this.m_senpaiIndex, this.m_heartBarFilled % 3 + this.m_filledHearts * 3);
				DataManager.Instance.SetSenpaiLastVisitNum(this.m_senpaiIndex, this.m_newVisitNum);
			}
			this.m_totalHeartPoints++;
			this._SwitchFace(1, true, true);
			this.m_activeHeartToTap.localScale = this.m_baseHeartScale;
			UtilityLib.SafeSetActive(this.m_activeHeartToTap, false);
			this.m_activeHeartButton.IsEnabled = false;
			UtilityLib.SafeSetActive(this.m_activeHeartRay, false);
			this.m_blushCountdown = 2f;
		}
	}

	/// <summary>
	/// The popup's buy button is wired back to this same method, so a first press opens the popup
	/// and moves the state on, and the second press lands in the next case. Presses are ignored
	/// while the info frame is open.
	/// </summary>
	private void _OnPressBuy()
	{
		if (this.m_senpaiIIFrame.gameObject.activeSelf)
		{
			return;
		}
		switch (this.m_state)
		{
		case InteractionsScene.State.TUTORIAL_START:
			break;
		case InteractionsScene.State.TUTORIAL_TAPPING:
			break;
		case InteractionsScene.State.TUTORIAL_EXPLODE:
			break;
		case InteractionsScene.State.TUTORIAL_BLUSH:
			break;
		case InteractionsScene.State.TUTORIAL_REVISIT:
			break;
		case InteractionsScene.State.TUTORIAL_HEARTS:
			break;
		case InteractionsScene.State.TUTORIAL_HEARTBAR:
			break;
		// The tutorial cake is offered at a price shown as 0. The gem and coin counters are
		// clamped to the allowed range, and the head glow is placed 150 units above the head as
		// the drop target.
		case InteractionsScene.State.TUTORIAL_CAFESPECIAL:
			UtilityLib.SafeSetActive(this.m_cafeSpecialText, false);
			UtilityLib.SafeSetActive(this.m_cover, false);
			UtilityLib.SafeSetActive(this.m_buyButton, false);
			UtilityLib.SafeSetActive(this.m_buyPopup, true);
			this.m_buyPopupButton = this.m_buyPopup.FindChild("buy button");
			if (this.m_uiBuyPopup == null)
			{
				this.m_uiBuyPopup = UILib.AddDefaultButton(this.m_buyPopupButton, new UIButton.ButtonDelegate(this._OnPressBuy));
				this.m_uiBuyPopup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
				Transform textTrans = this.m_buyPopupButton.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
				this.m_uiBuyPopup.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(35.2f, 5.02002f, 0f);
					textMesh.enabled = true;
				};
				this.m_uiBuyPopup.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(35.2f, -3.48f, 0f);
					textMesh.enabled = false;
				};
			}
			this.m_buyPopupButton.FindChild("text").GetComponent<TextMesh>().text = "0";
			this.m_buyPopupButton.FindChild("text/text").GetComponent<TextMesh>().text = "0";
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, true);
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, true);
			TextMesh gemTextMesh = this.m_rootObj.transform.FindChild("LOWER_LEFT/gem/text").GetComponent<TextMesh>();
			int gemCount = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
			gemTextMesh.text = gemCount.ToString();
			TextMesh coinTextMesh = this.m_rootObj.transform.FindChild("LOWER_LEFT/coin/text").GetComponent<TextMesh>();
			int coinCount = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
			coinTextMesh.text = coinCount.ToString();
			this.m_state = InteractionsScene.State.TUTORIAL_CAFEBUY;
			if (this.m_cakeButton != null)
			{
				this.m_cakeButton.transform.position = this.m_cakeButtonInitPos;
			}
			if (this.m_cakeToDrag != null)
			{
				this.m_cakeToDrag.transform.position = this.m_cakeButtonInitPos;
			}
			UtilityLib.SafeSetActive(this.m_heartHeader, false);
			Vector3 tutorialGlowPos = this.m_senpaiTransform.transform.FindChild("torso/head").position;
			tutorialGlowPos.y += 150f;
			this.m_headGlow.transform.position = tutorialGlowPos;
			UtilityLib.SafeSetActive(this.m_headGlow, true);
			break;
		// The second tutorial press closes the popup and shows the cake. No gems are checked or
		// spent on this path.
		case InteractionsScene.State.TUTORIAL_CAFEBUY:
			UtilityLib.SafeSetActive(this.m_buyPopup, false);
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, false);
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, false);
			UtilityLib.SafeSetActive(this.m_cakeRoot, true);
			break;
		case InteractionsScene.State.TUTORIAL_EATINGDONE:
			break;
		case InteractionsScene.State.TUTORIAL_FINISH:
			break;
		// The minigame opens the popup at 80 gems and hides the tap heart. With fewer than 80
		// gems, the buy button is shown pressed and disabled with a message in place of the price
		// group.
		case InteractionsScene.State.MINIGAME_TAPPING:
			UtilityLib.SafeSetActive(this.m_cafeSpecialText, false);
			UtilityLib.SafeSetActive(this.m_cover, false);
			UtilityLib.SafeSetActive(this.m_buyButton, false);
			UtilityLib.SafeSetActive(this.m_buyPopup, true);
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, true);
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, true);
			UtilityLib.SafeSetActive(this.m_activeHeartToTap, false);
			if (this.m_activeHeartButton != null)
			{
				this.m_activeHeartButton.IsEnabled = false;
			}
			UtilityLib.SafeSetActive(this.m_activeHeartRay, false);
			this.m_buyPopupButton = this.m_buyPopup.FindChild("buy button");
			if (this.m_uiBuyPopup == null)
			{
				this.m_uiBuyPopup = UILib.AddDefaultButton(this.m_buyPopupButton, new UIButton.ButtonDelegate(this._OnPressBuy));
				this.m_uiBuyPopup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedButtonPress));
				Transform buyTextTrans = this.m_buyPopupButton.FindChild("text");
				MeshRenderer buyTextRenderer = buyTextTrans.GetComponent<MeshRenderer>();
				this.m_uiBuyPopup.HoverOffDeleg = delegate
				{
					buyTextTrans.localPosition = new Vector3(35.2f, 5.02002f, 0f);
					buyTextRenderer.enabled = true;
				};
				this.m_uiBuyPopup.HoverOverDeleg = delegate
				{
					buyTextTrans.localPosition = new Vector3(35.2f, -3.48f, 0f);
					buyTextRenderer.enabled = false;
				};
			}
			TextMesh labelText = this.m_buyPopup.FindChild("popup/label").GetComponent<TextMesh>();
			if ((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) < 80)
			{
				this.m_uiBuyPopup.SetPressedSprite();
				this.m_uiBuyPopup.IsEnabled = false;
				Transform buyTextTrans = this.m_buyPopupButton.FindChild("text");
				MeshRenderer buyTextRenderer = buyTextTrans.GetComponent<MeshRenderer>();
				buyTextTrans.localPosition = new Vector3(35.2f, -3.48f, 0f);
				buyTextRenderer.enabled = false;
				UtilityLib.SafeSetActive(this.m_buyTextGroup, false);
				Debug.Log("HERE");
				labelText.text = "You do not have enough\ngems to buy this.";
			}
			else
			{
				labelText.text = string.Empty;
				UtilityLib.SafeSetActive(this.m_buyTextGroup, true);
			}
			this.m_cancelPopupButton = this.m_buyPopup.FindChild("cancel button");
			if (this.m_uiClosePopup == null)
			{
				this.m_uiClosePopup = UILib.AddDefaultButton(this.m_cancelPopupButton, new UIButton.ButtonDelegate(this._OnPressCancel));
				this.m_uiClosePopup.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress));
				Transform textTrans = this.m_cancelPopupButton.FindChild("text");
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>();
				this.m_uiClosePopup.HoverOffDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0f, 5f, 0f);
					textMesh.enabled = true;
				};
				this.m_uiClosePopup.HoverOverDeleg = delegate
				{
					textTrans.localPosition = new Vector3(0f, -3.48f, 0f);
					textMesh.enabled = false;
				};
			}
			this.m_buyPopupButton.FindChild("text").GetComponent<TextMesh>().text = "80";
			this.m_buyPopupButton.FindChild("text/text").GetComponent<TextMesh>().text = "80";
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, true);
			UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, true);
			this.m_rootObj.transform.FindChild("LOWER_LEFT/gem/text").GetComponent<TextMesh>().text = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS).ToString();
			this.m_rootObj.transform.FindChild("LOWER_LEFT/coin/text").GetComponent<TextMesh>().text = Mathf.Clamp((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS).ToString();
			// The state moves to MINIGAME_CAKEDRAG while the popup is still open. A purchase press
			// therefore arrives in the next case, and Cancel returns through _OnPressCancel.
			this.m_state = InteractionsScene.State.MINIGAME_CAKEDRAG;
			if (this.m_cakeButton != null)
			{
				this.m_cakeButton.transform.position = this.m_cakeButtonInitPos;
			}
			if (this.m_cakeToDrag != null)
			{
				this.m_cakeToDrag.transform.position = this.m_cakeButtonInitPos;
			}
			UtilityLib.SafeSetActive(this.m_heartHeader, false);
			Vector3 glowPos = this.m_senpaiTransform.transform.FindChild("torso/head").position;
			glowPos.y += 150f;
			glowPos.x += 20f;
			this.m_headGlow.transform.position = glowPos;
			UtilityLib.SafeSetActive(this.m_headGlow, true);
			break;
		// Spends 80 gems, records the cafe interaction and saves to the device before showing the
		// cake. With fewer gems the press does nothing.
		case InteractionsScene.State.MINIGAME_CAKEDRAG:
			if ((int)(SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems) >= 80)
			{
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Buy);
				DataManager.Instance.SetSenpaiInteractionCafe(this.m_senpaiIndex, true);
				DataManager.Instance.DecreaseGems(80);
				DataManager.Instance.SaveToDevice();
				UtilityLib.SafeSetActive(this.m_buyPopup, false);
				UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, false);
				UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, false);
				UtilityLib.SafeSetActive(this.m_cakeRoot, true);
				UtilityLib.SafeSetActive(this.m_cakeAlpha, false);
			}
			break;
		}
	}

	/// <summary>
	/// Undoes the popup: it restores the buy button and header, shows the tap heart only if this
	/// visit can still fill a segment, hides the drop target and returns to MINIGAME_TAPPING.
	/// </summary>
	private void _OnPressCancel()
	{
		UtilityLib.SafeSetActive(this.m_buyButton, true);
		UtilityLib.SafeSetActive(this.m_buyPopup, false);
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/gem").gameObject, false);
		UtilityLib.SafeSetActive(this.m_rootObj.transform.FindChild("LOWER_LEFT/coin").gameObject, false);
		UtilityLib.SafeSetActive(this.m_activeHeartToTap, this.b_canPlayBecauseNewVisit);
		if (this.m_activeHeartButton != null)
		{
			this.m_activeHeartButton.IsEnabled = this.b_canPlayBecauseNewVisit;
		}
		UtilityLib.SafeSetActive(this.m_activeHeartRay, this.b_canPlayBecauseNewVisit);
		UtilityLib.SafeSetActive(this.m_heartHeader, true);
		UtilityLib.SafeSetActive(this.m_headGlow, false);
		this.m_state = InteractionsScene.State.MINIGAME_TAPPING;
	}

	private void _OnCakePress()
	{
	}

	/// <summary>
	/// Hovering over the cake starts the drag. _CakeDrag clears it again when the touch ends.
	/// </summary>
	private void _OnCakeOver()
	{
		this.b_isDragging = true;
	}

	private void _OnCakeOff()
	{
	}

	/// <summary>
	/// Fades to black, then hides this scene's root, flags the tutorial end and pushes SenpaiScene
	/// with the character index and the tutorial flag. When that child returns, _UnpauseScene
	/// closes this scene.
	/// </summary>
	private void _OnContinuePress(bool isTutorial = true)
	{
		if (SceneManager.Instance != null)
		{
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate
			{
				this.Root.SetActive(false);
				this.b_isTutorialEnd = true;
				SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(new object[]
				{
					this.m_senpaiIndex,
					isTutorial
				});
			});
		}
	}

	private void _OnTutorialFinish()
	{
		SceneManager.Instance.ExitCurrentScene();
		if (this.m_isFromGameScene)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
	}

	public override void OnDeviceBackButtonPress()
	{
		this._OnPressBack();
	}

	/// <summary>
	/// The device back button and the on-screen back button both end here. Back is ignored during
	/// the tutorial.
	/// </summary>
	private void _OnPressBack()
	{
		if (this.b_isTutorial)
		{
			return;
		}
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
		}
		SceneManager.Instance.ExitCurrentScene();
		if (this.m_isFromGameScene)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
	}

	/// <summary>
	/// Opened from the info button on the buy popup.
	/// </summary>
	private void _OnCakeInfoPress()
	{
		this._CreateInfoPanel("Cafe Special", "Buying a cake for Senpai will reward you 1 whole heart! Drag the cake to his mouth so senpai can have his cake!");
	}

	private void _OnPressInfoOK()
	{
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
		}
		UtilityLib.SafeSetActive(this.m_infoPopup, false);
	}
}
