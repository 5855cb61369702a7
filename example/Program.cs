// The start: does the host's part that Unity does for the mission scene, and no more. It stores the
// level numbers as the menu would, builds the scene, runs the loop and delivers typed commands as
// UI button presses.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Invector.CharacterController;
using Invector.ItemManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
    /// <summary>
    /// Build indices. Loading the mission index runs BuildMission. Loading the menu index only sets
    /// inMenu, which ends the command loop in Main.
    /// </summary>
    public const int missionScene = 2, menuScene = 1;
    /// <summary>
    /// Set by the menu scene's builder, and cleared by Open so that a later Open can run again.
    /// </summary>
    static bool inMenu;

    public static void Main(string[] args) {
        if (args.Length == 0) {
            Console.WriteLine("usage: dotnet run --project example -- LEVEL [UNLOCKED]");
            return;
        }
        // int.Parse throws on text that is not a number. Without a second argument the level
        // doubles as the unlocked level, so "3" alone stores 3 for both.
        int level = int.Parse(args[0]);
        Open(level, args.Length > 1 ? int.Parse(args[1]) : level);
        Console.WriteLine(Status());
        string line;
        // The loop ends at the end of input, when ReadLine gives null, or once a command has
        // loaded the menu scene.
        while (!inMenu && (line = Console.ReadLine()) != null) {
            // Status is printed only after a known command that left the player in the mission, so
            // unknown or empty lines print nothing more.
            if (Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) && !inMenu) {
                Console.WriteLine(Status());
            }
        }
    }

    /// <summary>Stores the level numbers as the menu does, then loads the mission scene and runs
    /// its first frames, so that Awake, OnEnable and Start have run.</summary>
    public static void Open(int level, int unlocked) {
        // Both values are written before the load, so anything that reads them while the scene
        // starts sees them.
        PlayerPrefs.SetInt(MyGameConstants.currentLevelPref, level);
        PlayerPrefs.SetInt(MyGameConstants.unlockedLevelPref, unlocked);
        inMenu = false;
        // The builders are registered again on each Open, replacing earlier ones, so Open can be
        // called many times in one process.
        SceneManager.scenes[missionScene] = BuildMission;
        SceneManager.scenes[menuScene] = () => {
            inMenu = true;
            Debug.Log("Build index 1 is the menu, which is not part of this project: the run ends.");
        };
        // LoadScene only records the index. The first Frame carries out the load at its end,
        // clearing the old objects, building this scene and sending Awake and OnEnable. The second
        // Frame sends Start, since Start goes only to behaviours already enabled when a frame
        // begins.
        SceneManager.LoadScene(missionScene);
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>Builds the mission scene: an object for each of the handler's fields, named after
    /// it, with the levels, enemies, buttons, texts, player, sound manager and store they need.</summary>
    public static void BuildMission() {
        // The clips get names because the sound lines written to the console carry them, and those
        // lines are what gets counted.
        GameObject soundObject = new GameObject("SoundManager");
        soundObject.AddComponent<AudioListener>();
        SoundManager_Script sound = soundObject.AddComponent<SoundManager_Script>();
        sound.musicSource = soundObject.AddComponent<AudioSource>();
        sound.clickSource = soundObject.AddComponent<AudioSource>();
        sound.resultSource = soundObject.AddComponent<AudioSource>();
        sound.gpSound = new AudioClip { name = "gpSound" };
        sound.clickSound = new AudioClip { name = "clickSound" };
        sound.levelFail = new AudioClip { name = "levelFail" };
        sound.levelComplete = new AudioClip { name = "levelComplete" };

        // The order of the IDs matters: index 4 is "ammo_5000", which a test passes to
        // PurchaseSuccessful.
        PELDERIXInAppPurchases store = new GameObject("InAppPurchases").AddComponent<PELDERIXInAppPurchases>();
        store.SKUS = new[] { "no_ads", "unlock_all", "ammo_150", "ammo_250", "ammo_5000" }
            .Select(id => new PELDERIXInAppPurchases.SKU { ID = id }).ToArray();

        Gameplay_Script_Handler h = new GameObject("Gameplay_Script_Handler").AddComponent<Gameplay_Script_Handler>();
        // These objects start inactive, and every other GameObject field starts active.
        string[] hidden = { "objective_dailoug", "loadingScreenObject", "pause_dailoug", "level_fail", "level_complete",
            "rate_us_dialoug", "BombCutSceneTrigger", "SecretDocument", "GenericCutscene", "StoreDialog", "Tutorial", "TutorialJoystick" };
        // Each public GameObject field gets a new object named after it. BuildMission runs inside
        // the scene load before the scene counts as loaded, so SetActive and AddComponent here
        // send no messages yet.
        foreach (FieldInfo field in typeof(Gameplay_Script_Handler).GetFields().Where(f => f.FieldType == typeof(GameObject))) {
            GameObject fieldObject = new GameObject(field.Name);
            fieldObject.SetActive(!hidden.Contains(field.Name));
            field.SetValue(h, fieldObject);
        }
        h.objectives = h.objective_dailoug.AddComponent<Text>();

        // Eleven levels, 0 to 10, so the array index and the child index equal the level number.
        // Every level object and enemy group starts inactive.
        h.EnemiesLevelWise = new GameObject[11];
        for (int n = 0; n <= 10; n++) {
            GameObject level = Child(h.totalLevels_Parent, "Level " + n, false);
            LevelViewModel_Handler data = level.AddComponent<LevelViewModel_Handler>();
            data.objectiveText = "Objective of level " + n;
            data.secObjective = new[] { "Secondary objective of level " + n };
            // The spawn point is child 0 of its level, at (n, 0, n). For example, level 6 puts it
            // at (6, 0, 6).
            Child(level, "Spawn " + n, true).transform.position = new Vector3(n, 0, n);
            h.EnemiesLevelWise[n] = new GameObject("Enemies " + n);
            h.EnemiesLevelWise[n].SetActive(false);
        }
        // Children are added in order, so child 1 is "Level 1". Its helicopter becomes child 1 of
        // that level, after the spawn point, which is the child cutSceneInitilized activates.
        LevelViewModel_Handler first = h.totalLevels_Parent.transform.GetChild(1).GetComponent<LevelViewModel_Handler>();
        first.containsCutScene = true;
        first.cutSceneLength = 5;
        Child(first.gameObject, "CuTsceneHeli", false).AddComponent<CuTsceneHeli>();

        for (int i = 0; i < 3; i++) Child(h.ShootButtons, "Shoot " + i, true);
        // The counter text sits two levels down, at EnemiesCounter → Counter → Count. Status and
        // the tests read it along that path.
        Child(Child(h.EnemiesCounter, "Counter", true), "Count", true).AddComponent<Text>();
        Child(h.GenericCutscene, "Cutscene", true);

        h.ShooterThirdPerson.AddComponent<vThirdPersonController>();
        // The target script and the item manager start disabled.
        h.ShooterThirdPerson.AddComponent<TacticalAI.TargetScript>().enabled = false;
        h.ShooterThirdPerson.AddComponent<vItemManager>().enabled = false;
        // The weapon sits on a child, so GetComponentInChildren finds it only while both the
        // player and equipPoint are active.
        Child(h.ShooterThirdPerson, "equipPoint", true).AddComponent<vShooterWeapon>();
    }

    static GameObject Child(GameObject parent, string name, bool active) {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }

    /// <summary>Carries out one typed command; false when it is unknown.</summary>
    static bool Execute(string[] words) {
        // A blank line is neither done nor reported, and returns false so no status is printed.
        if (words.Length == 0) return false;
        // Read on each command, since reloading the scene replaces the handler.
        Gameplay_Script_Handler h = Gameplay_Script_Handler.gsh;
        if (words[0] == "back") {
            // The key counts as down only for the frame that follows, because the set of pressed
            // keys is cleared at the end of each frame.
            Input.PressKey(KeyCode.Escape);
            Engine.Frame();
            return true;
        }
        // Invariant culture so "0.5" parses in any locale. Run takes seconds / 0.02 rounded as the
        // frame count, so "wait 2.1" runs 105 frames.
        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
            Engine.Run(seconds);
            return true;
        }
        string[] arguments = words.Skip(1).ToArray();
        // Only methods declared on the handler itself whose parameters are exactly one int per
        // argument match. "Update_Target 2 5" needs an (int, int) method, and "home" needs one
        // with no parameters.
        MethodInfo method = typeof(Gameplay_Script_Handler).GetMethods().FirstOrDefault(m => m.Name == words[0]
            && m.DeclaringType == typeof(Gameplay_Script_Handler)
            && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(arguments.Select(_ => typeof(int))));
        FieldInfo testSwitch = typeof(Gameplay_Script_Handler).GetField(words[0]);
        // Every argument must parse as an int, or the words fall through to the switch check or to
        // unknown.
        if (method != null && arguments.All(a => int.TryParse(a, out _))) {
            // A button press, delivered in a frame as Unity's UI does.
            Engine.Frame(() => {
                // The call runs in the frame's update step, after Start and before coroutines. An
                // exception is logged, not thrown. A returned IEnumerator runs to its first yield
                // at once.
                object result = method.Invoke(h, arguments.Select(a => (object)int.Parse(a)).ToArray());
                if (result is IEnumerator routine) h.StartCoroutine(routine);
                else if (result != null) Console.WriteLine(result);
            });
        }
        else if (testSwitch?.FieldType == typeof(bool) && words.Length == 1) {
            // An inspector switch such as level_complete_test: ticked, as in the editor.
            testSwitch.SetValue(h, true);
            // One frame runs after the switch is set, so frame messages that run after it see the
            // switch on.
            Engine.Frame();
        }
        else {
            Console.WriteLine("unknown command: " + string.Join(" ", words));
            return false;
        }
        return true;
    }

    /// <summary>One line: the handler's active objects, the objective and counter texts, the time
    /// scale, the player's ammo and the unlocked level.</summary>
    static string Status() {
        Gameplay_Script_Handler h = Gameplay_Script_Handler.gsh;
        // All instance fields, public or not. Arrays are flattened, a value that is not a
        // GameObject becomes null and is dropped, and Distinct removes repeated names.
        var active = typeof(Gameplay_Script_Handler).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .SelectMany(f => f.GetValue(h) is GameObject[] many ? many : new[] { f.GetValue(h) as GameObject })
            .Where(o => o != null && o.activeInHierarchy).Select(o => o.name).Distinct();
        // Ammo prints empty when no active weapon is found. Unlocked reads 1 when the key was
        // never set.
        return "active: " + string.Join(", ", active)
            + " | objective: \"" + h.objectives.text + "\""
            + " | counter: \"" + h.EnemiesCounter.transform.GetChild(0).GetChild(0).GetComponent<Text>().text + "\""
            + " | timeScale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture)
            + " | ammo: " + h.ShooterThirdPerson.GetComponentInChildren<vShooterWeapon>()?.ammo
            + " | unlocked: " + PlayerPrefs.GetInt(MyGameConstants.unlockedLevelPref, 1);
    }
}
