/*
 * Duck that flees when hit and falls over on death. Start copies Damage into the movement view.
 * TakeDamage applies base damage and, if the duck survives, points the movement view at the
 * attacker in the Fear state. Death runs once: it stops animation and movement, lets physics
 * topple the body, and after 1.5 seconds spawns the drop view at the duck's spot and destroys the
 * duck.
 */
using System;
using UniRx;
using UnityEngine;
using Fennolix.Environment.Player;

namespace Fennolix.Environment.Animals
{
    public class DuckView : CreatureView
    {
        [SerializeField] 
        private AnimalMovementView _animalMovementView;
        
        [SerializeField]
        private AnimalContentView _animalContentView;

        /// <summary>
        /// Kept apart from IsDead, which base.Death sets at the end. This flag is set first, so
        /// repeated lethal hits do not restart the fall and the timer.
        /// </summary>
        private bool _isDead;
        
        private void Start()
        {
            _animalMovementView.Damage = Damage;
        }

        public override void Death()
        {
            if (!_isDead)
            {
                _isDead = true;
                _animalMovementView.MakeDead();
                _animalMovementView.enabled = false;
            
                // Real gravity and free rotation replace the movement view's manual gravity and
                // frozen rotation. The backward impulse of 10 knocks the body over.
                var rigidbody = gameObject.GetComponent<Rigidbody>();
                rigidbody.useGravity = true;
                rigidbody.constraints = RigidbodyConstraints.None;
            
                rigidbody.AddForce(-transform.forward * 10, ForceMode.Impulse);

                // AddTo(this) disposes the timer if the duck is destroyed first, so the drop is
                // not spawned then.
                Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(l =>
                {
                    var animalContentView = Instantiate(_animalContentView);
                    animalContentView.transform.parent = CurrentWorldHolder;
                    animalContentView.transform.position = transform.position;
                    animalContentView.transform.rotation = transform.rotation;
                
                    animalContentView.ShowDrop();
                
                    Destroy(gameObject);
                }).AddTo(this);

                // Removes the record from Forest.Animals at once, not when the drop appears.
                base.Death();
            }
        }

        public override void TakeDamage(int damage, PlayerView player)
        {
            base.TakeDamage(damage, player);

            // Only a surviving duck reacts. On a lethal hit, Death has already disabled the
            // movement view.
            if (HP > 0)
            {
                _animalMovementView.SetEnemyTarget(player);
                _animalMovementView.SetBehaviourState(CreatureModel.BehaviourState.Fear);    
            }
           
        }
    }
}
