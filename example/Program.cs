// The start program: plays the engine's part. It holds the build's scene list, starts in scene 0
// and runs frames on the engine stand-in (stubs/), fed by commands typed one a line:
//   click NAME | key K | mouse X Y | down | up | wait S
// A command's input lasts one frame, and one more frame follows so that what it started shows
// (a scene loaded at the end of the first frame starts in the second). After each command it
// prints every active label whose text changed, as "Name: text".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1 / 30f;
    private static readonly Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();

    public static bool Quit { get; private set; }

    static Program()
    {
        Application.quitting += () => Quit = true;
    }

    private static void Main()
    {
        Boot();
        string line;
        while (!Quit && (line = Console.ReadLine()) != null)
            Run(line).ForEach(Console.WriteLine);
    }

    public static void Boot()
    {
        Engine.Reset();
        shown.Clear();
        Quit = false;
        SceneManager.scenes = Scenes.BuildOrder;
        SceneManager.LoadScene(0);
        Engine.Frame(0);
    }

    public static List<string> Run(string command)
    {
        var words = command.Trim().Split(' ', 2);
        int frames = 2;
        try
        {
            switch (words[0])
            {
                case "click":
                    var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                    if (!button) return new List<string> { $"No button '{words[1]}' is shown" };
                    button.onClick.Invoke();
                    break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(words[1], true)); break;
                case "mouse":
                    var xy = words[1].Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    Input.mousePosition = new Vector3(xy[0], xy[1], 0);
                    break;
                case "down": Input.PressMouseButton(); break;
                case "up": Input.ReleaseMouseButton(); break;
                case "wait": frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime); break;
                default: return new List<string> { $"Unknown command '{command}'" };
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            return new List<string> { $"Cannot read '{command}'" };
        }
        for (; frames > 0 && !Quit; frames--) Engine.Frame(FrameTime);

        var changed = new List<string>();
        foreach (var label in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            if ((shown.TryGetValue(label, out var old) ? old : "") != label.text) changed.Add($"{label.name}: {label.text}");
            shown[label] = label.text;
        }
        return changed;
    }
}
