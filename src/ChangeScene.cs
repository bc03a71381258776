/*
 * Loads the scene named nameofscene either at once when Escape is released or five seconds after
 * the KigaState on who first equals state. The match latches changed so the check stops, sets
 * finishTime and plays the optional clip through the main camera's AudioSource.
 */
using UnityEngine;

[System.Serializable]
public class ChangeScene : MonoBehaviour
{
    private float finishTime;
	[SerializeField]
	public GameObject who;
	
	[SerializeField]
	public int state;
	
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
			if(who != null)
			{
				KigaState state = (KigaState)who.GetComponent("KigaState");
				if(state  != null)
				{
				if(state.state == this.state)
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
		}
        // finishTime stays 0 until a match, so 0 means no load is pending.
        if (finishTime != 0)
        {
            if (finishTime < Time.time)
            {
                Application.LoadLevel(nameofscene);
            }
        }
	}
}
