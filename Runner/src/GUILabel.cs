/*
 * Draws a text label each GUI pass, optionally kept across scene loads.
 */
using UnityEngine;

public class GUILabel : MonoBehaviour
{
    public string str = string.Empty;
    public Rect position = new Rect();

    public bool DDOL = true;
    public bool yFromBottom = true;

    void Start()
    {
        if( DDOL )
            DontDestroyOnLoad( this.gameObject );
    }

    void OnGUI()
    {
        Rect temp = new Rect( position );
        if( yFromBottom )
        {
            // Counts y up from the bottom edge: y 40 on a 600-high screen gives 560.
            temp.y = Screen.height - temp.y;
        }

        GUI.Label( temp, str );
    }
}
