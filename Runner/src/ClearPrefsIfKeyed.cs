/*
 * Wipes all PlayerPrefs once, when the marker key is absent, then writes that key so later starts
 * keep their prefs.
 */
using UnityEngine;

public class ClearPrefsIfKeyed : MonoBehaviour
{
    public bool clear = true;
    public string key = "freshClear";

    void Start()
    {
        if( !clear )
            return;

        if( PlayerPrefs.HasKey( key ) )
            return;

        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt( key, 1 );
    }
}
