/*
 * Drives the first-person hands: shows them for pick-up, drink, hold and attack animations and
 * keeps an equipped implement under a mount point. _isHolding decides whether, when HidePickUp or
 * HideDrink run, the hands return to the Hold pose with the implement shown or are hidden. Init
 * has to run first so those methods have the starting hand rotation to restore.
 */
using System;
using UnityEngine;

namespace Fennolix.Environment.Player
{
    public class HandView : MonoBehaviour
    {
        [SerializeField] private Transform _implementPoint;

        [SerializeField] private GameObject _hands;

        [SerializeField] private Animator _handsAnimator;

        public bool IsAttacking;

        private bool _isHolding;

        private Quaternion _initHandsRot;

        public event Action OnPickedUp;

        public void Init()
        {
            this._initHandsRot = this._hands.transform.localRotation;
        }

        public void PickUp()
        {
            this._implementPoint.gameObject.SetActive(false);
            this._hands.SetActive(true);
            this._handsAnimator.Play("PickUp");
        }

        public void Drink()
        {
            this._implementPoint.gameObject.SetActive(false);
            this._hands.SetActive(true);
            this._handsAnimator.Play("Drink");
        }

        public void EquipImplement(GameObject implementPrefab)
        {
            this._isHolding = true;
            // The copy is parented to the mount point and zeroed so it sits exactly at the hand.
            var implement = Instantiate(implementPrefab, this._implementPoint);
            implement.transform.localPosition = Vector3.zero;
            implement.transform.localRotation = Quaternion.Euler(Vector3.zero);
            var rigidbody = implement.GetComponent<Rigidbody>();
            if (rigidbody != null)
            {
                Destroy(rigidbody);
            }
            // The prefab must carry a BoxCollider, or this call throws; disabling it along with
            // the removed Rigidbody keeps the held copy out of physics and raycasts, and the
            // cleared tag keeps it from matching tag checks.
            implement.GetComponent<BoxCollider>().enabled = false;
            implement.tag = "Untagged";
            this._implementPoint.gameObject.SetActive(true);
            this._hands.SetActive(true);
            this._handsAnimator.Play("Hold");
        }

        public void Unequip()
        {
            this._isHolding = false;
            this._implementPoint.gameObject.SetActive(false);

            // Every child of the mount point is destroyed, so equipping again starts empty.
            foreach (Transform child in this._implementPoint)
            {
                Destroy(child.gameObject);
            }

            this._hands.SetActive(false);
        }

        public void AttackUp()
        {
            // IsAttacking stays true until AttackEnd clears it; PlayerView reads it through
            // IsAttacking().
            this.IsAttacking = true;
            this._handsAnimator.Play("AttackUp");
        }

        public void AttackEnd()
        {
            this.IsAttacking = false;
        }

        public void Hide()
        {
            this._hands.SetActive(false);
        }

        public void HidePickUp()
        {
            Debug.Log("Picked up!");
            // PlayerView relays this as its own OnPickedUp.
            this.OnPickedUp?.Invoke();
            this._hands.transform.localRotation = this._initHandsRot;

            if (this._isHolding)
            {
                this._handsAnimator.Play("Hold");
                this._implementPoint.gameObject.SetActive(true);
            }
            else
            {
                this.Hide();
            }
        }

        public void HideDrink()
        {
            this._hands.transform.localRotation = this._initHandsRot;

            if (this._isHolding)
            {
                this._handsAnimator.Play("Hold");
                this._implementPoint.gameObject.SetActive(true);
            }
            else
            {
                this.Hide();
            }
        }
    }
}
