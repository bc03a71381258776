/*
 * Loads nameofscene when Escape is released, or seconds after every entry in conditions holds at
 * the same time. The check runs each frame until it first passes and then latches. The optional
 * clip plays once fewer than 3.5 seconds remain before the load.
 */
using UnityEngine;

[System.Serializable]
public class ChangeSceneComplex : MonoBehaviour
{
    private float finishTime;

    bool audioPlayed = false;

	[SerializeField]
    public ChangeSceneCondition[] conditions;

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
            // An empty conditions array never triggers the delayed load.
            if (conditions.Length > 0)
			{
                bool changetrue = true;
			    foreach (ChangeSceneCondition condition in conditions)
			    {
			        if (!conditionSatisfied(condition))
			        {
			            changetrue = false;
			        }
			    }
                if (changetrue)
				{
					changed = true;
				    finishTime = Time.time + seconds;
				}
			}
		}

        // Example: seconds 5 and a match at t=10 give finishTime 15, so the clip plays after
        // t=11.5; with under 3.5 seconds it plays in the frame of the match.
        if (!audioPlayed)
        {
            if (finishTime != 0)
            {
                if (finishTime < (Time.time + 3.5f))
                {
                    audioPlayed = true;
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

    bool conditionSatisfied(ChangeSceneCondition condition)
	{
		int curentState = DalsadexUtils.getState(condition.who);
       // Unset slots keep their 0 default, so state 0 is accepted too.
       if(curentState == condition.acceptableState1
			|| curentState == condition.acceptableState2 
			|| curentState == condition.acceptableState3 )
				return true;

		return false;
	}

}
