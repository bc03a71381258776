/*
 * Turns touch input into game rules: each KigaElement ties a source object (and, for drags and
 * drops, a destination) to allowed state ranges and a list of actions that change KigaState
 * values, play sounds and drive animations. Start flattens the complex and pair rules into the
 * behaviours array, one element per concrete source or source-destination combination, and
 * resolves src/dst name templates to scene objects. Update waits two seconds after Start and then
 * routes each touch phase. A touch that begins on an object either fires its click rules at once
 * or, if a drag or drop rule is open, records the object in the hashtable under the finger id.
 * Moving that finger drags the object and fires DRAG rules for what lies under it; lifting it puts
 * the object back and fires DROP rules for the object under the finger.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using NodeEditorFramework;
using IxriTix;
using System;


public class KigaOldManager : MonoBehaviour
{
    /// <summary>
    /// Layer filter used only by the fallback diagonal linecast in hitObject; the first point
    /// raycast there ignores it.
    /// </summary>
    public LayerMask touchInputMask;
    /// <summary>
    /// Not serialized because Start rebuilds it from scratch: it is reset to empty, then filled
    /// first with the unpacked complex rules and then with the unpacked pair rules, so search order
    /// follows that sequence.
    /// </summary>
    [NonSerialized]
    public KigaElement[] behaviours = new KigaElement[0];
    /// <summary>
    /// Inspector-made rules listing several sources and destinations; unpackComplex expands them
    /// into behaviours.
    /// </summary>
    public KigaElementComplex[] complexbehaviours = new KigaElementComplex[0];
    /// <summary>
    /// Inspector-made rules built from source/destination pairs; unpackPairs expands them into
    /// behaviours.
    /// </summary>
    public KigaPair[] pairbehaviours = new KigaPair[0];
    /// <summary>
    /// Created lazily on the first Update, not in Start.
    /// </summary>
    [NonSerialized]
    private KGAlgorithm algorithm;
    /// <summary>
    /// Maps a finger id to the DalsadexSequence.DalsadexTouched record of the object that finger is
    /// dragging; entries exist only between a touch start that found a draggable object and the
    /// matching touch end.
    /// </summary>
    Hashtable hashtable = new Hashtable();
    /// <summary>
    /// Time.time captured in Start; Update ignores all touches until two seconds after it.
    /// </summary>
    private float czas;

    public NodeCanvas mainNodeCanvas;


    /// <summary>
    /// Czysci palec
    /// Palec kiedys odpowiadal za nadpisywanie zachowan i zachowaniami przesuwania lub dopasowania 
    /// Docelowo znika
    /// </summary>
    private void ClearHints()
    {
        // Looks up the hint object by its name in the scene; nothing happens when it is absent or
        // has no ShowHint. Every touch handler calls this first, so each touch puts the hint back
        // into its waiting state.
        GameObject fxObject = GameObject.Find("palec");
        if (fxObject != null)
        {
            ShowHint hint = fxObject.GetComponent<ShowHint>();
            if (hint != null)
            {
                hint.SetState(ShowHintState.WAIT_FOR_HINT);
            }
        }
    }
    /// <summary>
    /// Zawiera podstawowa czesc algorytmu kija. Rozbudowany definicjami graficznymi sluzy do wyszukiwania i uruchamiania konkretnych zachown.
    /// </summary>
    /// <param name="fingerID"></param>
    /// <param name="recipient"></param>
    void KigaTouchStartStandardAlgorithm(int fingerID, GameObject recipient)
    {
        // Scans the rules in array order to find the first rule whose source is the touched
        // object.
        foreach (KigaElement behaviour in behaviours)
        {
            // A rule of the touched object that is still in its wait time ends the search, so a
            // second touch during the wait does not start a click or a drag through another rule.
            if (behaviour.nextBehaviourTime > Time.time && recipient == behaviour.source)
                break;
            // Only this first matching rule is used, because both branches below break. Its wait
            // time is set even when the click or drag found by canBeClicked or canBeDragged comes
            // from a later rule for the same source.
            if (recipient == behaviour.source)
            {
                // A click rule takes priority: if any CLICK rule fits the current state, no drag
                // is started for this touch.
                if (canBeClicked(recipient))
                {
                    // Runs every fitting CLICK rule of the object right away; a click needs no
                    // release.
                    clickEvent(recipient);
                    Debug.Log("click");
                    // Example: waittime 0.5 at Time.time 10 blocks this rule until 10.5, and the
                    // check at the top of the loop then stops new touches on this object until
                    // then.
                    behaviour.nextBehaviourTime = Time.time + behaviour.waittime;
                    break;
                }
                else if (canBeDragged(recipient))
                {
                    // Unlike a click, a drag fires nothing yet; DRAG rules fire in DTouchMove and
                    // DROP rules in DTouchUp.
                    behaviour.nextBehaviourTime = Time.time + behaviour.waittime;
                    DalsadexSequence.DalsadexTouched kt = new DalsadexSequence.DalsadexTouched();
                    kt.touchId = fingerID;
                    kt.touchedObject = recipient;
                    // The Animator is switched off while the finger moves the object, and DTouchUp
                    // switches it on again.
                    Animator anim = (Animator)kt.touchedObject.GetComponent("Animator");
                    if (anim)
                    {
                        anim.enabled = false;
                    }
                    // The object's own BoxCollider2D is disabled so later raycasts for this finger
                    // hit what lies under the object rather than the object itself. DTouchUp
                    // re-enables it.
                    setEnabled(recipient, false);
                    // Position the object returns to when the finger lifts.
                    kt.initPosition = recipient.transform.position;
                    // Hashtable.Add throws if this finger id is already registered, so each finger
                    // may hold at most one dragged object at a time.
                    hashtable.Add(fingerID, kt);
                    // Green marks the object as being dragged; DTouchUp sets the color back to
                    // white.
                    recipient.GetComponent<Renderer>().material.SetColor("_Color", Color.green);
                    break;
                }
            }
        }
    }

    void KigaTouchStartGraphAlgorithm()
    {
    }

    /// <summary>
    /// Dotyk komorki zaczal sie na tym obiekcie, zarejestruj to i zapisz w Hashtable taki dotyk
    /// </summary>
    /// <param name="position">Pozycja dotyku</param>
    /// <param name="fingerID">Identyfikator palca urzywanego na ekranie</param>
    protected void DTouchStart(Vector2 position, int fingerID)
    {
        ClearHints();
        // Nothing happens when the touch hits no collider, either directly or through the fallback
        // linecast in hitObject.
        RaycastHit2D hit = hitObject(position);
        
        if (hit && hit.transform != null && hit.transform.gameObject != null)
        {
            // The recipient is the GameObject of the collider that was hit, and rule sources are
            // compared against it by reference.
            GameObject recipient = hit.collider.gameObject;
            KigaTouchStartStandardAlgorithm(fingerID, recipient);
            // Runs after the rule search, so any click or drag registration above has already
            // happened by the time this and the token scan run.
            KigaTouchStartGraphAlgorithm();

            // Looks only at tokens in the INTRANSIT state whose current node is an EventNode with
            // a CLICK action type.
            foreach (Token token in Token.tokenList)
            {

                if (token.tokenState == TokenState.INTRANSIT)
                {
                    EventNode evn = token.CurrentNode as EventNode;
                    Debug.Log("test1");
                    if (evn != null)
                    {
                        Debug.Log ("test 2");
                        if (evn.actionType == DalsadexDragType.CLICK)
                        {
                        }
                    }
                }
            }
        }
    }




    /// <summary>
    /// Uses the same matching and actions as the one-argument clickEvent: every CLICK rule whose
    /// source is obj and whose source-state condition holds runs all its actions, with obj as the
    /// source for COPY.
    /// </summary>
    private void clickEvent(IxriTix.Token token, GameObject obj)
    {

        // The state is read once before the loop, so every rule is tested against the state that
        // existed before any action below changed it.
        int sstate = getState(obj);

        foreach (KigaElement behaviour in behaviours)
        {
            if (behaviour.dragType == DalsadexDragType.CLICK)
            {
                if (behaviour.source == obj)
                {
                    if ((behaviour.myStateFrom <= sstate && behaviour.myStateTo >= sstate) || inArray(behaviour.myStateIn, sstate))
                    {

                        foreach (var action in behaviour.stateTo)
                        {
                            setState(action.obj, action.actionType, action.value, obj);
                            if (action.audioClip != null)
                            {
                                Camera.main.GetComponent<AudioSource>().PlayOneShot(action.audioClip);
                            }
                            if (action.animationClip != null)
                            {
                                action.obj.transform.GetComponent<Animation>().Play(action.animationClip.name);
                            }
                            if (action.animatorParam != null)
                            {
                                setAnimatorParam(action);
                            }
                        }
                    }
                }
            }
        }
    }


    private GameObject findGameObject(GameObject findObject, IxriTix.Token token)
    {
        string name = findObject.name;

        foreach (List<KeyValuePair<GameObject, GameObject>> para in token.paramList)
        {
                        
        }
        return DalsadexUtils.GO(name);

    }



    /// <summary>
    /// Obsluga poruszania sie palcem po ekranie.
    /// Podobnie tutaj zostawiony jest stary algorytm ze zwyczajnymi zachowaniami graficznej klasy KijaBehaviour.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="fingerID"></param>
    /// <param name="deltatime"></param>
    void DTouchMove(Vector2 position, int fingerID, float deltatime)
    {
        ClearHints();
        // Clamps each move to at least 0.05 s of drag time. Because moveEvent fires DRAG rules
        // every 0.25 s of accumulated time, five qualifying moves always reach the threshold,
        // however fast they come.
        if (deltatime < 0.05f)
            deltatime = 0.05f;

        // Fingers that did not start on a draggable object have no entry, so their moves are
        // ignored.
        if (!hashtable.ContainsKey(fingerID))
        {
            return;
        }
        DalsadexSequence.DalsadexTouched tsrc = (DalsadexSequence.DalsadexTouched)hashtable[fingerID];
        if (tsrc == null)
        {
            return;
        }

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
        // Keeps the object at its own depth; only x and y follow the finger.
        worldPos.z = tsrc.touchedObject.transform.position.z;

        // The collider is switched off for the raycast so the dragged object cannot hit itself.
        // Its previous enabled state, which is normally already false from the touch start, is put
        // back afterwards.
        BoxCollider2D box = (BoxCollider2D)tsrc.touchedObject.GetComponent("BoxCollider2D");
        bool state = false;
        if (box != null)
        {
            state = box.enabled;
            box.enabled = false;
        }

        RaycastHit2D hit = hitObject(position);

        if (hit && hit.transform != null && hit.transform.gameObject != null)
        {

            GameObject recipient = hit.collider.gameObject;
            // DRAG rules are checked against whatever object lies under the finger before the
            // dragged object is moved there.
            moveEvent(tsrc, recipient, deltatime);

        }
        // The object is placed under the finger only after the rule check, so the rules see the
        // object's previous position.
        tsrc.touchedObject.transform.position = worldPos;
        if (box != null)
        {
            box.enabled = state;
        }
    }
    /// <summary>
    /// Zakonczenie dotyku.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="fingerID"></param>
    void DTouchUp(Vector2 position, int fingerID)
    {
        ClearHints();

        // Touches that began on nothing draggable end here with no effect.
        if (!hashtable.ContainsKey(fingerID))
        {
            return;
        }
        DalsadexSequence.DalsadexTouched tsrc = (DalsadexSequence.DalsadexTouched)hashtable[fingerID];
        if (tsrc == null)
        {
            return;
        }
        Animator anim = (Animator)tsrc.touchedObject.GetComponent("Animator");
        if (anim)
        {
            // Turns back on the Animator that was disabled when the drag started.
            anim.enabled = true;
        }
        // The object is moved back before the drop raycast. Its collider is still disabled, so the
        // raycast finds the object under the finger.
        tsrc.touchedObject.transform.position = tsrc.initPosition;
        RaycastHit2D hit = hitObject(position);
        if (hit && hit.transform != null && hit.transform.gameObject != null)
        {
            Debug.Log("drop hit " + hit.transform.gameObject.name);

            GameObject recipient = hit.collider.gameObject;
            // Only the topmost hit is used as the drop target, and DROP rules fire only when both
            // the dragged object and this target match a rule.
            dropEvent(tsrc.touchedObject, recipient);
        }
        
        // Position is set back again after dropEvent, because a drop action may have moved the
        // object.
        tsrc.touchedObject.transform.position = tsrc.initPosition;
        tsrc.touchedObject.GetComponent<Renderer>().material.SetColor("_Color", Color.white);
        // Re-enables the BoxCollider2D unconditionally; the state it had before the drag is not
        // restored.
        setEnabled(tsrc.touchedObject, true);
        // Removing the entry ends the drag, so later moves of this finger id are ignored until a
        // new touch start registers it again.
        hashtable.Remove(fingerID);
    }

    void Start()
    {
        // Starting from an empty array means behaviours holds only rules unpacked below; the two
        // unpack methods append to it in this order.
        behaviours = new KigaElement[0];
        czas = Time.time;
        // Complex rules are unpacked before pair rules, so their elements come first in every rule
        // search.
        unpackComplex();
        unpackPairs();
        int level = Options.GetLevel();
        if (level <= 0)
        {
            // Loads and spawns the prefab stored under this resource name only on level 0 or
            // below.
            Instantiate(Resources.Load("finger"));
        }
    }
    /// <summary>
    /// niektóre zachowania można zapisać w postaci tablicy obiektów na których mają działać. Jest to realizowane w osobnym zachowaniu
    /// KijaRowBehaviour, i musi być rozbite na pojedyńcze zachowania KijaBehaviour.
    /// Ta metoda unpackuje wszystkie sytuacje KijaRowBehaviour, i zamienia je na KijaBehaviour.
    /// </summary>
    void unpackComplex()
    {
        if (complexbehaviours.Length > 0)
        {
            List<KigaElement> listbehaviours = new List<KigaElement>();

            foreach (KigaElementComplex rowbehaviour in complexbehaviours)
            {

                // A complex rule with no sources produces no elements.
                if (rowbehaviour.source.Length <= 0)
                    continue;

                // With no destinations, each source gets one element with a null destination.
                // Otherwise every source is paired with every destination, so 3 sources and 2
                // destinations give 6 elements.
                if (rowbehaviour.destation.Length == 0)
                {
                    foreach (GameObject obj in rowbehaviour.source)
                    {

                        KigaElement b = new KigaElement();
                        b.destation = null;
                        b.destationStateFrom = rowbehaviour.destationStateFrom;
                        b.destationStateTo = rowbehaviour.destationStateTo;
                        b.destationsStateIn = rowbehaviour.destationsStateIn;
                        b.dragType = rowbehaviour.dragType;
                        b.moveTime = rowbehaviour.moveTime;
                        b.myStateFrom = rowbehaviour.myStateFrom;
                        b.myStateTo = rowbehaviour.myStateTo;
                        b.srcStateLikeDst = rowbehaviour.srcStateLikeDst;
                        b.dstStateLikeDst = rowbehaviour.dstStateLikeSrc;
                        b.myStateIn = rowbehaviour.myStateIn;
                        // Each element gets its own copy of the timing fields, so wait times and
                        // move time count separately per concrete source.
                        b.nextBehaviourTime = rowbehaviour.nextBehaviourTime;
                        b.source = obj;
                        b.waittime = rowbehaviour.waittime;
                        // Actions are copied into new objects rather than shared, because
                        // lastTimePlayed changes per element and the action target differs per
                        // source.
                        b.stateTo = new KigaAction[rowbehaviour.stateTo.Length];
                        for (int i = 0; i < rowbehaviour.stateTo.Length; i++)
                        {
                            KigaAction p1 = rowbehaviour.stateTo[i];
                            KigaAction p2 = new KigaAction();
                            b.stateTo[i] = p2;
                            p2.actionType = p1.actionType;
                            p2.animationClip = p1.animationClip;
                            p2.animatorParam = p1.animatorParam;
                            p2.animatorParamType = p1.animatorParamType;
                            p2.animatorValue = p1.animatorValue;
                            p2.audioClip = p1.audioClip;
                            p2.lastTimePlayed = p1.lastTimePlayed;
                            // The template target is resolved against this source only; the
                            // destination is null here, so a template starting with dst_ or named
                            // dst cannot resolve to a destination object.
                            p2.obj = findGameObjectByName(p1.obj, obj, null);
                            p2.value = p1.value;

                        }
                        listbehaviours.Add(b);
                    }
                }
                else
                {
                    foreach (GameObject obj in rowbehaviour.source)
                    {
                        foreach (GameObject dest in rowbehaviour.destation)
                        {
                            KigaElement b = new KigaElement();
                            b.destation = dest;
                            b.destationStateFrom = rowbehaviour.destationStateFrom;
                            b.destationStateTo = rowbehaviour.destationStateTo;
                            b.destationsStateIn = rowbehaviour.destationsStateIn;

                            b.dragType = rowbehaviour.dragType;
                            b.moveTime = rowbehaviour.moveTime;
                            b.myStateFrom = rowbehaviour.myStateFrom;
                            b.myStateTo = rowbehaviour.myStateTo;
                            b.dstStateLikeDst = rowbehaviour.dstStateLikeSrc;
                            b.srcStateLikeDst = rowbehaviour.srcStateLikeDst;
                            b.myStateIn = rowbehaviour.myStateIn;
                            b.destationsStateIn = rowbehaviour.destationsStateIn;
                            b.nextBehaviourTime = rowbehaviour.nextBehaviourTime;
                            b.source = obj;
                            b.waittime = rowbehaviour.waittime;
                            b.stateTo = new KigaAction[rowbehaviour.stateTo.Length];
                            for (int i = 0; i < rowbehaviour.stateTo.Length; i++)
                            {
                                KigaAction p1 = rowbehaviour.stateTo[i];
                                KigaAction p2 = new KigaAction();
                                b.stateTo[i] = p2;
                                p2.actionType = p1.actionType;
                                p2.animationClip = p1.animationClip;
                                p2.animatorParam = p1.animatorParam;
                                p2.animatorParamType = p1.animatorParamType;
                                p2.animatorValue = p1.animatorValue;
                                p2.audioClip = p1.audioClip;
                                p2.lastTimePlayed = p1.lastTimePlayed;
                                // The template target is resolved against this specific source and
                                // destination. For example, the template src_lamp with source
                                // cell3 becomes the scene object cell3_lamp.
                                p2.obj = findGameObjectByName(p1.obj, obj, dest);
                                p2.value = p1.value;
                            }
                            listbehaviours.Add(b);
                        }
                    }
                }
            }
            // The new elements are appended after any existing ones; the old array is copied first
            // to keep its order.
            KigaElement[] newbehaviours = new KigaElement[behaviours.Length + listbehaviours.Count];
            for (int i = 0; i < behaviours.Length; i++)
            {
                newbehaviours[i] = behaviours[i];
            }
            for (int i = 0; i < listbehaviours.Count; i++)
            {
                newbehaviours[i + behaviours.Length] = listbehaviours[i];
            }
            behaviours = newbehaviours;
        }
    }
    /// <summary>
    /// przeszukuje scene i szuka obiektu po nazwie, poprawia src i dst na właściwe obiekty
    /// </summary>
    /// <param name="findObject"></param>
    /// <param name="source"></param>
    /// <param name="destation"></param>
    /// <returns></returns>
    GameObject findGameObjectByName(GameObject findObject, GameObject source, GameObject destation)
    {
        // The placeholder text only fills the debug line when an argument is null.
        string dst = " ??? ";
        string src = dst;
        string nm = dst;
        if (findObject != null)
            nm = findObject.name;
        if (source != null)
            src = source.name;
        if (destation != null)
            dst = destation.name;
        Debug.Log("find: " + nm + "   " + src + "    " + dst);
        // A rule action with no target stays null, and setState and the rest of the action code
        // ignore it or skip it.
        if (findObject == null)
        {
            return null;
        }
        // A src_ prefix means the object named sourceName_rest. Replace removes every occurrence
        // of src_, not just the prefix, so src_a_src_b with source cell1 becomes cell1_a_b.
        // GameObject.Find returns null when no active object has that name.
        if (findObject.name.StartsWith("src_"))
        {
            if (GameObject.Find(source.name + "_" + findObject.name.Replace("src_", string.Empty)) == null)
            {
                Debug.Log("Not found: " + source.name + "_" + findObject.name.Replace("src_", string.Empty));
            }
            return GameObject.Find(source.name + "_" + findObject.name.Replace("src_", string.Empty));
        }
        else if (findObject.name.StartsWith("dst_"))
        {
            // Same lookup with the destination's name, which needs destation to be non-null.
            return GameObject.Find(destation.name + "_" + findObject.name.Replace("dst_", string.Empty));
        }
        else if (findObject.name == "src")
        {
            // The exact names src and dst stand for the source or destination object itself.
            return source;
        }
        else if (findObject.name == "dst")
        {
            return destation;
        }

        // Any other name is a fixed scene object and is used as it is.
        return findObject;
    }
    /// <summary>
    /// niektóre zachowania można zapisać w postaci listy par za pomocą dostarczonego edytora.
    /// To zachowanie nie ma odpowiednika KijaBehaviour. 
    /// ta metoda zamienia listę par na listę obiektów KijaBehaviour
    /// </summary>
    void unpackPairs()
    {
        if (pairbehaviours.Length > 0)
        {
            List<KigaElement> listbehaviours = new List<KigaElement>();

            foreach (KigaPair rowbehaviour in pairbehaviours)
            {

                // A pair rule with no pairs produces no elements.
                if (rowbehaviour.pairs.Length <= 0)
                    continue;

                foreach (KigaSinglePair pair in rowbehaviour.pairs)
                {
                    KigaElement b = new KigaElement();
                    b.destation = null;
                    b.destationStateFrom = rowbehaviour.destationStateFrom;
                    b.destationStateTo = rowbehaviour.destationStateTo;
                    b.destationsStateIn = rowbehaviour.destationsStateIn;
                    b.dragType = rowbehaviour.dragType;
                    b.moveTime = rowbehaviour.moveTime;
                    b.myStateFrom = rowbehaviour.myStateFrom;
                    b.myStateTo = rowbehaviour.myStateTo;
                    b.srcStateLikeDst = rowbehaviour.srcStateLikeDst;
                    b.dstStateLikeDst = rowbehaviour.dstStateLikeSrc;
                    b.myStateIn = rowbehaviour.myStateIn;
                    b.nextBehaviourTime = rowbehaviour.nextBehaviourTime;
                    // Each pair sets its own source and destination, so the null assigned to
                    // destation above is overwritten here.
                    b.source = pair.source;
                    b.destation = pair.destation;
                    b.waittime = rowbehaviour.waittime;
                    b.stateTo = new KigaAction[rowbehaviour.stateTo.Length];
                    for (int i = 0; i < rowbehaviour.stateTo.Length; i++)
                    {
                        KigaAction p1 = rowbehaviour.stateTo[i];
                        KigaAction p2 = new KigaAction();
                        b.stateTo[i] = p2;
                        p2.actionType = p1.actionType;
                        p2.animationClip = p1.animationClip;
                        p2.animatorParam = p1.animatorParam;
                        p2.animatorParamType = p1.animatorParamType;
                        p2.animatorValue = p1.animatorValue;
                        p2.audioClip = p1.audioClip;
                        p2.lastTimePlayed = p1.lastTimePlayed;
                        // The template target is resolved with this pair's source and destination
                        // in their normal roles.
                        p2.obj = findGameObjectByName(p1.obj, pair.source, pair.destation);
                        p2.value = p1.value;
                    }
                    listbehaviours.Add(b);
                    // A mixed pair also adds the reverse rule. For example, the pair (A, B) yields
                    // A→B and B→A, with src and dst templates resolved with the roles swapped.
                    if (pair.mixed)
                    {
                        b = new KigaElement();
                        b.destation = null;
                        b.destationStateFrom = rowbehaviour.destationStateFrom;
                        b.destationStateTo = rowbehaviour.destationStateTo;
                        b.destationsStateIn = rowbehaviour.destationsStateIn;
                        b.dragType = rowbehaviour.dragType;
                        b.moveTime = rowbehaviour.moveTime;
                        b.myStateFrom = rowbehaviour.myStateFrom;
                        b.myStateTo = rowbehaviour.myStateTo;
                        b.srcStateLikeDst = rowbehaviour.srcStateLikeDst;
                        b.dstStateLikeDst = rowbehaviour.dstStateLikeSrc;
                        b.myStateIn = rowbehaviour.myStateIn;
                        b.nextBehaviourTime = rowbehaviour.nextBehaviourTime;
                        b.source = pair.destation;
                        b.destation = pair.source;
                        b.waittime = rowbehaviour.waittime;
                        b.stateTo = new KigaAction[rowbehaviour.stateTo.Length];
                        for (int i = 0; i < rowbehaviour.stateTo.Length; i++)
                        {
                            KigaAction p1 = rowbehaviour.stateTo[i];
                            KigaAction p2 = new KigaAction();
                            b.stateTo[i] = p2;
                            p2.actionType = p1.actionType;
                            p2.animationClip = p1.animationClip;
                            p2.animatorParam = p1.animatorParam;
                            p2.animatorParamType = p1.animatorParamType;
                            p2.animatorValue = p1.animatorValue;
                            p2.audioClip = p1.audioClip;
                            p2.lastTimePlayed = p1.lastTimePlayed;
                            p2.obj = findGameObjectByName(p1.obj, pair.destation, pair.source);
                            p2.value = p1.value;
                        }
                        listbehaviours.Add(b);
                    }
                }
            }
            // Appends after the elements already added, including the ones unpacked from complex
            // rules.
            KigaElement[] newbehaviours = new KigaElement[behaviours.Length + listbehaviours.Count];
            for (int i = 0; i < behaviours.Length; i++)
            {
                newbehaviours[i] = behaviours[i];
            }
            for (int i = 0; i < listbehaviours.Count; i++)
            {
                newbehaviours[i + behaviours.Length] = listbehaviours[i];
            }
            behaviours = newbehaviours;
        }
    }


    void Update()
    {
        // Built on the first frame rather than in Start. Since the null check above always creates
        // it, StepUpdate runs on every frame.
        if (algorithm == null)
        {
            algorithm = new IxriTix.KGAlgorithm(null);
            algorithm.InitAlgorithm();
        }
        if (algorithm != null)
            algorithm.StepUpdate();

        // Touches are ignored for the first two seconds after Start, including their start and end
        // phases.
        if (Time.time > czas + 2.0f)
        {
            if (Input.touchCount > 0)
            {
                foreach (Touch touch in Input.touches)
                {
                    // Canceled is handled like Ended, so an interrupted drag still puts the object
                    // back and clears its hashtable entry.
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        DTouchUp(touch.position, touch.fingerId);
                    }
                    else if (touch.phase == TouchPhase.Began)
                    {
                        DTouchStart(touch.position, touch.fingerId);
                    }
                    else if (touch.phase == TouchPhase.Moved)
                    {
                        // Moves of 1 pixel or less (x plus y) are ignored. For example, a delta of
                        // (0.6, 0.5) sums to 1.1 and is handled, while (0.5, 0.4) sums to 0.9 and
                        // is dropped. Stationary touches are never routed.
                        if (Math.Abs(touch.deltaPosition.x) + Math.Abs(touch.deltaPosition.y) > 1.0f)
                        {
                            DTouchMove(touch.position, touch.fingerId, touch.deltaTime);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Szukanie wartosci w tablicy
    /// </summary>
    /// <param name="arr"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private bool inArray(int[] arr, int value)
    {
        // A null array counts as empty and matches nothing.
        if (arr != null)
        {
            foreach (int value2 in arr)
            {
                if (value2 == value)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Zdarzenie drop dla gry. Puszczenie palca na komorce. 
    /// </summary>
    /// <param name="src"></param>
    /// <param name="dest"></param>
    private void dropEvent(GameObject src, GameObject dest)
    {
        // Both states are read once before the loop, so every matching rule is tested against the
        // states as they were before any of its actions ran.
        int sstate = getState(src);
        int dstate = getState(dest);
        foreach (KigaElement behaviour in behaviours)
        {
            if (behaviour.dragType == DalsadexDragType.DROP)
            {
                if (behaviour.destation == dest && behaviour.source == src)
                {
                    // The destination fits if its state lies in the inclusive range, appears in
                    // the list, or equals the source's state when dstStateLikeDst is set. For
                    // example, destination range 0..2 with dstate 3 fails unless 3 is listed or
                    // the equal-state option applies. getState returns -1 for objects without
                    // KigaState, so a range that covers -1 also matches them.
                    if ((behaviour.destationStateFrom <= dstate && behaviour.destationStateTo >= dstate) || (inArray(behaviour.destationsStateIn, dstate) || (behaviour.dstStateLikeDst && sstate == dstate)))
                    {
                        // The source condition has the same three-way form, using srcStateLikeDst
                        // for the equal-state option.
                        if ((behaviour.myStateFrom <= sstate && behaviour.myStateTo >= sstate) || (inArray(behaviour.myStateIn, sstate) || (behaviour.srcStateLikeDst && sstate == dstate)))
                        {

                            foreach (var action in behaviour.stateTo)
                            {
                                // The dragged object is passed as the source, so a COPY action
                                // copies the dragged object's state.
                                setState(action.obj, action.actionType, action.value, src);
                                if (action.audioClip != null)
                                {
                                    Camera.main.GetComponent<AudioSource>().PlayOneShot(action.audioClip);
                                }
                                if (action.animationClip != null)
                                {
                                    // Play is followed by CrossFade of the same clip. This needs
                                    // an Animation component on the target object.
                                    action.obj.GetComponent<Animation>().Play(action.animationClip.name);
                                    action.obj.GetComponent<Animation>().CrossFade(action.animationClip.name);
                                }
                                if (action.animatorParam != null)
                                {
                                    setAnimatorParam(action);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <param name="action">KijaAction</param>
    private void setAnimatorParam(KigaAction action)
    {
        // Parameter names shorter than three characters are treated as missing, so a name like ab
        // is ignored.
        if (action.animatorParam == null || action.animatorParam.Length < 3)
            return;
        Animator anim = (Animator)action.obj.GetComponent("Animator");
        if (anim != null)
        {
            // Only INIT, INCREMENT and DEINCREMENT change the integer parameter; COPY and any
            // other type leave it alone. For example, a value of 4 with DEINCREMENT 2 becomes 2.
            if (action.animatorParamType == KigaActionType.INIT)
            {
                anim.SetInteger(action.animatorParam, action.animatorValue);
            }
            else if (action.animatorParamType == KigaActionType.INCREMENT)
            {
                int val = anim.GetInteger(action.animatorParam);
                val = val + action.animatorValue;
                anim.SetInteger(action.animatorParam, val);
            }
            else if (action.animatorParamType == KigaActionType.DEINCREMENT)
            {
                int val = anim.GetInteger(action.animatorParam);
                val = val - action.animatorValue;
                anim.SetInteger(action.animatorParam, val);
            }
        }
    }

    /// <summary>
    /// Zawiera algorytm ktory znajduje takie sa zachowania KijaBehaviour ktore jest o typie dragType.MOVE. 
    /// Realizuje refresh jednego tylko zachowania po okreslonym czasie domyslnie wynoszacym 0.25 sekundy
    /// </summary>
    /// <param name="tsrc"></param>
    /// <param name="dest"></param>
    /// <param name="deltaTime"></param>
    private void moveEvent(DalsadexSequence.DalsadexTouched tsrc, GameObject dest, float deltaTime)
    {
        // Both states are read before the loop, and every rule is tested against them even if an
        // earlier rule's actions changed them.
        int sstate = getState(tsrc.touchedObject);
        int dstate = getState(dest);
        foreach (KigaElement behaviour in behaviours)
        {
            if (behaviour.dragType == DalsadexDragType.DRAG)
            {
                if (behaviour.destation == dest && behaviour.source == tsrc.touchedObject)
                {
                    if ((behaviour.destationStateFrom <= dstate && behaviour.destationStateTo >= dstate) || (inArray(behaviour.destationsStateIn, dstate) || (behaviour.dstStateLikeDst && sstate == dstate)))
                    {
                        if ((behaviour.myStateFrom <= sstate && behaviour.myStateTo >= sstate) || (inArray(behaviour.myStateIn, sstate) || (behaviour.srcStateLikeDst && sstate == dstate)))
                        {
                            // moveTime stays on the rule between touches and only firing lowers
                            // it, so drag time from earlier drags over the same pair counts toward
                            // the next firing.
                            behaviour.moveTime = behaviour.moveTime + deltaTime;
                            // The rule fires only once 0.25 s of drag time has built up and its
                            // wait time has passed. Drag time keeps building up while the wait
                            // blocks it.
                            if (behaviour.moveTime >= 0.25f && behaviour.nextBehaviourTime <= Time.time)
                            {
                                behaviour.nextBehaviourTime = Time.time + behaviour.waittime;
                                foreach (var action in behaviour.stateTo)
                                {
                                    setState(action.obj, action.actionType, action.value, tsrc.touchedObject);
                                    if (action.animatorParam != null)
                                    {
                                        setAnimatorParam(action);
                                    }
                                    // A sound is skipped while its previous play could still be
                                    // running. For example, a 1.2 s clip played at 3.0 plays again
                                    // only after 4.2.
                                    if (action.audioClip != null)
                                    {
                                        if ((action.lastTimePlayed + action.audioClip.length) < Time.time)
                                        {
                                            action.lastTimePlayed = Time.time;
                                            Camera.main.GetComponent<AudioSource>().PlayOneShot(action.audioClip);
                                            Debug.Log("played audio : " + action.audioClip.name);
                                        }
                                    }
                                }
                                // Only one 0.25 s step is subtracted per firing. If moveTime
                                // reached 0.6 while the rule was waiting, 0.35 remains and the
                                // next eligible move fires again at once.
                                behaviour.moveTime = behaviour.moveTime - 0.25f;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Click behaviour. Ten rodzaj behaviour jest dopasowany do odpowiedniego poziomu gry wczesniej przerobioka na KijaBehaviour
    /// </summary>
    /// <param name="obj"></param>
    private void clickEvent(GameObject obj)
    {
        // The state is read once, so a rule whose range fits only the state set by an earlier rule
        // does not fire on the same touch. For example, with state 2, a rule for 1..3 that sets 5
        // runs, but a rule for 5..5 does not.
        int sstate = getState(obj);
        foreach (KigaElement behaviour in behaviours)
        {
            if (behaviour.dragType == DalsadexDragType.CLICK)
            {
                if (behaviour.source == obj)
                {
                    // The range is inclusive at both ends, and an object without KigaState counts
                    // as state -1.
                    if ((behaviour.myStateFrom <= sstate && behaviour.myStateTo >= sstate) || inArray(behaviour.myStateIn, sstate))
                    {
                        foreach (var action in behaviour.stateTo)
                        {
                            // The clicked object is the COPY source, so copying onto it has no
                            // effect.
                            setState(action.obj, action.actionType, action.value, obj);
                            if (action.audioClip != null)
                            {
                                Camera.main.GetComponent<AudioSource>().PlayOneShot(action.audioClip);
                            }
                            if (action.animationClip != null)
                            {
                                // Needs an Animation component on the action's target object.
                                action.obj.transform.GetComponent<Animation>().Play(action.animationClip.name);
                            }
                            if (action.animatorParam != null)
                            {
                                setAnimatorParam(action);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Odczytuje obecny stan gameobjectu. Kazdy gameobject posiada przypisany opcjonalny skrypt KigaState
    /// ktory przechowuje stan aktualnie wybranej komorki.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private int getState(GameObject obj)
    {
        // -1 marks both a missing object and an object without a KigaState component.
        if (obj == null)
            return -1;
        KigaState incr = (KigaState)obj.GetComponent("KigaState");
        if (incr == null)
        {
            return -1;
        }
        return incr.state;
    }
    /// <summary>
    /// Ustawia stan danego gameobjectu
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="type"></param>
    /// <param name="value"></param>
    /// <param name="src"></param>
    private void setState(GameObject obj, KigaActionType type, int value, GameObject src)
    {
        // A null target or one without KigaState makes the action a no-op for state, even when
        // sounds or animations still run.
        if (obj == null)
            return;

        KigaState incr = (KigaState)obj.GetComponent("KigaState");
        if (incr == null)
        {
            return;
        }
        // For example, INCREMENT 2 on state 3 gives 5, DEINCREMENT 2 gives 1, and INIT 2 gives 2.
        if (type == KigaActionType.INCREMENT)
        {
            incr.state = incr.state + value;
        }
        else if (type == KigaActionType.DEINCREMENT)
        {
            incr.state = incr.state - value;
        }
        else if (type == KigaActionType.INIT)
        {
            incr.state = value;
        }
        else if (type == KigaActionType.COPY)
        {
            // COPY takes the source's state; click actions pass the clicked object as the source,
            // and a source without KigaState leaves the state unchanged.
            KigaState incrSrc = (KigaState)src.GetComponent("KigaState");
            if (incrSrc != null)
            {
                incr.state = incrSrc.state;
            }
        }
    }
    /// <summary>
    /// Sprawdza czy dane behaviour mozna zmienic
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool canBeDragged(GameObject obj)
    {
        // True if any DROP or DRAG rule of obj has both conditions met. The destination checked is
        // the rule's own destination, read through getState (-1 if null), not whatever object the
        // finger later reaches. Wait times are not checked here.
        int sstate = getState(obj);

        foreach (KigaElement behaviour in behaviours)
        {
            int dstate = getState(behaviour.destation);

            if (behaviour.source == obj)
            {

                if (behaviour.dragType == DalsadexDragType.DROP || behaviour.dragType == DalsadexDragType.DRAG)
                {
                    if ((behaviour.destationStateFrom <= dstate && behaviour.destationStateTo >= dstate) || (inArray(behaviour.destationsStateIn, dstate) || (behaviour.dstStateLikeDst && sstate == dstate)))
                    {
                        if ((behaviour.myStateFrom <= sstate && behaviour.myStateTo >= sstate) || (inArray(behaviour.myStateIn, sstate) || (behaviour.srcStateLikeDst && sstate == dstate)))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Czy wskazany przez uzytkownika obiekt nadaje sie do kliknięcia?
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public bool canBeClicked(GameObject obj)
    {
        // True if any CLICK rule of obj has its source-state condition met; wait times are not
        // checked here.
        int sstate = getState(obj);

        foreach (KigaElement behaviour in behaviours)
        {

            if (behaviour.dragType == DalsadexDragType.CLICK)
            {
                if (behaviour.source == obj)
                {
                    if ((behaviour.myStateFrom <= sstate && behaviour.myStateTo >= sstate) || inArray(behaviour.myStateIn, sstate))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// OLD Jezeli zadna akcja nie zmienia wartosci, wykrywamy to jako false action i zagluszamy realizacje historyjki
    /// </summary>
    /// <param name="dadElement"></param>
    /// <returns></returns>
    private bool isFakeAction(KigaElement dadElement)
    {
        // An action counts as fake when its value is 0, even if it plays a sound or animation. A
        // rule with no actions is therefore fake too.
        foreach (KigaAction action in dadElement.stateTo)
        {
            if (action.value != 0)
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// OLD Przegladamy tablice element-behaviour i szukamy takich które mogą zostać dodane do 
    /// </summary>
    /// <param name="dadElement"></param>
    /// <returns></returns>
    public bool isActive(KigaElement dadElement)
    {
        // Checks a single rule against the current states of its own source and destination, with
        // the same conditions that canBeClicked and canBeDragged use, and also requires at least
        // one action with a nonzero value.
        if (dadElement == null)
            return false;
        int sstate = getState(dadElement.source);

        if (dadElement.dragType == DalsadexDragType.CLICK)
        {
            if ((dadElement.myStateFrom <= sstate && dadElement.myStateTo >= sstate) || inArray(dadElement.myStateIn, sstate))
            {
                if (!isFakeAction(dadElement))
                    return true;
            }
        }
        else if (dadElement.dragType == DalsadexDragType.DROP || dadElement.dragType == DalsadexDragType.DRAG)
        {
            // The destination state is read only for DROP and DRAG rules; any other drag type
            // returns false.
            int dstate = getState(dadElement.destation);
            if ((dadElement.destationStateFrom <= dstate && dadElement.destationStateTo >= dstate) || (inArray(dadElement.destationsStateIn, dstate) || (dadElement.dstStateLikeDst && sstate == dstate)))
            {
                if ((dadElement.myStateFrom <= sstate && dadElement.myStateTo >= sstate) || (inArray(dadElement.myStateIn, sstate) || (dadElement.srcStateLikeDst && sstate == dstate)))
                {
                    if (!isFakeAction(dadElement))
                        return true;
                }
            }
        }
        return false;
    }

    private RaycastHit2D hitObject(Vector2 position)
    {
        // A raycast with zero direction returns a collider that contains the touch point. It uses
        // the default raycast layers, not touchInputMask.
        Vector2 worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
        //Wyznacz pozycję palca na ekranie

        RaycastHit2D hit = Physics2D.Raycast(worldPosition, Vector2.zero);
        
        //Zrzutuj 2d pozycję palca na ekran 3d gry, aby sprawdzić czy palec jest na klocku
        //Wystrzel w tą pozycję promień.
        if (hit.collider != null)
        {
            Debug.Log("Target Position: " + hit.collider.gameObject.transform.position);
            Debug.Log(hit.collider.gameObject.name);
            return hit;
        }

        Ray ray = Camera.main.ScreenPointToRay(new Vector3(position.x, position.y, 0));
        //Nie udało się, wtedy zastosuj sprytne wykrywanie przyciąganie jak w mini golfie

        Vector2 v1 = new Vector2(ray.origin.x - 0.3f, ray.origin.y - 0.3f);
        Vector2 v2 = new Vector2(ray.origin.x + 0.3f, ray.origin.y + 0.3f);

        // The returned hit may have no collider. Callers test it as a bool, which is false in that
        // case.
        return Physics2D.Linecast(v1, v2, touchInputMask);
    }



    /// <summary>
    /// Wylaczenie szescianu kolizji obiektu, niekoniecznie boxa.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    private void setEnabled(GameObject obj, bool value)
    {
        // Only a BoxCollider2D is toggled; objects with other collider types keep them enabled
        // while dragged.
        BoxCollider2D box = (BoxCollider2D)obj.GetComponent("BoxCollider2D");
        if (box != null)
        {
            box.enabled = value;
        }
    }


}
