/*
 * Slides a popup in and out with LeanTween moves of half a second each. Show snaps it to the top
 * point, writes the lost coins and tweens it to the middle. Hide, also run by the relive button,
 * tweens it to the bottom, then deactivates it and raises OnHidden. Init runs first, since it
 * hides the object and wires the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.GameOver
{
    public class GameOverPopupView : MonoBehaviour
    {
        public event EventHandler OnHidden;
        
        private const float MovingTime = .5f;
        
        [SerializeField] private Transform _topPopupPoint;
        [SerializeField] private Transform _bottomPopupPoint;
        [SerializeField] private Transform _middlePopupPoint;

        [SerializeField] private Button _reliveButton;

        [SerializeField] private Text _youLostCointsText;

        public void Init()
        {
            gameObject.SetActive(false);
            
            _reliveButton.onClick.AddListener(() => { Hide();});
        }

        public void Hide()
        {
            LeanTween.move(gameObject ,_bottomPopupPoint.position, MovingTime).setOnComplete((object l) =>
                HandleHidden());
            
        }

        private void HandleHidden()
        {
            gameObject.SetActive(false);
            OnHidden?.Invoke(this, EventArgs.Empty);
        }
        
        public void Show(int lostCoinsValue)
        {
            transform.position = _topPopupPoint.position;
            // A loss of 5 reads "-5"; zero or a negative value is printed as it is, such as "0" or
            // "-3".
            _youLostCointsText.text = lostCoinsValue > 0 ? "-" + lostCoinsValue : string.Empty + lostCoinsValue;
            
            gameObject.SetActive(true);
            
            LeanTween.move(gameObject ,_middlePopupPoint.position, MovingTime);
        }
    }
}
