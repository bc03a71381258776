// The other scripts' jobs, each started by Unity's callbacks through the player loop.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game scripts through simulated frames and input, then checks their effects on object
/// states, scenes, sounds, colours and saved preferences. Each test builds GameObjects with the
/// helpers below and adds the script under test. It then lets time pass with Wait, so the script's
/// start-up callbacks have run before any Tap, Drag or Touch. Results are read back through
/// KigaState.getState, the Log of played sounds, the current Scene name and PlayerPrefs. Rule sets
/// every state range to 1..1, so a test that needs another range, a list or a comparison overrides
/// those fields after calling it.
/// </summary>
public class ScriptTests : HostTest
{
    /// <summary>
    /// Makes a sprite at (x, y) with a KigaState starting at state. The default of 1 falls inside
    /// the 1..1 ranges that Rule and the pairs in these tests use.
    /// </summary>
    static GameObject Stated(string name, float x, float y, int state = 1)
    {
        GameObject go = Sprite(name, x, y);
        go.AddComponent<KigaState>().state = state;
        return go;
    }

    /// <summary>
    /// Builds an action on obj. With the default INIT type, value becomes the new state. INCREMENT
    /// adds value instead, and COPY, as the tests below show, takes the source's state and does not
    /// use value.
    /// </summary>
    static KigaAction Set(GameObject obj, int value, KigaActionType type = KigaActionType.INIT)
    {
        return new KigaAction { obj = obj, actionType = type, value = value };
    }

    /// <summary>
    /// Adds the manager with its rules and pairs, then waits 2.2 seconds. The tests send their
    /// first input only after this wait, once the manager's start-up has run.
    /// </summary>
    static KigaOldManager OldManager(KigaElementComplex[] complex, params KigaPair[] pairs)
    {
        KigaOldManager manager = new GameObject("manager").AddComponent<KigaOldManager>();
        manager.complexbehaviours = complex;
        manager.pairbehaviours = pairs;
        Wait(2.2f);
        return manager;
    }

    /// <summary>
    /// Source and destination must both be in state 1 (From and To are both 1) for the actions to
    /// run. CLICK rules pass an empty targets array.
    /// </summary>
    static KigaElementComplex Rule(DalsadexDragType type, GameObject[] sources, GameObject[] targets, params KigaAction[] actions)
    {
        return new KigaElementComplex { dragType = type, source = sources, destation = targets, myStateFrom = 1, myStateTo = 1, destationStateFrom = 1, destationStateTo = 1, stateTo = actions };
    }

    [Fact]
    public void Old_rules_change_states_on_a_tap_a_drop_and_a_hold_and_the_object_returns()
    {
        GameObject lamp = Stated("lamp", 0, 0), key = Stated("key", 2, 0), door = Stated("door", 4, 0);
        GameObject bee = Stated("bee", 0, 3), flower = Stated("flower", 4, 3);
        Animation glow = lamp.AddComponent<Animation>();
        KigaAction light = Set(lamp, 5);
        light.animationClip = new AnimationClip { name = "glow" };
        light.audioClip = Clip("click");
        // The tap rule sets lamp to 5 with the glow clip and click sound. The drag rule adds 1 to
        // flower while bee is held over it. The pair sets door to 7 when key is dropped on door.
        OldManager(new[] {
            Rule(DalsadexDragType.CLICK, new[] { lamp }, new GameObject[0], light),
            Rule(DalsadexDragType.DRAG, new[] { bee }, new[] { flower }, Set(flower, 1, KigaActionType.INCREMENT)) },
            new KigaPair { dragType = DalsadexDragType.DROP, pairs = new[] { new KigaSinglePair { source = key, destation = door } }, myStateFrom = 1, myStateTo = 1, destationStateFrom = 1, destationStateTo = 1, stateTo = new[] { Set(door, 7) } });

        Tap(lamp);
        Assert.Equal(5, KigaState.getState(lamp));
        Assert.True(glow.IsPlaying("glow"));
        Assert.Contains("Sound: click", Log);
        // Dropping key on lamp matches no rule, so door stays at 1.
        Drag(key, lamp);
        Assert.Equal(1, KigaState.getState(door));
        Drag(key, door);
        Assert.Equal(7, KigaState.getState(door));
        // After the drop, key is back at its starting point (2, 0).
        Assert.Equal(new Vector3(2, 0, 0), key.transform.position);
        // Bee is moved over flower three times. Flower is still 1 after the second move and
        // becomes 2 only on the third. Ending the touch puts bee back at (0, 3).
        Touch(TouchPhase.Began, 0, 3);
        Touch(TouchPhase.Moved, 4, 3, 4);
        Touch(TouchPhase.Moved, 4.1f, 3, 2);
        Assert.Equal(1, KigaState.getState(flower));
        Touch(TouchPhase.Moved, 4, 3, 2);
        Assert.Equal(2, KigaState.getState(flower));
        Touch(TouchPhase.Ended, 4, 3);
        Assert.Equal(new Vector3(0, 3, 0), bee.transform.position);
    }

    [Fact]
    public void A_rule_takes_a_state_in_its_range_or_its_list_or_like_the_other_object()
    {
        // All four objects start at state 3, outside the default 1..1 range.
        GameObject a = Stated("a", 0, 0, 3), b = Stated("b", 2, 0, 3), c = Stated("c", 4, 0, 3), t = Stated("t", 0, 4, 3);
        KigaElementComplex range = Rule(DalsadexDragType.DROP, new[] { a }, new[] { t }, Set(a, 10));
        KigaElementComplex list = Rule(DalsadexDragType.DROP, new[] { b }, new[] { t }, Set(b, 10));
        list.myStateIn = new[] { 3 };
        list.destationsStateIn = new[] { 3 };
        KigaElementComplex like = Rule(DalsadexDragType.DROP, new[] { c }, new[] { t }, Set(c, 10));
        like.srcStateLikeDst = true;
        like.dstStateLikeSrc = true;
        // a fails the 1..1 range and stays 3. b passes through its myStateIn and destationsStateIn
        // lists, which both hold 3. c passes because the two Like flags compare its state with
        // t's, which are both 3.
        OldManager(new[] { range, list, like });

        Drag(a, t);
        Drag(b, t);
        Drag(c, t);
        Assert.Equal(new[] { 3, 10, 10 }, new[] { KigaState.getState(a), KigaState.getState(b), KigaState.getState(c) });
    }

    [Fact]
    public void A_mixed_pair_works_both_ways_and_src_dst_names_follow_the_rule()
    {
        GameObject cat = Stated("cat", 0, 0), dog = Stated("dog", 2, 0), cow = Stated("cow", 4, 0), hen = Stated("hen", 6, 0);
        GameObject cat_bowl = Stated("cat_bowl", 0, 4), dog_bowl = Stated("dog_bowl", 2, 4), hen_bowl = Stated("hen_bowl", 6, 4);
        // bowl is named dst_bowl and has no KigaState. The test expects the action on it to land
        // on the bowl named after the drop's destination: a drop on dog sets dog_bowl.
        GameObject bowl = new GameObject("dst_bowl");
        GameObject lamp1 = Stated("lamp1", 0, -3), lamp2 = Stated("lamp2", 2, -3), lamp1_bulb = Stated("lamp1_bulb", 0, -6), lamp2_bulb = Stated("lamp2_bulb", 2, -6);
        KigaAction ring = new KigaAction { audioClip = Clip("ring") };
        OldManager(new[] { Rule(DalsadexDragType.CLICK, new[] { lamp1, lamp2 }, new GameObject[0], ring, Set(new GameObject("src_bulb"), 3)) }, new KigaPair {
            dragType = DalsadexDragType.DROP, myStateFrom = 1, myStateTo = 1, destationStateFrom = 1, destationStateTo = 1, stateTo = new[] { Set(bowl, 2) },
            pairs = new[] { new KigaSinglePair { source = cat, destation = dog, mixed = true }, new KigaSinglePair { source = cow, destation = hen } } });

        // The mixed pair fires both ways. Cat dropped on dog sets dog_bowl to 2, and dog dropped
        // on cat sets cat_bowl to 2.
        Drag(cat, dog);
        Assert.Equal(2, KigaState.getState(dog_bowl));
        Drag(dog, cat);
        Assert.Equal(2, KigaState.getState(cat_bowl));
        // The plain cow/hen pair fires only from cow to hen, so dropping hen on cow leaves
        // hen_bowl at 1.
        Drag(hen, cow);
        Assert.Equal(1, KigaState.getState(hen_bowl));
        // Tapping lamp2 makes the src_bulb action set lamp2_bulb to 3, while lamp1_bulb keeps 1.
        // The ring action has no obj and only plays its sound.
        Tap(lamp2);
        Assert.Equal(new[] { 1, 3 }, new[] { KigaState.getState(lamp1_bulb), KigaState.getState(lamp2_bulb) });
        Assert.Contains("Sound: ring", Log);
    }

    [Fact]
    public void A_rule_waits_its_waittime_and_copy_takes_the_source_state()
    {
        // key starts at 4, which the copy rule below requires. mirror starts at 0 so a copy into
        // it can be seen.
        GameObject lamp = Stated("lamp", 0, 0), light = Stated("light", 2, 0), key = Stated("key", 0, 3, 4), door = Stated("door", 4, 3), mirror = Stated("mirror", 6, 0, 0);
        KigaElementComplex click = Rule(DalsadexDragType.CLICK, new[] { lamp }, new GameObject[0], Set(light, 1, KigaActionType.INCREMENT), Set(mirror, 0, KigaActionType.COPY));
        click.waittime = 1;
        KigaElementComplex copy = Rule(DalsadexDragType.DROP, new[] { key }, new[] { door }, Set(door, 0, KigaActionType.COPY));
        copy.myStateFrom = 4;
        copy.myStateTo = 4;
        KigaElementComplex bell = Rule(DalsadexDragType.CLICK, new[] { Sprite("bell", 8, 0) }, new GameObject[0], Set(mirror, 0, KigaActionType.COPY), Set(light, 1, KigaActionType.INCREMENT));
        bell.myStateFrom = -1;
        bell.myStateTo = -1;
        OldManager(new[] { click, copy, bell });

        // light starts at 1, and the first tap makes it 2. The second tap comes within the
        // 1-second waittime and changes nothing. mirror copies lamp's state, which is 1.
        Tap(lamp);
        Tap(lamp);
        Assert.Equal(2, KigaState.getState(light));
        Assert.Equal(1, KigaState.getState(mirror));
        Wait(1);
        // After the wait has passed, a tap is taken again and light goes from 2 to 3.
        Tap(lamp);
        Assert.Equal(3, KigaState.getState(light));
        // The copy rule only accepts key in state 4, and it copies that 4 into door.
        Drag(key, door);
        Assert.Equal(4, KigaState.getState(door));
        // bell has no KigaState, so it reads -1 and matches its -1..-1 range. light rises from 3
        // to 4 while mirror keeps 1.
        Tap(bell.source[0]);
        Assert.Equal(new[] { 4, 1 }, new[] { KigaState.getState(light), KigaState.getState(mirror) });
    }

    [Fact]
    public void The_old_manager_makes_the_finger_at_level_0_and_any_touch_makes_the_hint_wait_again()
    {
        // The hint object is named palec. After the manager starts, a finger(Clone) object exists,
        // and any touch resets the hint's waitStartTime to the current time.
        ShowHint hint = new GameObject("palec").AddComponent<ShowHint>();
        OldManager(new KigaElementComplex[0]);
        Assert.NotNull(GameObject.Find("finger(Clone)"));
        Touch(TouchPhase.Began, 9, 9);
        Assert.Equal(Time.time, hint.waitStartTime);
    }

    [Fact]
    public void ChangeScene_loads_its_scene_5_seconds_after_who_reaches_the_state()
    {
        GameObject door = Stated("door", 0, 0);
        ChangeScene change = new GameObject("exit").AddComponent<ChangeScene>();
        change.who = door;
        change.state = 2;
        change.nameofscene = "garden";
        change.audioClip = Clip("bye");
        // After the state change, the checks fall at 4.8 s, just before the 5-second delay, and at
        // 5.2 s, just after it. By the first check the sound has played and the scene is still
        // level.
        Wait(1);
        KigaState.setState(door, 2);
        Wait(4.8f);
        Assert.Contains("Sound: bye", Log);
        Assert.Equal("level", Scene);
        Wait(0.4f);
        Assert.Equal("garden", Scene);
    }

    [Fact]
    public void ChangeSceneComplex_waits_for_every_condition_then_its_seconds_with_the_sound_3_5_s_before()
    {
        GameObject a = Stated("a", 0, 0), b = Stated("b", 2, 0);
        ChangeSceneComplex change = new GameObject("exit").AddComponent<ChangeSceneComplex>();
        change.conditions = new[] { new ChangeSceneCondition { who = a, acceptableState1 = 5, acceptableState2 = 6, acceptableState3 = 6 },
                                    new ChangeSceneCondition { who = b, acceptableState1 = 5, acceptableState2 = 5, acceptableState3 = 5 } };
        change.seconds = 5;
        change.nameofscene = "garden";
        change.audioClip = Clip("bye");
        KigaState.setState(a, 6);
        // With only a matching, nothing loads even after 6 s, because every condition must hold.
        Wait(6);
        Assert.Equal("level", Scene);
        KigaState.setState(b, 5);
        // Once b matches too, there is no sound at 1.4 s and the sound has played by 1.7 s, which
        // fits 5 − 3.5 = 1.5 s. The scene has loaded by 1.7 + 3.5 = 5.2 s.
        Wait(1.4f);
        Assert.DoesNotContain("Sound: bye", Log);
        Wait(0.3f);
        Assert.Contains("Sound: bye", Log);
        Wait(3.5f);
        Assert.Equal("garden", Scene);
    }

    [Fact]
    public void ChangeSceneComplexGeneral_takes_any_listed_state_of_each_condition()
    {
        GameObject a = Stated("a", 0, 0), b = Stated("b", 2, 0);
        ChangeSceneComplexGeneral change = new GameObject("exit").AddComponent<ChangeSceneComplexGeneral>();
        change.conditions = new[] { new ChangeSceneConditionGeneral { who = a, acceptableStates = new[] { 2, 3 } },
                                    new ChangeSceneConditionGeneral { who = b, acceptableStates = new[] { 4 } } };
        change.nameofscene = "garden";
        KigaState.setState(a, 3);
        // a's state 3 is in its list, but b has not reached 4 yet, so the scene stays level.
        Wait(6);
        Assert.Equal("level", Scene);
        KigaState.setState(b, 4);
        // seconds is left unset here, and the scene has loaded 5.2 s after the last condition
        // holds.
        Wait(5.2f);
        Assert.Equal("garden", Scene);
    }

    [Fact]
    public void Escape_loads_the_scene_at_once()
    {
        ChangeSceneComplexGeneral change = new GameObject("exit").AddComponent<ChangeSceneComplexGeneral>();
        change.conditions = new ChangeSceneConditionGeneral[0];
        change.nameofscene = "menu";
        Wait(0.2f);
        // A 0.1-second frame with Escape pressed loads nameofscene in that frame, even though the
        // conditions list is empty.
        PlayerLoop.Frame(0.1f, KeyCode.Escape);
        Assert.Equal("menu", Scene);
    }

    /// <summary>
    /// Adds the menu with the whoosh sound and the given icons, then waits 0.2 s. By then start-up
    /// has given each icon object a DalsadexIcon.
    /// </summary>
    static DalsadexIconScene Menu(params IconPair[] icons)
    {
        DalsadexIconScene menu = new GameObject("menu").AddComponent<DalsadexIconScene>();
        menu.sound = Clip("whoosh");
        menu.icons.AddRange(icons);
        Wait(0.2f);
        return menu;
    }

    [Fact]
    public void A_menu_icon_plays_the_sound_and_opens_its_scene_a_second_later()
    {
        GameObject forest = new GameObject("forest"), sea = new GameObject("sea");
        sea.transform.position = new Vector3(3, 0, 0);
        Menu(new IconPair(forest) { goToScene = "forest" }, new IconPair(sea) { goToScene = "sea" });
        Assert.NotNull(forest.GetComponent<DalsadexIcon>());

        // A tap plays the sound at once, but the scene only changes after a further second.
        Tap(sea);
        Assert.Contains("Sound: whoosh", Log);
        Assert.Equal("level", Scene);
        Wait(1);
        Assert.Equal("sea", Scene);
        // backScene returns to the previous scene, level, within a 0.1-second frame.
        DalsadexUtils.backScene();
        Wait(0.1f);
        Assert.Equal("level", Scene);
    }

    [Fact]
    public void While_the_rate_us_prompt_is_due_an_icon_opens_scene_helpus_and_keeps_its_target()
    {
        GameObject forest = Sprite("forest", 0, 0), dice = Sprite("dice", 3, 0);
        dice.AddComponent<DalsadexRandomIcon>().randomScenes.Add("cave");
        Menu(new IconPair(forest) { goToScene = "forest" });
        // Storing "1" under the help-us key makes the prompt due, as the rate-us tests show. The
        // tap then opens scene_helpus and keeps forest in DalsadexIcon.nextScene.
        PlayerPrefs.SetString(DalsadexUtils.NAME_IS_HELP_US, "1");

        Tap(forest);
        Wait(1);
        Assert.Equal(new[] { "scene_helpus", "forest" }, new[] { Scene, DalsadexIcon.nextScene });
    }

    [Fact]
    public void A_random_icon_opens_one_of_its_scenes_and_the_back_button_goes_back()
    {
        GameObject dice = Sprite("dice", 3, 0);
        // Both entries are cave, so whichever one is picked gives a fixed scene to check.
        dice.AddComponent<DalsadexRandomIcon>().randomScenes.AddRange(new[] { "cave", "cave" });
        Menu();
        Tap(dice);
        Wait(1);
        Assert.Equal("cave", Scene);
        // The back button returns to level on the tap itself, with no wait.
        Sprite("back", 0, 0).AddComponent<backToMenu>();
        Tap(GameObject.Find("back"));
        Assert.Equal("level", Scene);
    }

    [Fact]
    public void Dragging_through_the_objects_in_order_colours_them_draws_lines_and_runs_the_actions()
    {
        GameObject a = Sprite("a", 0, 0), b = Sprite("b", 2, 0), c = Sprite("c", 4, 0), gate = Stated("gate", 0, 5);
        // The line prefab gets a two-point LineRenderer. Each link drawn is a clone, and the first
        // joins a and b at z = -1.
        GameObject line = (GameObject)Resources.Load("line");
        line.AddComponent<LineRenderer>().SetVertexCount(2);
        DalsadexSequence sequence = new GameObject("sequence").AddComponent<DalsadexSequence>();
        sequence.touchInputMask = 1;
        sequence.objects = new[] { a, b, c };
        sequence.drawLines = true;
        sequence.lineElement = line;
        sequence.newStateAsRed = true;
        sequence.hideWhenFinished = true;
        Animator animator = gate.AddComponent<Animator>();
        // The action adds 2 to gate, taking it from 1 to 3. It also lowers the animator integer
        // opened by 1, from 0 to -1.
        sequence.stateTo = new[] { new KigaAction { obj = gate, actionType = KigaActionType.INCREMENT, value = 2, audioClip = Clip("open"),
                                                    animatorParam = "opened", animatorParamType = KigaActionType.DEINCREMENT, animatorValue = 1 } };
        Wait(0.2f);

        // Touching a colours it green and colours the next object, b, red.
        Touch(TouchPhase.Began, 0, 0);
        Assert.Equal(new[] { Color.green, Color.red }, new[] { a.GetComponent<Renderer>().material.GetColor("_Color"), b.GetComponent<Renderer>().material.GetColor("_Color") });
        Touch(TouchPhase.Moved, 2, 0, 2);
        LineRenderer first = GameObject.Find("line(Clone)").GetComponent<LineRenderer>();
        Assert.Equal(new[] { new Vector3(0, 0, -1), new Vector3(2, 0, -1) }, new[] { first.GetPosition(0), first.GetPosition(1) });
        // Reaching c completes the sequence. The actions run, and because hideWhenFinished is set,
        // a, b and c are deactivated.
        Touch(TouchPhase.Moved, 4, 0, 2);
        Assert.Equal(new[] { 3, -1 }, new[] { KigaState.getState(gate), animator.GetInteger("opened") });
        Assert.Contains("Sound: open", Log);
        Assert.False(a.activeSelf || b.activeSelf || c.activeSelf);
    }

    [Fact]
    public void Lifting_the_finger_early_clears_the_trace_and_a_wrong_start_is_ignored()
    {
        GameObject a = Sprite("a", 0, 0), b = Sprite("b", 2, 0), c = Sprite("c", 4, 0), gate = Stated("gate", 0, 5);
        DalsadexSequence sequence = new GameObject("sequence").AddComponent<DalsadexSequence>();
        sequence.touchInputMask = 1;
        sequence.objects = new[] { a, b, c };
        sequence.stateTo = new[] { Set(gate, 9) };
        Wait(0.2f);

        // Starting on b, which is not the first object, is ignored.
        Touch(TouchPhase.Began, 2, 0);
        Touch(TouchPhase.Moved, 4, 0, 2);
        Touch(TouchPhase.Ended, 4, 0);
        Touch(TouchPhase.Began, 0, 0);
        Touch(TouchPhase.Moved, 2, 0, 2);
        // Lifting the finger after a→b clears the trace, and b returns to white.
        Touch(TouchPhase.Ended, 2, 0);
        Assert.Equal(Color.white, b.GetComponent<Renderer>().material.GetColor("_Color"));
        Touch(TouchPhase.Began, 2, 0);
        Touch(TouchPhase.Moved, 4, 0, 2);
        // The second start on b is also ignored, so gate keeps 1.
        Assert.Equal(1, KigaState.getState(gate));
        Touch(TouchPhase.Ended, 4, 0);
        // Only a full drag through a, b and c fires Set(gate, 9).
        Drag(a, b, c);
        Assert.Equal(9, KigaState.getState(gate));
    }

    /// <summary>
    /// Adds a TextMesh and a TextLanguage holding one text per language, in the same order as
    /// langname.
    /// </summary>
    static TextLanguage SceneText(params string[] texts)
    {
        GameObject text = new GameObject("SceneText");
        text.AddComponent<TextMesh>();
        TextLanguage language = text.AddComponent<TextLanguage>();
        language.texts = texts;
        return language;
    }

    [Fact]
    public void The_language_button_moves_to_the_next_language_and_the_texts_show_in_it_at_once()
    {
        TextLanguage text = SceneText("Hello", "Cześć", "Hallo");
        GameObject button = Sprite("flag", 0, 0);
        languagechoice choice = button.AddComponent<languagechoice>();
        choice.langsprite = new[] { Sprite(Texture("en")), Sprite(Texture("pl")), Sprite(Texture("de")) };
        choice.langname = new[] { "English", "Polski", "Deutsch" };
        // The test expects index 1 (pl, Polski) after start-up, with the scene text showing the
        // same index.
        Wait(0.2f);
        Assert.Equal(new[] { "pl", "Polski", "Cześć" }, new[] { Shown(button), PlayerPrefs.GetString("langname"), text.GetComponent<TextMesh>().text });

        // Each tap moves to the next index. After the last one it wraps to 0, showing en and
        // Hello.
        Tap(button);
        Assert.Equal(new[] { "de", "Deutsch", "Hallo" }, new[] { Shown(button), PlayerPrefs.GetString("langname"), text.GetComponent<TextMesh>().text });
        Tap(button);
        Assert.Equal(new[] { "en", "Hello" }, new[] { Shown(button), text.GetComponent<TextMesh>().text });
    }

    [Fact]
    public void A_stored_language_past_a_shorter_list_wraps_round()
    {
        // A stored index of 4 with two languages gives 4 mod 2 = 0, and that 0 is saved back.
        PlayerPrefs.SetInt("lang", 4);
        GameObject button = Sprite("flag", 0, 0);
        languagechoice choice = button.AddComponent<languagechoice>();
        choice.langsprite = new[] { Sprite(Texture("en")), Sprite(Texture("pl")) };
        choice.langname = new[] { "English", "Polski" };
        Wait(0.2f);
        Assert.Equal(new object[] { 0, "en" }, new object[] { PlayerPrefs.GetInt("lang"), Shown(button) });
    }

    [Fact]
    public void The_info_buttons_show_the_panel_and_the_scene_text_and_SetShowState_false_hides_it()
    {
        GameObject sun = Sprite("sun", 4, 0);
        // A start node and two tap events on sun are handed to Manager. The test then expects an
        // InfoAboutScene(Clone) panel to exist.
        StartNode start = Node<StartNode>();
        EventNode tapSun = Node<EventNode>(), tapAgain = Node<EventNode>();
        tapSun.srcGameObject.Add(sun);
        tapAgain.srcGameObject.Add(sun);
        Connect(start, tapSun);
        Connect(tapSun, tapAgain);
        Manager(start, tapSun, tapAgain);
        GameObject panel = GameObject.Find("InfoAboutScene(Clone)");
        GameObject close = new GameObject("close");
        close.transform.parent = panel.transform;
        GameObject options = new GameObject("Option Panel");
        TextLanguage text = SceneText("About the farm", "O farmie");
        Sprite("info", 0, 0).AddComponent<showinfo>();
        Sprite("about", 2, 0).AddComponent<AboutSceneInfo>();
        Wait(0.2f);
        Tap(sun);

        // SetShowState(false) hides the panel and its close child. Option Panel is turned off
        // separately.
        AboutSceneInfo.SetShowState(false);
        options.SetActive(false);
        Assert.False(panel.activeSelf || close.activeSelf);
        PlayerPrefs.SetInt("lang", 0);
        // With lang 0, the info button shows the panel and Option Panel and sets the text to its
        // first entry.
        Tap(GameObject.Find("info"));
        Assert.True(panel.activeSelf && options.activeSelf);
        Assert.Equal("About the farm", text.GetComponent<TextMesh>().text);
        AboutSceneInfo.SetShowState(false);
        float before = Time.time;
        // The about button shows the panel with close, and it sets shownTime later than before.
        Tap(GameObject.Find("about"));
        Assert.True(panel.activeSelf && close.activeSelf);
        Assert.True(text.shownTime > before);
    }

    /// <summary>
    /// Returns the milliseconds left until the time stored under key. Ticks are 100 ns, so Ticks /
    /// 10000 is the current time in ms. The callers compare the result with days × 86400000 and
    /// allow 60000 ms of slack below.
    /// </summary>
    static long Deadline(string key)
    {
        return long.Parse(PlayerPrefs.GetString(key)) - DateTime.Now.Ticks / 10000;
    }

    [Fact]
    public void RemoveHelpUsShort_puts_the_rate_us_prompt_off_for_2_days_when_its_scene_starts()
    {
        // Starting this script pushes the prompt's deadline 2 days ahead.
        new GameObject("timer").AddComponent<RemoveHelpUsShort>();
        Wait(0.1f);
        Assert.True(DalsadexUtils.IsHelpUsRemoved());
        Assert.InRange(Deadline(DalsadexUtils.NAME_IS_HELP_US), 2 * 86400000L - 60000, 2 * 86400000L);
    }

    [Fact]
    public void The_first_rate_us_check_defers_the_prompt_and_a_past_deadline_makes_it_due()
    {
        // The first check, with nothing stored, writes a 2-day deadline and reports the prompt as
        // removed. RemoveLongHelpUs moves it to 7 days. Storing "1" makes the prompt due, and
        // AddHelpUs defers it again.
        Assert.True(DalsadexUtils.IsHelpUsRemoved());
        Assert.InRange(Deadline(DalsadexUtils.NAME_IS_HELP_US), 2 * 86400000L - 60000, 2 * 86400000L);
        DalsadexUtils.RemoveLongHelpUs();
        Assert.InRange(Deadline(DalsadexUtils.NAME_IS_HELP_US), 7 * 86400000L - 60000, 7 * 86400000L);
        PlayerPrefs.SetString(DalsadexUtils.NAME_IS_HELP_US, "1");
        Assert.False(DalsadexUtils.IsHelpUsRemoved());
        DalsadexUtils.AddHelpUs();
        Assert.True(DalsadexUtils.IsHelpUsRemoved());
    }

    [Fact]
    public void Removing_the_ads_lasts_20_days_and_adding_them_shows_them_again()
    {
        Assert.False(DalsadexUtils.IsAdsRemoved());
        // RemoveAds stores a deadline 20 days ahead, and AddAds makes the ads count as shown
        // again.
        DalsadexUtils.RemoveAds();
        Assert.True(DalsadexUtils.IsAdsRemoved());
        Assert.InRange(Deadline(DalsadexUtils.NAME_IS_ADS_REMOVED), 20 * 86400000L - 60000, 20 * 86400000L);
        DalsadexUtils.AddAds();
        Assert.False(DalsadexUtils.IsAdsRemoved());
    }

    [Fact]
    public void KigaState_reads_and_sets_states_and_an_animation_event_adds_to_the_named_object()
    {
        GameObject score = Stated("score", 0, 0, 3), plain = Sprite("plain", 2, 0);
        // plain has no KigaState, so setState leaves nothing to read. getState gives -1 both for
        // plain and for null.
        KigaState.setState(plain, 5);
        Assert.Equal(new[] { -1, -1, 3 }, new[] { KigaState.getState(null), KigaState.getState(plain), KigaState.getState(score) });
        KigaState.setState(score, 4);
        // addStates adds intParameter to the object named by stringParameter. For score that gives
        // 4 + 2 = 6, and the unknown name nobody adds nothing.
        score.GetComponent<KigaState>().addStates(new AnimationEvent { stringParameter = "score", intParameter = 2 });
        score.GetComponent<KigaState>().addStates(new AnimationEvent { stringParameter = "nobody", intParameter = 2 });
        Assert.Equal(6, KigaState.getState(score));
    }
}
