/*
 * Draws a box with a text each GUI pass, optionally kept across scene loads.
 */
using UnityEngine;

public class GUIBox : MonoBehaviour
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
            // With y 40 on a 600-high screen, the box top sits at 560.
            temp.y = Screen.height - temp.y;
        }

        GUI.Box( temp, str );
    }
}
