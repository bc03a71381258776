// The host's part for the tests: each test builds its scene in code, as a level designer would, and
// plays it frame by frame through the stand-in's player loop with the player's touches.
using System;
using System.IO;
using IxriTix;
using NodeEditorFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's scene, time and PlayerPrefs are static, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class HostTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected HostTest()
    {
        PlayerLoop.NewScene("level");
        PlayerPrefs.DeleteAll();
        KGAlgorithm.scenesNames.Clear();
        Console.SetOut(log);
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
    }

    public void Dispose() { Console.SetOut(console); }

    /// <summary>What the game wrote to the log, the sounds played among it.</summary>
    protected string Log { get { return log.ToString(); } }

    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    protected static Texture2D Texture(string name) { return new Texture2D(64, 64) { name = name }; }

    protected static AudioClip Clip(string name, float seconds = 1)
    {
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    protected static GameObject Sprite(string name, float x, float y, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        go.transform.parent = parent;
        go.AddComponent<SpriteRenderer>().sprite = Sprite(Texture(name));
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    protected static Sprite Sprite(Texture2D texture)
    {
        return UnityEngine.Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
    }

    protected static string Shown(GameObject go)
    {
        Sprite sprite = go.GetComponent<SpriteRenderer>().sprite;
        return sprite == null ? null : sprite.texture.name;
    }

    protected static T Node<T>() where T : Node, new()
    {
        return (T)ScriptableObject.CreateInstance<T>().Create(new Vector2(0, 0));
    }

    protected static void Connect(Node from, Node to, int output = 0, int input = 0)
    {
        from.Outputs[output].Connect(to.Inputs[input]);
    }

    /// <summary>A manager whose graph holds the nodes, started and past its 2 s without touches.</summary>
    protected static DalsadexManager Manager(params Node[] nodes)
    {
        NodeCanvas canvas = ScriptableObject.CreateInstance<NodeCanvas>();
        canvas.nodes.AddRange(nodes);
        DalsadexManager manager = new GameObject("manager").AddComponent<DalsadexManager>();
        manager.mainNodeCanvas = canvas;
        Wait(2.2f);
        return manager;
    }

    protected static void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 0.001f; t += 0.1f)
            PlayerLoop.Frame(0.1f);
    }

    protected static void Touch(TouchPhase phase, float x, float y, float dx = 0)
    {
        PlayerLoop.Frame(0.1f, new Touch { phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, 0), deltaTime = 0.1f });
    }

    protected static void Tap(GameObject go)
    {
        Touch(TouchPhase.Began, go.transform.position.x, go.transform.position.y);
        Touch(TouchPhase.Ended, go.transform.position.x, go.transform.position.y);
        Wait(0.2f);
    }

    /// <summary>Takes the first object, passes over the others in turn and lets go over the last.</summary>
    protected static void Drag(params GameObject[] path)
    {
        Vector3 at = path[0].transform.position;
        Touch(TouchPhase.Began, at.x, at.y);
        for (int i = 1; i < path.Length; i++)
        {
            Vector3 to = path[i].transform.position;
            Touch(TouchPhase.Moved, to.x, to.y, Math.Abs(to.x - at.x) + Math.Abs(to.y - at.y) + 2);
            at = to;
        }
        Touch(TouchPhase.Ended, at.x, at.y);
        Wait(0.2f);
    }
}
