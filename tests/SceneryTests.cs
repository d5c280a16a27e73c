/*
 * Tests scenery and effect components against engine time. The objects covered are the shield
 * deco, tractor beam and sign that place themselves by the camera, and mountains built on the
 * horizon's floor line. The radar's ring sequence, line effects that scale, flicker, wiggle,
 * blink, pulse and fade, and audio helpers that pick clips and pitches are covered too. Make
 * builds an effect inactive with a LineRenderer, an AudioSource holding a clip and a LineGroup, so
 * fields can be set before it is activated. Toggle turns an object off and on to rerun its enable
 * logic.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Audio;
using Assets.Scripts.Effect;
using Assets.Scripts.Effects;
using Assets.Scripts.Enemies;
using Assets.Scripts.Rendering;
using Assets.Scripts.Scenery;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests;

/// <summary>Scenery, line effects and audio helpers.</summary>
public class SceneryTests : EngineTest
{
    readonly World world;

    public SceneryTests() { world = new World(); }

    static T Make<T>(string name, params (string, object)[] fields) where T : Component
    {
        var go = Inactive(name);
        go.AddComponent<LineRenderer>();
        go.AddComponent<AudioSource>().clip = Clip("s");
        go.AddComponent<LineGroup>();
        return Add<T>(go, fields);
    }

    static void Toggle(Component c)
    {
        c.gameObject.SetActive(false);
        c.gameObject.SetActive(true);
    }

    static float Scale(Component c) => c.transform.localScale.x;

    [Fact]
    public void MountainsFollowFloorLineAndDecoBeamAndSignsFollowCamera()
    {
        var game = new GameScene(world);
        Transform cam = world.Camera.transform;
        cam.position = new Vector3(5, 2, 7);
        Vector3 decoAtEnable = default;
        // Reads the deco's position as the Game scene loads, then moves the camera so the later
        // check shows the deco keeps following it.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            decoAtEnable = ShieldDeco.Instance.transform.position;
            cam.position = new Vector3(-3, 2, 9);
        };
        game.Load();
        // The deco takes the camera's x and z with y set to 0: (5, 2, 7) gives (5, 0, 7), and
        // after the move it sits at (-3, 0, 9).
        Assert.Equal(new Vector3(5, 0, 7), decoAtEnable);
        Assert.Equal(new Vector3(-3, 0, 9), ShieldDeco.Instance.transform.position);
        // Hidden and shown again, as at a bonus round, it still listens to game starts once.
        Toggle(ShieldDeco.Instance);
        // Reflection reads GameManager's private static OnGameStart delegate. Exactly one entry
        // targets the deco, so re-enabling it did not subscribe it a second time.
        var starts = (System.Action)typeof(Assets.Scripts.Game.GameManager).GetField("OnGameStart", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Assert.Single(starts.GetInvocationList(), d => d.Target == ShieldDeco.Instance);

        var floor = game.Horizon.GetComponent<LineRenderer>();
        // The first pass uses the default floor. The second doubles the floor's x and z, after
        // which Generate must place mountains on the new points only.
        for (int pass = 0; pass < 2; pass++)
        {
            var floorPoints = new Vector3[floor.positionCount];
            floor.GetPositions(floorPoints);
            var mountains = game.Horizon.GetComponentsInChildren<LineRenderer>().Where(l => l != floor).ToArray();
            Assert.NotEmpty(mountains);
            foreach (var mountain in mountains)
            {
                Assert.Equal(Color.green, mountain.startColor);
                var points = new Vector3[mountain.positionCount];
                mountain.GetPositions(points);
                // Each mountain starts on a floor point, every point lies at or above a floor
                // point with the same x and z, and at least one point rises above -16.
                Assert.Contains(points[0], floorPoints);
                Assert.All(points, p => Assert.Contains(floorPoints, f => f.x == p.x && f.z == p.z && p.y >= f.y));
                Assert.True(points.Max(p => p.y) > -16);
            }
            // A wider floor line: the next set replaces the old one.
            floor.SetPositions(floorPoints.Select(p => new Vector3(p.x * 2, p.y, p.z * 2)).ToArray());
            game.Horizon.GetComponent<MountainGenerator>().Generate();
        }

        // The beam registers as Instance and turns itself off on its first step. Once shown, it
        // takes the camera's x and z but keeps its own height of 50.
        var beam = new GameObject("Beam").AddComponent<TractorBeam>();
        beam.transform.position = new Vector3(0, 50, 0);
        EngineHost.Step();
        Assert.True(beam == TractorBeam.Instance && !beam.gameObject.activeSelf);
        beam.gameObject.SetActive(true);
        EngineHost.Step();
        Assert.Equal(new Vector3(-3, 50, 9), beam.transform.position);

        // The sign keeps its 20-degree tilt, takes the camera's 90-degree yaw, and its 30-degree
        // roll goes to 0.
        cam.rotation = Quaternion.Euler(10, 90, 0);
        var sign = Inactive("Sign");
        sign.transform.rotation = Quaternion.Euler(20, 0, 30);
        sign.AddComponent<RotateToCameraWhenEnabled>();
        // When enabled, VersionText writes "VERSION " followed by the application version into the
        // label.
        EngineHost.ApplicationVersion = "2.5";
        var version = sign.AddComponent<DynamicText>();
        sign.AddComponent<VersionText>();
        sign.SetActive(true);
        Assert.Equal("VERSION 2.5", Field<string>(version, "text"));
        EngineHost.Step();
        Assert.True(Quaternion.Euler(20, 90, 0) == sign.transform.rotation);
        AssertClean();
    }

    [Fact]
    public void RadarRingsTurnOnOneByOneWithFlashAndSound()
    {
        var radar = Inactive("Radar");
        var rings = Enumerable.Range(0, 3).Select(i =>
        {
            var ring = new GameObject("Ring");
            ring.transform.parent = radar.transform;
            ring.AddComponent<LineGroup>().initialColor = Color.green;
            ring.AddComponent<Flasher>();
            var line = ring.AddComponent<LineRenderer>();
            line.enabled = false;
            return line;
        }).ToArray();
        var sounds = new[] { Clip("a"), Clip("b"), Clip("c") };
        var audio = radar.AddComponent<AudioSource>();
        Add<RadarActivation>(radar, ("rings", rings.Select(r => r.gameObject).ToArray()), ("activationSounds", sounds));
        radar.SetActive(true);

        for (int i = 0; i < 3; i++)
        {
            EngineHost.RunFor(i == 0 ? 0.25f : 0.2f);
            Assert.Equal(rings.Select((r, j) => j <= i), rings.Select(r => r.enabled));
            Assert.Equal(Color.white, rings[i].startColor);
            Assert.True(audio.clip == sounds[i] && audio.isPlaying);
            if (i > 0) Assert.Equal(Color.green, rings[i - 1].startColor);
        }
        radar.SetActive(false);
        Assert.DoesNotContain(rings, r => r.enabled);
        AssertClean();
    }

    [Fact]
    public void LineEffectsFlashScaleFlickerWiggleBlinkPulseAndFade()
    {
        var flash = Make<ExplosionFlash>("Flash", ("flashTime", 1f));
        flash.transform.position = new Vector3(0, 0, 10);
        flash.transform.localScale = new Vector3(4, 4, 4);
        var scaler = Make<Scaler>("Scaler", ("startScale", 0.5f), ("endScale", 2f), ("time", 1f));
        var flicker = Make<IntermittentLine>("Flicker", ("offMinTime", 0.15f), ("offMaxTime", 0.15f),
            ("onMinTime", 0.3f), ("onMaxTime", 0.3f)).GetComponent<LineRenderer>();
        var wiggle = Inactive("Wiggle").AddComponent<LineRenderer>();
        var start = new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0) };
        wiggle.positionCount = 3;
        wiggle.SetPositions(start);
        Add<LineAttachment>(wiggle.gameObject, ("attachmentPointIndex", 1));
        Add<PointWiggle>(wiggle.gameObject, ("maxWiggle", 1f), ("minWiggleTime", 0.1f), ("maxWiggleTime", 0.3f), ("wiggleZ", false));
        var blinker = Make<Blinker>("Blinker").GetComponent<LineGroup>();
        blinker.initialColor = Color.red;
        var pulse = Make<TractorBeamLine>("Pulse");
        var prefab = world.Prefab("Warning");
        prefab.AddComponent<LineGroup>().initialColor = new Color(1, 1, 0, 0.8f);
        Add<WarningText>(prefab, ("destinationScale", 3f), ("fadeTime", 1f), ("poolOnComplete", true));

        foreach (var c in new Component[] { flash, scaler, flicker, wiggle, blinker, pulse }) c.gameObject.SetActive(true);
        var warning = ObjectPool.GetObjectForType("Warning");
        Assert.True(flash.transform.forward == new Vector3(0, 0, -1));
        // The flicker starts in its off phase.
        Assert.False(flicker.enabled);
        var pulses = new List<float>();
        for (int frame = 1; frame <= 60; frame++)
        {
            EngineHost.Step();
            pulses.Add(Scale(pulse));
            if (frame == 25)
            {
                Assert.False(flicker.enabled); // on from 0.15 s to 0.45 s
                Assert.Equal(2f, Scale(flash), 3);
                Assert.Equal(1.25f, Scale(scaler), 3);
                Assert.Equal(0.5f, blinker.LineColor.a, 3);
                Assert.Equal(2f, Scale(warning.transform), 1);
                Assert.Equal(0.4f, warning.GetComponent<LineGroup>().LineColor.a, 1);
            }
        }
        // At 1.2 s the flicker is in an on phase running from 1.05 to 1.35 s. The flash is at
        // scale 0 and the scaler is held at 2.
        Assert.True(flicker.enabled);
        Assert.Equal(Vector3.zero, flash.transform.localScale);
        Assert.Equal(2f, Scale(scaler));
        Assert.True(new Color(1, 0, 0, 0.8f) == blinker.GetComponent<LineRenderer>().startColor);
        // The warning goes inactive after its 1 s fade, and the pool hands the same object back
        // with its scale reset close to 1.
        Assert.False(warning.activeSelf);
        Assert.Same(warning, ObjectPool.GetObjectForType("Warning"));
        Assert.InRange(Scale(warning.transform), 1f, 1.1f);
        // The pulse scale stays between 0.66 and 1 and changes on nearly every frame.
        Assert.All(pulses, s => Assert.InRange(s, 0.66f, 1f));
        Assert.True(pulses.Distinct().Count() > 40);
        // Attachment point 1 stays at its start. The ends move by at most 1.5 and stay at z 0
        // because wiggleZ is false.
        Assert.Equal(start[1], wiggle.GetPosition(1));
        foreach (int i in new[] { 0, 2 })
        {
            Vector3 p = wiggle.GetPosition(i);
            Assert.True(p != start[i] && (p - start[i]).magnitude <= 1.5f && p.z == 0);
        }
        // Re-enabling the flash puts it back at its starting scale of 4.
        Toggle(flash);
        Assert.Equal(4f, Scale(flash));
        AssertClean();
    }

    [Fact]
    public void AudioHelpersPickClipsAndPitchesAndPersistentPlayerPoolsItself()
    {
        var clips = new[] { Clip("a"), Clip("b"), Clip("c") };
        var random = Make<AudioRandomizer>("Random", ("clips", clips)).GetComponent<AudioSource>();
        var pitch = Make<PitchRandomizer>("Pitch", ("minPitch", 0.5f), ("maxPitch", 1.5f)).GetComponent<AudioSource>();
        var picked = new HashSet<AudioClip>();
        var pitches = new HashSet<float>();
        for (int i = 0; i < 20; i++)
        {
            Toggle(random);
            Toggle(pitch);
            Assert.True(random.isPlaying && pitch.isPlaying);
            picked.Add(random.clip);
            pitches.Add(pitch.pitch);
            Assert.InRange(pitch.pitch, 0.5f, 1.5f);
        }
        Assert.True(picked.SetEquals(clips) && pitches.Count > 10);

        var many = Make<WarpTargetAudioCycler>("Many", ("explosionSounds", clips));
        var one = Make<WarpTargetAudioCycler>("One", ("explosionSounds", new[] { Clip("p") }));
        var none = Make<WarpTargetAudioCycler>("None", ("explosionSounds", new AudioClip[0]));
        var heard = new List<string>();
        foreach (var cycler in new[] { many, many, one, many, many, none, many })
        {
            // The clip is cleared first so the read-back shows what this enable chose; the none
            // cycler leaves it null, shown as -.
            cycler.GetComponent<AudioSource>().clip = null;
            Toggle(cycler);
            heard.Add(cycler.GetComponent<AudioSource>().clip?.name ?? "-");
        }
        Assert.Equal(new[] { "a", "b", "p", "b", "c", "-", "a" }, heard);

        // The player started on the boss stays where the boss was when Play was called, even after
        // the boss is hidden and moved. It goes inactive once 0.5 s has passed.
        var prefab = world.Prefab("PersistentAudioPlayer");
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<PersistentAudioPlayer>();
        var boss = new GameObject("Boss");
        boss.transform.position = new Vector3(1, 2, 3);
        var player = ObjectPool.GetObjectForType("PersistentAudioPlayer");
        player.GetComponent<PersistentAudioPlayer>().Play(Clip("dying", 0.5f), boss);
        EngineHost.Step();
        boss.SetActive(false);
        boss.transform.position = new Vector3(7, 8, 9);
        EngineHost.Step();
        Assert.True(player.activeSelf && player.transform.position == new Vector3(1, 2, 3));
        EngineHost.RunFor(0.5f);
        Assert.False(player.activeSelf);
        AssertClean();
    }
}
