/*
 * Runs a scenario as tokens moving through the node graph of dalsadexManager.mainNodeCanvas.
 * InitAlgorithm prepares the scene objects the graph uses and creates the first tokens from each
 * StartNode. Repeated StepUpdate calls then apply any pending scene change, refresh 2D colliders
 * after a flagged change, and move tokens on multi-path, join, end, wait and random nodes. User
 * input arrives through clickEvent, checkedEvent, moveEvent, dropEvent and matchEvent, which the
 * canBe… checks gate per event type. Each of these ends in performAction, playSound and
 * StepBranchToken, which moves a token to its single next node or replaces it with child tokens in
 * the shared Token.tokenList.
 */
using NodeEditorFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace IxriTix
{
    /// <summary>
    /// Drives tokens through the node graph of dalsadexManager.mainNodeCanvas. Token.tokenList is
    /// static and shared, so one instance at a time owns the scenario state, and InitAlgorithm
    /// wipes whatever an earlier run left behind.
    /// </summary>
    public class KGAlgorithm
    {
        /// <summary>
        /// Only stores the manager. Its mainNodeCanvas is read later by InitAlgorithm and
        /// TestTextures, and nothing in the scene is touched until InitAlgorithm runs.
        /// </summary>
        public KGAlgorithm(DalsadexManager dalsadexManager)
        {
            this.dalsadexManager = dalsadexManager;
        }

        /// <summary>
        /// Negative state numbers used only for ROUND event targets, passed to
        /// DalsadexUtils.AddFixedState and setState so they stay apart from HIDE_STATE (0) and
        /// SHOW_STATE (1).
        /// </summary>
        public const int SHOW_ACTIVE = -1;
        public const int SHOW_DEACTIVE = -2;
        /// <summary>
        /// MOVE_UP and MOVE_DOWN in performAction step an object's state number by one from
        /// wherever it is, so these two values are only the starting points.
        /// </summary>
        public const int SHOW_STATE = 1;
        public const int HIDE_STATE = 0;
        /// <summary>
        /// Scene objects with exactly this name are hidden at start. CHANGE_TEXTURE_TO_NEXT and
        /// checkedEvent look for a child with this name under their target object.
        /// </summary>
        public const string CHECKBOX_NAME = "checkbox";

        /// <summary>
        /// Pending scene change set by StepUpdateForEnd. A time of 0 means nothing is pending; any
        /// other value is checked against Time.time by changeSceneIfNeeded.
        /// </summary>
        private string changeSceneName = string.Empty;
        private float changeSceneTime = 0;
        /// <summary>
        /// Number of coming StepUpdate calls that still rebuild colliders. ChangeOccured sets it to
        /// 4, each StepUpdate lowers it by one after setCollidersState has read it, and further
        /// calls take it below zero, which isChangeOccured treats the same as zero.
        /// </summary>
        private int changeTimes = 0;
        private bool changeOccuredSinceLastUpdate = true;

        public static List<string> scenesNames = new List<string>();
        protected DalsadexManager dalsadexManager { get; set; }

        /// <summary>
        /// Called after anything that can change which objects take input. Example: right after
        /// this call the next four StepUpdate calls see 4, 3, 2 and 1 and rebuild colliders, and
        /// the fifth sees 0 and skips the rebuild.
        /// </summary>
        public void ChangeOccured()
        {
            changeTimes = 4;
            changeOccuredSinceLastUpdate = true;
        }

        /// <summary>
        /// Runs once per StepUpdate, after setCollidersState, so a ChangeOccured made during the
        /// token pass of that same step still gives four full refreshes.
        /// </summary>
        private void ClearChangeOccuredFlag()
        {
            changeTimes--;
            changeOccuredSinceLastUpdate = false; 
        }

        private bool isChangeOccured()
        {
            return changeTimes > 0;
        }

        /// <summary>
        /// ChangeOccured comes last, so the first StepUpdate calls set colliders for the tokens the
        /// start nodes have just created.
        /// </summary>
        public void InitAlgorithm()
        {
            Token.tokenList.Clear();
            Debug.Log("Init Algorithm");
            this.InitAlgorithmApplayStartNodes();
            ChangeOccured();
        }

        /// <summary>
        /// Does nothing while changeSceneTime is 0. The name "back" selects
        /// DalsadexUtils.backScene, and any other name is passed to DalsadexUtils.changeScene.
        /// </summary>
        public void changeSceneIfNeeded()
        {
            if (changeSceneTime != 0 && changeSceneTime < Time.time)
            {
                if(changeSceneName =="back")
                {
                    DalsadexUtils.backScene();
                }
                else
                {
                    DalsadexUtils.changeScene(changeSceneName);
                }
            }
        }

        /// <summary>
        /// The pending scene change and the collider refresh happen before any token moves, so the
        /// colliders follow the tokens as they were left by the last step and by input since then.
        /// Tokens are visited through an array snapshot, because the handlers add tokens to
        /// Token.tokenList (StepBranchToken) and remove them (the join), and a foreach over the
        /// live List would throw on such changes.
        /// </summary>
        public void StepUpdate()
        {
            this.changeSceneIfNeeded();
            this.setCollidersState();
            ClearChangeOccuredFlag();
            List<Token> tokenToRemove = new List<Token>();
            var tokens = Token.tokenList.ToArray();
            if(tokens == null)
            {
                return;
            }
            foreach (var token in tokens)
            {
                // Sleeping tokens belong to SINGLE or ON_THE_TROT branches that were paused, and
                // they stay where they are until a join wakes them.
                if (token.tokenState == TokenState.SLEEP)
                {
                    continue;
                }
                // Each node kind is tested separately. Tokens on EventNodes do not move here; they
                // move only when an input handler fires, and StepUpdate only redraws ROUND targets
                // for them.
                EndNode en = token.CurrentNode as EndNode;
                MultiPathNode mn = token.CurrentNode as MultiPathNode;
                JoinPathNode jn = token.CurrentNode as JoinPathNode;
                WaitNode wn = token.CurrentNode as WaitNode;
                RandomNode rn = token.CurrentNode as RandomNode;
                EventNode ev = token.CurrentNode as EventNode;
                // A token on a MultiPathNode is always replaced. StepBranchToken adds its children
                // to the list, and the parent is queued for removal.
                if (mn != null)
                {
                    StepUpdateForMultiPathNode(token);
                    tokenToRemove.Add(token);
                }
                // A token that reaches a join is always queued. StepUpdateForJoinNode has either
                // removed it already or used it to build the tokens that continue past the join.
                if (jn != null)
                {
                    StepUpdateForJoinNode(token);
                    tokenToRemove.Add(token);
                }
                // Removed only once the node's exit time has passed and a scene change has been
                // scheduled; until then the token waits on the EndNode.
                if (en != null)
                {
                    var removeToken = this.StepUpdateForEnd(token);
                    if (removeToken)
                    {
                        tokenToRemove.Add(token);
                    }
                }
                // Removed only when StepBranchToken forked the token or found no output. With
                // exactly one output the token itself moves on and stays in the list.
                if (wn != null)
                {
                    var removeToken = this.StepUpdateForWait(token);
                    if (removeToken)
                    {
                        tokenToRemove.Add(token);
                    }
                }
                // The same rule applies as for wait nodes. A random node acts on the first step it
                // sees the token, so the token leaves it on that same step.
                if (rn != null)
                {
                    var removeToken = this.StepUpdateForRandom(token);
                    if (removeToken)
                    {
                        tokenToRemove.Add(token);
                    }
                }
                if (ev != null)
                {
                    // Each step redraws every ROUND target, showing the one at token.repeatIndex
                    // as active and the rest as inactive. Example: with three targets, repeatIndex
                    // 0 to 2 picks that target; with isCircle, 3 picks the first target again to
                    // close the loop; any other value shows no target active.
                    if(ev.actionType == DalsadexDragType.ROUND)
                    {
                        GameObject toShow = null;
                        if(token.repeatIndex < ev.dstGameObject.Count)
                        {
                            toShow = ev.dstGameObject[token.repeatIndex];
                        }
                        else if(token.repeatIndex == ev.dstGameObject.Count && ev.isCircle)
                        {
                            toShow = ev.dstGameObject[0];
                        }
                        
                        for(int i = 0; i < ev.dstGameObject.Count;i++)
                        {                         
                            var gm = ev.dstGameObject[i];
                            // Per-target textures apply when the list has an entry at index i.
                            // Otherwise the single activeTexture or deactiveTexture is used for
                            // that target.
                            if (ev.activeTextures != null && ev.activeTextures.Count> i)
                            {
                                DalsadexUtils.AddFixedState(gm, ev.activeTextures[i], SHOW_ACTIVE);
                            }
                            else
                            {
                                DalsadexUtils.AddFixedState(gm, ev.activeTexture, SHOW_ACTIVE);
                            }
                            if (ev.deactiveTextures != null && ev.deactiveTextures.Count > i)
                            {
                                DalsadexUtils.AddFixedState(gm, ev.deactiveTextures[i], SHOW_DEACTIVE);
                            }
                            else
                            {
                                DalsadexUtils.AddFixedState(gm, ev.deactiveTexture, SHOW_DEACTIVE);
                            }

                            if (gm == toShow)
                            {
                                DalsadexUtils.setState(gm, SHOW_ACTIVE);
                            }
                            else
                            {
                                DalsadexUtils.setState(gm, SHOW_DEACTIVE);
                            }
                        }
                    }
                }

                // This removal runs inside the token loop on every pass, so tokens queued earlier
                // are removed again. List.Remove then just returns false, and the snapshot being
                // iterated is not affected.
                foreach (var removedToken in tokenToRemove)
                {
                    Token.tokenList.Remove(removedToken);
                }
            }
        }

        /// <summary>
        /// Only objects that a waiting event lets the user act on keep an enabled 2D collider.
        /// Objects with DalsadexIcon, showinfo, backToMenu or AboutSceneInfo are left as they are,
        /// and every other object in the scene has its collider turned off.
        /// </summary>
        protected void setCollidersState()
        {
            // Skipped unless ChangeOccured was called within the last four StepUpdate calls, so
            // the scan of all scene objects below does not run on every step.
            if (!isChangeOccured())
            {
                return;
            }
            // FindObjectsOfType without its inactive flag returns only active objects, so inactive
            // ones keep whatever collider state they already had.
            var gameObjects = GameObject.FindObjectsOfType<UnityEngine.GameObject>();
            // Every object starts in the off set. Objects that a waiting event lets the user act
            // on move to the on set, and objects holding the menu and info components are dropped
            // from the off set so they are never changed.
            HashSet<GameObject> gameObjectsWithoutCollider = new HashSet<GameObject>(gameObjects);
            HashSet<GameObject> gameObjectsWithCollider = new HashSet<GameObject>();
            foreach (var gameObject in gameObjects)
            {
                DalsadexIcon dalsadexIcon = gameObject.GetComponent<DalsadexIcon>();
                showinfo showinfo = gameObject.GetComponent<showinfo>();
                backToMenu backToMenu = gameObject.GetComponent<backToMenu>();
                AboutSceneInfo aboutSceneInfo = gameObject.GetComponent<AboutSceneInfo>();
                if (dalsadexIcon != null || showinfo != null || backToMenu != null || aboutSceneInfo != null)
                {
                    gameObjectsWithoutCollider.Remove(gameObject);
                }

                {
                    // Every object is checked against every token's event lists. Names are
                    // resolved per token, so the same graph object can stand for different scene
                    // objects in different branches.
                    foreach (var token in Token.tokenList)
                    {
                        // SLEEP tokens are skipped, as in StepUpdate and canBeEvent, so the
                        // collider set follows the event nodes of the tokens that take input.
                        if (token.tokenState == TokenState.SLEEP)
                        {
                            continue;
                        }

                        EventNode eventNode = token.CurrentNode as EventNode;
                        if (eventNode != null)
                        {
                            // For these input kinds both the source and the destination lists
                            // count. Each entry is first resolved through findGameObjectForToken,
                            // which replaces "src", "dst" and parameter names for this token.
                            if (eventNode.actionType == DalsadexDragType.CLICK
                                || eventNode.actionType == DalsadexDragType.CHECKBOX_CLICK
                                || eventNode.actionType == DalsadexDragType.DRAG
                                || eventNode.actionType == DalsadexDragType.DROP
                                || eventNode.actionType == DalsadexDragType.MATCH)
                            {
                                foreach (var obj in eventNode.srcGameObject)
                                {
                                    GameObject fobj = this.findGameObjectForToken(obj, token);
                                    if (fobj == gameObject)
                                    {
                                        gameObjectsWithCollider.Add(fobj);
                                        gameObjectsWithoutCollider.Remove(fobj);
                                        break;
                                    }
                                }

                                foreach (var obj in eventNode.dstGameObject)
                                {
                                    GameObject fobj = this.findGameObjectForToken(obj, token);
                                    if (fobj == gameObject)
                                    {
                                        gameObjectsWithCollider.Add(fobj);
                                        gameObjectsWithoutCollider.Remove(fobj);
                                        break;
                                    }
                                }
                            }
                            else if(eventNode.actionType == DalsadexDragType.ROUND)
                            {
                                // For ROUND only the current target, chosen by the same index rule
                                // as in StepUpdate, and the sources get colliders. The user can
                                // therefore continue the line only at the next point.
                                GameObject toShow = null;
                                
                                if (token.repeatIndex < eventNode.dstGameObject.Count)
                                {
                                    toShow = eventNode.dstGameObject[token.repeatIndex];
                                }
                                else if (token.repeatIndex == eventNode.dstGameObject.Count && eventNode.isCircle)
                                {
                                    toShow = eventNode.dstGameObject[0];
                                }
                                if (toShow != null)
                                {
                                    var fobj = this.findGameObjectForToken(toShow, token);
                                    if (fobj == gameObject)
                                    {
                                        gameObjectsWithCollider.Add(fobj);
                                        gameObjectsWithoutCollider.Remove(fobj);
                                    }
                                }
                                foreach (var obj2 in eventNode.srcGameObject)
                                {
                                    GameObject fobj = this.findGameObjectForToken(obj2, token);
                                    if (fobj == gameObject)
                                    {
                                        gameObjectsWithCollider.Add(fobj);
                                        gameObjectsWithoutCollider.Remove(fobj);
                                    }
                                }
                                
                            }
                        }
                    }
                };
            }
            // Objects are disabled first and then enabled. No object can be in both sets, because
            // each addition to the on set also removes the object from the off set.
            foreach (var gameObject in gameObjectsWithoutCollider)
            {
                DalsadexUtils.setCollider2dState(gameObject, false);
            }

            foreach (var gameObject in gameObjectsWithCollider)
            {
                DalsadexUtils.setCollider2dState(gameObject, true);
            }
        }

        /// <summary>
        /// Prepares the scene and creates the first tokens. An object gets its start state from the
        /// first StartNode or ROUND event node that lists it, and any later listing only logs a
        /// warning. Node kinds are compared by exact type here, so subclasses of StartNode or
        /// EventNode are not treated as such.
        /// </summary>
        protected void InitAlgorithmApplayStartNodes()
        {
            var canvas = dalsadexManager.mainNodeCanvas;
            HashSet<GameObject> allStartGameObjects = new HashSet<GameObject>();
            List<GameObject> hideObjectWithoutAnimations = new List<GameObject>();
            List<GameObject> showObjectWithoutAnimations = new List<GameObject>();
            foreach (var node in canvas.nodes)
            {
                if (node.GetType() == typeof(global::StartNode))
                {


                    var startNode = (StartNode)node;
                    foreach (var go in startNode.objects)
                    {
                        // Null entries are stored in the set like any other object. A second null
                        // therefore fails only the null check and logs nothing, and null entries
                        // are skipped later when states are applied.
                        if (allStartGameObjects.Contains(go))
                        {
                            if (go != null)
                            {
                                Debug.LogWarning("Dalsadex: Element " + go.name + " is contained in the other StartNode");
                            }
                        }
                        else
                        {
                            allStartGameObjects.Add(go);
                            // Any StartNode type other than SHOW puts its objects in the hide
                            // list.
                            if (startNode.type == ActionOnGOType.SHOW)
                            {
                                showObjectWithoutAnimations.Add(go);
                            }
                            else
                            {
                                hideObjectWithoutAnimations.Add(go);
                            }
                        }
                    }
                }
                else if (node.GetType() == typeof(EventNode))
                {
                    var eventNode = (EventNode)node;
                    // Targets of a ROUND event start hidden and follow the same one-owner rule as
                    // start-node objects.
                    if (eventNode.actionType == DalsadexDragType.ROUND)
                    {
                        foreach (var gm in eventNode.dstGameObject)
                        {
                            if (allStartGameObjects.Contains(gm))
                            {
                                Debug.LogWarning("Dalsadex: Element " + gm.name + " is contained in the other StartNode");
                            }
                            else
                            {
                                allStartGameObjects.Add(gm);
                                hideObjectWithoutAnimations.Add(gm);
                            }
                        }
                    }
                }
            }

            // Every active object named exactly like the checkbox is added to the hide list, even
            // if a StartNode already placed it in the show list.
            GameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
            foreach (var gm in gameObjects)
            {
                if(gm.name == CHECKBOX_NAME)
                {
                    allStartGameObjects.Add(gm);
                    hideObjectWithoutAnimations.Add(gm);
                }
            }

            // Runs before any state is set, so every object the graph uses already has KigaState,
            // DalsadexAnimationState and a collider when setState reaches it.
            foreach (var node in canvas.nodes)
            {
                DalsadexNode it = node as DalsadexNode;

                if (it != null)
                {
                    AddNeededScripts(it.GetAllUsedGameObjects());
                }
            }

            AddNeededScripts(allStartGameObjects);

            // Show states are applied before hide states, so an object on both lists, such as a
            // checkbox that a SHOW StartNode names, ends up hidden.
            foreach (var go in showObjectWithoutAnimations)
            {
                if (go != null)
                {
                    DalsadexUtils.setState(go, SHOW_STATE);
                }
            }

            foreach (var go in hideObjectWithoutAnimations)
            {
                if( go != null)
                {
                    DalsadexUtils.setState(go, HIDE_STATE);
                }
            }

            // View nodes register each of their textures as an extra state on each of their
            // objects. tex.count is passed through to AddNewState unchanged.
            foreach (var node in canvas.nodes)
            {
                GameObjectViewNode gameObjectViewNode = node as GameObjectViewNode;
                if (gameObjectViewNode != null)
                {
                    this.AddNeededScripts(gameObjectViewNode.gameObjects);
                    foreach (var go in gameObjectViewNode.gameObjects)
                    {
                        foreach (var tex in gameObjectViewNode.texx)
                        {
                            DalsadexUtils.AddNewState(go, tex.texture, tex.count);
                        }

                    }
                }
            }

            // Only logs duplicate textures among view-node objects; it changes no state.
            TestTextures();

            //create tokens
            int tokenId = 1;
            foreach (var node in canvas.nodes)
            {
                if (node.GetType() == typeof(global::StartNode))
                {
                    var outputNodes = GetOuputNodes((StartNode)node);
                    foreach (var oneNode in outputNodes)
                    {
                        Token token = new Token(null, tokenId++, TokenState.ACTIVE, PathState.MULTIPLE, oneNode, true);
                    }
                    
                    
                }

            }
        }

        /// <summary>
        /// Makes sure each object has KigaState, DalsadexAnimationState with default show and
        /// hide frames, and a 2D collider. Null entries are skipped, and objects that already have
        /// the components keep their existing frames.
        /// </summary>
        protected void AddNeededScripts(ICollection<GameObject> gameObjectList)
        {
            // Accepts any collection, including the HashSet of start objects and a node's
            // used-object list. An object that appears in several collections only gets its
            // components once, because each step checks first.
            foreach (var gameObject in gameObjectList)
            {
                if (gameObject == null)
                {
                    continue;
                }
                KigaState dalsadexState = gameObject.GetComponent<KigaState>();
                if (dalsadexState == null)
                {
                    gameObject.AddComponent<KigaState>();
                    dalsadexState = gameObject.GetComponent<KigaState>();
                }
                DalsadexAnimationState dalsadexAnimationState = gameObject.GetComponent<DalsadexAnimationState>();
                if (dalsadexAnimationState == null)
                {
                    gameObject.AddComponent<DalsadexAnimationState>();
                    dalsadexAnimationState = gameObject.GetComponent<DalsadexAnimationState>();
                    // Default frames are built only when the component was just added, so frames
                    // that an object already carries are left as they are.
                    dalsadexAnimationState.frames = CreateShowHideAnimation(gameObject);
                }
                // Called for every non-null object, whether or not it was already set up; what
                // happens with an existing collider depends on DalsadexUtils.addCollider2d.
                DalsadexUtils.addCollider2d(gameObject);
            }
        }

        protected void addCollider(GameObject gameobject)
        {

        }

        /// <summary>
        /// Builds two frames. The first maps SHOW_STATE to itself with the object's current sprite,
        /// and the second maps HIDE_STATE to itself with no sprite. A SpriteRenderer is added when
        /// the object has none, so such an object gets a renderer and a null show sprite.
        /// </summary>
        private static List<DalsadexAnimationStateElement> CreateShowHideAnimation(GameObject go)
        {
            var ret = new List<DalsadexAnimationStateElement>();
            {
                var el = new DalsadexAnimationStateElement();
                el.colidor2d = DalsadexColidorState.NOT_CHANGE;
                el.myStateFrom = SHOW_STATE;
                el.myStateTo = SHOW_STATE;
                el.scale = 0.0f;
                el.waitTime = 0f;
                var sr = go.GetComponent<SpriteRenderer>();
                if (sr == null)
                {
                    sr = go.AddComponent<SpriteRenderer>();
                }
                el.sprite = sr.sprite;
                ret.Add(el);
            }
            {
                var el = new DalsadexAnimationStateElement();
                el.colidor2d = DalsadexColidorState.NOT_CHANGE;
                el.myStateFrom = HIDE_STATE;
                el.myStateTo = HIDE_STATE;
                el.scale = 0.0f;
                el.waitTime = 0f;
                var sr = go.GetComponent<SpriteRenderer>();
                el.sprite = null;
                ret.Add(el);
            }
            return ret;
        }


        public List<KigaElement> GetActiveElements()
        {
            return null;
        }

        protected void ShowGO(GameObject go)
        {
        }


        public void NextStateToken(Token token)
        {
        }

        /// <summary>
        /// Reads the last path state, so token.pathStates must not be empty. Once a token of a
        /// SINGLE or ON_THE_TROT split makes progress, each token returned by getNeighbours is put
        /// to sleep, leaving this branch to go on alone; MULTIPLE splits leave their siblings
        /// running.
        /// </summary>
        private static void SleepNeighboursIfNeeded(Token token)
        {
            if (token.pathStates[token.pathStates.Count - 1] == PathState.SINGLE
                || token.pathStates[token.pathStates.Count - 1] == PathState.ON_THE_TROT)
            {
                var neighbours = token.getNeighbours();
                foreach (var t in neighbours)
                {
                    t.tokenState = TokenState.SLEEP;
                }
            }
        }

        /// <summary>
        /// Returns true when the token should leave the list. endTime 0 means the node has no exit
        /// time yet, and the exit time is stored on the EndNode, not on the token. Example:
        /// secondsBeforeExit 2 first seen at Time.time 10 gives an endTime of 12, and from 12 on
        /// the clip plays and a scene change is scheduled.
        /// </summary>
        public bool StepUpdateForEnd(Token token)
        {
            EndNode endNode = token.CurrentNode as EndNode;
            if (endNode == null)
            {
                return true;
            }
            if (endNode.endTime == 0)
            {
                endNode.endTime = Time.time + endNode.secondsBeforeExit;
                return false;
            }
            if(Time.time >= endNode.endTime)
            {
                playSound(token, new SoundActionInEvent(false, false, endNode.audioClip), null, null);
                
                // Only the scenes currently loaded in SceneManager are searched. When
                // changeSceneTo is not among them, the scenario goes back instead.
                bool isScenePresent = false;
                for(int i = 0; i < SceneManager.sceneCount;i++)
                {
                    if(SceneManager.GetSceneAt(i).name == endNode.changeSceneTo)
                    {
                        isScenePresent = true;
                    }
                }
                if (!isScenePresent)
                {
                    changeSceneName = "back";
                    // Without a clip, the change comes 0.1 seconds after the exit time.
                    changeSceneTime = Time.time + (endNode.audioClip != null ? endNode.audioClip.length : 0) + 0.1f;
                }
                else
                {
                    // Example: a 1.5 second clip ending at Time.time 12 schedules the change for
                    // 13.6, which lets the clip finish first.
                    changeSceneName = endNode.changeSceneTo;
                    changeSceneTime = Time.time + (endNode.audioClip != null ? endNode.audioClip.length : 0) + 0.1f;
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always flags a change, because the children start at new event nodes whose objects need
        /// colliders.
        /// </summary>
        public void StepUpdateForMultiPathNode(Token token)
        {
            MultiPathNode pathNode = token.CurrentNode as MultiPathNode;
            if (pathNode == null)
            {
                return;
            }
            this.StepBranchToken(token, pathNode);
            ChangeOccured();
        }

        /// <summary>
        /// Returns true when the token should be dropped: it is not on a wait node, or
        /// StepBranchToken forked it or found no output. The node fires at most once per stepTime
        /// seconds. Example: first seen at Time.time 5 with stepTime 2, it fires on the first step
        /// after 7, then waits again from that moment.
        /// </summary>
        public bool StepUpdateForWait(Token token)
        {
            if(token == null || token.CurrentNode == null)
            {
                return false;
            }

            WaitNode wn = token.CurrentNode as WaitNode;

            if(wn == null)
            {
                ChangeOccured();
                return true;
            }

            if(token.changeNodeTime == 0)
            {
                token.changeNodeTime = Time.time;
            }
            if(token.changeNodeTime + wn.stepTime < Time.time)
            {
                token.changeNodeTime = Time.time;
            }
            else
            {
                return false;
            }

            // Each condition object must show its paired texture. Pairs beyond the shorter of the
            // two lists are ignored, and any failure restarts the stepTime wait.
            if(wn.conditionObjects != null && wn.conditionObjects.Count > 0)
            {
                int cond = Math.Min(wn.conditionObjects.Count, wn.conditionTextures.Count);
                for(int i = 0; i < cond;i++)
                {
                    if(!DalsadexUtils.equalTexture(wn.conditionObjects[i], wn.conditionTextures[i]))
                    {
                        token.changeNodeTime = Time.time;
                        return false;
                    }
                }
            }

            if (wn != null)
            {
                SleepNeighboursIfNeeded(token);
                // With repeated above 1, each firing counts as one step. Example: repeated 3 runs
                // the step actions on firings one and two, and on the third runs the end actions,
                // resets repeatIndex to 0 and branches.
                if (wn.repeated > 1)
                {
                    token.repeatIndex++;
                    if (token.repeatIndex >= wn.repeated)
                    {
                        token.repeatIndex = 0;
                        this.performAction(token, wn.endActionOnGO);
                        this.playSound(token, wn.endSound, null, null);
                        NextStateToken(token);
                        return StepBranchToken(token, wn);
                    }
                    else
                    {
                        this.performAction(token, wn.stepActionOnGO);
                        this.playSound(token, wn.stepSound, null, null);
                    }
                    ChangeOccured();
                    return false;
                }
                else
                {
                    token.repeatIndex = 0;
                    this.performAction(token, wn.endActionOnGO);
                    this.playSound(token, wn.endSound, null, null);
                    NextStateToken(token);
                    return StepBranchToken(token, wn);
                }
            }
            return false;
        }

        /// <summary>
        /// Acts on the first step it sees the token: it scatters textures and positions over the
        /// node's objects, then moves on like any other node. Returns true when the token is not on
        /// a random node or when StepBranchToken forked it or found no output.
        /// </summary>
        public bool StepUpdateForRandom(Token token)
        {

            if (token == null || token.CurrentNode == null)
            {
                return false;
            }

            RandomNode rn = token.CurrentNode as RandomNode;

            if(rn == null)
            {
                return true;
            }
            if (token.changeNodeTime == 0)
            {
                token.changeNodeTime = Time.time;
            }
     
            if (rn != null)
            {
                SleepNeighboursIfNeeded(token);
                System.Random r = new System.Random();
                // Textures are drawn from the list DalsadexUtils.listDuplicate returns.
                if(rn.randomTextures != null && rn.randomTextures.Count > 0)
                {
                    List<Texture2D> ltextures = DalsadexUtils.listDuplicate(rn.randomTextures);
                    // Each drawn entry is removed, so no two objects get the same entry. When
                    // there are fewer textures than objects, the whole texture step is skipped.
                    if (rn.oneTexturePerGO)
                    {
                        if (ltextures.Count >= rn.randomObjects.Count)
                        {
                            foreach (var obj in rn.randomObjects)
                            {
                                GameObject fobj = findGameObjectForToken(obj, token);
                                int index = r.Next(0, ltextures.Count);
                                int stat = DalsadexUtils.AddTextureIfNotExists(fobj, ltextures[index]);
                                // A null texture entry means hidden. With deactiviteHidden the
                                // object is deactivated, and it still gets whatever state index
                                // AddTextureIfNotExists returns for null.
                                if(ltextures[index] == null && rn.deactiviteHidden)
                                {
                                    DalsadexUtils.deactivate(fobj);
                                }
                                DalsadexUtils.setState(fobj, stat);
                                ltextures.Remove(ltextures[index]);
                            }
                        }
                    }
                    else
                    {
                        // Textures are drawn with replacement here, so several objects can get the
                        // same one.
                        foreach (var obj in rn.randomObjects)
                        {
                            GameObject fobj = findGameObjectForToken(obj, token);
                            int index = r.Next(0, ltextures.Count);
                            int stat = DalsadexUtils.AddTextureIfNotExists(fobj, ltextures[index]);
                            if (ltextures[index] == null && rn.deactiviteHidden)
                            {
                                DalsadexUtils.deactivate(fobj);
                            }
                            DalsadexUtils.setState(fobj, stat);

                        }
                    }
                }

                // Needs at least as many position objects as random objects. Positions are read
                // first, then each object moves to one drawn without replacement. Example:
                // positions A, B and C with two objects gives one of three for the first object,
                // one of the remaining two for the second, and one position stays empty.
                if(rn.randomPositions != null && rn.randomPositions.Count >= rn.randomObjects.Count)
                {
                    List<GameObject> lobjs = DalsadexUtils.listDuplicate(rn.randomPositions);
                    List<Vector3> list = new List<Vector3>();
                    foreach (var obj in lobjs)
                    {
                        var objfound = DalsadexUtils.findGameObjectForToken(obj, token);
                        list.Add(new Vector3(objfound.transform.position.x, objfound.transform.position.y, objfound.transform.position.z));
                    }
                    foreach (var obj in rn.randomObjects)
                    {
                        var objfound = DalsadexUtils.findGameObjectForToken(obj, token);
                        int index = r.Next(0, list.Count);
                        DalsadexUtils.moveGO(objfound, list[index]);
                        list.Remove(list[index]);
                    }
                }

            }
            ChangeOccured();
            return StepBranchToken(token, rn);
        }
        
        /// <summary>
        /// Handles each token that reaches a JoinPathNode; getNeighboursWithTheirChilds gives the
        /// other tokens of the same split that are still alive. While any remain, this token is
        /// removed and the others are woken, and only a token that finds none left passes the join
        /// through StepJoinToken.
        /// </summary>
        public void StepUpdateForJoinNode(Token token)
        {
            JoinPathNode joinNode = token.CurrentNode as JoinPathNode;
            if (joinNode == null)
            {
                return;
            }
            var neighbours = token.getNeighboursWithTheirChilds();
            if(neighbours.Count > 0)
            {
                Token.tokenList.Remove(token);
                // Moving the siblings onto the join node and waking them makes each of them go
                // through this method on a later step, so the last one to arrive falls into the
                // StepJoinToken branch.
                if (neighbours.Count <= joinNode.activePathsOnFinish)
                {
                    foreach (var ne in neighbours)
                    {
                        ne.CurrentNode = joinNode;
                        ne.tokenState = TokenState.ACTIVE;
                    }
                    ChangeOccured();
                }
                else
                {
                    var rand = new System.Random();
                    if(token.pathStates[token.pathStates.Count-1] == PathState.ON_THE_TROT)
                    {
                        var index = rand.Next(0, neighbours.Count);
                        index = 0;
                        neighbours[index].tokenState = TokenState.ACTIVE;
                    }
                    else
                    {
                        foreach (var ne in neighbours)
                        {
                            ne.tokenState = TokenState.ACTIVE;
                        }
                    }

                }

            }
            else
            {
                StepJoinToken(token, joinNode);
                ChangeOccured();
            }
        }

        /// <summary>
        /// Returns true when the caller should drop the token: after a MultiPathNode split, after a
        /// fork into several outputs, or when the node has no outputs. Returns false when the token
        /// itself moved on to the single output node.
        /// </summary>
        private bool StepBranchToken(Token token, DalsadexNode dalsadexNode)
        {
            if (dalsadexNode is MultiPathNode)
            {
                List<Token> addTokens = new List<Token>();
                MultiPathNode pathNode = dalsadexNode as MultiPathNode;
                List<Node> outputNodes = GetOuputNodes(pathNode);
                int addInd = 1;
                Token lastToken = null;
                foreach (var outputNode in outputNodes)
                {
                    // maxTripled is the length of the longest parameter list, and row i pairs each
                    // paramName with its i-th object where one exists. Example: parameters with 3
                    // and 2 objects give three children per output, and the third child carries
                    // only the first parameter's pair.
                    int maxTripled = 0;
                    foreach (var param in pathNode.parameters)
                    {
                        maxTripled = Math.Max(param.objs.Count, maxTripled);
                    }
                    for (int i = 0; i < maxTripled; i++)
                    {
                        var parList = new List<KeyValuePair<GameObject, GameObject>>();
                        foreach (var param in pathNode.parameters)
                        {
                            if (i < param.objs.Count)
                            {
                                parList.Add(new KeyValuePair<GameObject, GameObject>(param.paramName, param.objs[i]));
                            }
                        }
                        // multitasking gives MULTIPLE children; otherwise onTheTrot gives
                        // ON_THE_TROT and anything else gives SINGLE. addInd numbers the children
                        // from 1 across all outputs.
                        if (pathNode.multitasking)
                        {
                            lastToken = new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.MULTIPLE, outputNode, false);
                        }
                        else
                        {
                            if (pathNode.onTheTrot)
                            {
                                lastToken = new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.ON_THE_TROT, outputNode, false);
                            }
                            else
                            {
                                lastToken = new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.SINGLE, outputNode, false);
                            }
                        }
                        lastToken.addParams(parList);
                        addTokens.Add(lastToken);
                    }
                    // With no parameters, or only empty lists, each output still gets one child
                    // with no parameter pairs.
                    if (maxTripled == 0)
                    {
                        if (pathNode.multitasking)
                        {
                            lastToken = new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.MULTIPLE, outputNode, false);
                        }
                        else
                        {
                            if (pathNode.onTheTrot)
                            {
                                lastToken = new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.ON_THE_TROT, outputNode, false);
                            }
                            else
                            {
                                lastToken = new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.SINGLE, outputNode, false);
                            }
                        }
                        addTokens.Add(lastToken);
                    }
                }
                // Seeded with the current millisecond of the clock.
                var rand = new System.Random(DateTime.Now.Millisecond);
                // numberOfPaths of 0 or less means all children. Children are drawn in random
                // order, or in creation order with doNotShuffle, and only the first one drawn
                // starts active while the rest sleep until the join wakes them. Example: four
                // children and numberOfPaths 2 keeps two of them, and the other two are never
                // added.
                if(pathNode.onTheTrot)
                {
                    List<Token> ltokenlist = new List<Token>();
                    int numberOfPaths = 0;
                    if(pathNode.numberOfPaths <= 0)
                    {
                        numberOfPaths = addTokens.Count;
                    }
                    else
                    {
                        numberOfPaths = Math.Min(pathNode.numberOfPaths, addTokens.Count);
                    }
                    for (int i = 0; i < numberOfPaths; i++)
                    {
                        int index = rand.Next(0, addTokens.Count);
                        if(pathNode.doNotShuffle)
                        {
                            index = 0;
                        }
                        ltokenlist.Add(addTokens[index]);
                        addTokens.RemoveAt(index);
                    }
                    bool first = true;
                    foreach (var tok in ltokenlist)
                    {
                        if(!first)
                        {
                            tok.tokenState = TokenState.SLEEP;

                        }
                        else
                        {
                            first = false;
                        }
                        Token.tokenList.Add(tok);
                    }
                }
                else
                {
                    // The other modes pick numberOfPaths children at random, all of them active.
                    // Children that are not picked are never added to the list.
                    List<Token> ltokenlist = new List<Token>();
                    int numberOfPaths = 0;
                    if (pathNode.numberOfPaths <= 0)
                    {
                        numberOfPaths = addTokens.Count;
                    }
                    else
                    {
                        numberOfPaths = Math.Min(pathNode.numberOfPaths, addTokens.Count);
                    }
                    for (int i = 0; i < numberOfPaths; i++)
                    {
                        int index = rand.Next(0, addTokens.Count);
                        ltokenlist.Add(addTokens[index]);
                        addTokens.RemoveAt(index);
                    }
                    foreach (var tok in ltokenlist)
                    {
                        Token.tokenList.Add(tok);
                    }
                }
                return true;
            }
            else
            {
                // Any other node: several outputs fork into MULTIPLE children built with true as
                // the last argument, one output moves this token, and no output ends it.
                DalsadexNode маус = dalsadexNode;
                if (маус == null)
                {
                    return true;
                }
                var outputNodes = GetOuputNodes(маус);
                if (outputNodes.Count > 1)
                {
                    int addInd = 1;
                    foreach (var n in outputNodes)
                    {
                        new Token(token, token.tokenID, addInd++, TokenState.ACTIVE, token.pathStates, PathState.MULTIPLE, n, true);
                    }
                    return true;
                }
                else if (outputNodes.Count == 1)
                {
                    token.CurrentNode = outputNodes[0];
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs the join's afterAction, then removes the last entry of tokenID, pathStates and
        /// paramList, so names from the innermost parameter level stop being substituted. One token
        /// is built per join output, again with true as the last argument.
        /// </summary>
        private void StepJoinToken(Token token, JoinPathNode node)
        {
            performAction(token, node.afterAction);
            token.tokenID.RemoveAt(token.tokenID.Count - 1);
            token.pathStates.RemoveAt(token.pathStates.Count - 1);
            token.paramList.RemoveAt(token.paramList.Count - 1);
            List<Node> outputNodes = GetOuputNodes(node);
            Token lastToken = null;
            foreach (var outputNode in outputNodes)
            {
                lastToken = new Token(token, token.tokenID, TokenState.ACTIVE, 
                    token.pathStates, outputNode, true);
            }
            
        }

        /// <summary>
        /// Collects the node at the far end of each connection of each output, in output order and
        /// then connection order. Connections back to the node itself are skipped, and a node
        /// reached by two connections appears twice.
        /// </summary>
        public List<Node> GetOuputNodes(Node node)
        {
            var result = new List<Node>();
            foreach (NodeOutput output in node.Outputs)
            {
                foreach (NodeInput input in output.connections)
                {
                    if (input.body!= node)
                    {
                        result.Add(input.body);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Flags a change even for an empty list. Each action's object is resolved for this token,
        /// and actions whose object resolves to null are skipped. Example: an object in state 3
        /// goes to 4 on MOVE_UP and to 2 on MOVE_DOWN.
        /// </summary>
        protected void performAction(Token token, List<ActionOnGO> actions)
        {
            ChangeOccured();
            foreach (var a in actions)
            {
                var obj = findGameObjectForToken(a.obj, token);
                int actState = DalsadexUtils.getState(obj);

                if (obj == null)
                {
                    continue;
                }

                switch (a.type)
                {
                    case ActionOnGOType.SHOW:
                        DalsadexUtils.setState(obj, SHOW_STATE);
                        break;
                    case ActionOnGOType.HIDE:
                        DalsadexUtils.setState(obj, HIDE_STATE);
                        break;

                    case ActionOnGOType.CHANGE_TEXTURE:
                        // Registers the texture as a new state on the object and switches to the
                        // index AddNewState returns.
                        int indx = DalsadexUtils.AddNewState(obj, a.texture);
                        DalsadexUtils.setState(obj, indx);
                        break;

                    case ActionOnGOType.MOVE_UP:
                        DalsadexUtils.setState(obj, actState + 1);
                        break;
                            
                    case ActionOnGOType.MOVE_DOWN:
                        DalsadexUtils.setState(obj, actState - 1);
                        break;

                    case ActionOnGOType.ALLOW_ANIMATION_SHOW:
                        DalsadexUtils.setAnimationState(obj, a.animationState, true);
                        break;
                    case ActionOnGOType.ALLOW_ANIMATION_HIDE:
                        DalsadexUtils.setAnimationState(obj, a.animationState, false);
                        break;
                    // Needs token.touchedObject to have a SpriteRenderer with a sprite; its
                    // texture is added to the target if missing and then shown.
                    case ActionOnGOType.CHANGE_TEXTURE_TO_TOUCHED_OBJ:
                        int indx2 = DalsadexUtils.AddTextureIfNotExists(obj, token.touchedObject.GetComponent<SpriteRenderer>().sprite.texture);
                        DalsadexUtils.setState(obj, indx2);
                        break;
                    // Passes the resolved object as the source of the sound and nothing as the
                    // destination.
                    case ActionOnGOType.PLAY_SOUND:
                        this.playSound(token, new SoundActionInEvent(true), obj, null);
                        break;
                    case ActionOnGOType.CHANGE_TEXTURE_TO_OTHER_OBJ:
                            GameObject srcObj = findGameObjectForToken(a.copyTextureSource, token);
                            if (srcObj != null)
                        {
                            var srcDalsadexState = srcObj.GetComponent<KigaState>();
                            var srcDalsadexAnimationState = srcObj.GetComponent<DalsadexAnimationState>();
                            // A source without KigaState or DalsadexAnimationState has its current
                            // sprite copied as it is. Otherwise findNextTexture chooses the
                            // texture from the source's current state.
                            if (srcDalsadexState == null || srcDalsadexAnimationState == null)
                            {
                                SpriteRenderer gmSR = srcObj.GetComponent<SpriteRenderer>();
                                if(gmSR != null && gmSR.sprite != null)
                                {
                                    int indx4 = DalsadexUtils.AddTextureIfNotExists(obj, gmSR.sprite.texture);
                                    DalsadexUtils.setState(obj, indx4);
                                }
                            }
                            else
                            {
                                SpriteRenderer gmSR = srcObj.GetComponent<SpriteRenderer>();//in case of 8 action it will get the next texture to the current one (or pointed as copyTextureSource)
                                if (gmSR != null && gmSR.sprite != null)
                                {
                                    var texture = srcDalsadexAnimationState.findNextTexture(srcDalsadexState.state);
                                        int indx4 = DalsadexUtils.AddTextureIfNotExists(obj, texture);
                                        DalsadexUtils.setState(obj, indx4);
                                }
                            }
                        }
                        break;
                    case ActionOnGOType.DEACTIVE:
                        DalsadexUtils.deactivate(obj);
                        break;
                    // Toggles the target's checkbox child. Any state other than SHOW_STATE counts
                    // as hidden, so it becomes shown, and a target without such a child is left
                    // alone.
                    case ActionOnGOType.CHANGE_TEXTURE_TO_NEXT:
                        if (obj != null)
                        {
                            var checkboxTransform = obj.transform.Find(CHECKBOX_NAME);
                            var checkbox = checkboxTransform != null ? checkboxTransform.gameObject : null;


                            if (checkbox != null)
                            {
                                if (DalsadexUtils.getState(checkbox) == SHOW_STATE)
                                {
                                    DalsadexUtils.setState(checkbox, HIDE_STATE);
                                }
                                else
                                {
                                    DalsadexUtils.setState(checkbox, SHOW_STATE);
                                }
                            }
                        }
                        break;                        
                }
            }
        }
        
        /// <summary>
        /// A null sound does nothing. The camera clip, the source sound and the destination sound
        /// are checked independently, so one sound can trigger all three; the clip plays through
        /// the AudioSource on Camera.main.
        /// </summary>
        protected void playSound(Token token, SoundActionInEvent sound, GameObject src, GameObject dst)
        {
            if(sound == null)
            {
                return;
            }
            if(sound.audioClip != null)
            {
                UnityEngine.Camera.main.GetComponent<AudioSource>().PlayOneShot(sound.audioClip);
            }
            if(sound.srcSound)
            {
                DalsadexObjectSound.playSound(src);
            }
            if(sound.dstSound)
            {
                DalsadexObjectSound.playSound(dst);
            }
        }  
        
        /// <summary>
        /// Hides every target of a ROUND event once it finishes; events of other types are left
        /// alone.
        /// </summary>
        private static void roundMoveEventEnd(EventNode eventNode)
        {
            if (eventNode.actionType == DalsadexDragType.ROUND)
            {
                foreach (var gm in eventNode.dstGameObject)
                {
                    DalsadexUtils.setState(gm, HIDE_STATE);
                }
            }
        }

        /// <summary>
        /// Returns true when the token branched or ended, as StepBranchToken reports it. Input is
        /// ignored while nextBehaviourTime lies ahead. Clicking a fake object plays the fake sound
        /// and blocks input for durationTime / repeated seconds. Example: durationTime 4 with
        /// repeated 2 gives 2 seconds, and repeated 0 counts as 1.
        /// </summary>
        public bool clickEvent(Token token, GameObject obj)
        {
            if (token.nextBehaviourTime > Time.time)
            {
                return false;
            }
            Debug.Log("Algorithm: clicked: " + obj.name);
            if (token == null || token.CurrentNode == null)
            {
                return false;
            }

            EventNode eventNode = token.CurrentNode as EventNode;
            List<GameObject> fakeObjects = DalsadexUtils.getFakeObjects(eventNode, token);
            if (fakeObjects.Contains(obj))
            {
                playSound(token, eventNode.fakeSound, obj, null);
                token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                return false;
            }

            if (eventNode != null)
            {
                // Sleeps SINGLE and ON_THE_TROT siblings before any actions run, so only this
                // branch goes on.
                SleepNeighboursIfNeeded(token);
                // repeated works as in StepUpdateForWait: the step actions run on each click until
                // repeatIndex reaches repeated, and then the end actions run and the token
                // branches.
                if (eventNode.repeated > 1)
                {
                    token.repeatIndex++;
                    if (token.repeatIndex >= eventNode.repeated)
                    {
                        token.repeatIndex = 0;
                        this.performAction(token, eventNode.endActionOnGO);
                        this.playSound(token, eventNode.endSound, obj, null);
                        NextStateToken(token);
                        return StepBranchToken(token, eventNode);
                    }
                    else
                    {
                        this.performAction(token, eventNode.stepActionOnGO);
                        this.playSound(token, eventNode.stepSound, obj, null);
                        token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                    }
                    return false;
                }
                else
                {
                    token.repeatIndex = 0;
                    this.performAction(token, eventNode.endActionOnGO);
                    this.playSound(token, eventNode.endSound, obj, null);
                    NextStateToken(token);
                    return StepBranchToken(token, eventNode);
                }
            }
            return false;
        }

        /// <summary>
        /// Each checkbox click first runs the step actions, which can toggle a checkbox through
        /// CHANGE_TEXTURE_TO_NEXT, and then checks the whole answer. A source whose texture is
        /// listed in eventNode.textures must have its checkbox shown, and any other source must
        /// have it hidden; sources without a checkbox child are not checked.
        /// </summary>
        public bool checkedEvent(Token token, GameObject obj)
        {
            if (token.nextBehaviourTime > Time.time)
            {
                return false;
            }


            Debug.Log("Algorithm: checked: " + obj.name);
            if (token == null || token.CurrentNode == null)
            {
                return false;
            }

            EventNode eventNode = token.CurrentNode as EventNode;

            if (eventNode != null)
            {
                SleepNeighboursIfNeeded(token);
                token.repeatIndex = 0;
                this.performAction(token, eventNode.stepActionOnGO);
                this.playSound(token, eventNode.stepSound, obj, null);

                bool correct = true;
                foreach (var obj2 in eventNode.srcGameObject)
                {
                    GameObject srcGO = this.findGameObjectForToken(obj2, token);
                    if (srcGO != null)
                    {
                        bool shouldBeActive = false;
                        foreach (var tex in eventNode.textures)
                        {
                            if (DalsadexUtils.equalTexture(srcGO, tex))
                            {
                                shouldBeActive = true;
                                break;
                            }
                        }

                        var checkboxTransform = srcGO.transform.Find(CHECKBOX_NAME);
                        var checkbox = checkboxTransform != null ? checkboxTransform.gameObject : null;
                        if (checkbox != null)
                        {
                            if ((shouldBeActive && DalsadexUtils.getState(checkbox) != SHOW_STATE)
                                || (!shouldBeActive && DalsadexUtils.getState(checkbox) == SHOW_STATE))
                            {
                                correct = false;
                                break;
                            }
                        }
                    }
                }

                // A wrong answer only delays the next input, and the event stays open for further
                // clicks.
                if(!correct)
                {
                    token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                    return false;
                }

                token.repeatIndex = 0;
                this.performAction(token, eventNode.endActionOnGO);
                this.playSound(token, eventNode.endSound, obj, null);
                NextStateToken(token);
                return StepBranchToken(token, eventNode);
            }
            return false;
        }

        /// <summary>
        /// Handles a drag of token.touchedObject over secondObject. secondObject is stored first so
        /// that "dst" names resolve to it. DRAG and ROUND events check again that the touched
        /// object is still a source of this event. Returns true only when the event finished and
        /// untouchObjAfterFinished is set, which signals that the held object should be released.
        /// </summary>
        public bool moveEvent(Token token, GameObject secondObject, float deltaTime)
        {
            token.secondObject = secondObject;
            if (token == null || token.CurrentNode == null)
            {
                return false;
            }

            if (token.nextBehaviourTime > Time.time)
            {
                return false;
            }

            Debug.Log("Algorithm: moved: " + token.touchedObject.name + "  ->   " + secondObject.name);


            EventNode eventNode = token.CurrentNode as EventNode;
            if (eventNode != null)
            {
                if (eventNode.actionType == DalsadexDragType.DRAG)
                {
                    if (!canBeMoved(token, token.touchedObject))
                    {
                        return false;
                    }
                }
                else if (eventNode.actionType == DalsadexDragType.ROUND)
                {
                    if (!canBeRound(token, token.touchedObject))
                    {
                        return false;
                    }
                }
            }

            List<GameObject> fakeObjects = DalsadexUtils.getFakeObjects(eventNode, token);
            // Either object being fake counts as a wrong move, and both are passed to the fake
            // sound.
            if (fakeObjects.Contains(secondObject) || fakeObjects.Contains(token.touchedObject))
            {
                playSound(token, eventNode.fakeSound, token.touchedObject, secondObject);
                token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                return false;
            }

            if (eventNode != null)
            {
                SleepNeighboursIfNeeded(token);
                if (eventNode.repeated > 1)
                {
                    token.repeatIndex++;
                    if (token.repeatIndex >= eventNode.repeated)
                    {
                        token.repeatIndex = 0;
                        this.performAction(token, eventNode.endActionOnGO);
                        this.playSound(token, eventNode.endSound, token.touchedObject, secondObject);
                        // repeatIndex was reset just above, so this redraw clears the ROUND line.
                        changeLinePosition(token, Vector3.zero, false);
                        this.NextStateToken(token);
                        // The caller only learns about releasing the object, so a token that
                        // branched or had no output is dropped here, and leaves its node so that
                        // the finger still holding it cannot fire the event again.
                        if (this.StepBranchToken(token, eventNode))
                        {
                            Token.tokenList.Remove(token);
                            token.CurrentNode = null;
                        }
                        // Hides the ROUND targets whether or not the token branched.
                        roundMoveEventEnd(eventNode);
                        Debug.Log("eventNode.untouchObjAfterFinished : " + eventNode.untouchObjAfterFinished);
                        if (eventNode.untouchObjAfterFinished)
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        this.performAction(token, eventNode.stepActionOnGO);
                        this.playSound(token, eventNode.stepSound, token.touchedObject, secondObject);
                        token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                        // repeatIndex has already gone up, so the redrawn line runs through every
                        // target reached so far, with no finger point.
                        changeLinePosition(token, Vector3.zero, false);
                    }
                    return false;
                }
                else
                {
                    token.repeatIndex = 0;
                    this.performAction(token, eventNode.endActionOnGO);
                    this.playSound(token, eventNode.endSound, token.touchedObject, secondObject);
                    changeLinePosition(token, Vector3.zero, false);
                    this.NextStateToken(token);
                    if (this.StepBranchToken(token, eventNode))
                    {
                        Token.tokenList.Remove(token);
                        token.CurrentNode = null;
                    }
                    roundMoveEventEnd(eventNode);

                    Debug.Log("eventNode.untouchObjAfterFinished : " + eventNode.untouchObjAfterFinished);
                    if (eventNode.untouchObjAfterFinished)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same flow as clickEvent for a drop of the touched object onto secondObject.
        /// Both objects are checked against the fake list and passed to the sounds, and unlike
        /// moveEvent it returns StepBranchToken's result directly.
        /// </summary>
        public bool dropEvent(Token token, GameObject secondObject, float deltaTime)
        {
            token.secondObject = secondObject;
            if (token == null || token.CurrentNode == null)
            {
                return false;
            }

            if (token.nextBehaviourTime > Time.time)
            {
                return false;
            }

            Debug.Log("Algorithm: drop: " + token.touchedObject.name + "  ->   " + secondObject.name);

            EventNode eventNode = token.CurrentNode as EventNode;
            List<GameObject> fakeObjects = DalsadexUtils.getFakeObjects(eventNode, token);
            if (fakeObjects.Contains(secondObject) || fakeObjects.Contains(token.touchedObject))
            {
                playSound(token, eventNode.fakeSound, token.touchedObject, secondObject);
                token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                return false;
            }

            if (eventNode != null)
            {
                SleepNeighboursIfNeeded(token);
                if (eventNode.repeated > 1)
                {
                    token.repeatIndex++;
                    if (token.repeatIndex >= eventNode.repeated)
                    {
                        token.repeatIndex = 0;
                        this.performAction(token, eventNode.endActionOnGO);
                        this.playSound(token, eventNode.endSound, token.touchedObject, secondObject);
                        NextStateToken(token);
                        return StepBranchToken(token, eventNode);
                    }
                    else
                    {
                        this.performAction(token, eventNode.stepActionOnGO);
                        this.playSound(token, eventNode.stepSound, token.touchedObject, secondObject);
                        token.nextBehaviourTime = Time.time + eventNode.durationTime / Math.Max(1, eventNode.repeated);
                    }
                    return false;
                }
                else
                {
                    token.repeatIndex = 0;
                    this.performAction(token, eventNode.endActionOnGO);
                    this.playSound(token, eventNode.endSound, token.touchedObject, secondObject);
                    NextStateToken(token);
                    return StepBranchToken(token, eventNode);
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the pattern object's sprite with a candidate. The candidate is the touched
        /// object by default; when compareGameObjects has at least as many entries as
        /// srcGameObject, it is the compare object paired with the source the touched object
        /// resolves to. Example: touching the object for srcGameObject[1] compares
        /// compareGameObjects[1] with the pattern.
        /// </summary>
        public bool matchEvent(Token token, GameObject secondObject, float deltaTime)
        {
            token.secondObject = secondObject;
            if (token == null || token.CurrentNode == null)
            {
                return false;
            }

            if (token.nextBehaviourTime > Time.time)
            {
                return false;
            }

            Debug.Log("Algorithm: match: " + token.touchedObject.name + "  ->   " + secondObject.name);

            EventNode eventNode = token.CurrentNode as EventNode;
            if (eventNode != null)
            {

                GameObject p = findGameObjectForToken(eventNode.patterGameObject, token);
                GameObject c = token.touchedObject;
                if (eventNode.compareGameObjects.Count >= eventNode.srcGameObject.Count)
                {
                    for (int i = 0; i < eventNode.srcGameObject.Count; i++)
                    {
                        if (token.touchedObject == findGameObjectForToken(eventNode.srcGameObject[i], token))
                        {
                            c = findGameObjectForToken(eventNode.compareGameObjects[i], token);
                            break;
                        }
                    }
                }

                // A match ends the event at once, with no repeat counting. A miss runs the step
                // actions and leaves the event open, with no delay before the next try.
                if (DalsadexUtils.equalSprites(p, c))
                {
                    SleepNeighboursIfNeeded(token);
                    this.performAction(token, eventNode.endActionOnGO);
                    this.playSound(token, eventNode.endSound, token.touchedObject, secondObject);
                    return StepBranchToken(token, eventNode);
                }
                else
                {
                    this.performAction(token, eventNode.stepActionOnGO);
                    this.playSound(token, eventNode.stepSound, token.touchedObject, secondObject);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the ROUND trace from scratch on the FastLineRenderer of lineGameObject. It adds
        /// one point at each of the first repeatIndex targets, plus the given position when
        /// usePosition is true. Example: repeatIndex 2 with usePosition gives points at targets 0
        /// and 1 and at the finger.
        /// </summary>
        public void changeLinePosition(Token token, Vector3 position, bool usePosition = true)
        {
            EventNode eventNode = token.CurrentNode as EventNode;
            if (eventNode == null || eventNode.actionType != DalsadexDragType.ROUND)
            {
                return;
            }
            if (eventNode.lineGameObject == null)
            {
                return;
            }
            var sourceObj = eventNode.lineGameObject;
            var lr = sourceObj.GetComponent<DigitalRuby.FastLineRenderer.FastLineRenderer>();

            if (lr == null)
            {
                return;
            }

            lr.TintColor = eventNode.lineColor;
            DigitalRuby.FastLineRenderer.FastLineRendererProperties _lineProperties = new DigitalRuby.FastLineRenderer.FastLineRendererProperties();

            lr.Reset();
            for (int i = 0; i < token.repeatIndex; i++)
            {
                var oldPosition = eventNode.dstGameObject[i].gameObject.transform.position;
                _lineProperties.Start = oldPosition;
                _lineProperties.Radius = eventNode.lineWidth;
                lr.Turbulence = 0;
                _lineProperties.Color = eventNode.lineColor;
                _lineProperties.Velocity = Vector3.zero;
                _lineProperties.AngularVelocity = 0f;
                lr.AppendLine(_lineProperties);
            }
            if (usePosition)
            {
                _lineProperties.Start = position;
                lr.AppendLine(_lineProperties);
            }

            lr.Apply(false);
        }

        /// <summary>
        /// Resolves a graph placeholder to a scene object by name. "src" and "dst" inside the name
        /// are replaced by the names of the touched and second objects. Then every parameter pair
        /// of every level is applied until a round changes nothing, for at most 10 changing rounds,
        /// so pairs that feed each other stop. Example: "dst_slot" with second object "cup" becomes
        /// "cup_slot".
        /// </summary>
        public GameObject findGameObjectForToken(GameObject findObject, Token token)
        {
            if (findObject == null)
            {
                return null;
            }
            String name = findObject.name;
            if (token != null && token.touchedObject != null)
            {
                name = name.Replace("src", token.touchedObject.name);
            }
            if (token != null && token.secondObject != null)
            {
                name = name.Replace("dst", token.secondObject.name);
            }

            int tmpTimes = 10;
            while (tmpTimes > 0)
            {
                bool anythingChanged = false;
                foreach (var list in token.paramList)
                {
                    foreach (var par in list)
                    {
                        // String.Replace works on substrings, so a parameter name that appears
                        // inside a longer name is replaced there too.
                        String newname = name.Replace(par.Key.name, par.Value.name);
                        if (newname != name)
                        {
                            anythingChanged = true;
                            name = newname;
                        }
                    }
                }
                if (anythingChanged)
                {
                    tmpTimes--;
                }
                else
                {
                    tmpTimes = 0;
                }

            }
            // The final name is looked up through DalsadexUtils.GO.
            return DalsadexUtils.GO(name);
        }

        /// <summary>
        /// True only for an awake token on an EventNode of the given type whose source list
        /// resolves, for this token, to go. Destinations are not checked here, although
        /// setCollidersState enables them.
        /// </summary>
        protected bool canBeEvent(Token token, GameObject go, DalsadexDragType type)
        {
            if (token == null || token.CurrentNode == null || token.tokenState == TokenState.SLEEP)
            {
                return false;
            }

            EventNode eventNode = token.CurrentNode as EventNode;
            if (eventNode == null || eventNode.actionType != type)
            {
                return false;
            }
            
            foreach (var obj in eventNode.srcGameObject)
            {
                GameObject fobj = findGameObjectForToken(obj, token);
                if (fobj != null && fobj == go)
                {
                    return true;
                }

            }

            return false;
        }

        public bool canBeClicked(Token token, GameObject go)
        {
            return canBeEvent(token, go, DalsadexDragType.CLICK);
        }

        public bool canBeMoved(Token token, GameObject go)
        {
            return canBeEvent(token, go, DalsadexDragType.DRAG);
        }

        public bool canBeRound(Token token, GameObject go)
        {
            return canBeEvent(token, go, DalsadexDragType.ROUND);
        }

        public bool canBeDragged(Token token, GameObject go)
        {
            return canBeEvent(token, go, DalsadexDragType.DROP);
        }
        public bool canBeMatchDragged(Token token, GameObject go)
        {
            return canBeEvent(token, go, DalsadexDragType.MATCH);
        }
        public bool canBeChecked(Token token, GameObject go)
        {
            return canBeEvent(token, go, DalsadexDragType.CHECKBOX_CLICK);
        }

        /// <summary>
        /// Used for diagnostics only. It runs AddNeededScripts again on each view node's objects,
        /// then compares every pair of their sprites. It logs when a texture is shared by reference
        /// or by name. Each object also matches itself, so a count above 1 means another object
        /// matches.
        /// </summary>
        private void TestTextures()
        {
            var canvas = dalsadexManager.mainNodeCanvas;
            foreach (var node in canvas.nodes)
            {
                GameObjectViewNode gameObjectViewNode = node as GameObjectViewNode;
                if (gameObjectViewNode != null)
                {
                    AddNeededScripts(gameObjectViewNode.gameObjects);
                    foreach(var go in gameObjectViewNode.gameObjects)
                    {
                        int df = 0;
                        int dfn = 0;
                        foreach(var go2 in gameObjectViewNode.gameObjects)
                        {
                            var com1 = go.GetComponent<SpriteRenderer>().sprite;
                            var com2 = go2.GetComponent<SpriteRenderer>().sprite;
                            {
                                if (com1.texture.name == com2.texture.name)
                                {
                                    dfn++;
                                }

                                if (com1.texture == com2.texture)
                                {
                                    df++;
                                }
                            }
                        }
                        if (df > 1)
                        {
                            Debug.Log(go.name + "   IS DUPLICATED!!!!!!!!!!!!!!!!!!!!!!!!");
                        }
                        if (dfn > 1)
                        {
                            Debug.Log(go.name + "  NAME IS DUPLICATED!!!!!!!!!!!!!!!!!");
                        }
                        // Textures that are the same object also share a name. A difference in the
                        // counts therefore means two separate textures carry the same name.
                        if(df != dfn)
                        {
                            Debug.Log("COUNTS ARE DIFFERENTS!!!!!!!!!!!!!!!!!");
                        }

                    }
                }
            }
        }
    }
}
