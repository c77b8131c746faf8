/*
 * Plays hit and drink effects from one pre-placed ParticleSystem per effect type. Each system is
 * reused by moving it to the requested world position and playing it there, so no particle objects
 * are created at runtime.
 */
namespace Fennolix.Core
{
    using UnityEngine;

    public class ParticlesPoolView : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _woodenHit;
        [SerializeField]
        private ParticleSystem _stoneHit;
        [SerializeField]
        private ParticleSystem _necroHit;
        [SerializeField]
        private ParticleSystem _animalHit;
        [SerializeField]
        private ParticleSystem _wellDrink;

        public enum EffectType
        {
            WoodenHit,
            StoneHit,
            NecroHit,
            AnimalHit,
            WellDrink
        }

        /// <summary>
        /// Each effect type has a single system. A second request for the same type moves that one
        /// system to the new position rather than creating another. An enum value without a case
        /// plays nothing.
        /// </summary>
        public void PlayEffect(EffectType type, Vector3 position)
        {
            switch (type)
            {
                case EffectType.WoodenHit:
                    _woodenHit.transform.position = position;
                    _woodenHit.Play();
                    break;
                case EffectType.StoneHit:
                    _stoneHit.transform.position = position;
                    _stoneHit.Play();
                    break;
                case EffectType.NecroHit:
                    _necroHit.transform.position = position;
                    _necroHit.Play();
                    break;
                case EffectType.AnimalHit:
                    _animalHit.transform.position = position;
                    _animalHit.Play();
                    break;
                case EffectType.WellDrink:
                    _wellDrink.transform.position = position;
                    _wellDrink.Play();
                    break;
            }
        }
    }
}
