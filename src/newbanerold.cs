/*
 * Holds an empty CloseApp and a private exit that logs, then quits.
 */
using UnityEngine;

public class newbanerold : MonoBehaviour
{

	public static void CloseApp()
	{
	}

	private static void exit()
	{
	    UnityEngine.Debug.Log("exit");
		Application.Quit ();
	}
}
