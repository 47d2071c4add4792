// One test for each job of the boids scripts, then the rules those jobs rest on, run in the Unity
// engine stand-in's scene and frame loop.
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Each test builds its flock in a freshly emptied scene and reads what the boid scripts left after
/// FrameLoop.Step runs Start, the physics step and Update.
/// </summary>
public class BoidTests
{
    // Two clusters with vision_space 30: the chain 0-1-2 (0 and 2 are 50 apart) and the pair 4-5;
    // boid 3 is alone.
    static readonly Vector3[] clusters =
    {
        new Vector3(-40, 0, 0), new Vector3(-15, 0, 0), new Vector3(10, 0, 0),
        new Vector3(40, 0, 40), new Vector3(-40, 0, 40), new Vector3(-30, 0, 40)
    };

    /// <summary>
    /// BoidManager's static settings outlive a test because FrameLoop.Clear does not touch them, so
    /// they are saved here and put back after each test.
    /// </summary>
    bool mode2d;
    int flyheight;
    float velmax;

    [SetUp]
    public void EmptyScene()
    {
        // Without this, objects and behaviours from an earlier test would still be stepped, and
        // Named would find their clones too.
        FrameLoop.Clear();
        mode2d = BoidManager.mode2d;
        flyheight = BoidManager.flyheight;
        velmax = BoidManager.velmax;
    }

    [TearDown]
    public void PutBackStatics()
    {
        BoidManager.mode2d = mode2d;
        BoidManager.flyheight = flyheight;
        BoidManager.velmax = velmax;
    }

    // The scene Unity loads: one GameObject with BoidManager and BoidClusterAnalysis; then its
    // first frame.
    static BoidManager Flock(int bsum)
    {
        GameObject scene = new GameObject("BoidManager");
        BoidManager manager = scene.AddComponent<BoidManager>();
        scene.AddComponent<BoidClusterAnalysis>();
        // bsum is set before the first Step, which is when FrameLoop calls Start; the ten
        // Boid(Clone) objects of the first test show it takes effect.
        manager.bsum = bsum;
        FrameLoop.Step();
        return manager;
    }

    static void Put(SingleBoid boid, Vector3 position, Vector3 velocity)
    {
        boid.transform.position = position;
        boid.setVelocity(velocity);
    }

    // Puts the boids at rest at the points and runs a frame, after which pos holds those points.
    static void Place(BoidManager manager, params Vector3[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            // A zero velocity makes the physics step (position += velocity * 0.02) leave each boid
            // on its point.
            Put(manager.boid[i], points[i], new Vector3());
        }
        FrameLoop.Step();
    }

    /// <summary>
    /// FrameLoop.Objects keeps insertion order, so index 0 is the first clone the scripts
    /// instantiated.
    /// </summary>
    static GameObject[] Named(string name) => FrameLoop.Objects.Where(o => o.name == name).ToArray();

    /// <summary>
    /// A distance under 1e-4 counts as equal for float results; the NaN check makes a NaN result
    /// fail on its own terms.
    /// </summary>
    static void AreEqual(Vector3 expected, Vector3 actual) =>
        Assert.That(Vector3.Distance(expected, actual), Is.Not.NaN.And.LessThan(1e-4f), $"expected {expected}, was {actual}");

    [Test]
    public void FlockStartsInsideTheBoxAndFollowsFlyspace()
    {
        BoidManager manager = Flock(10);

        Assert.That(Named("Boid(Clone)"), Has.Length.EqualTo(10));
        // A boid inside the box at Start moves at most velmax * 0.02 in the first physics step;
        // with velmax 100, as the limit test shows, the margin is 2.
        float edge = manager.flyspace / 2 + BoidManager.velmax * FrameLoop.fixedDeltaTime;
        foreach (SingleBoid boid in manager.boid)
        {
            Assert.That(boid.pos.x, Is.InRange(-edge, edge));
            Assert.That(boid.pos.z, Is.InRange(-edge, edge));
            // Height 0 is the 2D flying plane, the mode these tests start in unless they turn it
            // off.
            Assert.That(boid.pos.y, Is.Zero);
            Assert.That(Vector3.Magnitude(boid.vel), Is.Not.NaN.And.LessThanOrEqualTo(BoidManager.velmax + 1e-3f));
        }
        // Spread over the box, farther than the first frame's step from the origin.
        Assert.That(manager.boid.Select(b => Vector3.Magnitude(b.pos)), Has.Some.GreaterThan(5));

        // Half of flyspace 20 puts the wall at x = 10; the boid at 15, moving +10 outward, still
        // stands past it after the physics step (15.2), so its velocity flips to -10.
        manager.flyspace = 20;
        Put(manager.boid[0], new Vector3(15, 0, 0), new Vector3(10, 0, 0));
        FrameLoop.Step();
        AreEqual(new Vector3(-10, 0, 0), manager.boid[0].vel);
    }

    [Test]
    public void EachRuleChangesVelocityByItsFormula()
    {
        BoidManager manager = Flock(3);

        // Cohesion: c1 0.1 times the offset to the centre (10, 0, 5) of the others.
        Place(manager, new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(0, 0, 10));
        manager.rule1 = true;
        FrameLoop.Step();
        AreEqual(new Vector3(1, 0, 0.5f), manager.boid[0].vel);

        // Separation: c2 1 away from the boid 4 away, nothing from the one beyond neighbor_space.
        manager.rule1 = false;
        Place(manager, new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 0, 40));
        manager.rule2 = true;
        FrameLoop.Step();
        AreEqual(new Vector3(-1, 0, 0), manager.boid[0].vel);

        // Two boids at one point: no direction parts them, so neither is pushed.
        manager.rule2 = false;
        Place(manager, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 40));
        manager.rule2 = true;
        FrameLoop.Step();
        AreEqual(new Vector3(0, 0, 0), manager.boid[0].vel);

        // Alignment: c3 0.125 of the others' mean velocity (0, 0, 8), the rest its own.
        manager.rule2 = false;
        Place(manager, new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(0, 0, 40));
        manager.boid[0].setVelocity(new Vector3(8, 0, 0));
        manager.boid[1].setVelocity(new Vector3(0, 0, 16));
        manager.rule3 = true;
        FrameLoop.Step();
        // Seven eighths of its own (8, 0, 0) is (7, 0, 0), and one eighth of (0, 0, 8) is (0, 0,
        // 1); together (7, 0, 1).
        AreEqual(new Vector3(7, 0, 1), manager.boid[0].vel);
    }

    [Test]
    public void ConnectionJoinsANearPairAndHidesForAFarOne()
    {
        BoidManager manager = Flock(3);
        manager.vision_space = 40;
        // With vision_space 40, pair 0-1 is 30 apart and linked; 0-2 (80) and 1-2 (50) are not.
        Place(manager, new Vector3(-40, 0, 0), new Vector3(-10, 0, 0), new Vector3(40, 0, 0));
        FrameLoop.Step();

        GameObject[] connections = Named("Connection(Clone)"); // pairs 0-1, 0-2, 1-2
        Transform near = connections[0].transform;
        Assert.That(connections[0].activeSelf, Is.True);
        // The midpoint of -40 and -10 is -25.
        AreEqual(new Vector3(-25, 0, 0), near.position);
        Assert.That(near.localScale.z, Is.EqualTo(25));
        // LookRotation of +x gives r = (0, 0, -1), u = (0, 1, 0) and trace 1, so s = 2√2 and y =
        // (1 + 1) / s = √0.5; facing -x, y would be -√0.5, so the connection faces from boid 0 to
        // boid 1.
        Assert.That(near.rotation.y, Is.EqualTo(Math.Sqrt(0.5)).Within(1e-4)); // +z turned onto +x
        Assert.That(connections[1].activeSelf || connections[2].activeSelf, Is.False);
    }

    [Test]
    public void ClusterAnalysisLinksChainsAndLeavesOutSmallClusters()
    {
        BoidManager manager = Flock(6);
        manager.vision_space = 30;
        Place(manager, clusters);
        BoidClusterAnalysis analysis = manager.GetComponent<BoidClusterAnalysis>();

        analysis.SetBoid(manager);
        // Clusters below the given size are left out: with 2 the pair counts, with 3 only the
        // chain of three remains. Boids 0 and 2 are 50 apart, yet each is 25 from boid 1, so the
        // chain is one cluster.
        analysis.CountCluster(2);
        Assert.That(analysis.group, Is.EqualTo(2));
        Assert.That(analysis.id_group, Is.EqualTo(new[] { 0, 0, 0, -1, 1, 1 }));
        Assert.That(analysis.cpop, Is.EqualTo(new[] { 3, 2 }));
        // The chain's centre is ((-40 - 15 + 10) / 3, 0, 0) = (-15, 0, 0); rad is its farthest
        // member's distance, 25, and for the pair at (-35, 0, 40) it is 5.
        AreEqual(new Vector3(-15, 0, 0), analysis.cog[0]);
        AreEqual(new Vector3(-35, 0, 40), analysis.cog[1]);
        Assert.That(analysis.rad, Is.EqualTo(new[] { 25f, 5f }).Within(1e-4f));

        analysis.CountCluster(3);
        Assert.That(analysis.group, Is.EqualTo(1));
        Assert.That(analysis.id_group, Is.EqualTo(new[] { 0, 0, 0, -1, -1, -1 }));
    }

    [Test]
    public void ClusterBallsCoverEachClusterAndHideWhenItBreaksUp()
    {
        BoidManager manager = Flock(6);
        manager.vision_space = 30;
        Place(manager, clusters);
        FrameLoop.Step();

        Transform[] balls = Named("ClusterBall(Clone)").Where(o => o.activeSelf).Select(o => o.transform).ToArray();
        Assert.That(balls, Has.Length.EqualTo(2));
        AreEqual(new Vector3(-15, 0, 0), balls[0].position);
        // A ball's scale is the cluster's diameter: 2 × 25 = 50 and 2 × 5 = 10.
        AreEqual(new Vector3(50, 50, 50), balls[0].localScale);
        AreEqual(new Vector3(-35, 0, 40), balls[1].position);
        AreEqual(new Vector3(10, 10, 10), balls[1].localScale);

        // Points -100, -60, …, 100 are 40 apart, past vision_space 30, so no pair is linked and no
        // cluster stays.
        Place(manager, Enumerable.Range(0, 6).Select(i => new Vector3(40 * i - 100, 0, 0)).ToArray());
        FrameLoop.Step();
        Assert.That(Named("ClusterBall(Clone)").Any(o => o.activeSelf), Is.False);
    }

    [Test]
    public void KeysSwitchModeAndScatterTheBoids()
    {
        BoidManager manager = Flock(5);
        TextWriter stdout = Console.Out;
        // Debug.Log writes to Console, so redirecting Console.Out captures the mode messages.
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Step calls Input.NextFrame first, so a key pressed before Step is down in that very
            // frame.
            Input.PressKey(KeyCode.Alpha3);
            FrameLoop.Step();
            Assert.That(BoidManager.mode2d, Is.False);
            Input.PressKey(KeyCode.Alpha2);
            FrameLoop.Step();
            Assert.That(BoidManager.mode2d, Is.True);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.That(log.ToString(), Is.EqualTo("3d" + Environment.NewLine + "2d" + Environment.NewLine));

        Place(manager, new Vector3[5]);
        Input.PressKey(KeyCode.I);
        FrameLoop.Step();
        Assert.That(manager.boid.Select(b => Vector3.Magnitude(b.pos)), Has.All.GreaterThan(0));
    }

    [Test]
    public void ReboundTurnsBackOnlyPastAWallMovingOutward()
    {
        // 3D mode is set before Flock so that height walls count as well as the side walls.
        BoidManager.mode2d = false;
        BoidManager manager = Flock(5);
        // Boids 0 and 2 stand past the same three walls, but only boid 0 moves outward on each
        // axis, so only its velocity flips; boid 4 is inside and keeps its own.
        Put(manager.boid[0], new Vector3(60, 250, -60), new Vector3(10, 10, -10));
        Put(manager.boid[1], new Vector3(-60, -10, 60), new Vector3(-10, -10, 10));
        Put(manager.boid[2], new Vector3(60, 250, -60), new Vector3(-10, -10, 10));
        Put(manager.boid[3], new Vector3(-60, -10, 60), new Vector3(10, 10, -10));
        Put(manager.boid[4], new Vector3(0, 100, 0), new Vector3(10, 10, 10));
        FrameLoop.Step();

        AreEqual(new Vector3(-10, -10, 10), manager.boid[0].vel);
        AreEqual(new Vector3(10, 10, -10), manager.boid[1].vel);
        AreEqual(new Vector3(-10, -10, 10), manager.boid[2].vel);
        AreEqual(new Vector3(10, 10, -10), manager.boid[3].vel);
        AreEqual(new Vector3(10, 10, 10), manager.boid[4].vel);
    }

    [Test]
    public void LimitVelocityKeepsDirectionAndConstrainHeightFlattensOnlyIn2D()
    {
        BoidManager manager = Flock(1);
        Put(manager.boid[0], new Vector3(0, 50, 0), new Vector3(300, 0, 400));
        FrameLoop.Step();
        // (300, 0, 400) has length 500; cut to 100 with its direction kept, it is (60, 0, 80).
        AreEqual(new Vector3(60, 0, 80), manager.boid[0].vel);
        Assert.That(manager.boid[0].pos.y, Is.Zero);

        BoidManager.mode2d = false;
        Place(manager, new Vector3(0, 50, 0));
        Assert.That(manager.boid[0].pos.y, Is.EqualTo(50));
    }

    [Test]
    public void PairExactlyVisionSpaceApartIsNotLinked()
    {
        BoidManager manager = Flock(2);
        manager.vision_space = 30;
        // The pair is exactly 30 apart, so neither the cluster count nor the connection takes a
        // distance equal to vision_space as linked.
        Place(manager, new Vector3(0, 0, 0), new Vector3(30, 0, 0));
        FrameLoop.Step();

        Assert.That(manager.GetComponent<BoidClusterAnalysis>().group, Is.Zero);
        Assert.That(Named("Connection(Clone)")[0].activeSelf, Is.False);
    }
}
