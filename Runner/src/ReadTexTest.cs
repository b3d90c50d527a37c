/*
 * Logs the pixel of tex at pos, then makes a same-sized copy of it and sets the copy's bottom-left
 * pixel white.
 */
using UnityEngine;

public class ReadTexTest : MonoBehaviour
{

    public Texture2D tex;
    Texture2D created;
    void Start()
    {
        Debug.Log( " col pixel : " + tex.GetPixel( (int)pos.x, (int)pos.y ) );

        created = new Texture2D( tex.width, tex.height );
        created.SetPixels32( tex.GetPixels32() );
        created.SetPixel( 0, 0, Color.white );
    }
    public Vector2 pos = Vector2.zero;
}
