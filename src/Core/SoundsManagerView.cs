/*
 * Plays short sound effects, one serialized AudioSource for each of the seven SoundType values.
 * The Sounds setting in the saved settings is read on every call, so changing it takes effect on
 * the next sound.
 */
namespace Fennolix.Core
{
    using SavingSystem;
    using UnityEngine;

    public class SoundsManagerView : MonoBehaviour
    {
        [SerializeField]
        private AudioSource _build;

        [SerializeField]
        private AudioSource _chop;

        [SerializeField]
        private AudioSource _craft;

        [SerializeField]
        private AudioSource _getHit;

        [SerializeField]
        private AudioSource _makeHit;

        [SerializeField]
        private AudioSource _take;
        
        [SerializeField]
        private AudioSource _waterSplash;

        public enum SoundType
        {
            Build,
            Chop,
            Craft,
            GetHit,
            MakeHit,
            Take,
            WaterSplash
        }

        public void PlaySound(SoundType soundType)
        {
            // Reads the saved settings on each call, so SavingManager's SaveData must already be
            // loaded. When sounds are switched off, the method returns before any AudioSource is
            // touched.
            if (!SavingManager.Instance.SaveData.Settings.Sounds)
            {
                return;
            }

            // AudioSource.Play restarts a clip that is already playing, so quickly repeated
            // requests cut the previous sound short.
            switch (soundType)
            {
                case SoundType.Build:
                    this._build.Play();
                    break;

                case SoundType.Chop:
                   this._chop.Play(); 
                    break;

                case SoundType.Craft:
                    this._craft.Play();
                    break;

                case SoundType.GetHit:
                    this._getHit.Play();
                    break;

                case SoundType.MakeHit:
                    this._makeHit.Play();
                    break;

                case SoundType.Take:
                    this._take.Play();
                    break;
                
                case SoundType.WaterSplash:
                    this._waterSplash.Play();
                    break;
            }
        }
    }
}
