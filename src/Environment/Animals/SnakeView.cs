/*
 * Snake that flees when hit and falls over on death, spawning its drop after 1.5 seconds. Its
 * saved record lives in the current world's CreaturesInWorld list, which base.Death leaves alone
 * for Snake, so the record is removed inside the timer callback. Start passes Damage to the
 * movement view. Hits the snake survives set the attacker as the target in the Fear state.
 */
using System;
using UniRx;
using UnityEngine;
using Fennolix.Environment.Player;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.Environment.Animals
{
    public class SnakeView : CreatureView
    {
        [SerializeField] 
        private AnimalMovementView _animalMovementView;
        
        [SerializeField]
        private AnimalContentView _animalContentView;

        /// <summary>
        /// Set first in Death so repeated lethal hits do not start a second fall and timer.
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
            
                var rigidbody = gameObject.GetComponent<Rigidbody>();
                rigidbody.useGravity = true;
                rigidbody.constraints = RigidbodyConstraints.None;
            
                // A backward impulse of 10 topples the body now that gravity and rotation are
                // free.
                rigidbody.AddForce(-transform.forward * 10, ForceMode.Impulse);

                Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(l =>
                {
                    var animalContentView = Instantiate(_animalContentView);
                    animalContentView.transform.parent = CurrentWorldHolder;
                    animalContentView.transform.position = transform.position;
                    animalContentView.transform.rotation = transform.rotation;
                
                    animalContentView.ShowDrop();
                
                    Destroy(gameObject);

                    // Runs after Destroy in the same callback. Destroy takes effect at the end of
                    // the frame, so this removal still runs. If the snake is destroyed before the
                    // timer fires, AddTo disposes the timer and the record stays saved.
                    WorldSaveRepository.GetCurrentWorld().CreatureInWorldHolder.CreaturesInWorld.Remove(CreatureInWorld);
                }).AddTo(this);

                // Sets IsDead. The Snake case in the base switch removes nothing.
                base.Death();
            }
        }

        public override void TakeDamage(int damage, PlayerView player)
        {
            base.TakeDamage(damage, player);

            // A surviving snake flees until the attacker is 20 or more units away.
            if (HP > 0)
            {
                _animalMovementView.SetEnemyTarget(player);
                _animalMovementView.SetBehaviourState(CreatureModel.BehaviourState.Fear);    
            }
           
        }
    }
}
