/*
 * Checks the motion components in the example's scene by stepping the engine, and their inspectors
 * by drawing them as text rows. Inspect takes comma-separated object names and "path=value" edits,
 * applies the edits to every named object and keeps only the non-empty rows; drawer rows end with
 * their rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using Klak.Motion;
using UnityEngine;
using Xunit;

// The motion components and their inspectors, in the example's scene.
public class MotionTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from a fresh scene.
    /// </summary>
    readonly Scene s = new Scene();

    static Transform Find(string name) => GameObject.Find(name).transform;

    static List<string> Inspect(string names, params string[] edits)
    {
        // Each edit splits at '=' into a field path and a value; naming one path twice throws in
        // ToDictionary.
        return Scene.Inspect(names.Split(','), edits.Select(e => e.Split('=')).ToDictionary(p => p[0], p => p[1])).Where(r => r != "").ToList();
    }

    [Fact]
    public void BrownianMotionMovesAboutItsBaseAndNoiseEasesToATargetEachInterval()
    {
        var relative = Find("BrownianA");
        var noise = Find("BrownianB").GetComponent<BrownianMotion>();
        var targets = new List<Vector3>();
        for (int i = 0; i < 300; i++)
        {
            var last = relative.localPosition;
            // The gap is taken before the step, so the else branch can check that the step closed
            // it.
            var gap = ((Vector3)noise.Get("_targetPosition") - noise.transform.localPosition).magnitude;
            Engine.Step();
            Assert.NotEqual(last, relative.localPosition);
            // The relative one moves every step and stays within 1.6 of its base (4, 2, 8).
            Assert.InRange((relative.localPosition - new Vector3(4, 2, 8)).magnitude, 0, 1.6f);
            var target = (Vector3)noise.Get("_targetPosition");
            // A target counts as new only when it differs from the last recorded one.
            if (targets.Count == 0 || !target.Equals(targets.Last()))
            {
                targets.Add(target);
                Assert.InRange((target - new Vector3(-4, 2, 8)).magnitude, 0, 1.8f);
            }
            else
            {
                // Between target changes each step eases closer to the same target.
                Assert.True((target - noise.transform.localPosition).magnitude < gap);
            }
        }
        Assert.Equal(3, targets.Count);
    }

    [Fact]
    public void ConstantMotionMovesTurnsAndAvoidsAllButIgnoredBoxes()
    {
        var mover = Find("Mover");
        Engine.Run(1);
        // From z 10 at 2 units a second, one second gives 12, and 90 degrees a second gives a z
        // angle of 90.
        Assert.Equal(12, mover.position.z, 2);
        Assert.Equal(90, mover.rotation.eulerAngles.z, 1);

        mover.GetComponent<ConstantMotion>().Set("_rotateAxis", Vector3.zero);
        float turnStart = 0, turnEnd = 0, farthest = 0;
        for (int i = 0; i < 300; i++)
        {
            Engine.Step();
            farthest = System.Math.Max(farthest, mover.position.z);
            // Zero marks an unset time, so each keeps the first frame its facing passes the
            // threshold.
            turnStart = mover.forward.z < 0.999f && turnStart == 0 ? Time.time : turnStart;
            turnEnd = mover.forward.z < -0.999f && turnEnd == 0 ? Time.time : turnEnd;
        }
        // The mover turns back before 15.74 and takes 0.45 to 0.5 seconds, about its 0.5 turning
        // time.
        Assert.InRange(farthest, 14, 15.75f - 0.01f);
        Assert.InRange(turnEnd - turnStart, 0.45f, 0.5f);
        Assert.True(mover.position.z < 13);
    }

    [Fact]
    public void SmoothFollowCopiesOrLagsAndKeepsItsHeightWhenHorizontal()
    {
        var follower = Find("Follower");
        Engine.Step();
        s.player.transform.position = new Vector3(2, 0, 0);
        Engine.Run(0.5f);
        // Half a second after the player jumps to x 2, the follower is only part of the way there.
        Assert.InRange(follower.position.x, 1.1f, 1.4f);

        follower.position = new Vector3(0, 5, 0);
        follower.rotation = Quaternion.Euler(30, 0, 0);
        Inspect("Follower", "_positionFollower.horizontal=true", "_useRotationFilter=true", "_rotationFollower.time=0.5", "_rotationFollower.horizontal=true");
        s.Run("wait 0.5");
        s.Run("look 4.5 0");
        s.Run("wait 1");
        s.Run("look 0 0");
        // The horizontal position filter keeps the height of 5.
        Assert.Equal(5, follower.position.y, 3);
        Assert.InRange(follower.rotation.eulerAngles.y, 40, 85);
        s.Run("wait 5");
        // Yaw lags the player's 90-degree turn, then settles on it, while the pitch of 30 stays.
        Assert.Equal(90, follower.rotation.eulerAngles.y, 1);
        Assert.Equal(30, follower.rotation.eulerAngles.x, 1);

        Inspect("Follower", "_usePositionFilter=false");
        Engine.Step();
        // With the position filter off, one step copies the player's position exactly.
        Assert.Equal(s.player.transform.position, follower.position);
    }

    [Fact]
    public void BrownianMotionInspectorShowsNoiseSettingsOnlyWhenAllHaveNoise()
    {
        var both = "BrownianA,BrownianB";
        // Values that differ between the two objects show "—"; the shared axis shows its value.
        Assert.Equal(new[] { "Brownian Motion", "Relative: —", "Translation", "Extent Offset: —", "Extent: —",
            "Rotation", "Axis/angle: (10.00, 10.00, 10.00)", "Noise", "Is Noise: —" }, Inspect(both));
        // Interval and Smoothness rows appear only once every object has noise, and the edits
        // reach both components.
        Assert.Equal(new[] { "Is Noise: True", "  Interval: 1", "  Smoothness: 0.25" }, Inspect(both, "_isNoise=true", "_smoothness=0.25").Skip(8));
        Assert.Equal(new object[] { true, 0.25f, true, 0.25f }, new[] { "BrownianA", "BrownianB" }.SelectMany(n =>
            new[] { Find(n).GetComponent<BrownianMotion>().Get("_isNoise"), Find(n).GetComponent<BrownianMotion>().Get("_smoothness") }));
    }

    [Fact]
    public void ConstantMotionInspectorDrawsItsRowsAndTheIgnoreLayersChildren()
    {
        // The mask 1024 is bit 10 and gets its own child row.
        Assert.Equal(new[] { "Constant Motion", "Translate Velocity: (0.00, 0.00, 2.00)", "Rotation", "Axis/angular velocity: (0.00, 0.00, 90.00)",
            "Self-Avoid", "Turning time: 0.5", "Ignore Layers: 1024", "  Value: 1024" }, Inspect("Mover"));
    }

    [Fact]
    public void SmoothFollowInspectorShowsEachFollowerOnlyWhenItsFilterIsOn()
    {
        // Drawer rows sit 20 pixels apart: 18 high plus a gap of 2.
        Assert.Equal(new[] { "Klak/Motion/Smooth Follow", "Source: Player", "Use Position Filter: True", "  Time: 0.5 [0, 72, 300, 18]",
            "  Preset Curves: None [0, 92, 300, 18]", "  Horizontal: False [0, 112, 300, 18]", "Use Rotation Filter: False" }, Inspect("Follower"));
        // The rotation Time row is at 154: the position drawer starts at 72 and is 60 high, then
        // the gap and one more 20-pixel row.
        Assert.Equal(new[] { "Use Rotation Filter: True", "  Time: 0 [0, 154, 300, 18]" }, Inspect("Follower", "_useRotationFilter=true").Skip(6).Take(2));
    }

    [Fact]
    public void InterpolatorDrawerIsSixtyHighAndAppliesAnEditOfTime()
    {
        var rows = Inspect("Follower", "_positionFollower.time=0.25", "_useRotationFilter=true");
        Assert.Equal("  Time: 0.25 [0, 72, 300, 18]", rows[3]);
        // The next drawer starts after this one's 60 pixels, the gap and one row.
        Assert.Equal("  Time: 0 [0, 154, 300, 18]", rows[7]);
        // The edit of 0.25 is stored on the component, not only drawn.
        Assert.Equal(0.25f, ((Klak.Math.FloatInterpolator.Config)Find("Follower").GetComponent<SmoothFollow>().Get("_positionFollower")).time);
    }
}
