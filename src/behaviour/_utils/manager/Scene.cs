using UnityEngine;
using PRIRORA.UI;
using PRIRORA.Animation;

/// <summary>
/// A screen that SceneManager stacks. Its objects live under Root, its buttons in its UIManager and its
/// animations in its AnimationManager; only the current scene is updated.
/// </summary>
public abstract class Scene : Manager
{
    private GameObject m_root = null;
    public GameObject Root
    {
        get { return m_root; }
    }

    private UIManager m_uiManager = null;
    public UIManager UIManager
    {
        get { return m_uiManager; }
    }

    private AnimationManager m_animationManager = null;
    public AnimationManager AnimationManager
    {
        get { return m_animationManager; }
    }

    public Scene()
    {
        m_root = new GameObject(GetType().Name);
        m_uiManager = new UIManager();
        m_animationManager = new AnimationManager();
        m_animationManager.Initialize();
    }

    public virtual void LoadResources() { }

    public virtual bool HasLoadedResources()
    {
        return ResourceLoader.HasFinishedLoading;
    }

    public virtual void OnDeviceBackButtonPress() { }

    #region Manager
    protected override void _Initialize(params object[] param)
    {
        _InitializeScene(param);
    }

    protected override bool _HasInitialized()
    {
        return _HasInitializeScene();
    }

    protected override void _Update(float dt)
    {
        _UpdateScene(dt);
        m_animationManager.Update(dt);
        if (m_root != null) //Not disposed by the update
            m_uiManager.Update(dt);
    }

    protected override void _Pause()
    {
        _PauseScene();
    }

    protected override void _Unpause()
    {
        _UnpauseScene();
    }

    protected override void _Dispose()
    {
        _DisposeScene();
        m_animationManager.Dispose();
        Object.Destroy(m_root);
        m_root = null;
    }
    #endregion

    /// <summary>The senpai screens' end of loading: done once their root is up, fading in if they came in through black.</summary>
    protected bool _HasLoadedRoot(GameObject rootObj)
    {
        if (rootObj == null)
        {
            return false;
        }

        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }

        return true;
    }

    /// <summary>Places a screen's root on the screen and stretches its "bg" over it.</summary>
    protected void _SetUpRoot(GameObject rootObj)
    {
        UILib.AutoPositionOnScreen(rootObj);
        UtilityLib.SetLossyScale(rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1.0f));
    }

    /// <summary>A default button on the root's child at path, showing the pressed SVG while held; nothing when there is no such child.</summary>
    protected void _AddButton(GameObject rootObj, string path, UIButton.ButtonDelegate deleg, SVGAssetID pressed)
    {
        Transform trans = rootObj.transform.FindChild(path);
        if (trans != null)
        {
            UIButton button = UILib.AddDefaultButton(trans, deleg);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(pressed));
        }
    }

    /// <summary>Leaves the screen through black, with the cancel sound.</summary>
    protected void _ExitThroughBlack()
    {
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () =>
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }
        });

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
        }
    }

    protected abstract void _InitializeScene(params object[] param);
    protected abstract bool _HasInitializeScene();
    protected virtual void _UpdateScene(float dt) { }
    protected virtual void _PauseScene() { }
    protected virtual void _UnpauseScene() { }
    protected virtual void _DisposeScene() { }
}
