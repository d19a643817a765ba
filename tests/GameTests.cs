/*
 * Drives the game headlessly through xUnit facts. Each test reloads with Game.Load, presses
 * buttons by object name, advances game time with Engine.Run, and then reads back text, sprite
 * names and local positions from scene objects. Most tests begin with PlayTutorial, so their waits
 * count from a known moment; the asserts expect one game year per 30 seconds, starting from 1859.
 * Values written through Manager<T>() fields such as curRabbits and curTokens last until the next
 * Load.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one loaded scene, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the start's scene and plays it as the start does: clicks by name, game time, and
/// what the screen holds.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Game.Click returns an empty string on success and a message otherwise, as the locked
    /// Evolution case shows, so any refused click fails the test here.
    /// </summary>
    static void Click(string name) {
        Assert.Equal("", Game.Click(name));
    }

    static void Wait(float seconds) {
        Engine.Run(seconds);
    }

    static GameObject Find(string name) {
        return GameObject.Find(name);
    }

    static string Text(string name) {
        return Find(name).GetComponent<Text>().text;
    }

    static string Sprite(string name) {
        // The null-conditional yields null instead of throwing when the Image has no sprite.
        return Find(name).GetComponent<Image>().sprite?.name;
    }

    /// <summary>
    /// Reads localPosition, which is relative to the parent, and returns a tuple so Assert.Equal
    /// compares both coordinates at once.
    /// </summary>
    static (float, float) Position(string name) {
        Vector2 position = Find(name).transform.localPosition;
        return (position.x, position.y);
    }

    static T Manager<T>() where T : Component {
        // Every manager component sits on the one object named "Manager".
        return Find("Manager").GetComponent<T>();
    }

    /// <summary>
    /// Plays the tutorial of a newly loaded game to its end: the clock starts with the last click.
    /// </summary>
    static void PlayTutorial() {
        Click("Play");
        // The Tutorial button is absent at 0.9 seconds after Play and present by 1.1, so this wait
        // is the shortest that works.
        Wait(1.1f);
        Click("Tutorial");
        Wait(0.5f);
        Click("CloseBigEvent");
        // Spends the first token on the Action0 and Object0 mutation before returning to the map.
        Click("Evolution");
        Click("Action0");
        Click("Object0");
        Click("Create");
        Click("BackToMap");
    }

    [Fact]
    public void MenuMovesItsLayersAndHoldsTime() {
        Game.Load();
        Click("Credits");
        Wait(0.5f);
        Assert.Null(Find("Play"));
        Assert.NotNull(Find("MenuOverlay"));
        Assert.Equal((0f, 0f), Position("CreditsPanel"));
        Click("Back");
        Wait(0.5f);
        Assert.NotNull(Find("Play"));
        Assert.Null(Find("MenuOverlay"));
        Assert.Equal((-1380f, 0f), Position("CreditsPanel"));
        PlayTutorial();
        Wait(0.5f);
        Assert.Equal((0f, 1080f), Position("Screens"));
        Click("Pause");
        // Sixty seconds would cover two years if time ran, so the unchanged 1859 shows that Pause
        // holds the clock.
        Wait(60);
        Assert.Equal((0f, 0f), Position("Screens"));
        Assert.Equal("1859 г.", Text("Year"));
        Click("Play");
        Wait(30);
        Assert.Equal("1860 г.", Text("Year"));
        Assert.Equal((0f, 1080f), Position("Screens"));
    }

    [Fact]
    public void TutorialLeadsToTheFirstYear() {
        Game.Load();
        Click("Play");
        Wait(0.9f);
        Assert.Null(Find("Tutorial"));
        Wait(0.2f);
        // Called directly rather than through Click, because this click is expected to be refused
        // with a message.
        Assert.Equal("Evolution is locked\n", Game.Click("Evolution"));
        Click("Tutorial");
        Wait(0.5f);
        Assert.Equal("first event", Sprite("BigEvent"));
        Assert.Equal((0f, 0f), Position("BigEvent"));
        Assert.NotNull(Find("EventOverlay"));
        // While the first big event is open, the Pause button cannot be pressed.
        Assert.False(Find("Pause").GetComponent<Button>().interactable);
        Click("CloseBigEvent");
        Wait(0.5f);
        Assert.Equal(("1", "24"), (Text("Tokens"), Text("Rabbits")));
        Assert.Equal((0f, 411f), Position("TokenNotice"));
        Click("Evolution");
        Click("Action0");
        Click("Object0");
        Click("Create");
        Assert.Equal("0", Text("Tokens"));
        Assert.Null(Find("Arrow4"));
        Click("BackToMap");
        // With the existing bounds this means 16.92 to 18.6 rabbits after five seconds.
        Wait(5);
        // The tutorial's mutation failed: 24 times 0.5, then one tick at 8.1 to 13.5 a year.
        Assert.InRange(Manager<TimelineManager>().curRabbits, 12 * 1.41f, 12 * 1.55f);
        // 5 plus 24.9 is 29.9 seconds after the clock starts, just short of the first year
        // boundary.
        Wait(24.9f);
        Assert.Equal("1859 г.", Text("Year"));
        Wait(0.2f);
        Assert.Equal("1860 г.", Text("Year"));
    }

    [Fact]
    public void RestartBeginsTheGameAgain() {
        Game.Load();
        PlayTutorial();
        // Runs past three year boundaries, so Restart has changed values to reset.
        Wait(100);
        Click("Pause");
        Click("Restart");
        // Restart brings year, rabbits, tokens and the Screens layer back to their starting
        // values, and a second tutorial restarts the 30-second year.
        Assert.Equal(("1859 г.", "24", "0"), (Text("Year"), Text("Rabbits"), Text("Tokens")));
        Assert.Equal((0f, 0f), Position("Screens"));
        PlayTutorial();
        Wait(29.9f);
        Assert.Equal("1859 г.", Text("Year"));
        Wait(0.2f);
        Assert.Equal("1860 г.", Text("Year"));
    }

    [Fact]
    public void ExitEndsTheRunWithInputUnread() {
        var input = new StringReader("click Exit\nwait 1\n");
        // Run reads commands line by line; Exit stops it before the next line, which stays in the
        // reader.
        Game.Run(input, TextWriter.Null);
        Assert.Equal("wait 1", input.ReadLine());
    }

    [Fact]
    public void BigEventUnlocksASlotAndLeavesAnIconToReread() {
        Game.Load();
        PlayTutorial();
        // 60.1 seconds crosses two boundaries into 1861, whose big event fills Object1 in place of
        // EmptyObject1 but adds no Action1.
        Wait(60.1f);
        Assert.Equal("1861 г.", Text("Year"));
        Assert.NotNull(Find("Object1"));
        Assert.Null(Find("EmptyObject1"));
        Assert.Null(Find("Action1"));
        // The unlock notice appears within 1.3 seconds and leaves an icon that reopens the 1861
        // event; time stays held for 60 seconds until it is closed.
        Wait(1.3f);
        Assert.Equal("object unlocked", Sprite("SmallEvent"));
        Assert.Equal((-300f, 120f), Position("EventIcon(Clone)"));
        Click("EventIcon(Clone)");
        Wait(60);
        Assert.Equal("big event 1861", Sprite("BigEvent"));
        Assert.Equal((0f, 0f), Position("BigEvent"));
        Assert.Equal("1861 г.", Text("Year"));
        Click("CloseBigEvent");
        Assert.Null(Find("EventIcon(Clone)"));
        Wait(30);
        Assert.Equal("1862 г.", Text("Year"));
    }

    [Fact]
    public void SmallEventShowsItsPictureAndChangesThePopulation() {
        Game.Load();
        PlayTutorial();
        // The reading is taken 25.1 seconds in, so the next five seconds cross the 1860 boundary;
        // the ratio bounds work out to 0.705 and 0.775.
        Wait(25.1f);
        float before = Manager<TimelineManager>().curRabbits;
        Wait(5);
        Assert.Equal("1860 г.", Text("Year"));
        Assert.Equal("small event 1860", Sprite("SmallEvent"));
        // One growth tick at the tutorial mutation's speed, 8.1 to 13.5 a year, then the event's 0.5.
        Assert.InRange(Manager<TimelineManager>().curRabbits / before, 0.5f * 1.41f, 0.5f * 1.55f);
        Wait(1);
        Assert.Equal((0f, 0f), Position("SmallEvent"));
        // 30.1 plus 1 plus 29.2 is 60.3 seconds, past the 1861 boundary, yet the 1860 picture
        // stays until the unlock notice replaces it.
        Wait(29.2f);
        Assert.Equal("1861 г.", Text("Year"));
        Assert.Equal("small event 1860", Sprite("SmallEvent"));
        Wait(1.3f);
        Assert.Equal("object unlocked", Sprite("SmallEvent"));
        Assert.Equal((0f, 0f), Position("SmallEvent"));
    }

    [Fact]
    public void ReachingTheGoalStopsTimeOnVictory() {
        Game.Load();
        PlayTutorial();
        // A first argument of 1e9 is enough for the victory screen within six seconds, after which
        // year and rabbit text no longer change.
        Manager<TimelineManager>().UpdateStats(1e9f, 1);
        Wait(6);
        Assert.Equal("victory", Sprite("Final"));
        Assert.Equal((0f, 0f), Position("Screens"));
        string rabbits = Text("Rabbits");
        Wait(60);
        Assert.Equal(("1859 г.", rabbits), (Text("Year"), Text("Rabbits")));
    }

    [Fact]
    public void CreateMutationBranches() {
        Game.Load();
        // Skips Play and uses the Tutorial button directly; Create with no selection, then with
        // only Action0, spends nothing and shows Arrow4.
        Wait(1.1f);
        Click("Tutorial");
        Click("CloseBigEvent");
        Click("Evolution");
        Click("Create");
        Click("Action0");
        Click("Create");
        Wait(0.5f);
        Assert.NotNull(Find("Arrow4"));
        Assert.Equal((0f, -366f), Position("EvoEvent"));
        Assert.Equal("1", Text("Tokens"));
        Click("Object0");
        Click("Create");
        Wait(0.5f);
        Assert.Equal(("mutation 0-0 fails", "0"), (Sprite("EvoEvent"), Text("Tokens")));
        // The failed mutation halves the starting 24 rabbits to 12 and spends the token.
        Assert.Equal(12f, Manager<TimelineManager>().curRabbits);
        Click("Create");
        Wait(1);
        Assert.Equal(("no tokens", "0"), (Sprite("EvoEvent"), Text("Tokens")));
        Manager<TimelineManager>().curTokens = 1;
        // With a token restored, repeating the same mutation is reported and leaves the token
        // unspent.
        Click("Create");
        Wait(1);
        Assert.Equal("mutation repeated", Sprite("EvoEvent"));
        Assert.Equal(1, Manager<TimelineManager>().curTokens);
        Click("BackToMap");
        Wait(60.1f);
        Click("Evolution");
        Click("Object1");
        Manager<TimelineManager>().curRabbits = 1000;
        // A thriving mutation doubles 1000 rabbits to 2000 and spends the token.
        Click("Create");
        Wait(1);
        Assert.Equal(("mutation 0-1 thrives", "0"), (Sprite("EvoEvent"), Text("Tokens")));
        Assert.Equal(2000f, Manager<TimelineManager>().curRabbits);
    }

    [Fact]
    public void TokensComeEveryThirdYearAndThreeFrom1920() {
        Game.Load();
        PlayTutorial();
        Manager<TimelineManager>().UpdateStats(1, 1f / 15);
        Wait(60.1f);
        Assert.Equal(("1861 г.", "0"), (Text("Year"), Text("Tokens")));
        Wait(30);
        Assert.Equal(("1862 г.", "1"), (Text("Year"), Text("Tokens")));
        // 1862 to 1919 is 57 years, nineteen steps of three, so 1 plus 19 gives 20 tokens; the
        // grants at 1922 and 1925 are three each, giving 23 and then 26.
        Wait(30 * 57);
        Assert.Equal(("1919 г.", "20"), (Text("Year"), Text("Tokens")));
        Assert.Equal("new token", Sprite("TokenNotice"));
        Wait(30 * 3);
        Assert.Equal(("1922 г.", "23", "next token"), (Text("Year"), Text("Tokens"), Sprite("TokenNotice")));
        Wait(30 * 3);
        Assert.Equal("26", Text("Tokens"));
    }

    [Fact]
    public void Year2000EndsInADrawOrDefeat() {
        foreach (var (rabbits, outcome) in new[] { (5e8f, "draw"), (5e7f, "defeat") }) {
            Game.Load();
            PlayTutorial();
            Manager<TimelineManager>().UpdateStats(1, 1f / 15);
            // 4227 seconds is 140 years plus 27 seconds, late in 1999; the extra 3.1 seconds cross
            // into 2000, where 5e8 rabbits draw and 5e7 lose.
            Wait(30 * 140 + 27);
            Assert.Equal("1999 г.", Text("Year"));
            Manager<TimelineManager>().curRabbits = rabbits;
            Wait(3.1f);
            Assert.Equal(("2000 г.", outcome), (Text("Year"), Sprite("Final")));
        }
    }

    [Fact]
    public void RabbitsShowInShortFormsAndRedTheMap() {
        Game.Load();
        InterfaceManager ui = Manager<InterfaceManager>();
        // Below 10000 the figure is exact; thousands round to K, so 999999 shows as 1000K; 100M
        // keeps one decimal while 150M and 1000M do not; billions keep one decimal.
        foreach (var (rabbits, shown) in new[] { (9999f, "9999"), (10000f, "10K"), (999999f, "1000K"), (1000000f, "1.0M"),
                (100000000f, "100.0M"), (150000000f, "150M"), (1000000000f, "1000M"), (2500000000f, "2.5B") }) {
            ui.UpdateRabbits(rabbits);
            Assert.Equal(shown, Text("Rabbits"));
        }
        Image redMap = Find("RedMap").GetComponent<Image>();
        // The RedMap alpha grows with the population: 0.35 at 500500 rabbits and 0.9 at 3e9.
        ui.UpdateRabbits(500500);
        Assert.Equal(0.35f, redMap.color.a, 0.001f);
        ui.UpdateRabbits(3e9f);
        Assert.Equal(0.9f, redMap.color.a, 0.001f);
    }

    [Fact]
    public void RandomSmallEventChangesNoFigure() {
        Game.Load();
        // One frame runs before the managers are read; PlaySmallEvent(-3) then shows one of two
        // random pictures and leaves 24 rabbits, no tokens and 1859 unchanged.
        Engine.Frame();
        TimelineManager timeline = Manager<TimelineManager>();
        Manager<EventsManager>().PlaySmallEvent(-3);
        Wait(1);
        Assert.Contains(Sprite("SmallEvent"), new[] { "random event 1", "random event 2" });
        Assert.Equal((0f, 0f), Position("SmallEvent"));
        Assert.Equal((24f, 0), (timeline.curRabbits, timeline.curTokens));
        Assert.Equal(("1859 г.", "24", "0"), (Text("Year"), Text("Rabbits"), Text("Tokens")));
    }
}
