/*
 * Each physics step, eases this object's x position toward trackTransform's x and leaves y and z
 * unchanged.
 */
using UnityEngine;

namespace Runner
{
    public class CameraShifter : MonoBehaviour
    {
        public Transform trackTransform;
        public float trackSpeed  = 6f;
        Transform myTransform;

        // Use this for initialization
        void Start()
        {
            myTransform = transform;
        
        }// Start()

        void FixedUpdate()
        {
            // Skips the update once the two x values are approximately equal.
            if(Mathf.Approximately(myTransform.position.x, trackTransform.position.x))
                return;

            var tempPos = myTransform.position;
            // The step is the frame delta times trackSpeed, taken from GameTime while paused. For
            // example, 0.02 × 6 = 0.12 closes 12% of the gap.
            tempPos.x = Mathf.Lerp(myTransform.position.x, trackTransform.position.x, (PauseButton.isPaused ? Singleton<GameTime>.Instance.deltaTime :  Time.deltaTime) * trackSpeed);
            myTransform.position = tempPos;
        }// FixedUpdate()

    }// CameraShifter Class

}// Runner namespace
