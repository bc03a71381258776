/*
 * Loads nameofscene when Escape is released, or five seconds after every entry in conditions holds
 * at the same time, and plays the optional clip at the moment of the match.
 */
using UnityEngine;

[System.Serializable]
public class ChangeSceneComplexGeneral : MonoBehaviour
{
    private float finishTime;

	[SerializeField]
    public ChangeSceneConditionGeneral[] conditions;

    [SerializeField]
    public int seconds;
	
	[SerializeField]
	public string nameofscene;
	[SerializeField]
	public AudioClip audioClip;
	
	private bool changed;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.LoadLevel(nameofscene);
        }
		if(!changed)
		{
            // An empty conditions array never triggers the delayed load; every condition is tested
            // even after one fails.
            if (conditions.Length > 0)
			{
				bool changetrue = true;
			    foreach (ChangeSceneConditionGeneral condition in conditions)
			    {
			        if (!conditionSatisfied(condition))
			        {
			            changetrue = false;
			        }
			    }
                if (changetrue)
				{
					changed = true;
				    finishTime = Time.time + 5;
					if (audioClip != null)
                    {
                        Camera.main.GetComponent<AudioSource>().PlayOneShot(audioClip);
                    }
				}
			}
		}
        if (finishTime != 0)
        {
            if (finishTime < Time.time)
            {
                Application.LoadLevel(nameofscene);
            }
        }
	}

	bool conditionSatisfied(ChangeSceneConditionGeneral condition)
	{
		// Holds when the current state equals any entry of acceptableStates; an empty array never
		// holds, which blocks the whole change.
		int curentState = DalsadexUtils.getState(condition.who);
		foreach (int condA in condition.acceptableStates) {
				if(curentState == condA)
				    return true;
		}
		return false;
	}

}
