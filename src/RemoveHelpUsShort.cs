using UnityEngine;

/// <summary>
/// Each time its scene starts, the rate-us prompt is pushed back by the short wait.
/// </summary>
public class RemoveHelpUsShort : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        DalsadexUtils.RemoveShortHelpUs();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
