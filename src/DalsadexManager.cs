/*
 * Turns touch input into events for a scene whose step logic lives in KGAlgorithm. Update creates
 * the algorithm, steps it every frame, and after a two-second delay sends each touch to
 * DTouchStart, DTouchMove or DTouchUp. A touch start asks the algorithm which unfinished tokens
 * may act on the touched object. Click and checkbox tokens fire at once, while drag-type tokens
 * are held per finger in hashtable until the move or release fires their event and
 * RemoveTouchedObject puts the objects back. The KigaElement methods further down test state-range
 * rules against KigaState components and apply their actions.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using IxriTix;
using NodeEditorFramework;



public class DalsadexManager : MonoBehaviour {

	/// <summary>
	/// Start resets this to an empty array; the rule-checking methods below walk it.
	/// </summary>
	[NonSerialized]
	public KigaElement[] behaviours = new KigaElement[0];
	public KigaElementComplex[] complexbehaviours = new KigaElementComplex[0];
	public KigaPair[] pairbehaviours = new KigaPair[0];

	public LayerMask touchInputMask;
	
	/// <summary>
	/// Stays null until the first Update creates it, so touch handling can't run before then
	/// because input waits two seconds.
	/// </summary>
	[NonSerialized]
	protected KGAlgorithm algorithm;

	/// <summary>
	/// Maps a finger ID to the tokens that finger has grabbed. While any entry exists, DTouchStart
	/// ignores new touches, so only one finger drags at a time.
	/// </summary>
	private Dictionary<int, List<Token>> hashtable = new Dictionary<int, List<Token>>();

	private float czas;

	public NodeCanvas mainNodeCanvas;

	private float startTime;

	// Use this for initialization
	void Start(){
		Instantiate(Resources.Load("Prefabs/InfoAboutScene"));
		startTime = Time.time;
		behaviours = new KigaElement[0];

		czas = Time.time;

		if (Options.GetLevel() >= 1)
			Instantiate(Resources.Load("finger"));
	}
	
	// Update is called once per frame
	void Update () {

		// Time.time never goes below startTime once Start has run, so with the zero delay the
		// algorithm is built on the first Update.
		if (algorithm == null && Time.time - startTime >= 0.0F){
			algorithm = new KGAlgorithm(this);
			algorithm.InitAlgorithm();
		}

		if (algorithm != null){
			algorithm.StepUpdate();
		}

		// The algorithm keeps stepping during the first two seconds after Start, but touches are
		// ignored.
		if (Time.time <= czas+2)
			return;

		if (Input.touchCount > 0) {
			foreach(Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					DTouchUp(touch.position, touch.fingerId,touch.deltaTime);
				else if (touch.phase == TouchPhase.Began)
					DTouchStart(touch.position, touch.fingerId,touch.deltaTime);
				else if (touch.phase == TouchPhase.Moved){
					// Skips jitter: a move of (0.5, 0.4) pixels sums to 0.9 and is dropped.
					if (Math.Abs(touch.deltaPosition.x) + Math.Abs(touch.deltaPosition.y) > 1){
						DTouchMove(touch.position, touch.fingerId, touch.deltaTime);
					}
				}
			}
		}
	}

	/// <summary>
	/// Puts the hint object "palec", if present, back to waiting on every touch phase, so a hint
	/// shown earlier is cleared by any input.
	/// </summary>
	private void ClearHints(){
		GameObject finger = GameObject.Find("palec");
		if (finger != null){
			ShowHint sh = finger.GetComponent<ShowHint>();
			if (sh != null){
				sh.SetState(ShowHintState.WAIT_FOR_HINT);
			}
		}
	}


	protected void DTouchStart(Vector2 position, int fingerID, float deltaTime){
		if (this.hashtable.Count > 0)
			return;
		ClearHints();
		
		// One touch is checked against every token, so a single object can start several tokens at
		// once.
		RaycastHit2D hit = hitObject(position);
		
		if (hit && hit.transform != null && hit.transform.gameObject != null){
			GameObject recipient = hit.collider.gameObject;

			Token token;
			for (int j = 0; j < Token.tokenList.Count; j++){

				token = Token.tokenList[j];
				if (token.tokenState != TokenState.FINISHED){
						if (token.CurrentNode is EventNode){
						EventNode enode = (token.CurrentNode as EventNode);

						if (enode.actionType == DalsadexDragType.CLICK){
							if (algorithm.canBeClicked(token, recipient)){
								token.touchedObject = recipient;
								if (clickEvent(token, recipient)){
									// Decrementing j keeps the loop on the same index after
									// removal. If the token at 2 is removed, the next token moves
									// into slot 2 and is checked next.
									Token.tokenList.RemoveAt(j--);
								}
							}
						}else if (enode.actionType == DalsadexDragType.DRAG){
							if (algorithm.canBeMoved(token, recipient)){
								AddTouchedObject(token, fingerID, recipient);
							}
						}else if (enode.actionType == DalsadexDragType.DROP){
							if (algorithm.canBeDragged(token, recipient)){
								AddTouchedObject(token, fingerID, recipient);
							}
						}else if (enode.actionType == DalsadexDragType.ROUND){
							if (algorithm.canBeRound(token, recipient)){
								AddTouchedObject(token, fingerID, recipient);
							}
						}else if (enode.actionType == DalsadexDragType.MATCH){
							if (algorithm.canBeMatchDragged(token, recipient)){
								AddTouchedObject(token, fingerID, recipient);
							}
						}else if (enode.actionType == DalsadexDragType.CHECKBOX_CLICK){
							if (algorithm.canBeChecked(token, recipient)){
								token.touchedObject = recipient;
								if (checkedEvent(token, recipient)){
									Token.tokenList.RemoveAt(j--);
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Freezes the grabbed object. Its animator and 2D collider are turned off so later hit tests
	/// during the drag find what lies beneath it. Its start position is saved for
	/// RemoveTouchedObject, and it is tinted green. A token already listed for this finger is not
	/// added twice.
	/// </summary>
	private void AddTouchedObject(Token token, int fingerID, GameObject recipient){
		if (token == null)
			return;
		
		if (!this.hashtable.ContainsKey(fingerID)){
			Animator an = (Animator) recipient.GetComponent("Animator");
			
			if (an){
				an.enabled = false;
			}
			setEnabled(recipient, false);
			
			token.initPosition = recipient.transform.position;
			token.touchedObject = recipient;
			
			recipient.GetComponent<Renderer>().material.SetColor ("_Color", Color.green);
			List<Token> array = new List<Token>();
			array.Add(token);
			this.hashtable.Add(fingerID, array);
		}else{
			Animator an = (Animator) recipient.GetComponent("Animator");
			
			if (an){
				an.enabled = false;
			}
			setEnabled(recipient, false);
			
			token.initPosition = recipient.transform.position;
			token.touchedObject = recipient;

			recipient.GetComponent<Renderer>().material.SetColor ("_Color", Color.green);
			List<Token> array = this.hashtable[fingerID];
			if (!array.Contains(token)){

				array.Add(token);
			}
		}
	}
	
	private void DTouchMove(Vector2 position, int fingerID, float deltatime){
		ClearHints();

		// Clamps very short frames, so a 0.016 s move still counts as 0.05 s toward the
		// algorithm's move event.
		if (deltatime < 0.05){
			deltatime = 0.05f;
		}
		
		if (!this.hashtable.ContainsKey(fingerID))
			return;
		
		List<Token> tokensTouched = this.hashtable[fingerID];

		bool toRemove = false;

		foreach (Token actToken in tokensTouched){
			
			if (!(actToken.CurrentNode is EventNode))
				continue;
			
			// The object's own z is kept, so the dragged object stays at its depth.
			Vector3 newPosition = Camera.main.ScreenToWorldPoint(position);
			newPosition.z = actToken.touchedObject.transform.position.z;
			
			// The collider state is saved and turned off for the hit test, then restored after the
			// token is handled.
			bool state = DalsadexUtils.getCollider2dState(actToken.touchedObject);
			
			DalsadexUtils.setCollider2dState(actToken.touchedObject, false);
			
			
			if ((actToken.CurrentNode as EventNode).actionType == DalsadexDragType.DRAG){
				RaycastHit2D hit = hitObject(position);
				
				if (hit && hit.transform != null && hit.transform.gameObject != null){
					GameObject recipient = hit.collider.gameObject;
					foreach (GameObject go in (actToken.CurrentNode as EventNode).dstGameObject){
					
						// A destination entry is resolved per token, so the same node can point to
						// different objects for different tokens.
						GameObject dad = algorithm.findGameObjectForToken(go, actToken);
						if (recipient == dad){
							if (moveEvent(actToken, recipient, deltatime)){
								// On success, every token of this finger snaps back to its start
								// position and the finger's entry is dropped. toRemove then keeps
								// this and any later tokens from being moved back under the
								// pointer.
								RemoveTouchedObject(fingerID, tokensTouched);
								toRemove = true;
							}
						}
					}
				}
			}
			else if ((actToken.CurrentNode as EventNode).actionType == DalsadexDragType.ROUND){
				// For ROUND, the algorithm's line follows the pointer on every move, whether or
				// not a destination is hit.
				algorithm.changeLinePosition(actToken, newPosition, true);

				RaycastHit2D hit = hitObject(position);
				
				if (hit && hit.transform != null && hit.transform.gameObject != null){
					GameObject recipient = hit.collider.gameObject;
					
					foreach (GameObject go in (actToken.CurrentNode as EventNode).dstGameObject){
						GameObject dad = algorithm.findGameObjectForToken(go, actToken);
						if (recipient == dad){
							if (moveEvent(actToken, recipient, deltatime)){
								RemoveTouchedObject(fingerID, tokensTouched);
								toRemove = true;
							}
						}
					}
				}
			}
			
			if (!toRemove)
			actToken.touchedObject.transform.position = newPosition;
			
			DalsadexUtils.setCollider2dState (actToken.touchedObject, state);
		}
	}
	
	/// <summary>
	/// These wrappers pass straight to the algorithm. When one returns true, the caller removes the
	/// token or releases the grab.
	/// </summary>
	protected bool clickEvent(Token token, GameObject obj){
		return algorithm.clickEvent(token, obj);
	}
	
	protected bool moveEvent(Token token, GameObject secondObject, float deltaTime){
		return algorithm.moveEvent(token, secondObject, deltaTime);
	}

	protected bool dropEvent(Token token, GameObject secondObject, float deltaTime){
		return algorithm.dropEvent(token, secondObject, deltaTime);
	}

	protected bool matchEvent(Token token, GameObject secondObject, float deltaTime){
		return algorithm.matchEvent(token, secondObject, deltaTime);
	}
	
	protected bool checkedEvent(Token token, GameObject obj){
		return algorithm.checkedEvent(token, obj);
	}
	
	/// <summary>
	/// Undoes AddTouchedObject for each token: position, tint and collider come back. Removing the
	/// finger's entry lets DTouchStart accept touches again.
	/// </summary>
	private void RemoveTouchedObject(int fingerID, List<Token> tokensTouched){
		foreach (Token token in tokensTouched){
			token.touchedObject.transform.position = token.initPosition;

			token.touchedObject.GetComponent<Renderer>().material.SetColor ("_Color", Color.white);
			setEnabled(token.touchedObject, true);
			// The animator turned off at the grab runs again, unless an end action hid the object
			// (HIDE_STATE freezes its pose).
			if (DalsadexUtils.getState(token.touchedObject) != KGAlgorithm.HIDE_STATE){
				DalsadexUtils.setAnimatorState(token.touchedObject, true);
			}
		}
		
		this.hashtable.Remove(fingerID);
	}
	
	/// <summary>
	/// Fires DROP and MATCH only on release over a resolved destination. A successful token leaves
	/// the global list. A ROUND node with resetSteps loses its progress on release.
	/// </summary>
	private void DTouchUp(UnityEngine.Vector2 position, int fingerID, float deltaTime){
		ClearHints();

		if (!this.hashtable.ContainsKey(fingerID))
			return;

		List<Token> tokensTouched = this.hashtable[fingerID];
		
		foreach (Token actToken in tokensTouched){

			if (!(actToken.CurrentNode is EventNode))
				continue;
			
			Animator an = (Animator) actToken.touchedObject.GetComponent("Animator");
			
			if (an){
				an.enabled = true;
			}
			
			bool state = DalsadexUtils.getCollider2dState(actToken.touchedObject);
			
			DalsadexUtils.setCollider2dState(actToken.touchedObject, false);
			
			if ((actToken.CurrentNode as EventNode).actionType == DalsadexDragType.DROP){
				RaycastHit2D hit = hitObject(position);
				
				if (hit && hit.transform != null && hit.transform.gameObject != null){
					GameObject recipient = hit.collider.gameObject;
					
					foreach (GameObject go in (actToken.CurrentNode as EventNode).dstGameObject){
						GameObject dad = algorithm.findGameObjectForToken(go, actToken);
						if (recipient == dad){
							if (dropEvent(actToken, recipient, deltaTime)){
								Token.tokenList.Remove(actToken);
							}
						}
					}
				}
			}
			else if ((actToken.CurrentNode as EventNode).actionType == DalsadexDragType.MATCH){
				RaycastHit2D hit = hitObject(position);
				
				if (hit && hit.transform != null && hit.transform.gameObject != null){
					GameObject recipient = hit.collider.gameObject;
					
					foreach (GameObject dstGo in (actToken.CurrentNode as EventNode).dstGameObject){
					
						GameObject dad = algorithm.findGameObjectForToken(dstGo, actToken);
						if (recipient == dad){
							if (matchEvent(actToken, recipient, deltaTime)){
								Token.tokenList.Remove(actToken);
							}
						}
					}
				}
			}
			else if ((actToken.CurrentNode as EventNode).actionType == DalsadexDragType.ROUND &&
			         (actToken.CurrentNode as EventNode).resetSteps){
				actToken.repeatIndex = 0;
				algorithm.changeLinePosition(actToken, Vector3.zero, false);
				algorithm.ChangeOccured();
			}
			
			DalsadexUtils.setCollider2dState(actToken.touchedObject, state);
		}
		// Runs even after a successful drop, so grabbed objects always return to where they were
		// picked up.
		RemoveTouchedObject(fingerID, tokensTouched);
	}
	
	/// <summary>
	/// Resolves placeholder objects by name. With source "cat", "src_eye" finds "cat_eye", and
	/// "dst_x" uses the destination's name the same way. "src" and "dst" return the objects
	/// themselves, and any other object is returned unchanged.
	/// </summary>
	private GameObject findGameObjectByName(GameObject findObject, GameObject source, GameObject destation){
		if (findObject == null)
			return null;

		if (findObject.name.StartsWith ("src_")) {
			return GameObject.Find (source.name + "_" + findObject.name.Replace ("src_", string.Empty));
		}
		if (findObject.name.StartsWith ("dst_")) {
			return GameObject.Find (destation.name + "_" + findObject.name.Replace ("dst_", string.Empty));
		}
		if (findObject.name == "src")
			return source;
		if (findObject.name == "dst")
			return destation;
		return findObject;
	}

	/// <summary>
	/// A null array counts as containing nothing.
	/// </summary>
	private bool inArray(int[] arr, int value){
		if (arr != null){
			foreach (int act in arr){
				if (act == value)
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Applies every DROP rule for this exact source and destination pair. A state passes if it
	/// lies in the From..To range (for example 1..3 accepts 2), appears in the In list, or the
	/// like-dst flag is set and both states are equal. Both states are read once before the loop,
	/// so one rule's actions don't change the checks for later rules in this call.
	/// </summary>
	private void dropEvent(GameObject src, GameObject dest){
		
		int s = getState(src);
		int d = getState(dest);
		
		foreach (KigaElement actElement in this.behaviours){
			if (actElement.dragType == DalsadexDragType.DROP &&
			    actElement.destation == dest && actElement.source == src){
				
				if ((actElement.destationStateFrom <= d && actElement.destationStateTo >= d) ||
				    inArray(actElement.destationsStateIn, d) ||
				    (actElement.dstStateLikeDst && (s == d)) ){
					
					if ((actElement.myStateFrom <= s && actElement.myStateTo >= s) ||
					    inArray(actElement.myStateIn, s) ||
					    (actElement.srcStateLikeDst && s == d) ){
						
						
						foreach (KigaAction dadaction in actElement.stateTo){
							setState(dadaction.obj, dadaction.actionType, dadaction.value, src);
							if (dadaction.audioClip != null){
								Camera.main.GetComponent<AudioSource>().PlayOneShot(dadaction.audioClip);
							}
							if (dadaction.animationClip != null){
								dadaction.obj.GetComponent<Animation>().Play(dadaction.animationClip.name);
								dadaction.obj.GetComponent<Animation>().CrossFade(dadaction.animationClip.name);
							}
							if (dadaction.animatorParam != null){
								setAnimatorParam(dadaction);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Names of two characters or fewer are skipped. With an animator value of 3 and a step of 2,
	/// INCREMENT sets it to 5 and DEINCREMENT sets it to 1.
	/// </summary>
	private void setAnimatorParam(KigaAction dadaction){
		if (dadaction.animatorParam == null || dadaction.animatorParam.Length <= 2)
			return;
		Animator an = (Animator) dadaction.obj.GetComponent("Animator");
		if (an != null){
			if (dadaction.animatorParamType == KigaActionType.INIT){
				an.SetInteger(dadaction.animatorParam, dadaction.animatorValue);
			}else if (dadaction.animatorParamType == KigaActionType.INCREMENT){
				int value = an.GetInteger(dadaction.animatorParam) + dadaction.animatorValue;
				an.SetInteger(dadaction.animatorParam, value);
			}else if (dadaction.animatorParamType == KigaActionType.DEINCREMENT){
				int value = an.GetInteger(dadaction.animatorParam) - dadaction.animatorValue;
				an.SetInteger(dadaction.animatorParam, value);
			}
		}
	}

	
	/// <summary>
	/// The drag version of the rule runs only after 0.25 s of accumulated hover time and once the
	/// rule's waittime cooldown has passed. For example, three moves of 0.1 s build up to 0.3 s,
	/// the rule fires, and 0.05 s carries over.
	/// </summary>
	private void dropEvent(DalsadexSequence.DalsadexTouched tsrc, GameObject dest, float deltaTime){
		
		int s = getState(tsrc.touchedObject);
		int d = getState(dest);
		
		foreach (KigaElement actElement in this.behaviours){
			if (actElement.dragType == DalsadexDragType.DRAG &&
			    actElement.destation == dest && actElement.source == tsrc.touchedObject){
				
				if ((actElement.destationStateFrom <= d && actElement.destationStateTo >= d) ||
				    inArray(actElement.destationsStateIn, d) ||
				    (actElement.dstStateLikeDst && (s == d)) ){
					
					if ((actElement.myStateFrom <= s && actElement.myStateTo >= s) ||
					    inArray(actElement.myStateIn, s) ||
					    (actElement.srcStateLikeDst && s == d) ){
						
						
						actElement.moveTime += deltaTime;

						if (actElement.moveTime >= 0.25f && actElement.nextBehaviourTime <= Time.time){
							actElement.nextBehaviourTime = Time.time + actElement.waittime;
							foreach (KigaAction dadaction in actElement.stateTo){
								setState(dadaction.obj, dadaction.actionType, dadaction.value, tsrc.touchedObject);
								if (dadaction.animatorParam != null){
									setAnimatorParam(dadaction);
								}
								// The clip only plays again once the previous play has had time to
								// finish, so a long hover does not stack copies.
								if (dadaction.audioClip != null && 
								    dadaction.lastTimePlayed + dadaction.audioClip.length < Time.time){
									dadaction.lastTimePlayed = Time.time;
									Camera.main.GetComponent<AudioSource>().PlayOneShot(dadaction.audioClip);
									Debug.Log("played audio : " + dadaction.audioClip.name);
								}
							}
							actElement.moveTime -= 0.25f;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns -1 for a missing object or KigaState, and rules whose ranges include -1 will then
	/// match.
	/// </summary>
	private int getState(GameObject obj){
		if (obj == null)
			return -1;
		
		KigaState state = (KigaState) obj.GetComponent("KigaState");
		if (state == null)
			return -1;
		
		return state.state;
	}
	
	/// <summary>
	/// COPY takes the state of src; any other action type leaves the state unchanged.
	/// </summary>
	private void setState(GameObject obj, KigaActionType type, int value, GameObject src){
		if (obj == null)
			return;
		
		KigaState state = (KigaState) obj.GetComponent("KigaState");
		if (state == null)
			return;

		if (type == KigaActionType.INCREMENT){
			state.state += value;
		}else if (type == KigaActionType.DEINCREMENT){
			state.state -= value;
		}else if (type == KigaActionType.INIT){
			state.state = value;
		}else if (type == KigaActionType.COPY){
			KigaState stateSrc = (KigaState) src.GetComponent("KigaState");
			state.state = stateSrc.state;
		}
	}
	
	/// <summary>
	/// Returns true as soon as any DROP or DRAG rule with this source has both its destination
	/// state and its own state accepted. Each rule's destination state is read separately.
	/// </summary>
	public bool canBeMoved(GameObject obj){
		
		int s = getState(obj);

		foreach (KigaElement actElement in this.behaviours){
			int d = getState(actElement.destation);

			if (actElement.source == obj){
				if (actElement.dragType == DalsadexDragType.DROP || actElement.dragType == DalsadexDragType.DRAG){
					
					bool destOk = false;
					bool sourceOk = false;
					
					if ((actElement.destationStateFrom <= d && actElement.destationStateTo >= d) ||
					    inArray(actElement.destationsStateIn, d) ||
					    (actElement.dstStateLikeDst && (s == d)) ){
						destOk = true;
					}
					if ((actElement.myStateFrom <= s && actElement.myStateTo >= s) ||
					    inArray(actElement.myStateIn, s) ||
					    (actElement.srcStateLikeDst && s == d) ){
						sourceOk = true;
					}
					
					if (destOk && sourceOk){
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// CLICK rules check only the source state; &amp;&amp; binds tighter than ||, so this reads as
	/// a range test or a listed state.
	/// </summary>
	public bool canBeClicked(GameObject obj){
		
		int s = getState(obj);
		
		foreach (KigaElement actElement in this.behaviours){
			
			if (actElement.dragType == DalsadexDragType.CLICK && actElement.source == obj){
				if (actElement.myStateFrom <= s && actElement.myStateTo >= s ||
				    inArray(actElement.myStateIn, s)){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// A rule counts as fake when every action value is zero, and also when it has no actions.
	/// </summary>
	private bool isFakeAction(KigaElement dadElement){
		foreach (KigaAction dadaction in dadElement.stateTo){
			if (dadaction.value != 0){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Uses the same tests as canBeClicked and canBeMoved for one rule, but rejects fake rules.
	/// Drag types other than CLICK, DROP and DRAG are never active.
	/// </summary>
	public bool isActive(KigaElement dadElement){
		if (dadElement == null)
			return false;
		int s = getState(dadElement.source);
		if (dadElement.dragType == DalsadexDragType.CLICK){
			if (dadElement.myStateFrom <= s && dadElement.myStateTo >= s ||
			    inArray(dadElement.myStateIn, s)){
				if (!isFakeAction(dadElement)){
					return true;
				}
			}
		}else if (dadElement.dragType == DalsadexDragType.DROP || dadElement.dragType == DalsadexDragType.DRAG){
			int d = getState(dadElement.destation);
			if ((dadElement.destationStateFrom <= d && dadElement.destationStateTo >= d) ||
			    inArray(dadElement.destationsStateIn, d) ||
			    (dadElement.dstStateLikeDst && (s == d)) ){
				
				if ((dadElement.myStateFrom <= s && dadElement.myStateTo >= s) ||
				    inArray(dadElement.myStateIn, s) ||
				    (dadElement.srcStateLikeDst && s == d) ){

					if (!isFakeAction(dadElement)){
						return true;
					}
				}
			}
		}
		return false;
	}
	
	private RaycastHit2D hitObject(Vector2 position){
		
		// A zero direction makes this a point test at the touch's world position, with no layer
		// mask.
		RaycastHit2D hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (position), Vector2.zero);
		
		
		if (hit.collider != null){
			return hit;
		}
		
		// If nothing is hit, a 0.6-unit diagonal on touchInputMask catches near misses. A touch at
		// (2, 1) tests from (1.7, 0.7) to (2.3, 1.3).
		Ray ray = Camera.main.ScreenPointToRay(position);
		Vector2 l1 = new Vector2(ray.origin.x - 0.3f, ray.origin.y - 0.3f);
		Vector2 l2 = new Vector2(ray.origin.x + 0.3f, ray.origin.y + 0.3f);
		
		return Physics2D.Linecast (l1, l2, this.touchInputMask);
	}

	/// <summary>
	/// "Enabled" here means only the object's 2D collider state.
	/// </summary>
	private void setEnabled(GameObject obj, bool value){
		DalsadexUtils.setCollider2dState(obj, value);
	}
}
