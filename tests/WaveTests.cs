/*
 * Checks wave flow, enemy walking and death, player damage, credits and dialogs, through the
 * command interface and direct calls on the static managers. Enemies are either spawned by the
 * wave system after Next Wave or placed directly with SpawnEnemy on a path from MapManager. Logged
 * captures console output where the game writes to it. The died count is read before each action,
 * so each test compares against its own baseline rather than a fixed number.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WaveTests : Play
{
    [Fact]
    public void AWaveSpawnsEachGroupTwoSecondsAfterItsStartAndEndsWhenAllDied()
    {
        StartLevel(0);

        // Starting wave 1 of 2 shows the wave, a counter of 3 and the banner at once, but no enemy
        // appears within 1.8 s; one appears at 2 s and a second by 4 s.
        var shown = Run("click Next Wave", "wait 1.8");
        Assert.Equal(new[] { "Wave: 1 / 2", "Counter: Remaining: 3 / 3", "Wave Banner: 1 / 2" }, shown);
        Assert.Empty(All<Enemy>());
        Run("wait 0.2");
        Assert.Single(All<Enemy>());
        Run("wait 2");
        Assert.Equal(2, All<Enemy>().Length);
        // 10 damage kills each enemy here, so killing two of three drops the counter to 1 / 3.
        All<Enemy>().ToList().ForEach(e => e.TakeDamage(10));
        Assert.Contains("Counter: Remaining: 1 / 3", Run("wait 0.1"));
        Run("wait 2", "key P");
        All<Enemy>().Single().TakeDamage(10);
        // Only when the last of the wave's three enemies dies does the label switch to NEXT WAVE.
        Assert.Contains("Next Wave Label: NEXT WAVE", Run("wait 0.1"));
    }

    [Fact]
    public void GroupsEqualButForTheirPathEachWalkTheirOwnPath()
    {
        StartLevel(0);
        Run("key P", "key O");

        // The second wave has 8 enemies in groups that differ only by path, so the first two stand
        // at z -8 and 8, one on each path.
        Assert.Contains("Counter: Remaining: 8 / 8", Run("key P", "wait 2.1"));
        Assert.Equal(new[] { -8f, 8f }, All<Enemy>().Select(e => e.transform.position.z).OrderBy(z => z));
    }

    [Fact]
    public void AnEnemyWalksItsPathAndHurtsThePlayerAtItsEnd()
    {
        StartLevel(0);
        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(0));
        Run("wait 1");
        var goblin = All<Enemy>().Single();
        int died = EnemiesManager.EnemiesDied;
        // Path 0 starts at (-41, 0, 8) and leads along +x.
        Assert.Equal(new Vector3(-41, 0, 8), goblin.transform.position);
        Assert.Equal(new Vector3(1, 0, 0), goblin.transform.forward);

        // 22 seconds is enough for the goblin to reach the path's end, take 10 of the player's 100
        // health, be removed and count as died.
        var log = Logged(() => Run("wait 22"));

        Assert.Contains("Player got damaged (10 HP)", log);
        Assert.Equal(90, PlayerManager.instance.health);
        Assert.False(goblin);
        Assert.Equal(died + 1, EnemiesManager.EnemiesDied);
        // An enemy name the manager does not know throws.
        Assert.Throws<Exception>(() => EnemiesManager.SpawnEnemy("Dragon", MapManager.GetPath(0)));
    }

    [Fact]
    public void AnEnemyAtZeroHealthDiesOnceWithItsActionEffectAndPrice()
    {
        StartLevel(0);
        EnemiesManager.SpawnEnemy("Troll", MapManager.GetPath(1));
        Run("wait 1");
        var troll = All<Enemy>().Single();
        int died = EnemiesManager.EnemiesDied;

        // 30 and then 10 bring the troll's 40 health to zero; the third hit lands after death and
        // adds nothing, so the message appears once.
        var log = Logged(() =>
        {
            troll.TakeDamage(30);
            troll.TakeDamage(10);
            troll.TakeDamage(10);
        });

        Assert.Equal("I cannot take this anymore", log.Trim());
        // The troll's price of 30 raises $100 to $130, and a death effect is spawned.
        Assert.Contains("Credits: $130", Run("wait 0.1"));
        Assert.NotNull(GameObject.Find("Death Effect(Clone)"));
        Assert.Equal(died + 1, EnemiesManager.EnemiesDied);
        Assert.Equal(0, EnemiesManager.EnemiesAlive);
    }

    [Fact]
    public void ThePlayersFirstHitShowsTheDamageDialogAndALethalOneLosesTheWaveOnce()
    {
        StartLevel(0);
        Run("key P", "wait 2.1");

        // The first hit of 60 shows the damage dialog; after E closes it, 40 more reaches 0 and
        // loses the wave, and the remaining enemy is left in place.
        PlayerManager.instance.TakeDamage(60);
        Assert.Contains("Speaker: They got through! Keep them off the road.", Run("wait 0.1"));
        Run("key E");
        PlayerManager.instance.TakeDamage(40);
        var shown = Run("wait 5");

        Assert.Equal(0, PlayerManager.instance.health);
        Assert.Contains("Wave: LOST", shown);
        Assert.Contains("Speaker: The castle has fallen.", shown);
        Assert.Single(All<Enemy>());
        Run("key E");
        // Damage after the loss brings no further dialog.
        PlayerManager.instance.TakeDamage(60);
        Assert.DoesNotContain(Run("wait 0.1"), line => line.StartsWith("Speaker"));
    }

    [Fact]
    public void TheCreditsLabelFollowsGainsAndSpendsAndRefusesNegativeAmounts()
    {
        StartLevel(0);

        GameManager.GetCredits(25);
        Assert.Contains("Credits: $125", Run("wait 0.1"));
        // Removing more than is held is allowed, so $100 - 200 shows as $-75.
        GameManager.RemoveCredits(200);
        Assert.Contains("Credits: $-75", Run("wait 0.1"));
        // A negative amount throws, and each message names the opposite method.
        Assert.Contains("RemoveCredits", Assert.Throws<Exception>(() => GameManager.GetCredits(-1)).Message);
        Assert.Contains("AddCredits", Assert.Throws<Exception>(() => GameManager.RemoveCredits(-1)).Message);
    }

    [Fact]
    public void ADialogShowsEachScreenOnEAndHidesAfterItsLastText()
    {
        var shown = Run("click New Game");
        Assert.Contains("Answer: Press E> Let them come", shown);
        // Apart from Speaker and Answer, the only active child of Dialog on the first screen is
        // Happy.
        Assert.Equal("Happy", All<Transform>().Single(t => t.parent && t.parent.name == "Dialog" && t.gameObject.activeSelf && t.name != "Speaker" && t.name != "Answer").name);

        // Each E shows the next screen, and after the last text the Speaker object is gone.
        Assert.Equal(new[] { "Speaker: Drag a tower from the bar onto a stone field, then press START.", "Answer: Press E> Got it" }, Run("key E"));
        Run("key E");
        Assert.Null(GameObject.Find("Speaker"));
    }

    [Fact]
    public void AWavesTotalIsTheSumOfItsGroups()
    {
        var wave = new WaveSettings { enemyGroups = new() { new EnemyGroup { count = 5 }, new EnemyGroup { count = 3 } } };
        // Groups of 5 and 3 give 8.
        Assert.Equal(8, wave.TotalEnemies());
    }
}
