/*
 * Runs the title screen. _InitializeScene publishes the singleton and passes any saved Twitter
 * credentials to TwitterManager. It then creates a GameManager, attaches the TitleRoot prefab
 * under the scene root and sets state to INITIALIZING. Each _UpdateScene frame then moves the
 * state on to PREGAME and then RUNNING, each step waiting until the root exists and the current
 * transition animation has finished. Tapping the lower text fades to black and then replaces this
 * scene with GameScene.
 */
using UnityEngine;
using PRIRORA;
using PRIRORA.Resource;
using PRIRORA.UI;
using PRIRORA.Ads;
using PRIRORA.Debugger;

/// <summary>
// Main scene for the Welcome sequence
/// </summary>
public class TitleScene : Scene 
{
	public enum SceneState
	{
		LOADING_RESOURCES = 0,
		INITIALIZING,
		PREGAME,
		RUNNING,
		ENDING,
		END,
		NONE
	}
	/// <summary>
	/// Singleton instance
	/// </summary>
	private static TitleScene m_instance = null;
	/// <summary>
	/// Null until _InitializeScene runs and again after _DisposeScene, so callers must check it
	/// before use.
	/// </summary>
	public static TitleScene Instance
	{
		get
		{
			return m_instance;
		}
	}
	
	/// <summary>
	/// State of the current scene
	/// </summary>
	public SceneState CurrentState
	{
		get
		{
			return m_currState;
		}
	}
	
	private bool m_hasInitialized = false;
	/// <summary>
	/// Starts at NONE, which has no case in _UpdateScene, so updates do nothing until
	/// initialization sets INITIALIZING.
	/// </summary>
	private SceneState m_currState = SceneState.NONE;
	private GameObject m_root = null;
	
	#region implemented abstract members of Scene
	
	public override void LoadResources ()
	{

	}
	#endregion	
	
	protected override void _DisposeScene ()
	{
		m_instance = null;
	}
	
	protected override bool _HasInitializeScene ()
	{
		return m_hasInitialized;
	}
	
	protected override void _InitializeScene(params object[] param)
	{
		m_instance = this;
		// initialize twitter
		if (TwitterManager.Instance != null)
		{
			string userID = DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString();
			string screenName = DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString();
			string token = DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString();
			string tokenSecret = DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString();
			
			TwitterManager.Instance.LoadTwitterUserInfo(userID, screenName, token, tokenSecret);
		}
		
		_InitializeManagers();
		
		_InitializeObjects();
		
		// From here the next updates wait on _HasUIInitialized and the transition animation before
		// reaching PREGAME.
		m_currState = SceneState.INITIALIZING;
		
		m_hasInitialized = true;
	}
	
	private void _InitializeManagers ()
	{
		UtilityLib.CreateManager<GameManager>(this);
	}
	
	protected override void _UpdateScene (float dt)
	{
		switch(m_currState)
		{
		case SceneState.LOADING_RESOURCES:
		{
			// Runs every frame while loading, so the UI stays inactive until ResourceLoader
			// reports it has finished.
			UIManager.IsActive = false;
			if(ResourceLoader.HasFinishedLoading)
			{
				_InitializeManagers();
				_InitializeObjects();
				m_currState = SceneState.INITIALIZING;
			}
		}
			break;
		case SceneState.INITIALIZING:
		{
			// Leaving this state starts a BLACK_FADE_OUT, and PREGAME runs the same check, so
			// RUNNING is reached only once HasFinishedAnimation is true again after that fade.
			if(_HasUIInitialized() && TransitionAnimationManager.HasFinishedAnimation)
			{
				m_currState = SceneState.PREGAME;
				TransitionAnimationManager.CloseLoadingScreen();
				UIManager.IsActive = true;
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
				
				m_hasInitialized = true;
			}
		}
			break;
		case SceneState.PREGAME:
		{
			if(_HasUIInitialized() && TransitionAnimationManager.HasFinishedAnimation)
			{
				m_currState = SceneState.RUNNING;
				TransitionAnimationManager.CloseLoadingScreen();
				UIManager.IsActive = true;
				TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
				
				m_hasInitialized = true;
			}
		}
			break;
		case SceneState.RUNNING:
		{
			
			// Escape is only polled in RUNNING, so the earlier states ignore it.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				_OnPausePress();
			}
		}
			break;
		case SceneState.ENDING:
			break;
		case SceneState.END:
		{
			// This case has no state change, so BLACK_FADE_IN is started again on every frame the
			// scene stays in END.
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN);
		}
			break;
		}
		
	}
	
	protected override void _UnpauseScene ()
	{
		
	}
	
	protected override void _PauseScene ()
	{
		
	}
	
	/// <summary>
	/// False until _InitializeObjects has got the TitleRoot prefab; if GetResource returns null,
	/// the scene stays in INITIALIZING.
	/// </summary>
	private bool _HasUIInitialized()
	{
		// Check if the Root has been initialized.
		if(m_root == null)
		{
			return false;
		}
		
		return true;
	}
	
	private void _InitializeObjects ()
	{
		// The object returned here is what _HasUIInitialized tests, so a failed lookup stops all
		// further setup and state progress.
		m_root = ResourceLoader.GetResource(PrefabID.TitleRoot);

		if(m_root == null)
			return;
		
		// Parenting to the scene Root comes before AutoPositionOnScreen, so the positioning works
		// on the attached transform.
		m_root.transform.parent = Root.transform;
		UILib.AutoPositionOnScreen(m_root.transform);
		// Child paths are relative to the title root; a missing child is skipped rather than
		// treated as an error.
		Transform title = m_root.transform.FindChild("UPPER_CENTER/text");
		
		if(title != null)
			AnimationLib.PingPongLerpLocalScaleGameObject(title.gameObject, Vector3.one * 1.1f, 0.7f);
		
		Transform pressAnyButton = m_root.transform.FindChild("LOWER_CENTER/text");

		if(pressAnyButton != null)
		{
			UILib.AddDefaultButton(pressAnyButton, _OnPlayPress);
		}
	}
	
	private void _OnPausePress()
	{
		if(m_currState != SceneState.RUNNING)
			return;
	}
	
	private void _OnPlayPress()
	{
		// The scene swap runs in the completion callback, so GameScene replaces this scene only
		// after the fade-in ends, and only if SceneManager exists.
		TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {
			if(SceneManager.Instance != null)
				SceneManager.Instance.ReplaceCurrentScene<GameScene>();
			});

	}
}
