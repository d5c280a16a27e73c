/*
 * Tests the title screen and the main menu. The constructor builds them as the Title Screen scene
 * would: inactive objects whose components get their fields set by name. Nothing wakes until a
 * test activates the title. The player picks by moving the desktop camera along x and pressing
 * Fire1. Items sit at x = row × 5 and z = 10, so aiming at an item's x selects it and x = -100
 * hits nothing. Tests advance time with RunFor and check which pages, menus and pieces are active
 * at set moments.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using Assets.Scripts.Utility;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Title screen and main menu pages, as the Title Screen scene holds them.</summary>
    public class TitleAndMenuTests : EngineTest
    {
        readonly World world;
        readonly GameObject model, title, menu, levels, options, howTo, credits;
        readonly GameObject[] pages;
        readonly LineRenderer beam;
        readonly Selectable newGame, optionsItem, howToItem, creditsItem, exit, closeOptions;

        public TitleAndMenuTests()
        {
            // The World is built first so the player rig, camera, music and announcer exist before
            // the title is wired.
            world = new World();
            model = Inactive("Controller Model");
            var controllers = Inactive("Controllers");
            Add<ControllerModelToggler>(controllers, ("controllerModels", new[] { model }));
            beam = controllers.AddComponent<LineRenderer>();
            // The beam starts disabled and the controller model starts inactive. The title test
            // expects both to turn on while the title shows.
            beam.enabled = false;
            Add<ControllerTargetBeam>(controllers, ("beamLines", new[] { beam }));
            controllers.SetActive(true);

            menu = Menu("Main Menu");
            // The main menu rows 0 to 4 place its items at x 0, 5, 10, 15 and 20.
            newGame = Item("New Game", 0, menu);
            optionsItem = Item("Options", 1, menu);
            howToItem = Item("How To Play", 2, menu);
            creditsItem = Item("Credits", 3, menu);
            exit = Item("Exit", 4, menu);
            // Level selection is a bare inactive object. The new-game test only checks that it
            // becomes active.
            levels = Inactive("Level Selection");
            options = Menu("Options Menu");
            // The options items use rows 5 to 7, at x 25, 30 and 35, so they never share an x with
            // a main menu item.
            closeOptions = Item("Cancel", 5, options);
            Add<OptionsMenu>(options, ("cancelOption", closeOptions), ("applyOption", Item("Apply", 6, options)),
                ("resetScoresOption", Item("Reset", 7, options)), ("mainMenu", menu));
            howTo = Scrolltext("How To Play Page");
            credits = Scrolltext("Credits Page");
            Add<MainMenu>(menu, ("newGameOption", newGame), ("optionsOption", optionsItem),
                ("howToPlayOption", howToItem), ("creditsOption", creditsItem), ("exitOption", exit),
                ("optionsMenu", options), ("instructionsObject", howTo), ("creditsObject", credits),
                ("levelSelectionObject", levels));

            title = Menu("Title");
            pages = new[] { Page("Title Page"), Page("High Score Page"), Page("Crawl") };
            // The title gets its three pages in cycle order and the menu to open when it is blown
            // up.
            Add<TitleScreenEvents>(title, ("title", pages[0]), ("highScore", pages[1]),
                ("crawl", pages[2]), ("menuObj", menu));
        }

        /// <summary>
        /// Each menu is an inactive object carrying an AudioSource and a MenuDestroyer.
        /// </summary>
        static GameObject Menu(string name) => Add<MenuDestroyer>(Add<AudioSource>(Inactive(name)).gameObject).gameObject;

        GameObject Page(string name)
        {
            // Each page is an inactive child of the title with one piece that has a LineRenderer
            // and a Gibber, so it can burst.
            var page = Inactive(name, title);
            var piece = new GameObject(name + " Piece");
            piece.transform.parent = page.transform;
            piece.AddComponent<LineRenderer>();
            piece.AddComponent<Gibber>();
            return page;
        }

        Selectable Item(string name, int row, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = new Vector3(row * 5, 0, 10);
            go.AddComponent<BoxCollider>(); go.AddComponent<Gibber>(); go.AddComponent<LaserTarget>();
            return go.AddComponent<Selectable>();
        }

        /// <summary>
        /// Each scrolltext page points back to the main menu and returns to it after 5 seconds.
        /// </summary>
        GameObject Scrolltext(string name) =>
            Add<ScrolltextController>(Inactive(name), ("menuObject", menu), ("timeToReturn", 5f)).gameObject;

        void FireAt(float x)
        {
            // Only the x coordinate changes. A shot from here lines up with the item at the same
            // x.
            world.Camera.transform.position = new Vector3(x, 0, 0);
            EngineHost.PressButton("Fire1");
            EngineHost.Step();
        }

        void Choose(Selectable item) => FireAt(item.transform.position.x);

        /// <summary>
        /// -100 lies left of every item, the lowest of which is at x 0, so this press hits nothing.
        /// </summary>
        void FireAtNothing() => FireAt(-100);

        /// <summary>
        /// This passes only when exactly page number shown is active.
        /// </summary>
        void AssertPage(int shown) => Assert.Equal(pages.Select((p, i) => i == shown), pages.Select(p => p.activeSelf));

        /// <summary>
        /// This shows the title and blows it up with a press that hits nothing. The title test
        /// shows the menu is up 0.26 s later, so 1.6 s is comfortably past that.
        /// </summary>
        void ToMenu()
        {
            title.SetActive(true);
            EngineHost.Step();
            FireAtNothing();
            EngineHost.RunFor(1.6f);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void TitleCyclesPagesPlaysTitleAndFireBlowsItUpIntoTheMenu(int firstPage)
        {
            // High score first when asked (once); the crawl stays last.
            TitleScreenEvents.HighScoreFirst = firstPage == 1;
            title.SetActive(true);
            EngineHost.Step();
            if (firstPage == 1)
            {
                // The flag is cleared once the title has used it.
                Assert.False(TitleScreenEvents.HighScoreFirst);
            }
            Assert.True(model.activeSelf && beam.enabled);
            Assert.Equal("Main_Title_NoDrums", world.Music.audioSource.clip.name);
            // The title line: the one announcement that no game event plays.
            Assert.Equal(Enum.GetNames(typeof(Sound.Announcement)).Except(new[] { "PrepareForWarp", "Perfect", "GameOver",
                "DefendTheCrates", "DontShootCrates", "CrateLost" }).Single(), world.LastAnnouncement);

            AssertPage(firstPage);
            // The pages are traced over time. After 10 s the other of the first two pages shows,
            // and after 20 s the crawl. The crawl is still showing at 72 s, and at 73 s the cycle
            // is back at firstPage.
            foreach (var (seconds, page) in new[] { (10f, 1 - firstPage), (10f, 2), (52f, 2), (1f, firstPage) })
            {
                EngineHost.RunFor(seconds);
                AssertPage(page);
            }

            // While the title shows, the player can neither fire nor highlight, yet Fire1 still
            // blows the title up.
            Assert.False(world.Player.CanFire || world.Player.HighlightCast);
            FireAtNothing();
            Assert.False(model.activeSelf || beam.enabled);
            // Only the visible page's piece bursts; all hide.
            Assert.Equal(1, SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name.EndsWith("(Gib)")));
            var pieces = title.GetComponentsInChildren<Gibber>(true);
            Assert.All(pieces, g => Assert.False(g.gameObject.activeSelf));
            // 0.26 s after the blow-up, the menu is up and firing and highlighting are back.
            EngineHost.RunFor(0.26f);
            Assert.True(menu.activeSelf && world.Player.CanFire && world.Player.HighlightCast);
            // By 1.56 s the title is hidden and its pieces are active again for the next showing.
            EngineHost.RunFor(1.3f);
            Assert.False(title.activeSelf);
            Assert.All(pieces, g => Assert.True(g.gameObject.activeSelf));
            AssertClean();
        }

        [Fact]
        public void EachOptionBlowsUpTheMenuAndShowsItsPageAndExitQuits()
        {
            ToMenu();
            // Each entry gives an item, the page it opens and how that page gets back to the menu.
            // How To Play returns on its timer, Credits on a press that hits nothing, and Options
            // through its cancel item.
            foreach (var (item, page, back) in new (Selectable, GameObject, Action)[] {
                (howToItem, howTo, () => EngineHost.RunFor(4.9f)), (creditsItem, credits, FireAtNothing),
                (optionsItem, options, () => { Choose(closeOptions); EngineHost.RunFor(1.6f); }),
                // Level selection leaves for the game; here the menu comes back by hand.
                (newGame, levels, () => { levels.SetActive(false); menu.SetActive(true); }) })
            {
                Choose(item);
                // 1.52 s after an item is chosen, its page shows and the menu is hidden.
                EngineHost.RunFor(1.52f);
                Assert.True(page.activeSelf && !menu.activeSelf);
                back();
                Assert.True(menu.activeSelf && !page.activeSelf);
            }
            Choose(exit);
            // Exit is expected to request quitting between 0.7 s and 0.8 s after it is chosen.
            // Highlighting is already off at 0.7 s.
            EngineHost.RunFor(0.7f);
            Assert.False(world.Player.HighlightCast || EngineHost.QuitRequested);
            EngineHost.RunFor(0.1f);
            Assert.True(EngineHost.QuitRequested);
            AssertClean();
        }

        [Fact]
        public void PageOrOptionsLeftMidBlowUpCancelsItAndTheMenuStaysWhole()
        {
            ToMenu();
            Choose(creditsItem);
            // The credits blow-up is 0.6 s along here, and the press that hits nothing cancels it.
            // The menu and the credits item must still be active 2 s later.
            EngineHost.RunFor(0.6f);
            FireAtNothing();
            EngineHost.RunFor(2);
            Assert.True(menu.activeSelf && creditsItem.gameObject.activeSelf);
            // Options chosen again mid blow-up are restored.
            Choose(optionsItem);
            EngineHost.RunFor(1.6f);
            Choose(closeOptions);
            // Options is chosen again 0.52 s into the menu's blow-up after cancelling. 2.52 s
            // later the options page shows with its cancel item restored.
            EngineHost.RunFor(0.52f);
            Choose(optionsItem);
            EngineHost.RunFor(2.52f);
            Assert.True(options.activeSelf && closeOptions.gameObject.activeSelf);
            AssertClean();
        }
    }
}
