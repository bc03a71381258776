// The node-graph jobs (1 to 7, 16 and 17 of JOBS.md), played through DalsadexManager and the player loop.
using System.Collections.Generic;
using IxriTix;
using UnityEngine;
using Xunit;

public class GraphTests : HostTest
{
    static StartNode Start(ActionOnGOType type, params GameObject[] objects)
    {
        StartNode start = Node<StartNode>();
        start.type = type;
        start.objects.AddRange(objects);
        return start;
    }

    static EventNode Event(DalsadexDragType type, GameObject[] sources, params GameObject[] targets)
    {
        EventNode node = Node<EventNode>();
        node.actionType = type;
        node.srcGameObject.AddRange(sources);
        node.dstGameObject.AddRange(targets);
        return node;
    }

    static ActionOnGO Action(GameObject obj, ActionOnGOType type)
    {
        return new ActionOnGO { obj = obj, type = type };
    }

    [Fact]
    public void Tap_on_the_source_runs_the_end_actions_and_goes_back_after_the_end_clip()
    {
        KGAlgorithm.scenesNames.Add("menu");
        GameObject ball = Sprite("ball", 0, 0), cat = Sprite("cat", 3, 0);
        StartNode start = Start(ActionOnGOType.SHOW, ball, cat);
        EventNode click = Event(DalsadexDragType.CLICK, new[] { ball });
        click.endActionOnGO.Add(Action(ball, ActionOnGOType.HIDE));
        EndNode end = Node<EndNode>();
        end.secondsBeforeExit = 1;
        end.audioClip = Clip("bravo", 0.5f);
        Connect(start, click);
        Connect(click, end);
        Manager(start, click, end);

        Assert.True(ball.GetComponent<BoxCollider2D>().enabled);
        Assert.False(cat.GetComponent<BoxCollider2D>().enabled);
        Tap(cat);
        Assert.Equal("ball", Shown(ball));
        Tap(ball);
        Assert.Null(Shown(ball));
        Wait(1.2f);
        Assert.Contains("Sound: bravo", Log);
        Assert.Equal("level", Scene);
        Wait(0.6f);
        Assert.Equal("menu", Scene);
    }
}
