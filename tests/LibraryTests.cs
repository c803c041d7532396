/*
 * Checks three helpers directly: the smoothed accelerometer average, the disjoint-set nodes and
 * the start-up checks of CheckedMonoBehaviour. The acceleration test depends on call order, since
 * each GetSmoothedAcceleration call adds the current Input.acceleration as a new reading.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void SmoothedAccelerationAveragesTheLast15Readings()
    {
        Input.acceleration = new Vector3(1, 0, 0);
        Assert.Equal(1f, AccelerometerUtils.GetSmoothedAcceleration().x, 3);
        // Warm-up divides by the readings so far.
        Input.acceleration = new Vector3(4, 0, 0);
        Assert.Equal(2.5f, AccelerometerUtils.GetSmoothedAcceleration().x, 3);
        // The loop brings the total to 14 readings, so the next call is the 15th: (1 + 14 × 4) /
        // 15 = 3.8.
        for (int i = 0; i < 12; i++)
        {
            AccelerometerUtils.GetSmoothedAcceleration();
        }
        Assert.Equal(3.8f, AccelerometerUtils.GetSmoothedAcceleration().x, 3);
        // The 16th reading pushes the first one out.
        Assert.Equal(4f, AccelerometerUtils.GetSmoothedAcceleration().x, 3);
    }

    [Fact]
    public void DisjointSetNodesJoinIntoOneRoot()
    {
        var a = new DisjointSet.Node();
        var b = new DisjointSet.Node();
        var c = new DisjointSet.Node();
        var d = new DisjointSet.Node();
        a.JoinSetsWith(b);
        c.JoinSetsWith(d);
        Assert.Same(a.GetRootOfSetRecursively(), b.GetRootOfSetRecursively());
        Assert.NotSame(a.GetRootOfSetRecursively(), c.GetRootOfSetRecursively());
        b.JoinSetsWith(d);
        // The previous join already put b and c in one set, so this join must leave that single
        // root shared.
        b.JoinSetsWith(c);
        Assert.Same(a.GetRootOfSetRecursively(), d.GetRootOfSetRecursively());
        Assert.Same(c.GetRootOfSetRecursively(), b.GetRootOfSetRecursively());
    }

    /// <summary>
    /// A private [AutoLink] field, an unset reference and float, a [CanBeZero] int and an int with
    /// a non-zero initial value cover each case the check tells apart.
    /// </summary>
    class Checked : CheckedMonoBehaviour
    {
        [AutoLink]
        private Camera linkedCamera;
        public GameObject target;
        public float speed;
        [CanBeZero]
        public int count;
        public int lives = 3;
        public Camera LinkedCamera { get { return linkedCamera; } }
    }

    /// <summary>
    /// An empty subclass: the logs must name the concrete type, and the base class's private
    /// [AutoLink] field must still be linked.
    /// </summary>
    class CheckedChild : Checked
    {
    }

    [Fact]
    public void CheckedMonoBehaviourLogsUnsetFieldsAndLinksAutoLinkFields()
    {
        var output = new StringWriter();
        TextWriter stdout = Console.Out;
        // Output is captured only around AddComponent, where the checks run, and is restored
        // before the asserts.
        Console.SetOut(output);
        GameObject gameObject = new GameObject("Checked", typeof(Camera));
        CheckedChild component = gameObject.AddComponent<CheckedChild>();
        Console.SetOut(stdout);
        Assert.Same(gameObject.GetComponent<Camera>(), component.LinkedCamera);
        Assert.Contains("CheckedChild.target", output.ToString());
        Assert.Contains("CheckedChild.speed", output.ToString());
        Assert.DoesNotContain(".count", output.ToString());
        Assert.DoesNotContain(".lives", output.ToString());
    }
}
