/*
 * Groups the player's health, hunger and oxygen bars and a hit-flash overlay. UpdateView pulls
 * health and hunger from PlayerSaveRepository and pushes them to the bars; oxygen is updated
 * separately, and the oxygen bar can be shown or hidden on its own.
 */
using UnityEngine;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.CoreUI
{
    public class PlayerUIView : MonoBehaviour
    {
        private const float HitEffectTime = 0.25f;

        [SerializeField]
        private HealthbarView _healthbarView;
        [SerializeField]
        private HungerbarView _hungerbarView;
        [SerializeField]
        private OxygenbarView _oxygenbarView;
        [SerializeField]
        private RectTransform _hitEffect;

        /// <summary>
        /// The oxygen bar is not initialised here because it sets itself up in its own Awake.
        /// </summary>
        public void Init()
        {
            _healthbarView.Init();
            _hungerbarView.Init();
        }

        public void UpdateView()
        {
            _healthbarView.SetValue(PlayerSaveRepository.GetHealthPoints());
            _hungerbarView.SetValue(PlayerSaveRepository.GetHungryPoints());
        }

        public void UpdateOxygenbar()
        {
            // Any oxygen update makes the bar visible, even after IsOxygenbarShowing(false) has
            // hidden it.
            if (!_oxygenbarView.gameObject.activeSelf)
                _oxygenbarView.gameObject.SetActive(true);
            _oxygenbarView.SetValue(PlayerSaveRepository.GetOxygen());
        }

        public void IsOxygenbarShowing(bool isShowing)
        {
            _oxygenbarView.gameObject.SetActive(isShowing);
        }

        public void ShowHitEffect()
        {
            _hitEffect.gameObject.SetActive(true);
            // Fades the overlay up to alpha 0.5 in 0.25 s, back to 0 in another 0.25 s, then
            // deactivates it, so one hit flash lasts 0.5 s.
            LeanTween.alpha(_hitEffect, 0.5f, HitEffectTime).setOnComplete(() =>
            {
                LeanTween.alpha(_hitEffect, 0, HitEffectTime).setOnComplete(() =>
                {
                    _hitEffect.gameObject.SetActive(false);
                });
            });
        }
    }
}
