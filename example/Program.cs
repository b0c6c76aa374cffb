// The start: it does the Unity editor's part. It builds the scene, then reads lines: up, down, left,
// right, space or shift press that key for one frame, a number runs that many frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;

// Build clears the static PlayerLoop first, so only the objects of this one scene take part in the
// frames run below.
var scene = Scene.Build();
var keys = new Dictionary<string, KeyCode> { ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["space"] = KeyCode.Space, ["shift"] = KeyCode.LeftShift };
string line;
// The loop ends when standard input ends, because ReadLine then returns null.
while ((line = Console.ReadLine()) != null) {
    line = line.Trim();
    // Input.Press holds the key only for the next Frame, which clears Input.pressed at its end. So
    // "space" gives exactly one frame in which GetKeyDown(Space) is true.
    if (keys.TryGetValue(line, out var key)) {
        Input.Press(key);
        PlayerLoop.Frame();
    }
    else if (int.TryParse(line, out int frames)) {
        for (int i = 0; i < frames; i++) {
            PlayerLoop.Frame();
        }
    }
    else {
        Console.WriteLine("type up, down, left, right, space, shift or a number of frames");
    }
    // The state is printed after every line, including a line that was not understood.
    var ball = scene.ball;
    Console.WriteLine($"t={PlayerLoop.time:F2} ball={ball.transform.position} velocity={ball.GetComponent<Rigidbody>().velocity} colour={ball.GetComponent<Renderer>().material.color} "
        + $"camera={scene.cam.transform.position} background={scene.cam.GetComponent<Camera>().backgroundColor} planes={GameObject.FindObjectsOfType<planescript>().Length} label=\"{scene.text.GetComponent<TextMeshProUGUI>().text}\"");
}

public class Scene
{
    public GameObject ball, cam, text, creator;

    // Builds the objects that the scripts' fields name, wired as the game's Unity scene wires them.
    public static Scene Build()
    {
        PlayerLoop.Clear();
        var s = new Scene { ball = new GameObject("ball"), cam = new GameObject("camera"), text = new GameObject("text"), creator = new GameObject("planes") };
        s.text.AddComponent<TextMeshProUGUI>();

        s.ball.transform.position = new Vector3(0, 5, 0);
        s.ball.AddComponent<Rigidbody>();
        s.ball.AddComponent<MeshRenderer>();
        s.ball.AddComponent<Collider>();
        // Start runs in the order of the objects (ball, camera, text, planes) and of the
        // components within each object. So the ball's scripts start before PlaneCreator.
        var main = s.ball.AddComponent<MainScript>();
        main.chuck = s.ball.AddComponent<ChuckSubInstance>();
        main.player_obj = s.ball;
        main.textobj = s.text;

        var camera = s.cam.AddComponent<Camera>();
        s.cam.AddComponent<CameraFollow>().ball = s.ball;
        var moad = s.cam.AddComponent<RainbowMoad>();
        // cam and myColors are private fields, so they can only be filled by reflection.
        Set(moad, "cam", camera);
        Set(moad, "myColors", new[] { new Color(1, 0.5f, 0.5f, 1), new Color(0.5f, 1, 0.5f, 1), new Color(0.5f, 0.5f, 1, 1) });

        // A prefab stays out of the frames. Only the copies that PlaneCreator instantiates move,
        // collide and run scripts.
        var plane = new GameObject("plane", true);
        plane.AddComponent<MeshRenderer>();
        plane.AddComponent<Collider>().size = new Vector3(10, 1, 10);
        plane.AddComponent<planescript>();
        var sieve = new GameObject("sieve", true);
        sieve.AddComponent<MeshRenderer>();
        // The sieve's box is 1000 × 1 × 1000, against 10 × 1 × 10 for a plane.
        sieve.AddComponent<Collider>().size = new Vector3(1000, 1, 1000);

        var pc = s.creator.AddComponent<PlaneCreator>();
        pc.plane_prefab = plane;
        pc.sieve_prefab = sieve;
        pc.colors = new[] { new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1) };
        pc.sphere_obj = s.ball;
        Set(pc, "cam", camera);

        var move = s.ball.AddComponent<PlayerMove>();
        move.pc = pc;
        move.sc = main;
        move.cam = camera;
        return s;
    }

    // Fills a [SerializeField] private field, as Unity's scene loader does.
    public static void Set(object script, string field, object value) => script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
}
