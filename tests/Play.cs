using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game's managers are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as a user does: through the start program's commands, with its own saved prefs.
/// </summary>
public abstract class Play : IDisposable
{
    // The game camera looks straight down from 40 units with a 60 degree field of view.
    private const float PixelsPerUnit = 540 / (0.57735027f * 40);
    protected const float CrossbowIcon = 660, MortarIcon = 860, TeslaIcon = 1060, CauldronIcon = 1260;

    protected Play()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "tower-defence-tests.prefs");
        File.Delete(PlayerPrefs.path);
        Program.Boot();
    }

    public void Dispose() => File.Delete(PlayerPrefs.path);

    protected static List<string> Run(params string[] commands) => commands.SelectMany(Program.Run).ToList();

    protected static string MouseAt(float x, float z) =>
        FormattableString.Invariant($"mouse {960 + x * PixelsPerUnit} {540 + z * PixelsPerUnit}");

    protected static List<string> Drag(float icon, float x, float z = 0) => Run($"mouse {icon} 60", "down", MouseAt(x, z), "up");

    protected static void StartLevel(int index)
    {
        PlayerPrefs.SetInt(GameManager.CURRENT_LEVEL_INDEX_KEY_NAME, index);
        PlayerPrefs.SetInt("TUTORIAL", 1);
        Run("click Continue");
    }

    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    protected static T Field<T>(object target, string name) => (T)target.GetType()
        .GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    protected static string Logged(Action act)
    {
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try { act(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}
