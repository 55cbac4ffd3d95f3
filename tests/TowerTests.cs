/*
 * Places units by dragging icons from the bar onto the map with mouse commands, then checks the
 * preview tint, the charging, the dimmed icons and the towers' attacks. Preview finds the one
 * preview model that exists during a drag. Tinted compares every mesh renderer's material with one
 * of the preview's private materials, read by reflection. Every test uses level 1, which starts
 * with $150 and four icons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;
using Xunit;

public class TowerTests : Play
{
    private static UnitPreviewModel Preview => All<UnitPreviewModel>().Single();
    private static bool Tinted(string material) =>
        Preview.GetComponentsInChildren<MeshRenderer>().All(m => m.material == Field<Material>(Preview, material));

    [Fact]
    public void ADroppedUnitIsPlacedAndChargedOnlyOnAFreePlacementZone()
    {
        StartLevel(1);

        // The origin is not a free placement zone, so the preview is invalid there; at x -10 it
        // turns valid, and releasing back at the origin places nothing.
        Run($"mouse {CrossbowIcon} 60", "down", MouseAt(0, 0));
        Assert.True(Tinted("invalidMaterial"));
        Run(MouseAt(-10, 0));
        Assert.True(Tinted("validMaterial"));
        Run(MouseAt(0, 0), "up");
        Assert.Empty(All<Unit>());
        // A full drag to x -10 places a crossbow for 50 credits, from $150 to $100, and the unit
        // sits 0.1 above the zone.
        Assert.Contains("Credits: $100", Drag(CrossbowIcon, -10));
        Assert.InRange(Vector3.Distance(new Vector3(-10, 0.1f, 0), All<Unit>().Single().transform.position), 0, 0.05f);

        // x -8.3 lies 1.7 units from the placed crossbow, close enough to be refused, so neither a
        // unit nor credits change.
        Run($"mouse {CrossbowIcon} 60", "down", MouseAt(-8.3f, 0));
        Assert.True(Tinted("invalidMaterial"));
        Run("up");
        Assert.Single(All<Unit>());
        Assert.Equal(100, GameManager.Credits);

        // Moving off one of two touched units still overlaps the other.
        Drag(CauldronIcon, 11, -1.5f);
        // The two cauldrons cost 40 each, so 100 - 80 + 40 leaves 60, which the refused drop at
        // (9.5, 1) must not touch.
        Drag(CauldronIcon, 11, 1.5f);
        GameManager.GetCredits(40);
        Run($"mouse {CauldronIcon} 60", "down", MouseAt(11, 0), MouseAt(9.5f, 1));
        Assert.True(Tinted("invalidMaterial"));
        Run("up");
        Assert.Equal(60, GameManager.Credits);
    }

    [Fact]
    public void UnaffordableIconsAreDimmedAndCannotBeGrabbed()
    {
        StartLevel(1);
        // After one mortar is placed at x 10, a second is unaffordable, so its icon's alpha is 0.5
        // and pressing it makes no preview.
        Drag(MortarIcon, 10);

        Run($"mouse {MortarIcon} 60", "down");

        Assert.Equal(new[] { 1f, 0.5f, 1f, 1f }, All<Image>().Select(i => i.color.a));
        Assert.Empty(All<UnitPreviewModel>());
    }

    [Theory]
    [InlineData(CrossbowIcon)]
    [InlineData(TeslaIcon)]
    public void ATowerAttacksTheFirstEnemyInItsRangeWithAPitchedSound(float icon)
    {
        StartLevel(1);
        Drag(icon, -10);
        var unit = All<Unit>().Single();
        // The troll walks path 0 for 8 seconds before a goblin joins on path 1, so the tower must
        // keep the troll it found first.
        EnemiesManager.SpawnEnemy("Troll", MapManager.GetPath(0));
        Run("wait 8");
        var troll = All<Enemy>().Single();
        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(1));

        Run("wait 7");

        Assert.Equal(troll.gameObject, unit.prioritizedEnemy);
        // The troll has lost some but not all of its 40 health, and both enemies are still alive.
        Assert.InRange(troll.health, 1, 39);
        Assert.Equal(2, All<Enemy>().Length);
        // The attack sound's pitch stays within 7% either side of 1.
        Assert.InRange(unit.GetComponent<AudioSource>().pitch, 0.93f, 1.07f);
        Assert.True(unit.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TheTeslaCoilDrawsItsBoltToTheEnemyAndDamagesAtOnce()
    {
        StartLevel(1);
        Drag(TeslaIcon, -10);
        EnemiesManager.SpawnEnemy("Troll", MapManager.GetPath(0));
        var troll = All<Enemy>().Single();
        Run("wait 4");
        var unit = All<Unit>().Single();
        // Setting the target by hand and calling Attack directly skips the tower's own timing; the
        // troll drops from 40 to 35 at once.
        unit.prioritizedEnemy = troll.gameObject;

        unit.GetComponent<TeslaCoil>().Attack();

        Assert.Equal(35, troll.health);
        // The bolt runs from 4 units above the coil's base to the troll's position.
        Assert.Equal(new[] { unit.transform.position + new Vector3(0, 4, 0), troll.transform.position },
            unit.GetComponentsInChildren<LineRenderer>().Single().positions);
    }

    [Fact]
    public void TheCauldronSlowsEveryWalkerThatEntersIt()
    {
        StartLevel(1);
        Drag(CauldronIcon, -10);
        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(0));
        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(1));

        Run("wait 9");

        // Both goblins, each on its own path, must have a MaxSpeed of 4 - 4/3, about 2.667,
        // checked to three decimals.
        Assert.All(All<SplineAnimate>(), walker => Assert.Equal(4 - 4 / 3f, walker.MaxSpeed, 3));
    }
}
