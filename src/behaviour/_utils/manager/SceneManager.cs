using UnityEngine;

/// <summary>
/// Manager for switching and stacking scenes.
/// </summary>
public class SceneManager : Manager
{
	private bool m_hasInitialized = false;
	private object[] m_parameters = null; //Used for creating a scene during initialization. Is set to null after use. 

    /// <summary>
    /// Current state of the scene manager. Mostly used for initializing scenes since initialization should
    /// happen after resource load and conditional for this is resource loader status.
    /// </summary>
    private State m_currState = State.Size;
    private enum State
    {
        LOADING,       //Scene is still loading
        INITIALIZING,  //Loaded. Calls initialize once
        RUNNING,       //Initialiezd. Update scene. 

        Size
    }

	private static SceneManager s_instance = null;
	public static SceneManager Instance 
	{
		get { return s_instance; }
	}

    [SerializeField] //Serialize so it can be seen
    private Scene m_currScene = null;
    public Scene CurrentScene
    {
        get { return m_currScene; }
    }

    private int m_stackIndex = 0;

    public int StackIndex
    {
        get { return m_stackIndex; }
    }
 
    protected override void _Initialize(params object[] param)
	{
        SetCurrentSceneChild<SplashScene>();

		s_instance = this;
		m_hasInitialized = true;
	}

	protected override bool _HasInitialized()
	{
		return m_hasInitialized;
	}

    protected override void _Update(float dt)
    {
        switch(m_currState)
        {
            case State.LOADING:
                if(m_currScene.HasLoadedResources())
                {
                    m_currScene.Initialize(m_parameters);
                    m_parameters = null;
                    m_currState = State.INITIALIZING;
                }
                break;

            case State.INITIALIZING:
                if(m_currScene.HasInitialized())
                {
                    if(TransitionAnimationManager.HasFinishedAnimation || CurrentScene is SplashScene)
                    {
                        m_currState = State.RUNNING;
                    }
                }
                break;

            case State.RUNNING:
                _UpdateCurrentScene(dt);
                break;
        }
    }

    private void _UpdateCurrentScene(float dt)
    {
        if(m_currScene == null)
        {
            return;
        }

        m_currScene.Update(dt);

        //https://developer.android.com/guide/topics/ui/dialogs.html#CloseDialog
        //Back button press (Only applicable to Android) // Not! Also applicable to Wp
        if (Input.GetKeyDown(KeyCode.Escape) && !TransitionAnimationManager.IsLoadingScreenActive)
        { 
            m_currScene.OnDeviceBackButtonPress();
        }
    }


    /// <summary>
    /// Replaces the current scene.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="param"></param>
    public void ReplaceCurrentScene<T>(params object[] param)
        where T : Scene, new()
    {
        T newScene = new T();

        if(m_currScene != (Scene)newScene)
        {
            if (m_currScene != null)
            {
                //Set new scene's parent to current. Check if new scene's parents child has current scene. If yes, remove.
                newScene.SetParent(m_currScene.Parent);
                if (m_currScene.Parent != null && m_currScene.Parent.Children != null && m_currScene.Parent.Children.Contains(m_currScene))
                {
                    m_currScene.Parent.Children.Remove(m_currScene);
                }

                m_currScene.Dispose();
            }

            m_currScene = newScene;
            m_currScene.LoadResources();

            if (ResourceLoader.HasFinishedLoading) //Note that if done loading early, m_parameters is just null.
            {
                m_currScene.Initialize(param);
                m_currState = State.INITIALIZING;
            }
            else
            {
                m_currState = State.LOADING;

                TransitionAnimationManager.CreateLoadingScreen(null, true, "Loading");
                m_parameters = param;
            }
        }
    }

    /// <summary>
    /// Sets current scene as child scene.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="param"></param>
    public void SetCurrentSceneChild<T>(params object[] param)
        where T : Scene, new()
    {
        T newScene = new T();

        if(m_currScene != (Scene)newScene)
        {
            if (m_currScene != null)
            {
                m_currScene.Pause();
            }

            newScene.SetParent(m_currScene);
            m_currScene = newScene;
            m_currScene.LoadResources();

            if (ResourceLoader.HasFinishedLoading) //Can transition as soon as possible. Otherwise create loading if user tries to proceed. 
            {
                m_currScene.Initialize(param);
                m_currState = State.INITIALIZING;
            }
            else
            {
                m_currState = State.LOADING;

                TransitionAnimationManager.CreateLoadingScreen(null, true, "Loading");

                //Load resources
                m_parameters = param;
            }

            m_stackIndex++;
        }
    }

    /// <summary>
    /// Returns last scene.
    /// </summary>
    public void ExitCurrentScene()
    {
        if (m_currScene == null || m_stackIndex == 0)
        {
            return;
        }

        Scene parentScene = (Scene)m_currScene.Parent;
        if(parentScene == null)
        {
            return;
        }

        m_currScene.Dispose();
        parentScene.RemoveChild(m_currScene);

        m_currScene = parentScene;
        m_currScene.Unpause();

        m_stackIndex--;
    }

    /// <summary>
    /// Gets back to scene at given index. 
    /// </summary>
    /// <param name="sceneIndex"></param>
    public void ExitToScene(int sceneIndex)
    {
        if(sceneIndex >= m_stackIndex)
        {
            return;
        }

        if(sceneIndex < 0)
        {
            return;
        }

        int exitCount = m_stackIndex - sceneIndex;
        for(int i = 0; i < exitCount; i++)
        {
            ExitCurrentScene();
        }

        if(m_stackIndex != sceneIndex)
        {
            Debug.LogError("scene parent variable reference inconsistency error");
        }

        m_currScene.Unpause();
    }


    protected override void _Dispose()
	{
        //Free all
        Manager temp = m_currScene;
        while(temp != null)
        {
            Manager parent = temp.Parent;
            temp.Dispose();

            temp = parent;
        }

		s_instance = null;
	}
}
