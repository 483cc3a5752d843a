/*
 * Tests how input and scenes are handled. Taps reach only an active, enabled button while the
 * scene's UIManager is active. SceneManager pushes a child scene only after its resource pack has
 * loaded, can replace that child, and pops back to the parent. A transition calls its callback
 * once it ends. StartReturningPlayer, which DataTests also uses, gives a hub with no popup over
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>UIManager's taps, SceneManager's stack, the loading screen and transitions.</summary>
public class FrameworkTests
{
    /// <summary>A player past the tutorial: the hub opens with no popup over it.</summary>
    internal static string StartReturningPlayer()
    {
        string folder = Game.Start();
        // Saving the tutorial flag and starting again on the same folder skips the popup a first
        // start opens. The folder is returned so tests can restart on it.
        DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
        return Game.Start(folder);
    }

    private static void _AskToQuit()
    {
        // The device back key on the bare hub opens the quit popup, and the assert confirms it is
        // showing before any button is tapped.
        PlayerLoop.Back();
        Game.Frames(10);
        Assert.Equal("Exit game?", Game.Text("popup/title"));
    }

    [Fact]
    public void ATapReachesTheButtonUnderItAndNoOther()
    {
        StartReturningPlayer();

        _AskToQuit();
        Game.Tap("cancel button");
        Assert.IsType<GameScene>(Game.Current);
        // Cancel returns to the hub without asking the app to quit.
        Assert.False(Application.QuitRequested);

        _AskToQuit();
        Game.Tap("ok button");
        Assert.True(Application.QuitRequested);
        // Ok asks the app to quit, and the quit popup's GenericScene stays current.
        Assert.IsType<GenericScene>(Game.Current);
    }

    [Fact]
    public void ADisabledOrInactiveButtonOrAnInactiveViewGetsNothing()
    {
        string folder = StartReturningPlayer();
        Area sale = new Area();                  // a sale to collect shows the sales button
        sale.CharacterIndexInArea = 0;
        sale.ItemInArea = GameManager.Instance.GetCafe.ItemList[9];
        sale.CoinsInArea = 10;
        // Saves the sale as the visit log. The restart then loads it, so the hub shows the sales
        // button.
        DataManager.Instance.SaveAreaLog(new List<Area> { sale });
        Game.Start(folder);

        Game.Tap("menu button");                 // the open menu disables the sales button
        Assert.True(Game.Exists("menu popup"));
        // The tap lands on a disabled button and must be ignored, so the hub stays current.
        Game.Tap("sales button", 30);
        Assert.IsType<GameScene>(Game.Current);

        PlayerLoop.Back();                       // closes the menu
        Game.Frames(10);
        Assert.False(Game.Exists("menu popup"));
        GameObject sales = Game.Find("sales button");
        sales.SetActive(false);
        // Taps the object directly because Game.Find only returns active objects.
        PlayerLoop.Tap(sales);
        Game.Frames(30);
        Assert.IsType<GameScene>(Game.Current);

        sales.SetActive(true);
        // With the scene's UIManager off, even an active, enabled button is ignored.
        Game.Current.UIManager.IsActive = false;
        Game.Tap("sales button", 30);
        Assert.IsType<GameScene>(Game.Current);

        Game.Current.UIManager.IsActive = true;
        // With everything on, the same button opens SalesScene, which proves the earlier taps
        // failed only because of each blocked condition.
        Game.Tap("sales button", 30);
        Assert.IsType<SalesScene>(Game.Current);
    }

    /// <summary>This test's screen: its art is the Egg pack, which the hub has not loaded.</summary>
    private class EggPackScene : Scene
    {
        public bool WasPackLoadedAtInitialize;

        public override void LoadResources()
        {
            ResourceLoader.LoadResourcePack(ResourcePack.Egg);
        }

        protected override void _InitializeScene(params object[] param)
        {
            // Records whether the pack had finished loading when initialization ran, so the test
            // can check that SceneManager waited for it.
            WasPackLoadedAtInitialize = ResourceLoader.HasFinishedLoading;
        }

        protected override bool _HasInitializeScene()
        {
            return true;
        }
    }

    [Fact]
    public void SceneManagerStacksAChildAfterItsPackLoadsReplacesItAndExitsToTheParent()
    {
        StartReturningPlayer();
        Scene hub = Game.Current;
        int hubIndex = SceneManager.Instance.StackIndex;

        SceneManager.Instance.SetCurrentSceneChild<EggPackScene>();
        // The loading screen covers the wait for the Egg pack, and it must be gone once the child
        // is current.
        Assert.True(TransitionAnimationManager.IsLoadingScreenActive);
        Game.Frames(30);
        EggPackScene child = Assert.IsType<EggPackScene>(Game.Current);
        Assert.True(child.WasPackLoadedAtInitialize);
        Assert.False(TransitionAnimationManager.IsLoadingScreenActive);
        Assert.Same(hub, child.Parent);
        // The stack grows by exactly one for the pushed child.
        Assert.Equal(hubIndex + 1, SceneManager.Instance.StackIndex);

        SceneManager.Instance.ReplaceCurrentScene<EggPackScene>();
        Game.Frames(5);
        Assert.NotSame(child, Game.Current);
        Assert.Same(hub, Game.Current.Parent);
        // Replacing builds a new instance under the same parent. The old child's Root becomes
        // null, and the hub no longer lists it.
        Assert.Null(child.Root);
        Assert.DoesNotContain(child, hub.Children);

        SceneManager.Instance.ExitCurrentScene();
        Game.Frames(5);
        Assert.Same(hub, Game.Current);
        // Exiting pops back to the hub, brings the stack index back to its earlier value, and
        // leaves no object named EggPackScene.
        Assert.Equal(hubIndex, SceneManager.Instance.StackIndex);
        Assert.False(Game.Exists("EggPackScene"));
    }

    [Fact]
    public void ATransitionRunsToItsEnd()
    {
        Game.Start();
        bool ended = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BOX_IN, () => ended = true);
        Game.Frames(3);
        // Three frames are too few for the transition to finish, so the callback has not run yet.
        Assert.False(ended);
        Game.Frames(10);                         // TRANSITION_ANIM_DURATION is 0.25 s
        Assert.True(ended);
    }
}
