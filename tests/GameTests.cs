// Runs the game as the start joins it: the scene of example/, the stand-in's frames and the real ChucK.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit makes a new GameTests for each test, so each test gets a fresh scene. Tests run one at
    /// a time because the PlayerLoop and Input are static.
    /// </summary>
    Scene scene = Scene.Build();
    PlaneCreator pc => scene.creator.GetComponent<PlaneCreator>();
    Rigidbody rb => scene.ball.GetComponent<Rigidbody>();
    string label => scene.text.GetComponent<TextMeshProUGUI>().text;
    Color background => scene.cam.GetComponent<Camera>().backgroundColor;

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) {
            PlayerLoop.Frame();
        }
    }

    /// <summary>
    /// Only active objects are found, so the prefab, which is never in the loop, is not counted.
    /// </summary>
    static GameObject[] Planes() => GameObject.FindObjectsOfType<planescript>().Select(p => p.gameObject).ToArray();
    static Color ColorOf(GameObject o) => o.GetComponent<Renderer>().material.color;
    /// <summary>
    /// Positions are float sums, so they are compared within 0.001.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3, $"{expected} != {actual}");

    [Fact]
    public void TreeGrowsThreeLevelsFromItsRoot()
    {
        // The level is set before the first frame, so it is in place when the scripts' Start runs.
        pc.xyzLevel = new Vector3(1, -2, 0);
        Run(1);
        var root = Planes().Single();
        Assert.Equal("0", root.name);
        Assert.Equal(new Vector3(6, -6, 0), root.transform.position);
        Assert.Equal(Color.black, ColorOf(root));

        // ToList runs the Where lambda once per index, in order, so each index runs one frame.
        // Index i is the frame after the first, which starts at time (i + 1) × 0.02. A plane count
        // that rises at index 7 is recorded as 0.16.
        var grown = Enumerable.Range(0, 50).Where(_ => {
            int before = Planes().Length;
            Run(1);
            return Planes().Length > before;
        }).Select(frame => MathF.Round((frame + 1) * PlayerLoop.deltaTime, 2)).ToList();
        Assert.Equal(new[] { 0.16f, 0.32f, 0.48f }, grown);

        var planes = Planes();
        // The plane names are exactly "0" up to "n-1" with no gap.
        Assert.Equal(Enumerable.Range(0, planes.Length).Select(i => i.ToString()), planes.Select(p => p.name).OrderBy(int.Parse));
        // Planes "1" to "4" carry pc.colors in order.
        Assert.Equal(pc.colors, Enumerable.Range(1, 4).Select(i => ColorOf(planes.Single(p => p.name == i.ToString()))));
        // No two planes share a position.
        Assert.Equal(planes.Length, planes.Select(p => p.transform.position).Distinct().Count());
    }

    [Fact]
    public void EachKeyGivesOneImpulseAFrame()
    {
        // The first frame runs every Start, so later frames measure only the keys.
        Run(1);
        // The change a frame with these keys makes beyond a frame without them.
        Vector3 Push(params KeyCode[] keys) {
            rb.velocity = default;
            foreach (var key in keys) {
                Input.Press(key);
            }
            Run(1);
            var pushed = rb.velocity;
            rb.velocity = default;
            Run(1);
            return pushed - rb.velocity;
        }
        var force = scene.ball.GetComponent<PlayerMove>().forceAmount;
        Near(Vector3.forward * force, Push(KeyCode.UpArrow));
        Near(Vector3.back * force, Push(KeyCode.DownArrow));
        Near(Vector3.left * force, Push(KeyCode.LeftArrow));
        Near(Vector3.right * force, Push(KeyCode.RightArrow));
        Near(Vector3.up * force, Push(KeyCode.Space));
        Near(Vector3.down * force, Push(KeyCode.LeftShift));
        // With shift, left and up held together, only the forward push is expected.
        Near(Vector3.forward * force, Push(KeyCode.LeftShift, KeyCode.LeftArrow, KeyCode.UpArrow));
    }

    [Fact]
    public void BallGlowsWithItsVerticalSpeed()
    {
        foreach (var speed in new[] { -40f, 100f }) {
            rb.velocity = new Vector3(0, speed, 0);
            Run(1);
            // The velocity read here is the one after the frame. -40 becomes -40.1962, × 1.75 =
            // 70.34, giving a grey of about 0.55. 100 becomes 99.8038, × 1.75 = 174.66, which is
            // capped at 128 and gives 1.
            float grey = Math.Min(Math.Abs(rb.velocity.y) * 1.75f, 128) / 128;
            var material = scene.ball.GetComponent<Renderer>().material;
            Assert.Equal(new Color(grey, grey, grey, 1), material.GetColor("_Color"));
            Assert.Equal(new Color(grey, grey, grey, 1), material.GetColor("_EmissionColor"));
        }
    }

    [Fact]
    public void CameraStaysAboveTheBall()
    {
        Run(30);
        Assert.Equal(scene.ball.transform.position + new Vector3(0, 7.5f, 0), scene.cam.transform.position);
    }

    [Fact]
    public void PassingAPlaneSendsItAndGrowsATreeFromIt()
    {
        // By time 0.2 the first growth, at 0.16, has happened, so plane "2" exists.
        Run(10);
        var plane = Planes().Single(p => p.name == "2");
        var spot = plane.transform.position;
        scene.ball.transform.position = spot;
        // The label is expected to show 70.4 as 70.
        scene.ball.GetComponent<PlayerMove>().amount = 70.4f;
        Run(1);
        Assert.Equal("0", pc.daddy_plane.name);
        Near(spot, pc.daddy_plane.transform.position);
        Assert.Equal(ColorOf(plane), ColorOf(pc.daddy_plane));
        Assert.Equal(ColorOf(plane), background);
        Run(6);
        Assert.Equal("plane 2 hit 70", label);
    }

    [Fact]
    public void FallingIntoTheSieveGrowsATreeAroundTheBall()
    {
        Run(1);
        var colour = new Color(0.2f, 0.4f, 0.6f, 1);
        pc.daddy_plane.GetComponent<Renderer>().material.color = colour;
        // hitPlane is called directly, without any collision.
        scene.ball.GetComponent<MainScript>().hitPlane("3", 50);
        Run(6);
        Assert.Equal("plane 3 hit 50", label);
        // With the ball 200 below the root, the next frame is expected to put it back at the
        // root's position, keep the root's colour, turn the background white and, six frames
        // later, empty the label.
        scene.ball.transform.position = pc.daddy_plane.transform.position + new Vector3(0, -200, 0);
        Run(1);
        Near(scene.ball.transform.position, pc.daddy_plane.transform.position);
        Assert.Equal(colour, ColorOf(pc.daddy_plane));
        Assert.Equal(Color.white, background);
        Run(6);
        Assert.Equal("", label);
    }

    [Fact]
    public void RainbowCyclesItsColoursAndSetColorKeepsItsPlace()
    {
        var moad = scene.cam.GetComponent<RainbowMoad>();
        var colours = new[] { Color.black, Color.white, new Color(1, 0, 0, 1) };
        Scene.Set(moad, "myColors", colours);
        moad.CycleColor();
        moad.CycleColor();
        Assert.Equal(colours[1], background);
        // SetColor changes the background but not the place in the cycle. The next cycles go on to
        // colours[2] and then wrap to colours[0].
        moad.SetColor(new Color(0, 1, 0, 1));
        Assert.Equal(new Color(0, 1, 0, 1), background);
        moad.CycleColor();
        Assert.Equal(colours[2], background);
        moad.CycleColor();
        Assert.Equal(colours[0], background);
    }

    [Fact]
    public void HitStrengthIsClampedBeforeRounding()
    {
        Run(1);
        // 130.6 is expected to show as 128 and -3.7 as 0.
        foreach (var (amount, shown) in new[] { (130.6f, 128), (-3.7f, 0) }) {
            scene.ball.GetComponent<MainScript>().hitPlane("7", amount);
            Run(6);
            Assert.Equal($"plane 7 hit {shown}", label);
        }
    }

    [Fact]
    public void SpreadFollowsTheYLevelModFour()
    {
        pc.xyzLevel = new Vector3(0, -5, 0);
        Run(10);
        Near(new Vector3(-24, -63, 0), Planes().Single(p => p.name == "1").transform.position);
    }

    [Fact]
    public void PassingTheRootOnlyHidesIt()
    {
        Run(1);
        var root = pc.daddy_plane;
        scene.ball.transform.position = root.transform.position;
        Run(6);
        Assert.Same(root, pc.daddy_plane);
        Assert.False(root.GetComponent<MeshRenderer>().enabled);
        // default is Color(0, 0, 0, 0), not Color.black, whose alpha is 1. So the background was
        // never set.
        Assert.Equal(default, background);
        Assert.Equal("", label);
    }
}
