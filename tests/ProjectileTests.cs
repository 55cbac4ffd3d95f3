/*
 * Tests shell flight by cloning the arrow prefab from the Crossbow component on a unit item's
 * model, so that item 1 yields the mortar's shell, and launching it directly. Time advances either
 * frame by frame through the engine or with wait commands. The tests cover low and high arcs
 * reaching their destination, aiming when the target is out of reach or straight above, explosion
 * damage, and removal on map contact or timeout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProjectileTests : Play
{
    // The game's shells, as the crossbow (item 0) and the mortar (item 1) fire them.
    private static Projectile Shell(int item, Vector3 position) => Object.Instantiate(Field<GameObject>(
        Field<List<UnitItem>>(All<UnitPlacer>().Single(), "items")[item].itemModel.GetComponent<Crossbow>(), "arrow")
        .GetComponent<Projectile>(), position, Quaternion.identity);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AShellFliesALowOrHighArcToItsDestination(bool highArc)
    {
        StartLevel(0);
        // Starting 50 units up keeps both arcs clear of the map, which would otherwise remove the
        // shell on touch.
        var shell = Shell(0, new Vector3(0, 50, 0));
        var destination = new Vector3(20, 50, 10);
        // nearest records the closest approach, because the shell is removed on arrival and may
        // never sit exactly on the destination; apex is the height gained above the launch point.
        float nearest = float.MaxValue, apex = 0;

        shell.Launch(destination, 20, highArc);
        // The loop stops once the destroyed shell converts to false, or after 1000 frames of 1/240
        // s, about 4.17 seconds.
        for (int i = 0; i < 1000 && shell; i++)
        {
            Engine.Frame(1 / 240f);
            nearest = System.Math.Min(nearest, Vector3.Distance(shell.transform.position, destination));
            apex = Mathf.Max(apex, shell.transform.position.y - 50);
        }

        Assert.InRange(nearest, 0, 0.2f);
        // The target is about 22.4 units away horizontally; a high arc must climb more than 10
        // units above the launch point, and a low arc must not.
        Assert.Equal(highArc, apex > 10);
    }

    [Fact]
    public void AShellOutOfReachAimsStraightAtItsTargetAndOneRightAboveGoesStraightUp()
    {
        StartLevel(0);

        var far = Shell(0, new Vector3(0, 50, 0));
        far.Launch(new Vector3(1000, 50, 0));
        var above = Shell(0, new Vector3(0, 50, 0));
        above.Launch(new Vector3(0, 60, 0));

        // A target 1000 units away is out of reach, so the shell faces straight along +x; a target
        // 10 units straight above has no horizontal direction, so the shell points up.
        Assert.Equal(new Vector3(1, 0, 0), far.transform.forward);
        Assert.Equal(Vector3.up, above.transform.forward);
    }

    [Fact]
    public void AnExplodingShellDamagesWhatItTouchesAndEveryEnemyInItsRadiusOnce()
    {
        StartLevel(1);
        EnemiesManager.SpawnEnemy("Troll", MapManager.GetPath(0));
        Run("wait 1");
        EnemiesManager.SpawnEnemy("Troll", MapManager.GetPath(0));
        Run("wait 1");
        var (first, second) = (All<Enemy>()[0], All<Enemy>()[1]);

        // The first troll is hit from 2.6 units above and drops from 40 to 20 health; the second,
        // spawned a second later behind it, loses 10 only once.
        Shell(1, first.transform.position + new Vector3(0, 2.6f, 0)).Launch(first.transform.position);
        Run("wait 1");

        Assert.Equal(20, first.health);
        Assert.Equal(30, second.health);
        Run("wait 1.5");
        // After 2.5 seconds the explosion clone is gone, but the decal stays.
        Assert.Null(GameObject.Find("Explosion(Clone)"));
        Assert.NotNull(GameObject.Find("Decal"));
    }

    [Fact]
    public void AShellIsRemovedOnTouchingTheMapOrAfterItsTime()
    {
        StartLevel(0);
        var down = Shell(0, new Vector3(0, 3, 20));
        var up = Shell(0, new Vector3(0, 3, 20));

        // The shell aimed down meets the map within 0.2 s, while the one aimed up lives until some
        // point between 4.8 and 5.1 seconds.
        down.Launch(new Vector3(0, 0, 20));
        up.Launch(new Vector3(0, 100, 20));
        Run("wait 0.2");
        Assert.False(down);
        Assert.True(up);
        Run("wait 4.6");
        Assert.True(up);
        Run("wait 0.3");
        Assert.False(up);
    }
}
