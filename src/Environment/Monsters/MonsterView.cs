/*
 * Monster body that, on death, stops its movement, lets physics knock it backward, and after 1.5
 * seconds swaps itself for a loot object at the same pose; a hit that leaves it alive turns it
 * aggressive toward the attacker.
 */
namespace Fennolix.Environment.Monsters
{
    using System;
    using Animals;
    using Player;
    using UniRx;
    using UnityEngine;

    public class MonsterView : CreatureView
    {
        [SerializeField] private AnimalMovementView _animalMovementView;

        [SerializeField] private MonsterContentView _monsterContentView;

        private bool _isDead;

        private void Start()
        {
            // Copies this creature's Damage into the movement view once at start.
            this._animalMovementView.Damage = this.Damage;
        }

        /// <summary>
        /// The _isDead flag guards against a double death during the fall.
        /// </summary>
        public override void Death()
        {
            if (!this._isDead)
            {
                this._isDead = true;
                this._animalMovementView.MakeDead();
                this._animalMovementView.enabled = false;

                var body = this.gameObject.GetComponent<Rigidbody>();
                body.useGravity = true;
                body.constraints = RigidbodyConstraints.None;
                // Constraints are lifted and gravity enabled so the backward impulse can topple
                // the body.
                body.AddForce(-this.transform.forward * 10, ForceMode.Impulse);

                Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(l =>
                      {
                          var content = Instantiate(this._monsterContentView);
                          content.transform.parent = this.CurrentWorldHolder;
                          content.transform.position = this.transform.position;
                          content.transform.rotation = this.transform.rotation;
                          content.ShowDrop();
                          Destroy(this.gameObject);
                      }).AddTo(this);

                // base.Death runs right away, while the loot and destruction wait for the timer.
                base.Death();
            }
        }

        public override void TakeDamage(int damage, PlayerView player)
        {
            base.TakeDamage(damage, player);

            // HP is read after base.TakeDamage runs, so only a monster still above zero then
            // targets the player.
            if (this.HP > 0)
            {
                this._animalMovementView.SetEnemyTarget(player);
                this._animalMovementView.SetBehaviourState(CreatureModel.BehaviourState.Aggressive);
            }
        }
    }
}
