using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using Assets.Scripts.Utility;
using Sound;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>J2 title screen and J3 main menu pages, as the Title Screen scene holds them.</summary>
    public class TitleAndMenuTests : EngineTest
    {
        readonly World world;
        readonly GameObject model, title, menu, levels, options, howTo, credits;
        readonly GameObject[] pages;
        readonly LineRenderer beam;
        readonly Selectable newGame, optionsItem, howToItem, creditsItem, exit, closeOptions;

        public TitleAndMenuTests()
        {
            world = new World();
            model = Inactive("Controller Model");
            var controllers = Inactive("Controllers");
            Add<ControllerModelToggler>(controllers, ("controllerModels", new[] { model }));
            beam = controllers.AddComponent<LineRenderer>();
            beam.enabled = false;
            Add<ControllerTargetBeam>(controllers, ("beamLines", new[] { beam }));
            controllers.SetActive(true);

            menu = Inactive("Main Menu");
            menu.AddComponent<AudioSource>();
            Add<MenuDestroyer>(menu);
            newGame = Item("New Game", 0, menu);
            optionsItem = Item("Options", 1, menu);
            howToItem = Item("How To Play", 2, menu);
            creditsItem = Item("Credits", 3, menu);
            exit = Item("Exit", 4, menu);
            levels = Inactive("Level Selection");
            options = Inactive("Options Menu");
            options.AddComponent<AudioSource>();
            Add<MenuDestroyer>(options);
            closeOptions = Item("Cancel", 5, options);
            Add<OptionsMenu>(options, ("cancelOption", closeOptions), ("applyOption", Item("Apply", 6, options)),
                ("resetScoresOption", Item("Reset", 7, options)), ("resetScoresConfirmation", Inactive("Reset")),
                ("mainMenu", menu));
            howTo = Scrolltext("How To Play Page");
            credits = Scrolltext("Credits Page");
            Add<MainMenu>(menu, ("newGameOption", newGame), ("optionsOption", optionsItem),
                ("howToPlayOption", howToItem), ("creditsOption", creditsItem), ("exitOption", exit),
                ("optionsMenu", options), ("instructionsObject", howTo), ("creditsObject", credits),
                ("levelSelectionObject", levels));

            title = Inactive("Title");
            pages = new[] { Page("Title Page", 2), Page("High Score Page", 1), Page("Crawl", 1) };
            title.AddComponent<AudioSource>();
            Add<MenuDestroyer>(title, ("explosionSounds", new[] { Clip("Boom") }));
            Add<TitleScreenEvents>(title, ("title", pages[0]), ("highScore", pages[1]),
                ("crawl", pages[2]), ("menuObj", menu));
        }

        GameObject Page(string name, int pieces)
        {
            var page = Inactive(name, title);
            for (int i = 0; i < pieces; i++)
            {
                var piece = new GameObject(name + i);
                piece.transform.parent = page.transform;
                piece.AddComponent<LineRenderer>();
                piece.AddComponent<Gibber>();
            }
            return page;
        }

        Selectable Item(string name, int row, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = new Vector3(row * 5, 0, 10);
            go.AddComponent<BoxCollider>();
            go.AddComponent<LineRenderer>();
            go.AddComponent<Gibber>();
            go.AddComponent<LaserTarget>();
            return go.AddComponent<Selectable>();
        }

        GameObject Scrolltext(string name)
        {
            var page = Inactive(name);
            Add<ScrolltextController>(page, ("menuObject", menu), ("timeToReturn", 5f));
            return page;
        }

        /// <summary>The player points the laser at x (an item's, or empty space) and fires.</summary>
        void FireAt(float x)
        {
            world.Camera.transform.position = new Vector3(x, 0, 0);
            EngineHost.PressButton("Fire1");
            EngineHost.Step();
        }

        void Choose(Selectable item) => FireAt(item.transform.position.x);

        void FireAtNothing() => FireAt(-100);

        static int Gibs() => SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name.EndsWith("(Gib)"));

        void ToMenu()
        {
            title.SetActive(true);
            EngineHost.Step();
            FireAtNothing();
            EngineHost.RunFor(1.6f);
        }

        [Fact]
        public void TitleCyclesPagesPlaysTitleAndFireBlowsItUpIntoTheMenu()
        {
            title.SetActive(true);
            Assert.True(model.activeSelf);
            Assert.False(beam.enabled);
            EngineHost.Step();
            Assert.True(beam.enabled);
            Assert.Equal("Main_Title_NoDrums", world.Music.audioSource.clip.name);
            Assert.True(world.Music.audioSource.isPlaying);
            // The title line is the announcer's last.
            Assert.Equal(Enum.GetNames(typeof(Announcement)).Last(), world.LastAnnouncement);

            Assert.Equal(new[] { true, false, false }, pages.Select(p => p.activeSelf));
            EngineHost.RunFor(10);
            Assert.Equal(new[] { false, true, false }, pages.Select(p => p.activeSelf));
            EngineHost.RunFor(10);
            Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
            EngineHost.RunFor(52);
            Assert.True(pages[2].activeSelf);
            EngineHost.RunFor(1);
            Assert.Equal(new[] { true, false, false }, pages.Select(p => p.activeSelf));

            Assert.False(world.Player.CanFire || world.Player.HighlightCast);
            FireAtNothing();
            Assert.False(model.activeSelf);
            Assert.False(beam.enabled);
            // Only the visible page's two pieces burst; all pieces hide.
            Assert.Equal(2, Gibs());
            Assert.All(title.GetComponentsInChildren<Gibber>(true), g => Assert.False(g.gameObject.activeSelf));
            Assert.True(title.GetComponent<AudioSource>().isPlaying);
            EngineHost.RunFor(0.26f);
            Assert.True(menu.activeSelf);
            Assert.True(world.Player.CanFire && world.Player.HighlightCast);
            Assert.True(title.activeSelf);
            EngineHost.RunFor(1.3f);
            Assert.False(title.activeSelf);
            Assert.All(title.GetComponentsInChildren<Gibber>(true), g => Assert.True(g.gameObject.activeSelf));
            AssertClean();
        }

        [Fact]
        public void HighScoreFirstStartsOnHighScoreOnceAndCrawlStaysLast()
        {
            TitleScreenEvents.HighScoreFirst = true;
            title.SetActive(true);
            EngineHost.Step();
            Assert.False(TitleScreenEvents.HighScoreFirst);
            Assert.Equal(new[] { false, true, false }, pages.Select(p => p.activeSelf));
            EngineHost.RunFor(10);
            Assert.Equal(new[] { true, false, false }, pages.Select(p => p.activeSelf));
            EngineHost.RunFor(10);
            Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
            AssertClean();
        }

        [Fact]
        public void EachOptionBlowsUpTheMenuAndShowsItsPageAndExitQuits()
        {
            ToMenu();
            Assert.True(menu.activeSelf);
            foreach (var (item, page) in new[] { (howToItem, howTo), (creditsItem, credits), (optionsItem, options), (newGame, levels) })
            {
                Choose(item);
                Assert.False(item.gameObject.activeSelf);
                EngineHost.RunFor(0.52f);
                Assert.True(page.activeSelf);
                Assert.True(menu.activeSelf);
                EngineHost.RunFor(1f);
                Assert.False(menu.activeSelf);
                Assert.True(item.gameObject.activeSelf);
                if (page == howTo)
                {
                    EngineHost.RunFor(4.9f);
                }
                else if (page == credits)
                {
                    FireAtNothing();
                }
                else if (page == options)
                {
                    Choose(closeOptions);
                    EngineHost.RunFor(1.6f);
                }
                else
                {
                    // Level selection leaves for the game (J4); here the menu comes back by hand.
                    page.SetActive(false);
                    menu.SetActive(true);
                }
                Assert.False(page.activeSelf);
                Assert.True(menu.activeSelf);
            }
            Assert.False(EngineHost.QuitRequested);
            Choose(exit);
            Assert.False(world.Player.HighlightCast);
            EngineHost.RunFor(0.7f);
            Assert.False(EngineHost.QuitRequested);
            EngineHost.RunFor(0.1f);
            Assert.True(EngineHost.QuitRequested);
            AssertClean();
        }

        [Fact]
        public void PageLeftMidBlowUpCancelsItAndTheMenuStaysWhole()
        {
            ToMenu();
            Choose(creditsItem);
            EngineHost.RunFor(0.6f);
            Assert.True(credits.activeSelf);
            FireAtNothing();
            Assert.False(credits.activeSelf);
            Assert.True(creditsItem.gameObject.activeSelf);
            EngineHost.RunFor(2);
            Assert.True(menu.activeSelf);
            Assert.True(creditsItem.gameObject.activeSelf);
            AssertClean();
        }

        [Fact]
        public void OptionsChosenWhileOptionsStillBlowUpRestoresThem()
        {
            ToMenu();
            Choose(optionsItem);
            EngineHost.RunFor(1.6f);
            Choose(closeOptions);
            EngineHost.RunFor(0.52f);
            Assert.True(menu.activeSelf);
            Choose(optionsItem);
            EngineHost.RunFor(0.52f);
            Assert.True(options.activeSelf);
            Assert.True(closeOptions.gameObject.activeSelf);
            EngineHost.RunFor(2);
            Assert.True(options.activeSelf);
            Assert.False(menu.activeSelf);
            AssertClean();
        }
    }
}
