using UnityEngine;

public class ShowInterestial : MonoBehaviour {
	private static bool firstTime; // To prevent show back adds every time such as scene changes
	private static System.DateTime lastTime; // To prevent show back adds every time such as scene changes

	/// <summary>
	/// Static state lives for the whole run and survives scene loads. lastTime starts five minutes
	/// in the past.
	/// </summary>
	static ShowInterestial()
	{
		firstTime = true;
		System.DateTime curTime = System.DateTime.Now;
		lastTime = curTime.Subtract(System.DateTime.Now.AddMinutes(5) - System.DateTime.Now);
	}

	// Use this for initialization
	void Start () {
		if (firstTime == false)
		{
			if (System.DateTime.Now.Subtract(lastTime).TotalMinutes >= 10)
			{
				lastTime = System.DateTime.Now;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// firstTime turns false after the first frame, so Start skips its check only in the first
		// scene.
		if (firstTime == true)
		{
			firstTime = false;
		}
	}
}
