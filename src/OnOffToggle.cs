/*
 * Each call flips isEnabled and enables or disables this object's Button to match.
 */
using UnityEngine;
using UnityEngine.UI;


public class OnOffToggle : MonoBehaviour 
{
    public bool isEnabled = true;


    public void OnClickToggle ()
    {
        isEnabled = !isEnabled;
        gameObject.GetComponent<Button>().enabled = isEnabled;
    }
}
