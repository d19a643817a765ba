/*
 * Runs the game as a text program: it builds the scene in code, feeds typed commands to the engine
 * loop and prints the active objects after each one. Load registers Build with the engine and
 * loads it, so Build creates every object while the engine is loading and fills the scripts'
 * fields through Set before any Awake runs. Run then loops over input lines: a click becomes the
 * input of one engine frame through Click, a wait runs whole frames, and Screen walks the root
 * objects recursively through Print. Engine.quit, which Application.Quit sets, stops both the loop
 * and the printing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start, doing Unity's part: it builds the game's one scene in code, as Unity's loader would from
/// the scene file, runs its frames, takes the player's clicks typed as lines and prints the screen as text.
/// </summary>
public static class Game
{
    /// <summary>
    /// The key under which Build is registered and then loaded; both calls in Load use it, so they
    /// cannot disagree.
    /// </summary>
    public const string sceneName = "Main";

    static void Main() {
        Run(Console.In, Console.Out);
    }

    /// <summary>
    /// Loads the scene and prints the screen, then takes one command a line, "click NAME" or
    /// "wait SECONDS", and prints the screen after each, until the input ends or the game quits.
    /// </summary>
    public static void Run(TextReader input, TextWriter output) {
        Load();
        output.Write(Screen());
        string line;
        // quit is tested before each read, so once a command quits the game no further line is
        // consumed.
        while (!Engine.quit && (line = input.ReadLine()) != null) {
            // At most two parts, so a name containing spaces stays whole: "click Big Button" gives
            // "click" and "Big Button"; a bare "click" gives one part and falls to the help line.
            string[] words = line.Trim().Split(' ', 2);
            if (words.Length == 2 && words[0] == "click") {
                output.Write(Click(words[1]));
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
                // The invariant culture makes "0.5" parse the same on every locale; an unparsable
                // number falls to the help line. Engine.Run rounds to whole frames of 1/64 s:
                // "wait 1" runs 64 frames, "wait 0.01" runs one (0.64 rounds to 1) and a negative
                // wait runs none.
                Engine.Run(seconds);
            }
            else {
                output.WriteLine("Commands: click NAME, wait SECONDS");
            }
            // A command that quits leaves no screen to print, and the loop ends at its next test.
            if (!Engine.quit) {
                output.Write(Screen());
            }
        }
    }

    public static void Load() {
        // Registering must come first: LoadScene looks the builder up by name and would throw on
        // an unknown one. Loading then runs Build with Awake held back, and calls Awake on every
        // component only once Build, and with it every Set, has finished.
        Engine.AddScene(sceneName, Build);
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Presses the button on the active object of that name, in the next frame as Unity's input does;
    /// says why where nothing happens.
    /// </summary>
    public static string Click(string name) {
        string said = "";
        // The press happens inside one engine frame, after pending Starts and before Updates and
        // due coroutines, so a click also moves the clock on by one frame.
        Engine.Frame(() => {
            // Find skips inactive objects and returns the first match in creation order, so of two
            // active objects with the same name only the earlier one can be clicked; an object
            // without a Button counts as absent.
            Button button = GameObject.Find(name)?.GetComponent<Button>();
            if (button == null) {
                said = $"No button {name} on screen\n";
            }
            else if (!button.Press()) {
                // Find already required the object to be active, so a refused press here means the
                // button is not interactable.
                said = $"{name} is locked\n";
            }
        });
        // Empty when the press went through, so Run prints only the screen.
        return said;
    }

    /// <summary>
    /// A line for each active object: its name, position, sprite, text, alpha below 1, and "locked".
    /// </summary>
    public static string Screen() {
        var screen = new StringBuilder();
        // Roots are the scene objects without a parent, in creation order; the icon prefab is
        // outside the scene and never appears.
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) {
            Print(root.transform, "", screen);
        }
        return screen.ToString();
    }

    static void Print(Transform transform, string indent, StringBuilder screen) {
        GameObject obj = transform.gameObject;
        // Returning before the children hides the whole subtree of an inactive object, which is
        // why activeSelf suffices here.
        if (!obj.activeSelf) {
            return;
        }
        // Positions are local to the parent: CreditsPanel prints (-1380, 0), and Map prints (0,
        // 1080) though its parent MainAndEvo sits at (0, -1080).
        screen.Append($"{indent}{obj.name} {transform.localPosition}");
        Image image = obj.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null) {
            screen.Append($" [{image.sprite.name}]");
        }
        // Shown only below full opacity, to at most three decimals: the red map starts at alpha 0
        // and prints " alpha 0"; a disabled image prints neither sprite nor alpha.
        if (image != null && image.enabled && image.color.a < 1) {
            screen.Append($" alpha {image.color.a:0.###}");
        }
        Text text = obj.GetComponent<Text>();
        if (text != null) {
            screen.Append($" \"{text.text}\"");
        }
        Button button = obj.GetComponent<Button>();
        if (button != null && !button.interactable) {
            screen.Append(" locked");
        }
        screen.AppendLine();
        foreach (Transform child in transform) {
            // Two spaces more per level, so depth in the tree shows as indentation.
            Print(child, indent + "  ", screen);
        }
    }

    /// <summary>
    /// The scene: one manager object with every script, and the UI objects that their fields name.
    /// </summary>
    static void Build() {
        // All the scripts share this one object, so the engine calls their Start and Update for as
        // long as it stays active, whichever screen is shown.
        var manager = new GameObject("Manager");
        DOT dot = manager.AddComponent<DOT>();
        TimelineManager timeline = manager.AddComponent<TimelineManager>();
        InterfaceManager interfaceManager = manager.AddComponent<InterfaceManager>();
        EventsManager events = manager.AddComponent<EventsManager>();
        EvolutionCreation evolution = manager.AddComponent<EvolutionCreation>();
        MutationsManager mutations = manager.AddComponent<MutationsManager>();
        MapEventSpawn mapEventSpawn = manager.AddComponent<MapEventSpawn>();
        Menu menu = manager.AddComponent<Menu>();
        Education education = manager.AddComponent<Education>();
        Set(dot, ("audio", manager.AddComponent<AudioSource>()));

        GameObject mainAndEvo = Make("MainAndEvo", null, 0, -1080);
        GameObject map = Make("Map", mainAndEvo, 0, 1080);
        Image redMap = Picture("RedMap", map, "red map");
        redMap.color = new Color(1, 1, 1, 0);
        Text year = Label("Year", map, "1859 г.");
        Text rabbits = Label("Rabbits", map, "24");
        Text tokens = Label("Tokens", map, "0");
        Button pause = Press("Pause", map, menu.Pause);
        Button evoButton = Press("Evolution", map, interfaceManager.ShowMutations);
        GameObject tutorial = Press("Tutorial", map, education.ShowEvent).gameObject;
        // The tutorial button is built but starts hidden, so it can be neither found nor printed
        // until activated.
        tutorial.SetActive(false);
        // Six arrows in one array: the first three under the map, the last three under the
        // mutations screen; Education receives them in this order as arrow to arrow6.
        GameObject[] arrows = new GameObject[6];
        for (int i = 0; i < 3; i++) {
            arrows[i] = Picture($"Arrow{i + 1}", map, "arrow").gameObject;
        }
        GameObject eventOverlay = Picture("EventOverlay", map, "dark overlay").gameObject;
        eventOverlay.SetActive(false);

        GameObject mutationsScreen = Make("Mutations", mainAndEvo);
        Sprite[] actionImages = Sprites("action 0", "action 1", "action 2");
        Sprite[] objectsImages = Sprites("object 0", "object 1", "object 2");
        GameObject[] actionsButtons = new GameObject[3], actionsEmpty = new GameObject[3];
        GameObject[] objectsButtons = new GameObject[3], objectsEmpty = new GameObject[3];
        // Slot 0 starts with its action and object buttons shown and its empty pictures hidden;
        // slots 1 and 2 start the other way round, so only the first action and object are offered
        // at first.
        for (int i = 0; i < 3; i++) {
            // A copy per pass is needed: the loop variable is one variable shared by every pass,
            // so lambdas capturing i would all see 3 after the loop.
            int slot = i;
            actionsButtons[i] = Press($"Action{i}", mutationsScreen, () => mutations.PlaceAction(slot), actionImages[i]).gameObject;
            actionsEmpty[i] = Picture($"EmptyAction{i}", mutationsScreen, "empty slot").gameObject;
            objectsButtons[i] = Press($"Object{i}", mutationsScreen, () => mutations.PlaceObject(slot), objectsImages[i]).gameObject;
            objectsEmpty[i] = Picture($"EmptyObject{i}", mutationsScreen, "empty slot").gameObject;
            (i == 0 ? actionsEmpty[i] : actionsButtons[i]).SetActive(false);
            (i == 0 ? objectsEmpty[i] : objectsButtons[i]).SetActive(false);
        }
        Image actionImage = Picture("ChosenAction", mutationsScreen, null);
        Image objectImage = Picture("ChosenObject", mutationsScreen, null);
        // Disabled, the chosen pictures print neither sprite nor alpha until a script enables
        // them.
        actionImage.enabled = objectImage.enabled = false;
        Press("Create", mutationsScreen, mutations.CreateMutation);
        Press("BackToMap", mutationsScreen, interfaceManager.BackToMain);
        for (int i = 3; i < 6; i++) {
            arrows[i] = Picture($"Arrow{i + 1}", mutationsScreen, "arrow").gameObject;
        }
        // Of the six arrows only the second starts hidden.
        arrows[1].SetActive(false);

        GameObject screens = Make("Screens", null);
        GameObject menuScreen = Make("Menu", screens);
        GameObject menuButtons = Make("MenuButtons", menuScreen);
        Press("Play", menuButtons, menu.Play);
        Press("Credits", menuButtons, menu.Credits);
        Press("Exit", menuButtons, menu.Exit);
        Press("Restart", menuButtons, menu.Restart);
        GameObject menuOverlay = Picture("MenuOverlay", screens, "dark overlay").gameObject;
        menuOverlay.SetActive(false);
        // Kept active but placed off to the side, so its Back button can be found and clicked from
        // the start.
        GameObject credits = Picture("CreditsPanel", screens, "credits", -1380, 0).gameObject;
        Press("Back", credits, menu.Back);
        GameObject final = Picture("Final", screens, null).gameObject;
        final.SetActive(false);

        // The three event panels and the token notice are roots of their own and active from the
        // start; the panels have no sprite yet, so they print without brackets.
        Image bigEvent = Picture("BigEvent", null, null, 0, -991);
        Press("CloseBigEvent", bigEvent.gameObject, events.HideBigEvent);
        Image smallEvent = Picture("SmallEvent", null, null, 582, 0);
        Press("CloseSmallEvent", smallEvent.gameObject, events.HideSmallEvent);
        Image evoEvent = Picture("EvoEvent", null, null, 0, -366);
        Press("CloseEvoEvent", evoEvent.gameObject, evolution.HideEvoEvent);
        GameObject notification = Picture("TokenNotice", null, "new token", 0, 675).gameObject;

        // The map icon is a prefab outside the scene; its click calls its own BigEventButton.
        GameObject icon = Engine.Prefab("EventIcon");
        icon.AddComponent<Image>().sprite = new Sprite("event icon");
        // Within this statement the Button is added before the BigEventButton. When the prefab is
        // cloned, the listener's target is found among the copied parts and the handler is rebuilt
        // on the clone's own BigEventButton, so each icon answers for itself.
        icon.AddComponent<Button>().onClick.AddListener(icon.AddComponent<BigEventButton>().OnClick);

        // Each field gets three years; the event sprites below carry the same years in their
        // names, in the same order.
        Set(timeline, ("eventYears", new[] { 1861, 1864, 1867 }), ("smallEventYears", new[] { 1860, 1862, 1866 }));
        Set(interfaceManager, ("curYear", year), ("curRabbits", rabbits), ("curToken", tokens), ("mapScreen", map),
            ("mutationsScreen", mutationsScreen), ("notification", notification), ("nextTokenImg", new Sprite("next token")),
            ("mainAndEvo", mainAndEvo), ("redMap", redMap),
            ("lvlRabbits", new uint[] { 0, 1000, 1000000, 1000000000 }), ("lvlRed", new[] { 0f, 0.2f, 0.5f, 0.9f }));
        Set(events, ("bigEventScreen", bigEvent.gameObject), ("bigEventImage", bigEvent),
            ("smallEventScreen", smallEvent.gameObject), ("smallEventImage", smallEvent),
            ("bigEventImages", Sprites("big event 1861", "big event 1864", "big event 1867")),
            ("smallEventImages", Sprites("small event 1860", "small event 1862", "small event 1866")),
            ("bigEventsConsequences", new[] {
                new EventConsequences { populationChange = 0.5f, speedChange = 0.5f, givesObject = true },
                new EventConsequences { speedChange = 0.5f, givesAction = true },
                new EventConsequences { populationChange = 0.5f, speedChange = 0.5f, givesObject = true, givesAction = true } }),
            ("smallEventsConsequences", new[] {
                new EventConsequences { populationChange = 0.5f },
                new EventConsequences { populationChange = 1.5f },
                new EventConsequences { speedChange = 1.2f } }),
            ("mainButtons", new[] { pause, evoButton }), ("darkOverlay", eventOverlay),
            ("ActionUnlocked", new Sprite("action unlocked")), ("ObjectUnlocked", new Sprite("object unlocked")),
            ("firstEvent", new Sprite("first event")), ("randomEvents", Sprites("random event 1", "random event 2")));
        // A 3 by 3 grid: results[2].res[0], for example, holds "mutation 2-0 thrives" and
        // "mutation 2-0 fails"; every entry shares threshhold 1000 and the same changes, so only
        // the pictures differ.
        Results[] results = Enumerable.Range(0, 3).Select(i => new Results { res = Enumerable.Range(0, 3).Select(j => new EvolutionConsequences {
            threshhold = 1000, img1 = new Sprite($"mutation {i}-{j} thrives"), img2 = new Sprite($"mutation {i}-{j} fails"),
            populationChange = 2f, speedChange = 1.1f, populationChange2 = 0.5f, speedChange2 = 0.9f }).ToArray() }).ToArray();
        Set(evolution, ("results", results), ("evoEventImage", evoEvent), ("evoEventScreen", evoEvent.gameObject),
            ("noTokensImage", new Sprite("no tokens")), ("repeatImage", new Sprite("mutation repeated")));
        Set(mutations, ("objectsNumber", 3), ("actionsNumber", 3), ("objectsImages", objectsImages), ("actionImages", actionImages),
            ("objectsButtons", objectsButtons), ("actionsButtons", actionsButtons), ("objectsEmpty", objectsEmpty),
            ("actionsEmpty", actionsEmpty), ("objectImage", objectImage), ("actionImage", actionImage));
        Set(mapEventSpawn, ("icon", icon), ("parent", map),
            ("positions", new[] { new Vector2(0, 0), new Vector2(-300, 120), new Vector2(250, -80), new Vector2(-60, -260) }));
        Set(menu, ("credits", credits), ("menu", menuScreen), ("mainMap", map), ("toHide", menuButtons), ("darkOverlay", menuOverlay),
            ("screens", screens), ("Victory", new Sprite("victory")), ("Draw", new Sprite("draw")), ("Defeat", new Sprite("defeat")),
            ("final", final));
        Set(education, ("icon", tutorial), ("EvoButton", evoButton), ("arrow", arrows[0]), ("arrow2", arrows[1]), ("arrow3", arrows[2]),
            ("arrow4", arrows[3]), ("arrow5", arrows[4]), ("arrow6", arrows[5]));
    }

    /// <summary>
    /// Sets serialized fields by name, private ones too, as Unity's loader does.
    /// </summary>
    static void Set(object target, params (string field, object value)[] values) {
        foreach (var (field, value) in values) {
            // GetField searches the runtime type, private fields it declares included; a
            // misspelled name yields null, so the SetValue call throws, and a value of the wrong
            // type makes SetValue throw as well.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }

    static Sprite[] Sprites(params string[] names) {
        return names.Select(name => new Sprite(name)).ToArray();
    }

    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0) {
        var obj = new GameObject(name);
        // A null parent makes the object a root; SetParent also takes it out of any former
        // parent's child list.
        obj.transform.SetParent(parent?.transform, false);
        obj.transform.localPosition = new Vector2(x, y);
        return obj;
    }

    static Image Picture(string name, GameObject parent, string sprite, float x = 0, float y = 0) {
        Image image = Make(name, parent, x, y).AddComponent<Image>();
        // A null name leaves the image without a sprite, so Print shows no brackets for it.
        image.sprite = sprite == null ? null : new Sprite(sprite);
        return image;
    }

    static Text Label(string name, GameObject parent, string text) {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Press(string name, GameObject parent, UnityAction onClick, Sprite sprite = null) {
        GameObject obj = Make(name, parent);
        // Every button also carries an Image, without a sprite unless one is passed, as for the
        // action and object slots.
        obj.AddComponent<Image>().sprite = sprite;
        Button button = obj.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
