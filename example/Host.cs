// Plays Unity's part: builds in code the scene that the Unity scene would hold, then feeds it the
// player's commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// The camera transform, kept after Build so the look command can turn it; Reticle.cam is set
    /// to the same transform.
    /// </summary>
    static Transform head;

    public static void Main()
    {
        Play(Console.In);
    }

    /// <summary>
    /// Builds a fresh scene and runs one frame, so every script in the scene has had Start. It then
    /// prints the opening status and runs each input line as a command until the reader gives null.
    /// </summary>
    public static void Play(TextReader input)
    {
        Build();
        Engine.Frame();
        Status();
        string line;
        while ((line = input.ReadLine()) != null)
            Command(line);
    }

    public static void Build()
    {
        // Empties the engine's static scene, clock, random seed and PlayerPrefs, so each call, one
        // per test, starts from the same state.
        Engine.Clear();
        head = new GameObject("Camera").transform;
        head.position = new Vector3(0, 1.6f, 0);
        head.gameObject.AddComponent<Reticle>().cam = head;

        // AudioManager.PlaySound looks up the AudioSource on its own GameObject, so both
        // components go on one object.
        new GameObject("AudioManager").AddComponent<AudioSource>().gameObject.AddComponent<AudioManager>();
        new GameObject("Keyboard").AddComponent<Keyboard>();
        new GameObject("RuntimeCardboardLoader").AddComponent<RuntimeCardboardLoader>();

        GameObject prefab = Box("Arrow", null, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f));
        GameObject shaft = Box("Shaft", prefab.transform, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f));
        // The object is marked as a prefab before its bodies and script are added. The Arrow on it
        // therefore gets no Awake, and the template takes no part in frames or physics. Clones
        // made by Instantiate copy its public fields, such as the clips set below, and join the
        // scene.
        Engine.Prefab(prefab);
        prefab.AddComponent<Rigidbody>();
        shaft.AddComponent<Rigidbody>();
        Arrow arrow = shaft.AddComponent<Arrow>();
        arrow.fireSound = Clip("fireSound");
        arrow.point = Clip("point");
        arrow.fail = Clip("fail");
        ArrowPool pool = new GameObject("ArrowPool").AddComponent<ArrowPool>();
        pool.poolSize = 20;
        pool.arrowPrefab = prefab;
        pool.notAvailableArrows = new List<Arrow>();

        Target[] targets = new Target[3];
        for (int i = 0; i < 3; i++)
        {
            // Turns -20, 0 and 20 degrees into radians for i = 0, 1 and 2. This puts the three
            // pivots on a circle of radius 10, with the middle one at (0, 0.6, 10).
            float a = (i - 1) * 20 * MathF.PI / 180;
            Transform pivot = new GameObject("Target" + i).transform;
            pivot.position = new Vector3(10 * MathF.Sin(a), 0.6f, 10 * MathF.Cos(a));
            pivot.rotation = Quaternion.Euler(-90, 0, 0);
            // The pivot's turn of -90 degrees about x lays the board's one-unit-up offset along -z
            // at the pivot's height of 0.6. The tag goes on the board, the object whose collider
            // an arrow touches.
            Box("Board", pivot, new Vector3(0, 1, 0), new Vector3(1.5f, 1.5f, 0.5f)).tag = "Target";
            targets[i] = pivot.gameObject.AddComponent<Target>();
        }
        // The wall at z 20 and the ground, whose top is at y 0, catch arrows that miss every
        // board.
        Box("Wall", null, new Vector3(0, 0, 20), new Vector3(100, 100, 1));
        Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));

        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.arrows = 10;
        game.targets = targets;
        game.howToPlay = Panel("HowToPlay", null);
        game.counter = Label("Counter", Panel("Countdown", null), null);
        GameObject canvas = game.gameCanvas = Panel("GameCanvas", null);
        game.arrowCounter = Label("ArrowCounter", canvas, "10");
        game.targetCounter = Label("TargetCounter", canvas, "00");
        game.gameOverUICanvas = Panel("GameOver", null);
        game.gameOver3DCanvasRecord = Panel("GameOverRecord", null);
        game.gameOver3DCanvasNormal = Panel("GameOverNormal", null);
        game.buttonSound = Clip("buttonSound");
        game.gameOverSound = Clip("gameOverSound");
        game.newRecordSound = Clip("newRecordSound");
    }

    /// <summary>An object with a collider the size of scale, at position under parent.</summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        GameObject box = new GameObject(name);
        box.transform.SetParent(parent);
        box.transform.localPosition = position;
        box.transform.localScale = scale;
        box.AddComponent<Collider>();
        return box;
    }

    static GameObject Panel(string name, GameObject parent)
    {
        GameObject panel = new GameObject(name);
        panel.transform.SetParent(parent?.transform);
        // Panels start hidden, so each later SetActive(true) prints a "shown" line.
        panel.SetActive(false);
        return panel;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = new GameObject(name).AddComponent<Text>();
        // The parent must not be null; every call here passes a panel.
        label.transform.SetParent(parent.transform);
        // The text is set only when one is given, because the Text setter prints a line.
        if (text != null)
            label.text = text;
        return label;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    public static void Command(string line)
    {
        // An empty or blank line leaves no words and falls to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "play":
                GameManager.instance.HideHowToPlay();
                break;
            case "look":
                // The words are YAW then PITCH, and Euler takes pitch first. A positive pitch
                // turns the gaze down, so "look 0 60" aims at the ground. A missing word throws
                // IndexOutOfRangeException.
                head.rotation = Quaternion.Euler(Number(words[2]), Number(words[1]), 0);
                break;
            case "tap":
                // The tap is seen by GetMouseButtonDown for just the one frame run here, since the
                // frame counter moves past tapFrame afterwards.
                Engine.Tap();
                Engine.Frame();
                break;
            case "wait":
                // Seconds become a whole number of 0.02-second frames, so "wait 4.6" runs 230
                // frames. "wait 0.01" rounds to 0 and runs none.
                for (int i = (int)MathF.Round(Number(words[1]) / Engine.frameTime); i > 0; i--)
                    Engine.Frame();
                break;
            case "pause":
                // Any word other than "on" turns the pause off.
                GameManager.instance.PauseFire(words[1] == "on");
                break;
            case "again":
                GameManager.instance.Reset();
                break;
            case "exit":
                GameManager.instance.Exit();
                break;
            default:
                Console.WriteLine("commands: play, look YAW PITCH, tap, wait SECONDS, pause on|off, again, exit");
                // Returning here skips the status line.
                return;
        }
        Status();
    }

    /// <summary>
    /// InvariantCulture keeps "0.02" readable whatever the machine's locale is.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Status()
    {
        GameManager game = GameManager.instance;
        Target[] t = game.targets;
        // Expects exactly three targets, as Build makes.
        Engine.Print($"status {game.currentState} points {game.points} errors {game.errors} targets {t[0].currentState} {t[1].currentState} {t[2].currentState}");
    }
}
