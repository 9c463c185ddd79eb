// Plays the engine's part for the game's scripts: registers the game's scenes, built in code from
// the names the scripts look up, loads scene 0, then runs one frame for each line of standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Set by every track build to that track's first car and never cleared. After a load back to
    /// scene 0 or 1 it still names the old, destroyed car, which is why Main's move and Print use
    /// it only while a track (index above 1) is loaded.
    /// </summary>
    public static MCar player;

    // The front screen's menu isn't part of this code: the scene does what its play button does.
    public static void Register(int level)
    {
        // Main loads index 0 first.
        Engine.Register(0, "LoadingScreen", LoadingScreen);
        // Index 1 builds no objects. Its build only starts the race at the level given to
        // Register, which the lambda captures.
        Engine.Register(1, "FrontScreen", () =>
        {
            Globals.level = level;
            Globals.StartRace();
        });
        // Ten track scenes share one builder: i = 2 gives "Track1" and i = 11 gives "Track10".
        for (int i = 2; i <= 11; i++)
            Engine.Register(i, "Track" + (i - 1), Track);
    }

    static void LoadingScreen()
    {
        // The label carries the Gradient, which DrawLoadingLabel reaches through BaseVertexEffect,
        // and the Text whose string Print shows.
        GameObject label = new GameObject("LoadingLabel");
        label.AddComponent<Gradient>();
        // This is built inside Engine.Load, so the script's Awake runs only after _loadingLabel is
        // assigned here.
        new GameObject("LoadingScreen").AddComponent<LoadingScreenScript>()._loadingLabel = label.AddComponent<Text>();
    }

    static void Track()
    {
        // NameToLayer("Track") gives 10 from LayerMask's table. The 2000 by 1 by 2000 box centred
        // at y = -0.5 has its top face at y = 0, where the cars stand.
        GameObject ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Track") };
        ground.AddComponent<BoxCollider>().size = new Vector3(2000, 1, 2000);
        ground.transform.localPosition = new Vector3(0, -0.5f, 0);

        // RaceData's Awake reads players.Length. Inside Engine.Load that Awake waits until this
        // builder returns, so the array is set first. Calling Track outside a load would wake
        // RaceData at once, with players still null.
        RaceData race = new GameObject("WaypointMaster").AddComponent<RaceData>();
        // The player's car is at the origin and the opponent's 4 units along x.
        race.players = new MCar[] { Car("Player", 0), Car("Opponent", 4) };
        player = race.players[0];

        GameObject gui = new GameObject("_InGameGUI");
        inGameGui ig = gui.AddComponent<inGameGui>();
        // Indexed by inGameGui.sfxEnum, so element 0 is the lostrace clip.
        ig._sfx = new AudioClip[] { new AudioClip("lostrace", 2) };
        // Makes the chain _InGameGUI/Camera/Anchor that every panel below hangs from; path lookups
        // walk these exact names.
        GameObject anchor = new GameObject("Anchor", new GameObject("Camera", gui));
        ig._predraceScreen = new GameObject("PreRace", anchor).transform;
        GameObject inGame = new GameObject("InGame", anchor);
        ig._inGameGUI = inGame.transform;
        new GameObject("Time", inGame);
        ig._countDown = new GameObject("CountDown", inGame).AddComponent<UILabel>();
        ig._nitroLines = new GameObject("NitroLines", inGame).AddComponent<UISprite>();
        // Hidden until inGameGui.updateNitroLines activates it.
        ig._nitroLines.gameObject.SetActive(false);
        GameObject table = new GameObject("EndRacePanel", anchor);
        table.AddComponent<EndRaceTable>();
        // Each racer row gets an ico sprite and lbl_time and lbl_bestlap labels, the child names
        // looked up under a row.
        foreach (string racer in new string[] { "racer1", "racer2" })
        {
            GameObject row = new GameObject(racer, table);
            new GameObject("ico", row).AddComponent<UISprite>();
            new GameObject("lbl_time", row).AddComponent<UILabel>();
            new GameObject("lbl_bestlap", row).AddComponent<UILabel>();
        }
        GameObject badNews = new GameObject("BadNews", anchor);
        new GameObject("LabelSmall", badNews).AddComponent<UILabel>();
        new GameObject("Label", badNews).AddComponent<UILabel>();
        // GoodNews holds only a Label, while BadNews above holds LabelSmall and Label.
        new GameObject("Label", new GameObject("GoodNews", anchor)).AddComponent<UILabel>();
        new GameObject("Notification", anchor);
        ig._TouchInput = new GameObject("TouchPanel", anchor);

        // A root object, so GameObject.Find("CameraRig") reaches it; Print gets its CameraObj
        // child with transform.Find.
        GameObject rig = new GameObject("CameraRig");
        rig.AddComponent<CameraFollowAlt>();
        GameObject cam = new GameObject("CameraObj", rig);
        cam.AddComponent<Camera>();
        cam.AddComponent<Animation>();
        // Where the intro animation holds the camera.
        cam.transform.localPosition = new Vector3(0, 10, -30);
    }

    /// <summary>
    /// Each car gets a Sounds child carrying CarCrashSnd and its five clips, and MCar is added last
    /// and returned. The clip lengths are seconds, which AudioSource.Play adds to Time.time to
    /// decide isPlaying.
    /// </summary>
    static MCar Car(string name, float x)
    {
        GameObject car = new GameObject(name);
        car.transform.localPosition = new Vector3(x, 0, 0);
        // Placeholder clips: a name and a length.
        CarCrashSnd snd = new GameObject("Sounds", car).AddComponent<CarCrashSnd>();
        snd.crashSndLO = new AudioClip("crashLO", 1);
        snd.crashSndHI = new AudioClip("crashHI", 1);
        snd.Skid = new AudioClip("skid", 10);
        snd.nitroSnd = new AudioClip("nitro", 10);
        snd.nitroStop = new AudioClip("nitroStop", 0.5f);
        return car.AddComponent<MCar>();
    }
}

public static class Program
{
    // args[0]: the level the front screen starts. A line's words are the keys pressed in its frame;
    // a word field=value sets that field of the player's MCar.
    public static void Main(string[] args)
    {
        // The level defaults to 1. int.Parse throws on a first argument that isn't a number.
        Scenes.Register(args.Length > 0 ? int.Parse(args[0]) : 1);
        Engine.Load(0);
        // The first draw; the loop only redraws on a return to scene 0 from another scene.
        DrawLoadingLabel();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            List<KeyCode> keys = new List<KeyCode>();
            // For example, "Space forwardSpeed=20" presses Space and sets the player's
            // forwardSpeed to 20 in the same frame. Runs of spaces give no empty words.
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // Exactly one '=' makes a field assignment. Any other word, including one with two
                // '=', is parsed as a KeyCode name; Enum.Parse matches it case-sensitively and
                // throws when it is unknown.
                string[] pair = word.Split('=');
                if (pair.Length == 2)
                {
                    FieldInfo field = typeof(MCar).GetField(pair[0]);
                    // GetField sees public fields only, and an unknown name gives null, which
                    // throws here. ChangeType with the invariant culture reads "0.5" with a dot
                    // and "true" for a bool.
                    field.SetValue(Scenes.player, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
                }
                else
                    keys.Add(Enum.Parse<KeyCode>(word));
            }
            // Read before the frame, because Frame may load another scene at its end.
            int scene = Application.loadedLevel;
            // As the physics engine would, moves the player's car along its forward.
            if (scene > 1)
                Scenes.player.transform.position += Scenes.player.transform.forward * (Scenes.player.forwardSpeed * Time.deltaTime);
            Engine.Frame(keys.ToArray());
            // Only a change into scene 0 draws again, not every frame spent there.
            if (Application.loadedLevel == 0 && scene != 0)
                DrawLoadingLabel();
            Print();
        }
    }

    static void Print()
    {
        // For example, "t=0.033 x1 LoadingScreen" after one frame at time scale 1.
        string line = string.Format(CultureInfo.InvariantCulture, "t={0:F3} x{1} {2}", Time.time, Time.timeScale, Application.loadedLevelName);
        // Scene 0 adds the loading label's text and tracks add car and camera state; the front
        // screen (index 1) adds nothing.
        if (Application.loadedLevel == 0)
            line += " label \"" + GameObject.Find("LoadingLabel").GetComponent<Text>().text + "\"";
        else if (Application.loadedLevel > 1)
        {
            CameraFollowAlt cam = GameObject.Find("CameraRig").GetComponent<CameraFollowAlt>();
            line += string.Format(CultureInfo.InvariantCulture, " car {0} camera {1} {2} fov {3:F1} countdown \"{4}\" race on {5}",
                Scenes.player.transform.position, cam.cameraView, cam.transform.position, cam.transform.Find("CameraObj").GetComponent<Camera>().fov,
                Globals._inGameGui._countDown.text, Globals.raceIsOn);
        }
        Console.WriteLine(line);
    }

    static void DrawLoadingLabel()
    {
        // quad[2] is the top-right corner (200, 30) and quad[0] the bottom-left (0, 0), so this
        // prints the effect's colour at top and bottom.
        List<UIVertex> quad = Draw(GameObject.Find("LoadingLabel").GetComponent<BaseVertexEffect>());
        Console.WriteLine("loading label drawn: top " + quad[2].color + ", bottom " + quad[0].color);
    }

    // Draws a label's quad, bottom left first, as the renderer would: through its vertex effect.
    public static List<UIVertex> Draw(BaseVertexEffect effect)
    {
        List<UIVertex> quad = new List<UIVertex>();
        // A 200 by 30 quad, anticlockwise from the bottom left, so index 3 is top left. Every
        // colour starts as the default Color32 until the effect writes it.
        foreach (Vector3 corner in new Vector3[] { new Vector3(0, 0, 0), new Vector3(200, 0, 0), new Vector3(200, 30, 0), new Vector3(0, 30, 0) })
            quad.Add(new UIVertex { position = corner });
        // Works on the list in place; the list returned is this same one.
        effect.ModifyVertices(quad);
        return quad;
    }
}
