/*
 * Pig that turns on its attacker when hit and falls over on death. Start hands Damage to the
 * movement view for its attacks. TakeDamage applies base damage and, if the pig survives, sets the
 * attacker as the target in the Aggressive state. Death runs once: it frees the rigidbody to
 * topple and, after 1.5 seconds, spawns the drop view and destroys the pig.
 */
using System;
using UniRx;
using UnityEngine;
using Fennolix.Environment.Player;

namespace Fennolix.Environment.Animals
{
    public class PigView : CreatureView
    {
        [SerializeField] 
        private AnimalMovementView _animalMovementView;
        
        [SerializeField]
        private AnimalContentView _animalContentView;

        /// <summary>
        /// Set first in Death so repeated lethal hits do not restart the fall or the timer.
        /// </summary>
        private bool _isDead;
        
        private void Start()
        {
            // An aggressive pig deals this amount through CheckPersuit on each attack.
            _animalMovementView.Damage = Damage;
        }

        public override void Death()
        {
            if (!_isDead)
            {
                _isDead = true;
                _animalMovementView.MakeDead();
                _animalMovementView.enabled = false;
            
                var rigidbody = gameObject.GetComponent<Rigidbody>();
                rigidbody.useGravity = true;
                rigidbody.constraints = RigidbodyConstraints.None;
            
                // An impulse of 10 toward the pig's back knocks it over once gravity and free
                // rotation are on.
                rigidbody.AddForce(-transform.forward * 10, ForceMode.Impulse);

                Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(l =>
                {
                    var animalContentView = Instantiate(_animalContentView);
                    // The drop is parented to the world holder rather than the pig, so it survives
                    // the Destroy below.
                    animalContentView.transform.parent = CurrentWorldHolder;
                    animalContentView.transform.position = transform.position;
                    animalContentView.transform.rotation = transform.rotation;
                
                    animalContentView.ShowDrop();
                
                    Destroy(gameObject);
                }).AddTo(this);

                // The record leaves Forest.Animals immediately, 1.5 seconds before the drop
                // appears.
                base.Death();
            }
        }

        public override void TakeDamage(int damage, PlayerView player)
        {
            base.TakeDamage(damage, player);

            // The chase lasts until the attacker is 20 or more units away or dead.
            if (HP > 0)
            {
                _animalMovementView.SetEnemyTarget(player);
                _animalMovementView.SetBehaviourState(CreatureModel.BehaviourState.Aggressive);    
            }
           
        }
    }
}
