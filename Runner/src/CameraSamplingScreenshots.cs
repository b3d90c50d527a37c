/*
 * Takes screenshots two ways: F1 saves one named from the current time, and the Take context menu
 * runs a coroutine that photographs every combination of camera offset and field of view.
 */
using UnityEngine;
using System.Collections;

public class CameraSamplingScreenshots : MonoBehaviour
{
    public Camera cam;
    public Vector3[] offsets;
    public float[] fov;
    public bool includeDate;
    public string prefix = string.Empty;
    public string standardScreenshotName = "ss";
    public int screenshotPower = 1;
    public bool timestampIt = true;

    [ContextMenu( "Take" )]
    void Take()
    {
        StartCoroutine( TakeRoutine() );
    }

    void Update()
    {
        if( Input.GetKeyDown( KeyCode.F1 ) )
        {
            // Without includeDate the name starts with an underscore, and parts are not
            // zero-padded, so 14:05:09 gives "_14_5_9_ss.png".
            string name = string.Empty;
            if( timestampIt )
            {
                System.DateTime dateTimeNow = System.DateTime.Now;
                if( includeDate )
                {
                    name += dateTimeNow.Year.ToString();
                    name += "_" + dateTimeNow.Month.ToString();
                    name += "_" + dateTimeNow.Day.ToString();
                }
                name += "_" + dateTimeNow.Hour.ToString();
                name += "_" + dateTimeNow.Minute.ToString();
                name += "_" + dateTimeNow.Second.ToString();
            }

            name += "_" + standardScreenshotName + ".png";
            Application.CaptureScreenshot( name, screenshotPower );
        }
    }

    /// <summary>
    /// Places the camera at its starting local position plus each offset, at each field of view, so
    /// 3 offsets and 2 values give 6 files; the camera keeps the last setting afterward.
    /// </summary>
    IEnumerator TakeRoutine()
    {
        if( cam == null )
            yield break;

        Transform t = cam.transform;
        Vector3 origin = t.localPosition;

        yield return null;

        for( int i = 0; i < offsets.Length; ++i )
        {
            for( int j = 0; j < fov.Length; ++j )
            {
                Vector3 o = offsets[ i ];
                float f = fov[ j ];
                t.localPosition = origin + o;
                cam.fieldOfView = f;

                string fname = prefix
                               + "_localPos[ " + t.localPosition.ToString( "F3" )
                               + " ]_fov[ " + f + " ].png";

                Application.CaptureScreenshot( fname, 1 );

                // Waits a frame after each capture request, before the camera is changed again.
                yield return null;
            }
        }
    }
}
