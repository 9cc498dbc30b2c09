/*
 * Measures real seconds between successive reads of Delta, using Unity's unscaled
 * realtimeSinceStartup clock.
 */
using UnityEngine;

namespace RENROREX {
    public class GuiTimer {
        public GuiTimer() {
            Reset();
        }

        /// <summary>
        /// Each read moves the baseline to now, so back-to-back reads return nearly zero.
        /// </summary>
        public float Delta { get { return UpdateDelta(); } }

        public void Reset() {
            previousTime = Time.realtimeSinceStartup;
        }

        private float UpdateDelta() {
            var now = Time.realtimeSinceStartup;
            var delta = now - previousTime;
            previousTime = now;
            return delta;
        }

        private float previousTime;
    }
}
