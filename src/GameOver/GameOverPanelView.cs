/*
 * Plays a game-over sequence: it fades a dark background in, then opens the popup with the lost
 * coins value. When the popup reports it has closed, the panel hides itself and forwards that
 * event to its own listeners.
 */
using System;
using UnityEngine;

namespace Fennolix.GameOver
{
    public class GameOverPanelView : MonoBehaviour
    {
        [SerializeField]
        private GameOverPopupView _popupView;
        [SerializeField]
        private RectTransform _darkEffectBackground;

        public event EventHandler OnHidden;

        public void Init()
        {
            _popupView.Init();
            // Hide runs before the relay, so OnHidden listeners find the panel already inactive.
            _popupView.OnHidden += (sender, e) =>
            {
                Hide(); 
                OnHidden?.Invoke(sender, e);
            };
            LeanTween.alpha(_darkEffectBackground, 0, 0);
            gameObject.SetActive(false);
        }

        public void Show(int lostCoinsValue)
        {
            // Resets alpha instantly so each Show fades in from fully transparent.
            LeanTween.alpha(_darkEffectBackground, 0, 0);
            gameObject.SetActive(true);
            // Fades to half opacity over 1 second, and only then opens the popup.
            LeanTween.alpha(_darkEffectBackground, 0.5f, 1).setOnComplete(()=>_popupView.Show(lostCoinsValue));
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
