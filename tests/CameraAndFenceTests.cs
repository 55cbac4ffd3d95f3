using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class CameraAndFenceTests : Play
{
    private static Vector3 FollowAnchor => GameObject.Find("Camera Anchor").transform.position;

    private static void AssertNear(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.05f, $"{actual} is not near {expected}");

    [Fact]
    public void TheFollowAnchorSitsAtTheWeightedCentroidOfAnchorsAndCursorAndDeadAnchorsFadeOut()
    {
        StartLevel(0);
        Run(MouseAt(12, 6));
        // The expected anchor is the cursor (12, 0, 6) divided by 3, which gives (4, 0, 2). The
        // divisor is 3 plus 0.5 for each goblin, so the cursor counts once, each goblin counts
        // half, and the remaining weight of 2 adds nothing to the sum.
        AssertNear(new Vector3(4, 0, 2), FollowAnchor);

        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(0));
        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(1));
        EnemiesManager.SpawnEnemy("Goblin", MapManager.GetPath(0));
        Run("wait 1");
        var goblins = All<Enemy>();
        var cursor = new Vector3(12, 0, 6);
        AssertNear((cursor + 0.5f * goblins.Aggregate(Vector3.zero, (sum, g) => sum + g.transform.position)) / 4.5f, FollowAnchor);

        // Two anchors go within a second; each fades out and the third keeps pulling.
        goblins[0].TakeDamage(10);
        Run("wait 0.5");
        goblins[1].TakeDamage(10);
        Run("wait 1.2");
        // Both dead goblins have faded to no weight by now, so the divisor drops from 4.5 back to
        // 3 + 0.5 for the one goblin left.
        AssertNear((cursor + 0.5f * goblins[2].transform.position) / 3.5f, FollowAnchor);
    }

    [Fact]
    public void SetVirtualCameraOffsetPushesTheFollowOffsetAlongItsDirection()
    {
        StartLevel(0);
        var rig = All<CameraRig>().Single();
        var follow = All<CinemachineFollow>().Single();
        var offset = follow.FollowOffset;

        rig.SetVirtualCameraOffset(10);
        // Setting the push to 0 brings back the starting offset, which shows that each call
        // measures from the stored base rather than adding to the last value.
        AssertNear(offset + offset.normalized * 10, follow.FollowOffset);
        rig.SetVirtualCameraOffset(0);
        AssertNear(offset, follow.FollowOffset);
    }

    [Fact]
    public void TheMapsFenceDrawsItsSegmentsEveryFrameWithOneColliderAWall()
    {
        StartLevel(0);
        Run("wait 0.1");

        // Two walls of 90 units in segments 2.5 wide.
        Assert.Equal(72, Graphics.drawn.Count);
        Assert.All(Graphics.drawn, m => Assert.Equal(1, m.lossyScale.z, 3));
        var colliders = All<BoxCollider>().Where(c => c.name.EndsWith("] Collider")).ToArray();
        Assert.Equal(new[] { "[North] Collider", "[South] Collider" }, colliders.Select(c => c.name));
        // The collider runs the full 90 units along z and is 7 high, so its centre sits at half
        // height, y = 3.5.
        Assert.Equal(new Vector3(1, 7, 90), colliders[0].size);
        AssertNear(new Vector3(0, 3.5f, 14), colliders[0].transform.position);
    }

    [Fact]
    public void AWallIsSplitIntoWholeSegmentsStretchedToItsLengthWithItsModifiers()
    {
        Engine.Build(() =>
        {
            var (a, b) = (new GameObject("A"), new GameObject("B"));
            b.transform.position = new Vector3(5.4f, 0, 0);
            var wall = new ProceduralWallParams { name = "Closed", pointA = a.transform, pointB = b.transform, generateCollisions = true };
            wall.modifiers.translation = new Vector3(0, 1, 0);
            var open = new ProceduralWallParams { name = "Open", pointA = a.transform, generateCollisions = true };
            new GameObject("Fence").AddComponent<ProceduralFence>().Set("walls", new[] { open, wall })
                .Set("wallMesh", new Mesh()).Set("wallMaterial", new Material()).Set("applyModifiers", true);
        });

        Run("wait 0.1");

        // The 5.4-unit wall gives five segments 1.08 apart, with centres at (i + 0.5) × 1.08 along
        // x, which is 0.54 for the first. Element [1, 3] is the y translation of 1 from the
        // modifiers.
        Assert.Equal(new[] { 0.54f, 1.62f, 2.7f, 3.78f, 4.86f }, Graphics.drawn.Select(m => (float)System.Math.Round(m[0, 3], 2)));
        Assert.All(Graphics.drawn, m => Assert.Equal(1.08f, m.lossyScale.z, 3));
        Assert.All(Graphics.drawn, m => Assert.Equal(1, m[1, 3], 3));
        // A wall missing a point gets neither segments nor a collider, and the next wall still gets one.
        Assert.Equal(new[] { "[Closed] Collider" }, All<BoxCollider>().Select(c => c.name));
    }

    [Fact]
    public void TheDropdownSampleWritesBothSelectionsOrAnError()
    {
        var g = new GameObject("Sample");
        var (text, without, with) = (g.AddComponent<TextMeshProUGUI>(), g.AddComponent<TMP_Dropdown>(), g.AddComponent<TMP_Dropdown>());
        var sample = g.AddComponent<DropdownSample>().Set("text", text)
            .Set("dropdownWithoutPlaceholder", without).Set("dropdownWithPlaceholder", with);

        // A value of -1 on the dropdown with a placeholder means nothing is chosen, which produces
        // the error text.
        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
        (without.value, with.value) = (2, 0);
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 0", text.text);
    }
}
