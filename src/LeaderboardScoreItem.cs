/*
 * Exposes one tk2dUILayoutItem field; its Awake and Update are empty.
 */
using UnityEngine;
using RENROREX.Signals;

public class LeaderboardScoreItem : MonoBehaviour 
{
        public tk2dUILayoutItem layoutItem;
        
        void Awake ()
        {
        }
        
        void Update ()
        {
        }
}
