/*
 * Builds the Master scene's contents and fills other scenes when they load, since no scene files
 * exist here. The constructor subscribes one sceneLoaded handler before loading Master. That
 * handler runs BuildMaster for Master and the registered filler for any other scene name. It then
 * steps one frame so the rig, pool, music, announcer and score text exist when the constructor
 * returns. Prefab and anything that calls it need that build done, because they use PrefabRoot and
 * Pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;
using Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Support
{
    /// <summary>
    /// What the Master scene holds, built as the scene would: the player rig (shields, missile
    /// launcher, desktop and VR cameras), the object pool and its prefabs, the music and announcer
    /// controllers and the score text. Other scenes are filled by <see cref="Fill"/> when they load.
    /// </summary>
    public class World
    {
        public GameObject Rig;
        public Player Player;
        public HealthTracker Shields;
        public PlayerMissileLauncher Launcher;
        public Camera Camera;
        public GameObject VrCamera;
        public ObjectPool Pool;
        public MusicController Music;
        public AnnouncerController Announcer;
        public ScoreText ScoreText;
        public GameObject PrefabRoot;
        /// <summary>
        /// Every template made so far is kept here, because the pool's prefabs field is replaced
        /// with the whole list each time.
        /// </summary>
        readonly List<GameObject> prefabs = new List<GameObject>();
        /// <summary>
        /// There is one filler per scene name, and a later Fill for the same name replaces the
        /// earlier one.
        /// </summary>
        readonly Dictionary<string, Action> fillers = new Dictionary<string, Action>();

        public World(int shields = 3)
        {
            // The handler matches on scene name, so "Scenes/Master" loaded below arrives as
            // "Master". Scenes with no filler and no match are ignored.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Master")
                {
                    BuildMaster(shields);
                }
                else if (fillers.TryGetValue(scene.name, out Action fill))
                {
                    fill();
                }
            };
            SceneManager.LoadSceneAsync("Scenes/Master");
            // One frame lets the load finish and BuildMaster run.
            EngineHost.Step();
        }

        /// <summary>Fills the named scene each time it loads (scene files don't exist here).</summary>
        public void Fill(string sceneName, Action fill) => fillers[sceneName] = fill;

        /// <summary>An inactive template that the pool hands out under its name.</summary>
        public GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.parent = PrefabRoot.transform;
            prefabs.Add(go);
            // The pool receives a new array with every template so far, e.g. the third Prefab call
            // hands it three objects.
            EngineHost.SetField(Pool, "prefabs", prefabs.ToArray());
            return go;
        }

        /// <summary>
        /// Each object is created inactive so its fields can be set before it wakes, then
        /// activated. Only the score object is left active throughout.
        /// </summary>
        void BuildMaster(int shields)
        {
            PrefabRoot = new GameObject("Prefabs");

            Rig = new GameObject("Player");
            Rig.SetActive(false);
            Shields = Rig.AddComponent<HealthTracker>();
            Shields.startingHitPoints = shields;
            Player = Rig.AddComponent<Player>();
            Launcher = Rig.AddComponent<PlayerMissileLauncher>();
            // The MainCamera tag is set so the desktop camera can be found as the main camera.
            var cameraObj = new GameObject("Desktop Camera") { tag = "MainCamera" };
            cameraObj.transform.parent = Rig.transform;
            Camera = cameraObj.AddComponent<Camera>();
            VrCamera = new GameObject("VR Camera");
            VrCamera.transform.parent = Rig.transform;
            EngineHost.SetField(Player, "desktopCameraObj", cameraObj);
            EngineHost.SetField(Player, "vrCameraObj", VrCamera);
            Rig.SetActive(true);

            var poolObj = new GameObject("ObjectPool");
            poolObj.SetActive(false);
            Pool = poolObj.AddComponent<ObjectPool>();
            // The pool wakes with an empty array. Prefab later replaces it as templates are added.
            EngineHost.SetField(Pool, "prefabs", new GameObject[0]);
            poolObj.SetActive(true);

            var musicObj = new GameObject("Music");
            musicObj.SetActive(false);
            var source = musicObj.AddComponent<AudioSource>();
            var animator = musicObj.AddComponent<Animator>();
            Music = musicObj.AddComponent<MusicController>();
            Music.audioSource = source;
            EngineHost.SetField(Music, "_animator", animator);
            // The track list holds the track names for levels 1 to 12, as SelectLevelTrack gives
            // them, then three named tracks. That makes 15 looping 60-second clips.
            var names = Enumerable.Range(1, 12).Select(Music.SelectLevelTrack)
                .Concat(new[] { "Game_Over_Music", "Wave_Victory_Stinger", "Main_Title_NoDrums" });
            Music.tracks = names.Select(n => new TrackData { clip = Clip(n, 60), shouldLoop = true }).ToList();
            musicObj.SetActive(true);

            var announcerObj = new GameObject("Announcer");
            announcerObj.SetActive(false);
            announcerObj.AddComponent<AudioSource>();
            Announcer = announcerObj.AddComponent<AnnouncerController>();
            // There is one 2-second clip per Announcement name, in enum order, each named after
            // its member. LastAnnouncement can therefore be compared with enum names.
            EngineHost.SetField(Announcer, "clips",
                Enum.GetNames(typeof(Announcement)).Select(n => Clip(n, 2)).ToArray());
            announcerObj.SetActive(true);

            var scoreObj = new GameObject("Score");
            scoreObj.AddComponent<DynamicText>();
            ScoreText = scoreObj.AddComponent<ScoreText>();
        }

        /// <summary>
        /// Mono at 1000 samples per second, so the sample count equals seconds × 1000 and the clip
        /// lasts that long. For example, 0.2 gives 200 samples. The int cast truncates.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) =>
            AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

        /// <summary>The clip the announcer last played.</summary>
        public string LastAnnouncement => Announcer.GetComponent<AudioSource>().clip?.name;

        /// <summary>
        /// The names of all loaded scenes, in SceneManager's index order.
        /// </summary>
        public static string[] LoadedScenes() =>
            Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();
    }
}
