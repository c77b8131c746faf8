/*
 * Drives an animal's Animator through a float for idle versus walking and a bool for attacking.
 * Those setters do nothing when no Animator is assigned. AttackAnimationEnded clears the attack
 * flag and raises OnAttackEnded, so listeners learn when an attack finishes.
 */
using System;
using UnityEngine;

namespace Fennolix.Environment.Animals
{
    public class AnimalAnimatorView : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        public event Action OnAttackEnded;
        
        public void SetIdleAnimation()
        {
            if (_animator is null)
                return;
            
            // MovementValue 0 selects idle and 1 selects walking, matching the two setters.
            _animator.SetFloat("MovementValue", 0);
        }

        public void SetWalkingAnimation()
        {
            if (_animator is null)
                return;
            
            _animator.SetFloat("MovementValue", 1);
        }

        public void SetAttackAnimation()
        {
            if (_animator is null)
                return;
            
            _animator.SetBool("IsAttack", true);
        }

        public void AttackAnimationEnded()
        {
            if (!(_animator is null))
                _animator.SetBool("IsAttack", false);
            
            // The event is raised even without an Animator, so listeners waiting for the attack to
            // end are still notified.
            OnAttackEnded?.Invoke();
        }

        public void DisableAnimator()
        {
            _animator.applyRootMotion = false;
            _animator.enabled = false;
        }

        public void IsActive(bool isActive)
        {
            _animator.enabled = isActive;
        }
    }
}
