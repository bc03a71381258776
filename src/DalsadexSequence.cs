/*
 * Runs a touch puzzle in which the objects must be reached in array order by one finger dragged
 * from object to object. Update routes touch phases to DTouchStart, DTouchMove and DTouchUp. A
 * finger that begins on nextActiveElement is recorded in hashtable, and each time it reaches the
 * expected object, changeToNextState colours that object green, starts a new line segment and
 * advances nextActiveIndex. Lifting early calls finishAction(false), which resets everything to
 * the first object; reaching the end calls finishAction(true), which runs the stateTo actions
 * through clickEvent and can hide the objects.
 */
using UnityEngine;
using System.Collections;

public class DalsadexSequence : MonoBehaviour {

	public LayerMask touchInputMask;
	public GameObject[] objects;

	public bool drawLines;
	public bool noMiddleSteps;
	public GameObject lineElement;
	/// <summary>
	/// When set, the path must come back to the first object after the last.
	/// </summary>
	public bool firstElementIsTheLast;
	public KigaAction[] stateTo;
	public bool newStateAsRed;
	public bool hideWhenFinished;
	public AudioClip singleSequenceStepClip;

    /// <summary>
    /// The object to reach next and its index; after completion they are null and -1, so no touch
    /// matches again.
    /// </summary>
    protected GameObject nextActiveElement = null;
    protected int nextActiveIndex = 0;
	/// <summary>
	/// The first object is added twice, in DTouchStart and in changeToNextState; the loop-mode
	/// count relies on this.
	/// </summary>
	protected ArrayList chosenElements = new ArrayList();
	protected Hashtable hashtable = new Hashtable();
	
	/// <summary>
	/// Spawned line objects in order; the last is the segment following the finger.
	/// </summary>
	protected ArrayList lineElements = new ArrayList();

	protected void changeToNextState()
	{

		bool ended = false;

        if (singleSequenceStepClip != null)
        {
            Camera.main.GetComponent<AudioSource>().PlayOneShot(singleSequenceStepClip);
            
        }


		// Pins the trailing segment, which DTouchMove kept at the finger, onto the object just
		// reached.
		if(lineElements.Count > 0)
		{
			if(nextActiveElement != null)
			{
				GameObject lineObject = (GameObject)lineElements[lineElements.Count -1];
				
				LineRenderer lr = (LineRenderer)lineObject.GetComponent("LineRenderer");
				
				lr.SetPosition (1,new Vector3(nextActiveElement.transform.position.x,nextActiveElement.transform.position.y,-1));
			}
		}


		if(firstElementIsTheLast == true)
		{
			// Example with three objects: start on 0 (count 2), cross 1 (3), cross 2 (4, index
			// wraps to 0), and reaching 0 again finds 4 equal to 3+1 and ends.
			if(chosenElements.Count == objects.Length+1)
			{
				ended = true;
			}
			else
			{
				nextActiveElement.GetComponent<Renderer>().material.SetColor("_Color",Color.green);
				chosenElements.Add (nextActiveElement);
				if(drawLines == true)
				{
					GameObject lineObject = (GameObject)Instantiate(lineElement);
					LineRenderer lr = (LineRenderer)lineObject.GetComponent("LineRenderer");	
					
					lr.SetVertexCount (2);
					
					if(lr != null)
					{					
						Ray ray = Camera.main.ScreenPointToRay (nextActiveElement.transform.position);
						
						Vector3 newPosition = new Vector3(nextActiveElement.transform.position.x,nextActiveElement.transform.position.y,-1);
						lr.SetPosition (0,newPosition);
						lr.SetPosition (1,new Vector3(nextActiveElement.transform.position.x,nextActiveElement.transform.position.y,-1));
						
						print ("2222 lr 1: x, y, -1 "+ ray.origin.x + " " + ray.origin.y);
						
						lineElements.Add (lineObject);
					}
				}
				// The modulo wraps to 0 after the last object, which only loop mode reaches.
				nextActiveIndex = (nextActiveIndex + 1) % objects.Length;
				nextActiveElement = (GameObject)objects.GetValue(nextActiveIndex);
				
				if(newStateAsRed == true)
				{
					nextActiveElement.GetComponent<Renderer>().material.SetColor("_Color",Color.red);
				}				
			}
		}
		else
		{
			// Example with three objects: start on 0, cross 1, and reaching 2 at index 2 ends it;
			// a single object ends on the first touch.
			if(nextActiveIndex == (objects.Length -1))
			{
				ended = true;
			}
			else
			{
				nextActiveElement.GetComponent<Renderer>().material.SetColor("_Color",Color.green);
				chosenElements.Add (nextActiveElement);
				if(drawLines == true)
				{
					GameObject lineObject = (GameObject)Instantiate(lineElement);
					LineRenderer lr = (LineRenderer)lineObject.GetComponent("LineRenderer");	
					
					lr.SetVertexCount (2);
					
					if(lr != null)
					{										
						Vector3 newPosition = new Vector3(nextActiveElement.transform.position.x,nextActiveElement.transform.position.y,-1);
						lr.SetPosition (0,newPosition);
						lr.SetPosition (1,new Vector3(nextActiveElement.transform.position.x,nextActiveElement.transform.position.y,-1));
						
						lineElements.Add (lineObject);
					}
				}
				
				nextActiveIndex = (nextActiveIndex + 1) % objects.Length;
				nextActiveElement = (GameObject)objects.GetValue(nextActiveIndex);
				
				if(newStateAsRed == true)
				{
					nextActiveElement.GetComponent<Renderer>().material.SetColor("_Color",Color.red);
				}
				
			}
		}

		if(ended == true)
		{
			finishAction(true);
		}

	}

	/// <summary>
	/// Clears colours, lines, finger records and chosen objects either way; true then runs the
	/// completion actions, false restarts at the first object.
	/// </summary>
	protected void finishAction(bool ended)
	{
		foreach(GameObject itemObject in objects)
		{
			itemObject.GetComponent<Renderer>().material.SetColor("_Color",Color.white);
		}
		
		chosenElements.Clear();
		
		foreach(GameObject itemObject in lineElements)
		{
			print ("remove line");
			Destroy(itemObject);
		}
		
		lineElements.Clear();
		
		hashtable.Clear();
		
		if(ended == true)
		{
            this.nextActiveIndex = -1;
            this.nextActiveElement = null;
			clickEvent();
			
			if(hideWhenFinished == true)
			{
				foreach(GameObject itemObject in objects)
				{
					itemObject.SetActive(false);
				}
			}
		}
		else
		{
			nextActiveIndex = 0;
			nextActiveElement = (GameObject)objects.GetValue(nextActiveIndex);				
		}
	}

	/// <summary>
	/// objects needs at least one element, or GetValue(0) throws.
	/// </summary>
	void Start ()
	{
		nextActiveIndex = 0;
		nextActiveElement = (GameObject)objects.GetValue(nextActiveIndex);
	}
	
	// CustomMethods unity extension----------------------------------------------------------------			
	protected void DTouchStart(Vector2 position, int fingerID)
	{	
		// Only a touch that begins on the expected object registers its finger, so moves and lifts
		// of other fingers are ignored.
		RaycastHit2D hit = hitObject(position);
		
		if(hit == true)
		{		
			if(hit.transform!=null && hit.transform.gameObject != null)
			{
				GameObject cubeObject = hit.collider.gameObject;
				
				print (cubeObject.name);
				
				if(cubeObject == nextActiveElement)
				{
					DalsadexTouched kt = new DalsadexTouched();
					kt.touchId = fingerID;
					kt.touchedObject = cubeObject;
					kt.initPosition = cubeObject.transform.position;
					
					hashtable.Add (fingerID, kt);
					
					cubeObject.GetComponent<Renderer>().material.SetColor("_Color",Color.green);
					chosenElements.Add (cubeObject);
					changeToNextState();
				}
				
			}		
		}		
	}
	
	
	/// <summary>
	/// Crossing the expected object mid-drag advances the sequence, so many objects can be chained
	/// in one stroke.
	/// </summary>
	private void DTouchMove(Vector2 position, int fingerID, float deltatime)
	{
		if(hashtable.ContainsKey(fingerID) == false)
			return;
		
		DalsadexTouched kt = (DalsadexTouched)hashtable[fingerID];
		if(kt == null)
			return;
		
		if(lineElements.Count > 0)
		{
			GameObject lineObject = (GameObject)lineElements[lineElements.Count -1];
			
			LineRenderer lr = (LineRenderer)lineObject.GetComponent("LineRenderer");
			
			Ray ray = Camera.main.ScreenPointToRay (position);
			
			lr.SetPosition (1,new Vector3(ray.origin.x,ray.origin.y,-1));
		}
		
		RaycastHit2D hit = hitObject(position);
		
		if(hit == true)
		{		
			if(hit.transform!=null && hit.transform.gameObject != null)
			{
				GameObject cubeObject = hit.collider.gameObject;
				
				if(cubeObject == nextActiveElement)
				{
					changeToNextState();
				}
			}
		}
	}
		
	private void DTouchUp(Vector2 position, int fingerID)
	{
		if(hashtable.ContainsKey(fingerID) == false)
			return;
		
		DalsadexTouched kt = (DalsadexTouched)hashtable[fingerID];
		if(kt == null)
			return;
		
		// Lifting the registered finger early drops all progress; after completion the table is
		// already empty and this returns first.
		finishAction(false);
	}
	// -----------------------------------------------------------------------------------------------


	private GameObject findGameObjectByName(GameObject findObject, GameObject source, GameObject destation)
	{
		// Resolves placeholder names: "src_x" finds the object named after source plus "_x",
		// "dst_x" does the same with destation, "src" and "dst" return those objects, and other
		// names return findObject. Example: "src_arm" with source "Robot" finds "Robot_arm".
		if(findObject.name.StartsWith ("src_") == true)
		{
			return GameObject.Find (source.name +"_"+ findObject.name.Replace ("src_",string.Empty));
		}
		else if(findObject.name.StartsWith ("dst_") == true)
		{
			return GameObject.Find (destation.name +"_"+ findObject.name.Replace ("dst_",string.Empty));
		}
		else if(findObject.name == "src")
		{
			return source;
		}
		else if(findObject.name == "dst")
		{
			return destation;
		}
		else
		{
			return findObject;
		}
	}


	// Update is called once per frame
	void Update () 
	{	
		if(Input.touchCount > 0)
		{	
			foreach(Touch t in Input.touches)
			{
				// Canceled touches reset progress just like lifted ones.
				if(t.phase == TouchPhase.Ended || t.phase ==TouchPhase.Canceled)
				{
					DTouchUp(t.position, t.fingerId);
				}
				else if(t.phase == TouchPhase.Began)
				{
					DTouchStart(t.position, t.fingerId);
				}
				else if(t.phase == TouchPhase.Moved)
				{
					// Moves of 1 pixel or less in summed x and y delta are skipped.
					if(Mathf.Abs(t.deltaPosition.x) + Mathf.Abs(t.deltaPosition.y) > 1)
					{	
						DTouchMove(t.position, t.fingerId, t.deltaTime);
					}
				}
			}
		}
	}

	private void setAnimatorParam(KigaAction Kigaaction)
	{
		// Names shorter than three characters are ignored.
		if(Kigaaction.animatorParam == null)
			return;
		if(Kigaaction.animatorParam.Length < 3)
			return;
		Animator component = (Animator)Kigaaction.obj.GetComponent("Animator");
		if(component != null)
		{
			if(Kigaaction.animatorParamType == KigaActionType.INIT)
			{
				component.SetInteger(Kigaaction.animatorParam, Kigaaction.animatorValue);
			}
			else if(Kigaaction.animatorParamType == KigaActionType.INCREMENT)
			{
				// Example: current 2 and animatorValue 3 give 5 here and -1 for DEINCREMENT.
				int value = component.GetInteger(Kigaaction.animatorParam) + Kigaaction.animatorValue;
				component.SetInteger(Kigaaction.animatorParam, value);
			}
			else if(Kigaaction.animatorParamType == KigaActionType.DEINCREMENT)
			{
				int value = component.GetInteger(Kigaaction.animatorParam) - Kigaaction.animatorValue;
				component.SetInteger(Kigaaction.animatorParam, value);
			}
		}
	}

	private void clickEvent()
	{
		// Each action runs in order: state change, sound, legacy Animation clip by name, then
		// animator parameter.
		foreach(KigaAction Kigaaction in stateTo)
		{
			setState(Kigaaction.obj, Kigaaction.actionType, Kigaaction.value);
			if(Kigaaction.audioClip != null)
			{
				Camera.main.GetComponent<AudioSource>().PlayOneShot(Kigaaction.audioClip);
			}
			if(Kigaaction.animationClip != null)
			{
					Kigaaction.obj.transform.GetComponent<Animation>().Play(Kigaaction.animationClip.name);
			}
			if(Kigaaction.animatorParam != null)
			{
				setAnimatorParam(Kigaaction);
			}
		}		
	}

	private int getState(GameObject obj)
	{
		if(obj == null)
			return -1;
		
		KigaState state = (KigaState)obj.GetComponent("KigaState");
		
		if(state == null)
			return -1;
		
		return state.state;
	}

	/// <summary>
	/// Silently skips objects without KigaState; example: state 4 and value 2 give 6, 2 or 2 for
	/// INCREMENT, DEINCREMENT or INIT.
	/// </summary>
	private void setState(GameObject obj, KigaActionType type , int value)
	{
		if(obj == null)
			return;
		
		KigaState state = (KigaState)obj.GetComponent("KigaState");
		
		if(state == null)
			return;
		
		if(type == KigaActionType.INCREMENT)
		{
			state.state += value;
		}
		else if(type == KigaActionType.DEINCREMENT)
		{
			state.state -= value;
		}
		else if(type == KigaActionType.INIT)
		{
			state.state = value;
		}
	}
	
	private RaycastHit2D hitObject(Vector2 position)
	{
        // Construct a ray from the current mouse coordinates
        Ray ray = Camera.main.ScreenPointToRay(position);

        // Casts a short diagonal around the touch's world point instead of a point test; example:
        // (2,1) casts from (1.7,0.7) to (2.3,1.3).
        Vector2 raydown =  new Vector2(ray.origin.x - 0.3f, ray.origin.y - 0.3f);
        Vector2 rayup =  new Vector2(ray.origin.x + 0.3f, ray.origin.y + 0.3f);

        RaycastHit2D hit = Physics2D.Linecast(raydown, rayup, this.touchInputMask);
        return hit;
	}
	
	
	private void setEnabled(GameObject obj, bool value)
	{
		BoxCollider2D collider = (BoxCollider2D)obj.GetComponent("BoxCollider2D");
		if(collider != null)
		{
			collider.enabled = value;
		}
	}
	
	// mouse and touch handler class
	public class DalsadexTouched
	{
		/// <summary>
		/// Kept in hashtable under the finger id; only its presence is checked.
		/// </summary>
		public int touchId;
		public GameObject touchedObject;
		public Vector3 initPosition;
	}
}
