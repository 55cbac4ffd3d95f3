/*
 * Drives the menu and level flow through text commands, then checks the saved level index, the
 * tutorial flag, credit and dialog lines, scene build indexes and the music player. Each test
 * begins with a freshly booted program and a deleted prefs file, so any saved level or tutorial
 * flag is set by the test itself. Level 0 starts with $100 and level 1 with $150, which lets a
 * credits line show which level loaded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuAndLevelTests : Play
{
    [Fact]
    public void NewGameForgetsTheSavedLevelAndTutorialAndQuitEndsTheProgram()
    {
        // Both keys are set so the test shows that New Game ignores them: $100 means level 0
        // loaded, not the saved level 1, and the welcome dialog still plays even though the
        // tutorial flag is set.
        PlayerPrefs.SetInt(GameManager.CURRENT_LEVEL_INDEX_KEY_NAME, 1);
        PlayerPrefs.SetInt("TUTORIAL", 1);

        var shown = Run("click New Game");

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Contains("Credits: $100", shown);
        Assert.Contains("Speaker: Welcome, commander! Goblins are coming.", shown);
        // Booting again returns to the menu so that the Quit button can be clicked.
        Program.Boot();
        Run("click Quit");
        Assert.True(Program.Quit);
    }

    [Fact]
    public void ContinueStartsTheSavedLevelWithItsMapUnitsAndTheTutorialOnce()
    {
        PlayerPrefs.SetInt(GameManager.CURRENT_LEVEL_INDEX_KEY_NAME, 1);

        var shown = Run("click Continue");

        // The exact list also fixes the order: the tutorial dialog lines come before level 1's
        // credits and the START label.
        Assert.Equal(new[] { "Speaker: Welcome, commander! Goblins are coming.", "Answer: Press E> Let them come",
            "Credits: $150", "Next Wave Label: START" }, shown);
        Assert.NotNull(GameObject.Find("Map(Clone)"));
        // Level 1 shows four unit icons, where level 0 shows two.
        Assert.Equal(4, All<Image>().Length);
        // Reloading scene 1 in the same run checks that the dialog does not play a second time.
        SceneManager.LoadScene(1);
        Assert.DoesNotContain(Run("wait 0.1"), line => line.StartsWith("Speaker"));
    }

    [Fact]
    public void TheFirstLevelOffersSomeUnitsAndAHiddenIconCannotBeGrabbed()
    {
        StartLevel(0);

        Assert.Equal(new[] { "Crossbow Icon", "Cauldron Icon" }, All<Image>().Select(i => i.name));
        // Level 0 hides the mortar icon, so dragging from its spot to x -10 must neither charge
        // credits nor place a unit.
        Drag(MortarIcon, -10);
        Assert.Equal(100, GameManager.Credits);
        Assert.Empty(All<Unit>());
    }

    [Fact]
    public void AfterTheLastWaveTheNextLevelIsSavedAndLoaded()
    {
        StartLevel(0);

        // Two rounds of P and O bring level 0, which has two waves, to VICTORY; the last level
        // below needs three rounds.
        var shown = Run("key P", "key O", "key P", "key O");

        Assert.Contains("Wave: VICTORY", shown);
        Assert.Contains("Speaker: Victory! The road is ours.", shown);
        Assert.Contains("Next Wave Label: NEXT LEVEL", shown);
        // After victory the Next Wave button loads the next level: $150 is level 1's starting
        // credit, and the saved index moves from 0 to 1.
        Assert.Contains("Credits: $150", Run("click Next Wave"));
        Assert.Equal(1, PlayerPrefs.GetInt(GameManager.CURRENT_LEVEL_INDEX_KEY_NAME));
    }

    [Fact]
    public void TheLastLevelHidesTheButtonAndOpensTheEndScreenFiveSecondsLater()
    {
        StartLevel(1);

        Run("key P", "key O", "key P", "key O", "key P", "key O");

        Assert.Null(GameObject.Find("Next Wave"));
        // At 4.8 seconds the scene is still build index 1; another 0.2 seconds reaches the
        // five-second mark, after which the Main Menu button exists and leads back to New Game.
        Run("wait 4.8");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Run("wait 0.2", "click Main Menu");
        Assert.NotNull(GameObject.Find("New Game"));
    }

    [Fact]
    public void OneMusicPlayerLoopsThroughSceneLoads()
    {
        // Single throws if more than one player exists, so after a level load and a menu reload,
        // Same proves that the first player is the one that survived.
        var music = All<MusicManager>().Single();
        Run("click New Game");
        SceneManager.LoadScene(0);
        Run("wait 0.1");

        Assert.Same(music, All<MusicManager>().Single());
        Assert.True(music.audioSource.loop && music.audioSource.isPlaying);
    }
}
