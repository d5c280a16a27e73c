/*
 * Tests pausing in the Game scene. Escape freezes time, disables the play objects' renderer and
 * canvas, stops their sound, and shows the pause menu. The menu's quit option leads to a
 * confirmation, where yes returns to the title and no goes back. The constructor hooks sceneLoaded
 * so each Game load builds a Pauser root and the two inactive menus, wired to the game scene's
 * interstitial and game-over sign. Tests must call game.Load before pressing Escape. Headset focus
 * loss and mouse look are tested here as well.
 */
using Assets.Scripts;
using Assets.Scripts.Enemies;
using Assets.Scripts.Game;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using OculusSampleFramework;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

namespace Tests;

/// <summary>Pause (Pauser, PauseMenu, QuitConfirmMenu, PauseOnInputLoss) and mouse look.</summary>
public class PauseTests : EngineTest
{
    readonly World world;
    readonly GameScene game;
    /// <summary>
    /// These are only set by the sceneLoaded handler, so they stay null until game.Load runs.
    /// </summary>
    GameObject menu, confirm;
    Selectable resume, quit, yes, no;
    Renderer shape;
    Canvas canvas;
    AudioSource hum;

    public PauseTests()
    {
        world = new World();
        game = new GameScene(world);
        // The Game scene also holds the Pauser and the two menus.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Other scenes, such as Master and Title Screen, fire the same event and are skipped.
            if (scene.name != "Game") return;
            var root = Inactive("Pauser");
            var play = Inactive("Play", root);
            shape = play.AddComponent<MeshRenderer>();
            canvas = play.AddComponent<Canvas>();
            hum = play.AddComponent<AudioSource>();
            hum.clip = Clip("hum");
            hum.loop = true;
            play.SetActive(true);
            menu = Inactive("Pause Menu");
            confirm = Inactive("Quit Confirm");
            (resume, quit) = (Option("Resume", menu), Option("Quit", menu));
            (yes, no) = (Option("Yes", confirm), Option("No", confirm));
            var pauser = Add<Pauser>(root, ("pausedNotice", menu), ("quitConfirm", confirm),
                ("levelInterstitial", game.Interstitial), ("gameOverSign", game.GameOver));
            Add<PauseMenu>(menu, ("pauser", pauser), ("resumeGameOption", resume),
                ("quitGameOption", quit), ("quitConfirm", confirm));
            Add<QuitConfirmMenu>(confirm, ("yesOption", yes), ("noOption", no), ("pauseMenu", menu));
            // The root is activated last so the Pauser and the menus start with every field
            // already set.
            root.SetActive(true);
        };
    }

    static Selectable Option(string name, GameObject menu)
    {
        var go = new GameObject(name);
        go.transform.parent = menu.transform;
        return go.AddComponent<Selectable>();
    }

    /// <summary>
    /// The key press only takes effect after the single Step that follows it.
    /// </summary>
    static void Escape()
    {
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
    }

    [Fact]
    public void EscapePausesAndConfirmedQuitReturnsToTitle()
    {
        game.Load();
        // The player is levitating at 20 so the test can check both the menu's height and the
        // landing after quitting.
        world.Player.StartLevitating(20);
        EngineHost.RunFor(0.5f);

        Escape();
        Assert.Equal(0f, Time.timeScale);
        Assert.False(shape.enabled || canvas.enabled || hum.isPlaying);
        Assert.True(menu.activeSelf && world.Player.HighlightCast);
        // The menu sits 65 units above the camera, checked to three decimal places.
        Assert.Equal(world.Camera.transform.position.y + 65, menu.transform.position.y, 3);

        quit.Select();
        Assert.True(confirm.activeSelf && !menu.activeSelf);
        no.Select();
        Assert.True(menu.activeSelf && !confirm.activeSelf);
        quit.Select();
        yes.Select();
        // Yes puts time back to 1 at once and makes Master the active scene. One second later the
        // player has landed and Title Screen has replaced Game.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Master", SceneManager.GetActiveScene().name);
        EngineHost.RunFor(1);
        Assert.True(world.Player.IsLanded());
        Assert.Equal(new[] { "Master", "Title Screen" }, World.LoadedScenes());
        AssertClean();
    }

    [Fact]
    public void ResumeRestoresAllAndNothingPausesDuringInterstitialOrGameOver()
    {
        game.Load();
        Escape();
        quit.Select();
        // Escape while the quit confirmation is open resumes the game just as fully as Resume
        // does.
        Escape();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(shape.enabled && canvas.enabled && hum.isPlaying);
        Assert.False(menu.activeSelf || confirm.activeSelf || world.Player.HighlightCast);

        // The menu was shown and hidden before: one resume still unpauses. While paused the
        // laser damages nothing and Fire2 launches nothing.
        Escape();
        var lander = GameManager.Instance.GetComponentInChildren<Lander>();
        int launches = 0;
        // This counts missile count updates, so zero means Fire2 launched nothing while paused.
        PlayerMissileLauncher.OnMissileCountUpdate += n => launches++;
        world.Camera.transform.LookAt(lander.transform.position);
        EngineHost.PressButton("Fire1");
        EngineHost.PressButton("Fire2");
        EngineHost.Step();
        Assert.True(lander.gameObject.activeSelf && launches == 0);
        resume.Select();
        Assert.Equal(1f, Time.timeScale);

        // While the interstitial is up, and again after a loss, Escape leaves time at 1 and the
        // menu hidden.
        game.Interstitial.SetActive(true);
        Escape();
        Assert.Equal(1f, Time.timeScale);
        game.Interstitial.SetActive(false);
        GameManager.Instance.Lose(GameOverReason.NoMoreCrates);
        Escape();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(menu.activeSelf);
        AssertClean();
    }

    [Fact]
    public void HeadsetFocusLossFreezesTimeUntilRegained()
    {
        // The Step lets the component start before the focus events are raised.
        new GameObject("Input Loss").AddComponent<PauseOnInputLoss>();
        EngineHost.Step();
        EngineHost.RaiseInputFocusLost();
        Assert.Equal(0f, Time.timeScale);
        EngineHost.RaiseInputFocusAcquired();
        Assert.Equal(1f, Time.timeScale);
        // A game paused before the loss stays paused when focus returns.
        Time.timeScale = 0;
        EngineHost.RaiseInputFocusLost();
        EngineHost.RaiseInputFocusAcquired();
        Assert.Equal(0f, Time.timeScale);
        AssertClean();
    }

    /// <summary>
    /// The rig turns 2 degrees per axis unit here: Mouse X 5 gives a yaw of 10, and Mouse Y 3 gives
    /// a pitch of -6, which reads as 354. The target must sit 2 units along the camera's forward.
    /// </summary>
    [Fact]
    public void MouseTurnsBodyYawAndCameraPitchWithTargetAhead()
    {
        var target = new GameObject("Target");
        var look = new MouseLook();
        world.Rig.SetActive(false);
        Add<FirstPersonController>(world.Rig, ("m_MouseLook", look), ("m_Camera", world.Camera), ("target", target));
        world.Rig.SetActive(true);
        EngineHost.SetAxis("Mouse X", 5);
        EngineHost.SetAxis("Mouse Y", 3);
        EngineHost.Step();

        Transform cam = world.Camera.transform;
        Assert.Equal(10f, world.Rig.transform.eulerAngles.y, 3);
        Assert.Equal(354f, cam.localEulerAngles.x, 3);
        Assert.True(cam.position + cam.forward * 2 == target.transform.position);
        AssertClean();
    }
}
