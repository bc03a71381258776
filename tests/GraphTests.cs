// The node-graph jobs, played through DalsadexManager and the player loop.
using System.Collections.Generic;
using IxriTix;
using NodeEditorFramework;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact builds a level in code with the helpers below and those of HostTest (Sprite, Node,
/// Connect, Manager), drives it with Tap, Drag, Touch and Wait, and checks Shown texture names,
/// KigaState states, Log lines, colliders and Scene.
/// </summary>
public class GraphTests : HostTest
{
    /// <summary>
    /// The start node applies type, SHOW or HIDE, to the listed objects when the graph starts.
    /// </summary>
    static StartNode Start(ActionOnGOType type, params GameObject[] objects)
    {
        StartNode start = Node<StartNode>();
        start.type = type;
        start.objects.AddRange(objects);
        return start;
    }

    /// <summary>
    /// Sources come as an array so the targets can follow as params; CLICK events pass no targets.
    /// </summary>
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
        // The scene to go back to is listed before the graph is built; the level itself runs in
        // the scene named level.
        KGAlgorithm.scenesNames.Add("menu");
        GameObject ball = Sprite("ball", 0, 0), cat = Sprite("cat", 3, 0), back = Sprite("back", 6, 0);
        back.AddComponent<backToMenu>();
        StartNode start = Start(ActionOnGOType.SHOW, ball, cat);
        EventNode click = Event(DalsadexDragType.CLICK, new[] { ball });
        click.endActionOnGO.Add(Action(ball, ActionOnGOType.HIDE));
        EndNode end = Node<EndNode>();
        end.secondsBeforeExit = 1;
        end.audioClip = Clip("bravo", 0.5f);
        Connect(start, click);
        Connect(click, end);
        Manager(start, click, end);

        // Before any touch, only the waiting event's source and the back button take touches: cat
        // is shown by the start node, yet its collider is expected to be off.
        Assert.True(ball.GetComponent<BoxCollider2D>().enabled);
        Assert.True(back.GetComponent<BoxCollider2D>().enabled);
        Assert.False(cat.GetComponent<BoxCollider2D>().enabled);
        // Tapping a shown object that is no source leaves the ball as it was.
        Tap(cat);
        Assert.Equal("ball", Shown(ball));
        Tap(ball);
        Assert.Null(Shown(ball));
        // The end node has secondsBeforeExit 1 and a 0.5 s bravo clip: at 1.2 s the clip is
        // expected in the log but the scene is still level, and by 1.8 s, past 1 + 0.5, it is
        // menu.
        Wait(1.2f);
        Assert.Contains("Sound: bravo", Log);
        Assert.Equal("level", Scene);
        Wait(0.6f);
        Assert.Equal("menu", Scene);
    }

    [Fact]
    public void Drop_on_the_target_runs_the_end_actions_and_the_object_goes_back()
    {
        GameObject apple = Sprite("apple", 0, 0), basket = Sprite("basket", 3, 0), box = Sprite("box", 0, 3);
        Animator sway = apple.AddComponent<Animator>();
        EventNode drop = Event(DalsadexDragType.DROP, new[] { apple }, basket);
        drop.endActionOnGO.Add(Action(basket, ActionOnGOType.HIDE));
        drop.endActionOnGO.Add(Action(apple, ActionOnGOType.HIDE));
        drop.endSound.audioClip = Clip("yes");
        Connect(Start(ActionOnGOType.SHOW, apple, basket, box), drop);
        // The start node was built inline, so it is reached back through the event's input
        // connection to hand it to Manager.
        Manager(drop.Inputs[0].connection.body, drop);

        // A drop on box, which is no target, leaves the basket shown.
        Drag(apple, box);
        Assert.Equal("basket", Shown(basket));
        Drag(apple, basket);
        Assert.Null(Shown(basket));
        Assert.Contains("Sound: yes", Log);
        // After the drop on the target, the apple is expected back at its start (0, 0), white and
        // with its Animator off; with no node after the event, the token list ends empty.
        Assert.Equal(new Vector3(0, 0, 0), apple.transform.position);
        Assert.Equal(Color.white, apple.GetComponent<Renderer>().material.GetColor("_Color"));
        Assert.False(sway.enabled);
        Assert.Empty(Token.tokenList);
    }

    [Fact]
    public void A_fake_target_plays_the_fake_sound_and_starts_the_cooldown_and_repeats_count_steps()
    {
        GameObject apple = Sprite("apple", 0, 0), basket = Sprite("basket", 3, 0), bin = Sprite("bin", 0, 3);
        // Bin is a target and also a fake one, so a drop on it plays the fake sound.
        EventNode drop = Event(DalsadexDragType.DROP, new[] { apple }, basket, bin);
        drop.fakeObjects.Add(bin);
        drop.fakeSound.audioClip = Clip("no");
        drop.repeated = 2;
        // The cooldown in the title is durationTime 2, started by the fake drop; the basket states
        // expected after the three drops are 1, then 2 once the step MOVE_UP has run, then 0 when
        // the end HIDE of the last of repeated 2 has run.
        drop.durationTime = 2;
        drop.stepActionOnGO.Add(Action(basket, ActionOnGOType.MOVE_UP));
        drop.endActionOnGO.Add(Action(basket, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, apple, basket, bin);
        Connect(start, drop);
        Manager(start, drop);

        Drag(apple, bin);
        Assert.Contains("Sound: no", Log);
        Drag(apple, basket);
        Assert.Equal(1, KigaState.getState(basket));
        Wait(1);
        Drag(apple, basket);
        Assert.Equal(2, KigaState.getState(basket));
        Wait(1);
        Drag(apple, basket);
        Assert.Equal(0, KigaState.getState(basket));
    }

    [Fact]
    public void Holding_over_the_target_runs_the_end_actions_but_not_over_a_fake_one()
    {
        GameObject bee = Sprite("bee", 0, 0), flower = Sprite("flower", 3, 0), weed = Sprite("weed", 0, 3);
        Animator wings = bee.AddComponent<Animator>();
        // Flower and weed are both targets of the hold, and weed is fake: hovering over it plays
        // buzz while the bee is expected to follow the finger to (0, 3).
        EventNode hold = Event(DalsadexDragType.DRAG, new[] { bee }, flower, weed);
        hold.fakeObjects.Add(weed);
        hold.fakeSound.audioClip = Clip("buzz");
        hold.endActionOnGO.Add(Action(flower, ActionOnGOType.MOVE_UP));
        EventNode again = Event(DalsadexDragType.DRAG, new[] { bee }, flower), tapWeed = Event(DalsadexDragType.CLICK, new[] { weed });
        again.untouchObjAfterFinished = true;
        again.endActionOnGO.Add(Action(flower, ActionOnGOType.MOVE_UP));
        StartNode start = Start(ActionOnGOType.SHOW, bee, flower, weed);
        Connect(start, hold);
        // hold links on to both again and tapWeed.
        Connect(hold, again);
        Connect(hold, tapWeed);
        Manager(start, hold, again, tapWeed);

        Touch(TouchPhase.Began, 0, 0);
        Touch(TouchPhase.Moved, 0, 3, 3);
        Assert.Contains("Sound: buzz", Log);
        Assert.Equal(new Vector3(0, 3, 0), bee.transform.position);
        Wait(0.2f);
        // Over the flower the end MOVE_UP runs once, giving state 2; a second move over it in the
        // same touch is expected to leave 2, so again does not finish during this hold.
        Touch(TouchPhase.Moved, 3, 0, 6);
        Assert.Equal(2, KigaState.getState(flower));
        Touch(TouchPhase.Moved, 3, 0, 6);
        Assert.Equal(2, KigaState.getState(flower));
        // Lifting puts the bee back at (0, 0); a fresh drag onto the flower finishes again, giving
        // state 3, and with untouchObjAfterFinished the bee's Animator stays on, unlike the
        // source's Animator in the drop test.
        Touch(TouchPhase.Ended, 3, 0);
        Assert.Equal(new Vector3(0, 0, 0), bee.transform.position);
        Drag(bee, flower);
        Assert.Equal(3, KigaState.getState(flower));
        Assert.True(wings.enabled);
    }

    [Fact]
    public void A_match_compares_the_pattern_with_the_touched_object()
    {
        GameObject red = Sprite("red", 0, 0), blue = Sprite("blue", 0, 2), box = Sprite("box", 4, 0);
        GameObject pattern = Sprite("pattern", 8, 8);
        // The pattern wears red's texture object, so only red is expected to match.
        pattern.GetComponent<SpriteRenderer>().sprite = Sprite(red.GetComponent<SpriteRenderer>().sprite.texture);
        EventNode match = Event(DalsadexDragType.MATCH, new[] { red, blue }, box);
        match.patterGameObject = pattern;
        match.stepSound.audioClip = Clip("again");
        match.endActionOnGO.Add(Action(box, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, red, blue, box);
        Connect(start, match);
        Manager(start, match);

        // Blue does not match, so the step sound plays and the box stays; red matches, the end
        // HIDE runs and no token is left.
        Drag(blue, box);
        Assert.Contains("Sound: again", Log);
        Assert.Equal("box", Shown(box));
        Drag(red, box);
        Assert.Null(Shown(box));
        Assert.Empty(Token.tokenList);
    }

    [Fact]
    public void A_match_compares_the_pattern_with_the_compare_object_paired_with_the_source()
    {
        GameObject left = Sprite("left", 0, 0), right = Sprite("right", 0, 2), box = Sprite("box", 4, 0);
        GameObject leftCard = Sprite("leftCard", 8, 0), rightCard = Sprite("rightCard", 8, 2);
        EventNode match = Event(DalsadexDragType.MATCH, new[] { left, right }, box);
        // Compare objects pair with sources by index, left with leftCard and right with rightCard;
        // the pattern is rightCard itself, so only dragging right is expected to match.
        match.compareGameObjects.AddRange(new[] { leftCard, rightCard });
        match.patterGameObject = rightCard;
        match.endActionOnGO.Add(Action(box, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, left, right, box);
        Connect(start, match);
        Manager(start, match);

        Drag(left, box);
        Assert.Equal("box", Shown(box));
        Drag(right, box);
        Assert.Null(Shown(box));
    }

    [Fact]
    public void Tracing_over_the_targets_in_turn_draws_the_line_then_hides_them()
    {
        GameObject pen = Sprite("pen", 0, 0), a = Sprite("a", 2, 0), b = Sprite("b", 4, 0), c = Sprite("c", 6, 0);
        DigitalRuby.FastLineRenderer.FastLineRenderer line = new GameObject("line").AddComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>();
        // Targets a, b, c are traced in this order, and repeated 3 gives one step per target.
        EventNode round = Event(DalsadexDragType.ROUND, new[] { pen }, a, b, c);
        round.repeated = 3;
        round.activeTexture = Texture("lit");
        round.deactiveTexture = Texture("dim");
        round.lineGameObject = line.gameObject;
        round.endActionOnGO.Add(Action(pen, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, pen);
        EndNode end = Node<EndNode>();
        KGAlgorithm.scenesNames.Add("menu");
        Connect(start, round);
        Connect(round, end);
        Manager(start, round, end);

        // At the start, the next target wears the active texture and the rest wear the inactive
        // one.
        Assert.Equal(new[] { "lit", "dim", "dim" }, new[] { Shown(a), Shown(b), Shown(c) });
        Touch(TouchPhase.Began, 0, 0);
        // The finger passes b before a, which is expected to count for nothing; reaching a lights
        // b, dims a and puts a's position into the line.
        Touch(TouchPhase.Moved, 4, 0, 4);
        Touch(TouchPhase.Moved, 2, 0, 2);
        Wait(0.2f);
        Assert.Equal(new[] { "dim", "lit", "dim" }, new[] { Shown(a), Shown(b), Shown(c) });
        Assert.Equal(new List<Vector3> { a.transform.position }, line.Points);
        Touch(TouchPhase.Moved, 4, 0, 2);
        Touch(TouchPhase.Moved, 5, 1, 2);
        // While tracing, the line holds the reached targets plus the finger's current point, here
        // (5, 1, 0) after a and b.
        Assert.Equal(new List<Vector3> { a.transform.position, b.transform.position, new Vector3(5, 1, 0) }, line.Points);
        Touch(TouchPhase.Moved, 6, 0, 2);
        // Reaching c is the third step; 0.2 s after the lift, all targets and the pen are hidden,
        // and 0.3 s later the end node has gone back to menu.
        Touch(TouchPhase.Ended, 6, 0);
        Wait(0.2f);
        Assert.Equal(new string[] { null, null, null, null }, new[] { Shown(a), Shown(b), Shown(c), Shown(pen) });
        Wait(0.3f);
        Assert.Equal("menu", Scene);
    }

    [Fact]
    public void With_resetSteps_lifting_the_finger_starts_the_trace_again()
    {
        GameObject pen = Sprite("pen", 0, 0), a = Sprite("a", 2, 0), b = Sprite("b", 4, 0);
        EventNode round = Event(DalsadexDragType.ROUND, new[] { pen }, a, b);
        round.repeated = 2;
        // With resetSteps, lifting the finger after reaching a drops the progress: a is lit again
        // as the first target, and b, with no deactiveTexture set, is expected to show nothing.
        round.resetSteps = true;
        round.activeTexture = Texture("lit");
        StartNode start = Start(ActionOnGOType.SHOW, pen);
        Connect(start, round);
        Manager(start, round);

        Touch(TouchPhase.Began, 0, 0);
        Touch(TouchPhase.Moved, 2, 0, 2);
        Wait(0.2f);
        Assert.Equal("lit", Shown(b));
        Touch(TouchPhase.Ended, 2, 0);
        Wait(0.2f);
        Assert.Equal(new[] { "lit", null }, new[] { Shown(a), Shown(b) });
    }

    [Fact]
    public void A_circle_trace_lights_the_first_target_again_after_the_last()
    {
        GameObject pen = Sprite("pen", 0, 0), a = Sprite("a", 2, 0), b = Sprite("b", 4, 0);
        EventNode round = Event(DalsadexDragType.ROUND, new[] { pen }, a, b);
        // With isCircle and repeated 3 the order is a, b, a: after a and b, a is lit once more,
        // and the third step, on a, ends the event and hides the pen.
        round.repeated = 3;
        round.isCircle = true;
        round.activeTexture = Texture("lit");
        round.endActionOnGO.Add(Action(pen, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, pen);
        Connect(start, round);
        Manager(start, round);

        Touch(TouchPhase.Began, 0, 0);
        Touch(TouchPhase.Moved, 2, 0, 2);
        Touch(TouchPhase.Moved, 4, 0, 2);
        Wait(0.2f);
        Assert.Equal(new[] { "lit", null }, new[] { Shown(a), Shown(b) });
        Touch(TouchPhase.Moved, 2, 0, 2);
        Touch(TouchPhase.Ended, 2, 0);
        Wait(0.2f);
        Assert.Null(Shown(pen));
    }

    [Fact]
    public void Check_boxes_complete_the_event_only_when_exactly_the_right_ones_are_shown()
    {
        // src is an inactive object named src, used as the step action's object; the boxes are
        // checkbox sprites made with each fruit's transform.
        GameObject src = new GameObject("src");
        src.SetActive(false);
        GameObject apple = Sprite("apple", 0, 0), pear = Sprite("pear", 2, 0), stone = Sprite("stone", 4, 0);
        GameObject[] boxes = { Sprite("checkbox", 0, -1, apple.transform), Sprite("checkbox", 2, -1, pear.transform), Sprite("checkbox", 4, -1, stone.transform) };
        GameObject done = Sprite("done", 0, 4);
        EventNode check = Event(DalsadexDragType.CHECKBOX_CLICK, new[] { apple, pear, stone });
        // The right set is the textures of apple and pear; the event ends only when the checked
        // objects match it exactly.
        check.textures.Add(apple.GetComponent<SpriteRenderer>().sprite.texture);
        check.textures.Add(pear.GetComponent<SpriteRenderer>().sprite.texture);
        check.stepActionOnGO.Add(Action(src, ActionOnGOType.CHANGE_TEXTURE_TO_NEXT));
        check.endActionOnGO.Add(Action(done, ActionOnGOType.SHOW));
        StartNode start = Start(ActionOnGOType.HIDE, done);
        Connect(start, check);
        Manager(start, check);

        // The boxes start hidden; a tap shows its object's box, and a second tap hides it again.
        Assert.Equal(new string[] { null, null, null }, System.Array.ConvertAll(boxes, Shown));
        Tap(apple);
        Tap(stone);
        Assert.Equal(new[] { "checkbox", null, "checkbox" }, System.Array.ConvertAll(boxes, Shown));
        // With apple, pear and stone all checked the set is not exact, so done stays hidden;
        // unchecking stone leaves exactly apple and pear, and done shows.
        Tap(pear);
        Assert.Null(Shown(done));
        Tap(stone);
        Assert.Equal("done", Shown(done));
        Assert.Empty(Token.tokenList);
    }

    [Fact]
    public void A_wait_moves_on_after_stepTime_once_its_condition_objects_show_their_textures()
    {
        GameObject lamp = Sprite("lamp", 0, 0), door = Sprite("door", 3, 0);
        EventNode click = Event(DalsadexDragType.CLICK, new[] { lamp });
        click.endActionOnGO.Add(new ActionOnGO { obj = lamp, type = ActionOnGOType.CHANGE_TEXTURE, texture = Texture("on") });
        WaitNode wait = Node<WaitNode>();
        wait.stepTime = 1;
        wait.conditionObjects.Add(lamp);
        // The condition texture is the very texture the click puts on the lamp.
        wait.conditionTextures.Add(click.endActionOnGO[0].texture);
        wait.endActionOnGO.Add(Action(door, ActionOnGOType.SHOW));
        StartNode start = Start(ActionOnGOType.HIDE, door);
        Connect(start, click);
        // The start feeds both the click and the wait, so the two run side by side.
        Connect(start, wait);
        Manager(start, click, wait);

        // After 2 s with the lamp unchanged, the door is still hidden; once the lamp shows on, the
        // door is expected within 1.2 s, past stepTime 1.
        Wait(2);
        Assert.Null(Shown(door));
        Tap(lamp);
        Assert.Equal("on", Shown(lamp));
        Wait(1.2f);
        Assert.Equal("door", Shown(door));
    }

    [Fact]
    public void A_repeated_wait_runs_its_step_actions_each_interval_before_the_end_actions()
    {
        GameObject counter = Sprite("counter", 0, 0), door = Sprite("door", 3, 0);
        WaitNode wait = Node<WaitNode>();
        wait.stepTime = 1.5f;
        // With repeated 3 and stepTime 1.5, the counter is expected at 2 right after the start and
        // at 3 after one interval; after the second interval the end HIDE takes the door and the
        // counter stays at 3.
        wait.repeated = 3;
        wait.stepActionOnGO.Add(Action(counter, ActionOnGOType.MOVE_UP));
        wait.endActionOnGO.Add(Action(door, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, counter, door);
        Connect(start, wait);
        Manager(start, wait);

        Assert.Equal(2, KigaState.getState(counter));
        Wait(1.5f);
        Assert.Equal(3, KigaState.getState(counter));
        Assert.Equal("door", Shown(door));
        Wait(1.5f);
        Assert.Null(Shown(door));
        Assert.Equal(3, KigaState.getState(counter));
    }

    [Fact]
    public void A_random_node_gives_each_object_its_own_texture_and_shuffles_the_positions()
    {
        GameObject a = Sprite("a", 0, 0), b = Sprite("b", 1, 0), p = Sprite("p", 5, 5), q = Sprite("q", 7, 7);
        RandomNode random = Node<RandomNode>();
        random.oneTexturePerGO = true;
        random.randomObjects.AddRange(new[] { a, b });
        random.randomTextures.AddRange(new[] { Texture("sun"), Texture("moon") });
        random.randomPositions.AddRange(new[] { p, q });
        StartNode start = Start(ActionOnGOType.SHOW, a, b);
        Connect(start, random);
        Manager(start, random);

        // SortedSets make the checks order-free: the two objects get the two textures, one each,
        // and take the x of p and q, 5 and 7, in some order.
        Assert.Equal(new[] { "moon", "sun" }, new SortedSet<string> { Shown(a), Shown(b) });
        Assert.Equal(new[] { 5f, 7f }, new SortedSet<float> { a.transform.position.x, b.transform.position.x });
    }

    [Fact]
    public void Too_few_textures_for_one_each_leave_the_objects_and_one_shared_texture_goes_to_all()
    {
        GameObject a = Sprite("a", 0, 0), b = Sprite("b", 1, 0), c = Sprite("c", 2, 0), d = Sprite("d", 3, 0);
        RandomNode each = Node<RandomNode>(), shared = Node<RandomNode>();
        each.oneTexturePerGO = true;
        each.randomObjects.AddRange(new[] { a, b });
        each.randomTextures.Add(Texture("sun"));
        shared.randomObjects.AddRange(new[] { c, d });
        shared.randomTextures.Add(Texture("moon"));
        StartNode start = Start(ActionOnGOType.SHOW, a, b, c, d);
        Connect(start, each);
        Connect(start, shared);
        Manager(start, each, shared);

        // each has one texture for two objects with oneTexturePerGO, so a and b keep their own;
        // shared puts its single moon on both c and d.
        Assert.Equal(new[] { "a", "b", "moon", "moon" }, new[] { Shown(a), Shown(b), Shown(c), Shown(d) });
    }

    static JoinPathNode Branches(MultiPathNode multi, params Node[] paths)
    {
        JoinPathNode join = Node<JoinPathNode>();
        for (int i = 0; i < paths.Length; i++)
        {
            Connect(multi, paths[i], i);
            Connect(paths[i], join, 0, i);
        }
        return join;
    }

    [Fact]
    public void Branches_all_run_at_once_and_the_join_carries_one_token_on_after_the_last()
    {
        GameObject x = Sprite("x", 0, 0), y = Sprite("y", 2, 0), z = Sprite("z", 4, 0);
        MultiPathNode multi = Node<MultiPathNode>();
        // With multitasking both taps are live at once; the join runs its afterAction, showing z,
        // only after both branches have arrived, and carries a single token on to tapZ.
        multi.multitasking = true;
        EventNode tapX = Event(DalsadexDragType.CLICK, new[] { x }), tapY = Event(DalsadexDragType.CLICK, new[] { y });
        tapX.endActionOnGO.Add(Action(x, ActionOnGOType.HIDE));
        tapY.endActionOnGO.Add(Action(y, ActionOnGOType.HIDE));
        JoinPathNode join = Branches(multi, tapX, tapY);
        join.afterAction.Add(Action(z, ActionOnGOType.SHOW));
        EventNode tapZ = Event(DalsadexDragType.CLICK, new[] { z });
        tapZ.endActionOnGO.Add(Action(z, ActionOnGOType.MOVE_UP));
        StartNode start = Start(ActionOnGOType.HIDE, z);
        Connect(start, multi);
        Connect(join, tapZ);
        Manager(start, multi, tapX, tapY, join, tapZ);

        Tap(y);
        Assert.Null(Shown(z));
        Tap(x);
        Assert.Equal("z", Shown(z));
        Assert.Single(Token.tokenList);
        Tap(z);
        Assert.Equal(2, KigaState.getState(z));
    }

    [Fact]
    public void A_tap_counts_once_toward_repeated_in_a_branch()
    {
        GameObject x = Sprite("x", 0, 0);
        MultiPathNode multi = Node<MultiPathNode>();
        multi.multitasking = true;
        EventNode tapX = Event(DalsadexDragType.CLICK, new[] { x });
        // repeated 2 on a branch event: the first tap is expected to count once, leaving x shown;
        // the second ends the event, and with nothing after tapX no token remains.
        tapX.repeated = 2;
        tapX.endActionOnGO.Add(Action(x, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, x);
        Connect(start, multi);
        Connect(multi, tapX);
        Manager(start, multi, tapX);

        Tap(x);
        Assert.Equal("x", Shown(x));
        Tap(x);
        Assert.Null(Shown(x));
        Assert.Empty(Token.tokenList);
    }

    [Fact]
    public void With_single_the_first_branch_to_act_puts_the_others_to_sleep_until_the_join()
    {
        GameObject x = Sprite("x", 0, 0), y = Sprite("y", 2, 0), z = Sprite("z", 4, 0);
        MultiPathNode multi = Node<MultiPathNode>();
        EventNode tapX = Event(DalsadexDragType.CLICK, new[] { x }), moreX = Event(DalsadexDragType.CLICK, new[] { x });
        EventNode tapY = Event(DalsadexDragType.CLICK, new[] { y });
        tapY.endActionOnGO.Add(Action(y, ActionOnGOType.HIDE));
        Connect(tapX, moreX);
        JoinPathNode join = Node<JoinPathNode>();
        Connect(multi, tapX, 0);
        Connect(multi, tapY, 1);
        Connect(moreX, join, 0, 0);
        Connect(tapY, join, 0, 1);
        join.afterAction.Add(Action(z, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, x, y, z);
        Connect(start, multi);
        Manager(start, multi, tapX, moreX, tapY, join);

        // In the default mode, tapping x starts the x branch, which holds two events, and y's
        // collider is expected to go off.
        Tap(x);
        Assert.False(y.GetComponent<BoxCollider2D>().enabled);
        // While asleep, y ignores taps; after the second tap on x the x branch reaches the join, y
        // wakes, and its tap hides y and then z through the join's afterAction.
        Tap(y);
        Assert.Equal("y", Shown(y));
        Tap(x);
        Tap(y);
        Assert.Null(Shown(y));
        Assert.Null(Shown(z));
    }

    [Fact]
    public void On_the_trot_branches_run_one_after_another_in_order()
    {
        GameObject x = Sprite("x", 0, 0), y = Sprite("y", 2, 0), z = Sprite("z", 4, 0);
        MultiPathNode multi = Node<MultiPathNode>();
        // onTheTrot with doNotShuffle runs the branches one at a time in port order, x first, so a
        // tap on y first changes nothing.
        multi.onTheTrot = true;
        multi.doNotShuffle = true;
        EventNode tapX = Event(DalsadexDragType.CLICK, new[] { x }), tapY = Event(DalsadexDragType.CLICK, new[] { y });
        tapX.endActionOnGO.Add(Action(x, ActionOnGOType.HIDE));
        tapY.endActionOnGO.Add(Action(y, ActionOnGOType.HIDE));
        JoinPathNode join = Branches(multi, tapX, tapY);
        join.afterAction.Add(Action(z, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, x, y, z);
        Connect(start, multi);
        Manager(start, multi, tapX, tapY, join);

        Tap(y);
        Assert.Equal("y", Shown(y));
        Tap(x);
        Tap(y);
        Assert.Equal(new string[] { null, null, null }, new[] { Shown(x), Shown(y), Shown(z) });
    }

    [Fact]
    public void Each_parameter_index_makes_a_branch_whose_objects_replace_the_parameter_name()
    {
        GameObject animal = new GameObject("ANIMAL");
        animal.SetActive(false);
        GameObject cat = Sprite("cat", 0, 0), dog = Sprite("dog", 2, 0), cat_bowl = Sprite("cat_bowl", 0, 2), z = Sprite("z", 4, 0);
        GameObject bowl = new GameObject("ANIMAL_bowl");
        bowl.SetActive(false);
        MultiPathNode multi = Node<MultiPathNode>();
        multi.multitasking = true;
        // paramName is the inactive ANIMAL object, and objs makes one branch per entry, cat then
        // dog, with ANIMAL in the branch events standing for that branch's object.
        multi.parameters.Add(new TripleGameObject { paramName = animal, objs = new List<GameObject> { cat, dog } });
        EventNode tap = Event(DalsadexDragType.CLICK, new[] { animal });
        tap.endActionOnGO.Add(Action(animal, ActionOnGOType.HIDE));
        // ANIMAL_bowl is expected to become cat_bowl in the cat branch: the parameter name is
        // replaced inside object names too.
        tap.endActionOnGO.Add(Action(bowl, ActionOnGOType.HIDE));
        JoinPathNode join = Branches(multi, tap);
        join.afterAction.Add(Action(z, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, cat, dog, cat_bowl, z);
        Connect(start, multi);
        Manager(start, multi, tap, join);

        Tap(cat);
        // Tapping cat hides cat and cat_bowl but not dog or z; tapping dog ends the second branch,
        // and the join hides z.
        Assert.Equal(new[] { null, null, "dog", "z" }, new[] { Shown(cat), Shown(cat_bowl), Shown(dog), Shown(z) });
        Tap(dog);
        Assert.Equal(new string[] { null, null }, new[] { Shown(dog), Shown(z) });
    }

    [Fact]
    public void A_join_with_activePathsOnFinish_moves_on_without_waiting_for_the_sleeping_rest()
    {
        GameObject x = Sprite("x", 0, 0), y = Sprite("y", 2, 0), w = Sprite("w", 6, 0), z = Sprite("z", 4, 0);
        MultiPathNode multi = Node<MultiPathNode>();
        EventNode tapX = Event(DalsadexDragType.CLICK, new[] { x }), tapY = Event(DalsadexDragType.CLICK, new[] { y }), tapW = Event(DalsadexDragType.CLICK, new[] { w });
        JoinPathNode join = Branches(multi, tapX, tapY, tapW);
        // activePathsOnFinish 2 of three branches: after the tap on x, the join is expected to run
        // its afterAction at once and hide z, while y stays asleep with its collider off.
        join.activePathsOnFinish = 2;
        join.afterAction.Add(Action(z, ActionOnGOType.HIDE));
        StartNode start = Start(ActionOnGOType.SHOW, x, y, w, z);
        Connect(start, multi);
        Manager(start, multi, tapX, tapY, tapW, join);

        Tap(x);
        Assert.Null(Shown(z));
        Assert.False(y.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void View_node_textures_become_states_that_move_up_and_down_shows()
    {
        GameObject card = Sprite("card", 0, 0);
        GameObjectViewNode view = Node<GameObjectViewNode>();
        view.gameObjects.Add(card);
        // States 1 and 2 map to red and blue; the card is shown by the start node.
        view.texx.Add(new TexturePair(1, Texture("red")));
        view.texx.Add(new TexturePair(2, Texture("blue")));
        EventNode up = Event(DalsadexDragType.CLICK, new[] { card }), down = Event(DalsadexDragType.CLICK, new[] { card });
        up.repeated = 3;
        up.stepActionOnGO.Add(Action(card, ActionOnGOType.MOVE_UP));
        up.endActionOnGO.Add(Action(card, ActionOnGOType.MOVE_UP));
        down.endActionOnGO.Add(Action(card, ActionOnGOType.MOVE_DOWN));
        StartNode start = Start(ActionOnGOType.SHOW, card);
        Connect(start, up);
        Connect(up, down);
        Manager(start, view, up, down);

        // The first tap gives red; three taps in all (two step MOVE_UPs and the end one) give
        // state 4 and blue, and down's MOVE_DOWN gives 3, still blue, though neither 3 nor 4 has a
        // pair of its own.
        Tap(card);
        Assert.Equal("red", Shown(card));
        Tap(card);
        Tap(card);
        Assert.Equal(new object[] { 4, "blue" }, new object[] { KigaState.getState(card), Shown(card) });
        Tap(card);
        Assert.Equal(new object[] { 3, "blue" }, new object[] { KigaState.getState(card), Shown(card) });
    }

    [Fact]
    public void Each_action_shows_its_effect_on_its_object()
    {
        GameObject button = Sprite("button", 0, 0), a = Sprite("a", 2, 0), b = Sprite("b", 4, 0), c = Sprite("c", 6, 0);
        GameObject bell = Sprite("bell", 8, 0), dancer = Sprite("dancer", 10, 0), dice = Sprite("dice", 12, 0), gone = Sprite("gone", 14, 0);
        bell.AddComponent<DalsadexObjectSound>().clip = Clip("ding");
        Animator animator = dancer.AddComponent<Animator>();
        animator.enabled = false;
        GameObjectViewNode view = Node<GameObjectViewNode>();
        view.gameObjects.Add(dice);
        // Both pairs use state 1; with the dice set to 2 after Manager, c is expected to copy two,
        // the second pair's texture.
        view.texx.Add(new TexturePair(1, Texture("one")));
        view.texx.Add(new TexturePair(1, Texture("two")));
        EventNode click = Event(DalsadexDragType.CLICK, new[] { button });
        // b copies the touched object's texture, the button's; bell plays its DalsadexObjectSound
        // clip; dancer's Animator is switched on with the bool named by animationState; gone is
        // deactivated.
        click.endActionOnGO.AddRange(new[] {
            new ActionOnGO { obj = a, type = ActionOnGOType.CHANGE_TEXTURE, texture = Texture("star") },
            Action(b, ActionOnGOType.CHANGE_TEXTURE_TO_TOUCHED_OBJ),
            new ActionOnGO { obj = c, type = ActionOnGOType.CHANGE_TEXTURE_TO_OTHER_OBJ, copyTextureSource = dice },
            Action(bell, ActionOnGOType.PLAY_SOUND),
            new ActionOnGO { obj = dancer, type = ActionOnGOType.ALLOW_ANIMATION_SHOW, animationState = "dance" },
            Action(gone, ActionOnGOType.DEACTIVE) });
        EventNode again = Event(DalsadexDragType.CLICK, new[] { button });
        again.endActionOnGO.Add(new ActionOnGO { obj = dancer, type = ActionOnGOType.ALLOW_ANIMATION_HIDE, animationState = "dance" });
        again.endActionOnGO.Add(new ActionOnGO { obj = c, type = ActionOnGOType.CHANGE_TEXTURE_TO_OTHER_OBJ, copyTextureSource = dice });
        StartNode start = Start(ActionOnGOType.SHOW, button);
        Connect(start, click);
        Connect(click, again);
        Manager(start, view, click, again);
        KigaState.setState(dice, 2);

        Tap(button);
        Assert.Equal(new[] { "star", "button", "two" }, new[] { Shown(a), Shown(b), Shown(c) });
        Assert.Contains("Sound: ding", Log);
        Assert.True(animator.enabled && animator.GetBool("dance"));
        Assert.False(gone.activeSelf);
        // At state 3, past both pairs, c is expected to show dice, the dice's own texture, and
        // ALLOW_ANIMATION_HIDE switches the Animator and its bool off.
        KigaState.setState(dice, 3);
        Tap(button);
        Assert.False(animator.enabled || animator.GetBool("dance"));
        Assert.Equal("dice", Shown(c));
    }

    [Fact]
    public void Nodes_are_created_with_their_ports_copied_sized_and_pass_the_input_on()
    {
        StartNode start = Node<StartNode>();
        WaitNode wait = Node<WaitNode>();
        // A start node has no input and one output; a wait node has one of each.
        Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { start.Inputs.Count, start.Outputs.Count, wait.Inputs.Count, wait.Outputs.Count });
        Assert.Null(start.duplicateNode(new Vector2(0, 0)));
        wait.repeated = 3;
        wait.endActionOnGO.Add(new ActionOnGO());
        wait.stepActionOnGO.Add(new ActionOnGO());
        WaitNode copy = (WaitNode)wait.duplicateNode(new Vector2(5, 5));
        Assert.Equal(3, copy.repeated);
        // The copy's end list is a different list object, while the step lists hold equal
        // elements.
        Assert.NotSame(wait.endActionOnGO, copy.endActionOnGO);
        Assert.Equal(wait.stepActionOnGO, copy.stepActionOnGO);
        wait.NodeGUI();
        // A wait node with no extra rows draws at 180 by 250.
        Assert.Equal(new[] { 180f, 250f }, new[] { wait.rect.width, wait.rect.height });

        Connect(start, wait);
        // Calculate is false until the input carries a value; then 2 gives 10, the same times-5
        // pass-on as EventNode.Calculate.
        Assert.False(wait.Calculate());
        start.Outputs[0].SetValue(2f);
        Assert.True(wait.Calculate());
        Assert.Equal(10f, wait.Outputs[0].value);
    }

    [Fact]
    public void Each_node_kind_sizes_itself_and_copies_its_own_settings()
    {
        MultiPathNode multi = Node<MultiPathNode>();
        multi.multitasking = true;
        multi.onTheTrot = true;
        multi.parameters.Add(new TripleGameObject());
        MultiPathNode multiCopy = (MultiPathNode)multi.duplicateNode(new Vector2(0, 0));
        // onTheTrot is not carried over to the copy.
        Assert.False(multiCopy.onTheTrot);
        multi.NodeGUI();
        // With one parameter the expected height is 30 + 20 × 5 + 22 + 18 = 170.
        Assert.Equal(30 + 20 * 5 + 22 + 18, multi.rect.height);

        GameObjectViewNode view = Node<GameObjectViewNode>();
        view.texx.AddRange(new[] { new TexturePair(), new TexturePair(), new TexturePair(), new TexturePair(), new TexturePair() });
        view.gameObjects.AddRange(new GameObject[2]);
        view.NodeGUI();
        // Five texture pairs and two objects give a height of 286.
        Assert.Equal(286, view.rect.height);

        EventNode ev = Node<EventNode>();
        ev.actionType = DalsadexDragType.ROUND;
        ev.srcGameObject.Add(null);
        ev.stepSound.audioClip = Clip("step");
        EventNode evCopy = (EventNode)ev.duplicateNode(new Vector2(0, 0));
        Assert.Equal(DalsadexDragType.ROUND, evCopy.actionType);
        Assert.Equal("step", evCopy.stepSound.audioClip.name);
        ev.NodeGUI();
        // One source row, even a null one, gives 250 + 16 = 266 through EventNode.SetSize.
        Assert.Equal(266, ev.rect.height);

        EndNode end = Node<EndNode>();
        end.changeSceneTo = "menu";
        Assert.Equal("menu", ((EndNode)end.duplicateNode(new Vector2(0, 0))).changeSceneTo);

        JoinPathNode join = Node<JoinPathNode>();
        Connect(Node<StartNode>(), join);
        join.Inputs[0].connection.SetValue(1f);
        // A join whose input holds 1 still returns false from Calculate.
        Assert.False(join.Calculate());
    }

    [Fact]
    public void Any_touch_makes_the_hint_wait_again_and_the_level_decides_the_finger()
    {
        // The hint object is named palec and the saved level is 1; starting the manager is
        // expected to create finger(Clone).
        ShowHint hint = new GameObject("palec").AddComponent<ShowHint>();
        PlayerPrefs.SetInt("level", 1);
        GameObject ball = Sprite("ball", 0, 0);
        EventNode click = Event(DalsadexDragType.CLICK, new[] { ball });
        StartNode start = Start(ActionOnGOType.SHOW, ball);
        Connect(start, click);
        Manager(start, click);
        Assert.NotNull(GameObject.Find("finger(Clone)"));

        // A touch at (9, 9), on no object, sets waitStartTime to the current time at Began, and
        // again 1 s later at Ended.
        Touch(TouchPhase.Began, 9, 9);
        Assert.Equal(UnityEngine.Time.time, hint.waitStartTime);
        Wait(1);
        Touch(TouchPhase.Ended, 9, 9);
        Assert.Equal(UnityEngine.Time.time, hint.waitStartTime);
    }
}
