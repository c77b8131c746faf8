/*
 * Advances a time of day from 0 to 1 each frame, rotates the sun from it, scales the sun's
 * intensity and the skybox tint to match, and raises OnNextDayStarted when the cycle wraps.
 * ExecuteInEditMode makes it run outside play mode as well.
 */
using System;
using UnityEngine;
using Fennolix.Environment.Player;

namespace Fennolix.Environment.Common
{
    [ExecuteInEditMode]
    public class DayNight : MonoBehaviour
    {
        [SerializeField]
        private Material _skybox;

        public Light sun;

        [Range(0.0f, 1.0f)]
        public float currentTimeOfDay;

        private float sunInitialIntensity;

        /// <summary>
        /// Real seconds for one full cycle at timeMultiplier 1. With 30 and a multiplier of 2, a
        /// day takes 15 seconds.
        /// </summary>
        public float secondsInFullDay = 30f;

        [HideInInspector]
        public float timeMultiplier = 1f;

        public event EventHandler OnNextDayStarted;

        void Start()
        {
            // Captured once. Each UpdateSun sets the intensity as a fraction of this value,
            // overwriting any other change.
            sunInitialIntensity = sun.intensity;
        }

        void Update()
        {
            UpdateSun();

            // At 0.99, with a 0.5-second frame and a 30-second day, the value reaches about 1.007.
            // The overshoot is dropped by resetting to exactly 0.
            currentTimeOfDay += (Time.deltaTime / secondsInFullDay) * timeMultiplier;
            if (currentTimeOfDay >= 1)
            {
                Debug.Log(" currentTimeOfDay");
                currentTimeOfDay = 0;
                OnNextDayStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        void UpdateSun()
        {
            // A time of 0 gives a pitch of -90 and 0.25 gives 0, so the light is level at 0.25 and
            // 0.75 and points straight down at 0.5.
            sun.transform.localRotation = Quaternion.Euler((currentTimeOfDay * 360f) - 90, 170, 0);

            float intensityMultiplier = 1;
            // The multiplier is zero outside 0.23 to 0.75 and full between 0.25 and 0.73, with
            // 0.02-wide linear ramps at each end. For example, 0.74 gives 1 - 0.01 * 50 = 0.5.
            if (currentTimeOfDay <= 0.23f || currentTimeOfDay >= 0.75f)
            {
                intensityMultiplier = 0;
            }
            else if (currentTimeOfDay <= 0.25f)
            {
                intensityMultiplier = Mathf.Clamp01((currentTimeOfDay - 0.23f) * (1 / 0.02f));
            }
            else if (currentTimeOfDay >= 0.73f)
            {
                intensityMultiplier = Mathf.Clamp01(1 - ((currentTimeOfDay - 0.73f) * (1 / 0.02f)));
            }

            // The 0.4 floor means night never goes fully dark. The ramps matter only above 0.4, so
            // the multiplier is 0.4 up to about 0.238 and the ramp's 0.5 at 0.24.
            if (intensityMultiplier < 0.4f)
            {
                intensityMultiplier = 0.4f;
            }
            
            sun.intensity = sunInitialIntensity * intensityMultiplier;

            // Every channel of the tint follows the final intensity. With an initial intensity of
            // 1, the night skybox is tinted 0.4 grey.
            _skybox.SetColor("_Tint", new Color(sun.intensity,sun.intensity,sun.intensity, sun.intensity));
        }
    }
}
