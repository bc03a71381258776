// The host's part (Unity's, in the game): it builds one small scene in code, as a level designer
// would, with a DalsadexManager whose graph is StartNode -> EventNode (DROP) -> EndNode, plays it
// with a scripted drag of the apple onto the basket, and prints what happened.
using System;
using NodeEditorFramework;
using UnityEngine;
using UnityEngine.SceneManagement;

class Program
{
    /// <summary>
    /// Gives the object a sprite whose 64 by 64 texture carries the object's own name, with a
    /// centred pivot, plus a BoxCollider2D, so Show can tell which picture an object wears from the
    /// texture name alone.
    /// </summary>
    static GameObject SpriteObject(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        Texture2D texture = new Texture2D(64, 64) { name = name };
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// The touches go only into the first 0.1 s frame, then empty 0.1 s frames follow while t stays
    /// under seconds; Frames(0.1f, touch) is exactly one frame because t starts equal to 0.1f, and
    /// Frames(0.5f, touch) is the touch frame and about four more.
    /// </summary>
    static void Frames(float seconds, params Touch[] touches)
    {
        PlayerLoop.Frame(0.1f, touches);
        for (float t = 0.1f; t < seconds; t += 0.1f)
            PlayerLoop.Frame(0.1f);
    }

    /// <summary>
    /// The finger moves only along x: dx is the horizontal step since the last frame, and deltaTime
    /// matches the 0.1 s frames that Frames plays.
    /// </summary>
    static Touch Finger(TouchPhase phase, float x, float y, float dx)
    {
        return new Touch { phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, 0), deltaTime = 0.1f };
    }

    /// <summary>
    /// Prints the KigaState state, the name of the sprite's texture (or none when no sprite is set)
    /// and the position with one decimal.
    /// </summary>
    static void Show(GameObject go)
    {
        Sprite sprite = go.GetComponent<SpriteRenderer>().sprite;
        Console.WriteLine("* " + go.name + ": state " + KigaState.getState(go) + ", sprite "
            + (sprite != null ? sprite.texture.name : "none") + ", at " + go.transform.position);
    }

    static void Main()
    {
        // The player came from the menu to this level.
        PlayerLoop.NewScene("menu");
        // One frame runs between the change and the print, which reads the active scene from
        // SceneManager.
        DalsadexUtils.changeScene("fruit");
        PlayerLoop.Frame(0.1f);
        Console.WriteLine("* scene: " + SceneManager.GetActiveScene().name);

        // Positions given to Finger below use the same numbers as the sprites' positions, and the
        // camera maps screen to world one to one.
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        // Apple at (0, 0), pear at (0, 3) and basket at (3, 0): each drag below starts on apple or
        // pear and ends on the basket.
        GameObject apple = SpriteObject("apple", 0, 0);
        GameObject pear = SpriteObject("pear", 0, 3);
        GameObject basket = SpriteObject("basket", 3, 0);

        // Create makes and returns a new node with its ports and its rect at the given position,
        // as EventNode.Create does, so its Node result is cast back.
        StartNode start = (StartNode)ScriptableObject.CreateInstance<StartNode>().Create(new Vector2(0, 0));
        start.type = ActionOnGOType.SHOW;
        start.objects.AddRange(new[] { apple, pear, basket });
        EventNode drop = (EventNode)ScriptableObject.CreateInstance<EventNode>().Create(new Vector2(150, 0));
        drop.actionType = DalsadexDragType.DROP;
        drop.srcGameObject.Add(apple);
        drop.dstGameObject.Add(basket);
        drop.endActionOnGO.Add(new ActionOnGO { obj = apple, type = ActionOnGOType.HIDE });
        // AudioClip.Create sets length to samples / frequency, so "yes" lasts 22050 / 44100 = 0.5
        // s and "bravo" below lasts 1 s.
        drop.endSound.audioClip = AudioClip.Create("yes", 22050, 1, 44100, false);
        EndNode end = (EndNode)ScriptableObject.CreateInstance<EndNode>().Create(new Vector2(400, 0));
        end.secondsBeforeExit = 1;
        end.audioClip = AudioClip.Create("bravo", 44100, 1, 44100, false);
        // Port 0 of each node links to port 0 of the next, giving the chain StartNode -> EventNode
        // -> EndNode.
        start.Outputs[0].Connect(drop.Inputs[0]);
        drop.Outputs[0].Connect(end.Inputs[0]);
        NodeCanvas canvas = ScriptableObject.CreateInstance<NodeCanvas>();
        canvas.nodes.AddRange(new Node[] { start, drop, end });
        // The manager is added last, so every object and the whole canvas already exist when it
        // gets its canvas.
        new GameObject("manager").AddComponent<DalsadexManager>().mainNodeCanvas = canvas;

        // The manager takes no touches for its first 2 seconds.
        Frames(2.5f);
        // The pear starts at (0, 3), moves 3 along x onto the basket at (3, 0), then lifts.
        Console.WriteLine("* the pear is no source: a drag of it onto the basket changes nothing");
        Frames(0.1f, Finger(TouchPhase.Began, 0, 3, 0));
        Frames(0.1f, Finger(TouchPhase.Moved, 3, 0, 3));
        Frames(0.5f, Finger(TouchPhase.Ended, 3, 0, 0));
        Show(pear);
        Show(apple);
        Console.WriteLine("* the apple is dragged onto the basket");
        Frames(0.1f, Finger(TouchPhase.Began, 0, 0, 0));
        // Two steps of 1.5 bring the apple from (0, 0) to the basket at (3, 0) while the finger is
        // still down.
        Frames(0.1f, Finger(TouchPhase.Moved, 1.5f, 0, 1.5f));
        Frames(0.1f, Finger(TouchPhase.Moved, 3, 0, 1.5f));
        // Printed before the finger lifts, so the apple's mid-drag position shows.
        Show(apple);
        Frames(0.5f, Finger(TouchPhase.Ended, 3, 0, 0));
        Show(apple);
        Show(basket);
        // Three seconds cover the end node's one second before exit plus the 1 s bravo clip; then
        // the scene name is printed again.
        Frames(3);
        Console.WriteLine("* scene: " + SceneManager.GetActiveScene().name);
    }
}
