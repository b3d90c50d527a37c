/*
 * Tracks the colliders currently inside this trigger, grouped by tag, from trigger enter and exit
 * callbacks. Callers can count or test presence per tag; unknown tags give 0 or false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Runner
{
    public class TriggerZone : MonoBehaviour
    {
        /// <summary>
        /// Lists stay in the dictionary after they empty, so a tag whose colliders have all left
        /// still reports 0.
        /// </summary>
        Dictionary<string, List<Collider>> collidersIn = new Dictionary<string, List<Collider>>();

        public void Clear()
        {
            // After clearing, colliders already inside are counted again only when they re-enter.
            collidersIn.Clear();
        }

        public int InZoneCount(string checkTag)
        {
            List<Collider> cs = null;

            if (collidersIn.TryGetValue(checkTag, out cs))
            {
                return cs.Count;
            }

            return 0;
        }

        public bool IsInZone(string checkTag)
        {
            List<Collider> cs = null;

            if ( collidersIn.TryGetValue(checkTag,out cs) )
            {
                return cs.Count > 0 ? true : false;
            }

            return false;
        }

        void OnTriggerEnter(Collider c)
        {
            List<Collider> cs = null;
            if (collidersIn.TryGetValue(c.tag, out cs))
            {
                // A collider that enters twice is listed twice, and each exit removes one entry.
                cs.Add(c);
            }
            else
            {
                cs = new List<Collider>();
                cs.Add(c);
                collidersIn.Add(c.tag, cs);
            }
        }

        void OnTriggerExit(Collider c)
        {
            List<Collider> cs = null;

            if (collidersIn.TryGetValue(c.tag, out cs))
            {
                cs.Remove(c);
            }
        }
    }
}
