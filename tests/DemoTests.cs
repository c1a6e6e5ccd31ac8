/*
 * Runs the demo scripts frame by frame and checks when their effects appear: the material changer
 * recolours only its own renderer's copy at gaps of one to three seconds, and the random walker
 * replaces the rotation at whole seconds.
 */
using System.Collections.Generic;
using Klak.Test;
using UnityEngine;
using Xunit;

// The engine stand-in is one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DemoTests
{
    // Steps the engine for the given seconds and returns the times at which the value changed.
    static List<float> Changes<T>(float seconds, System.Func<T> value)
    {
        var changes = new List<float>();
        var last = value();
        // The step count is the span over the frame time, so a longer frame gives fewer steps over
        // the same seconds.
        for (int i = 0; i < seconds / Engine.frameTime; i++)
        {
            Engine.Step();
            // The static object Equals compares boxed structs by value, so colours and rotations
            // count as changed only when a component differs.
            if (!Equals(value(), last))
            {
                changes.Add(Time.time);
                last = value();
            }
        }
        return changes;
    }

    [Fact]
    public void MaterialChangerRecoloursItsOwnRendererEveryOneToThreeSeconds()
    {
        Engine.Unload();
        var shared = new Material();
        var cube = new GameObject("Cube").AddComponent<Renderer>();
        cube.sharedMaterial = shared;
        cube.gameObject.AddComponent<MaterialChanger>();
        var other = new GameObject("Other").AddComponent<Renderer>();
        other.sharedMaterial = shared;

        // Reading sharedMaterial follows the renderer's own copy once the changer asks for
        // material, so the shared one can stay untouched.
        var changes = Changes(12, () => cube.sharedMaterial.color);

        Assert.InRange(changes.Count, 4, 12);
        for (int i = 0; i < changes.Count; i++)
        {
            // The first gap counts from time 0; the 0.99 and 3.02 bounds leave room of about a
            // frame around one and three seconds.
            Assert.InRange(changes[i] - (i == 0 ? 0 : changes[i - 1]), 0.99f, 3.02f);
        }
        Assert.Equal(Color.white, shared.color);
        Assert.Same(shared, other.sharedMaterial);
    }

    [Fact]
    public void RandomWalkerReplacesTheRotationOnceASecond()
    {
        Engine.Unload();
        var walker = new GameObject("Walker").AddComponent<RandomWalker>();

        var changes = Changes(5.5f, () => walker.transform.localRotation);

        // Rounding to two places lets a time a hair off a whole second still match.
        Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f }, changes.ConvertAll(t => (float)System.Math.Round(t, 2)));
    }
}
