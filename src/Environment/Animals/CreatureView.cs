/*
 * Base view for creatures that can be hit: it tracks HP, flashes the mesh red on each hit and, on
 * death, removes the creature's saved record from its forest or camp list. Subclasses override
 * Death and TakeDamage and call these base versions, so the record removal and the flash still
 * run.
 */
using System;
using UnityEngine;
using Fennolix.Environment.CampData;
using Fennolix.Environment.Common;
using Fennolix.Environment.ForestData;
using Fennolix.Environment.Player;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.Environment.Animals
{
    public class CreatureView : MonoBehaviour
    {
        public const string Tag = "Creature";

        public int HP = 100;
        public int Damage = 20;
        public CreatureModel.BehaviourState CurrentState;
        public CreatureModel.CreatureType CreatureType;

        [SerializeField]
        private SkinnedMeshRenderer _meshRenderer;
        
        public bool IsDead { get; set; } = false;

        public CreatureInWorld CreatureInWorld;
        public Forest Forest;
        public Camp Camp;

        public Transform CurrentWorldHolder;

        private Color _originalColor;

        /// <summary>
        /// Fish and Snake remove nothing here. Pig and Duck need Forest set, and Zombie and
        /// Skeleton need Camp set, because the record is removed from that owner's list. Remove
        /// matches the exact CreatureInWorld instance the loader assigned, since that class does
        /// not override equality.
        /// </summary>
        public virtual void Death()
        {
            IsDead = true;

            switch (CreatureType)
            {
                case CreatureModel.CreatureType.Fish:
                    break;
                case CreatureModel.CreatureType.Pig:
                    Forest.Animals.Remove(CreatureInWorld);
                    break;
                case CreatureModel.CreatureType.Duck:
                    Forest.Animals.Remove(CreatureInWorld);
                    break;
                case CreatureModel.CreatureType.Zombie:
                    Camp.Creatures.Remove(CreatureInWorld);
                    break;
                case CreatureModel.CreatureType.Skeleton:
                    Camp.Creatures.Remove(CreatureInWorld);
                    break;
            }
        }
        
        public virtual void TakeDamage(int damage, PlayerView player)
        {
            // HP is clamped at 0: with HP 15 and damage 20 it becomes 0 rather than -5, and Death
            // runs. Later hits call Death again, so the overrides guard against repeats.
            HP = HP - damage > 0 ? HP - damage : 0;

            if (HP <= 0)
            {
                Death();
            }

            // The flash also runs on the killing hit. The material colour is set back to white
            // after 0.1 seconds.
            _meshRenderer.material.color = Color.red;
            LeanTween.delayedCall(0.1f, () =>
            {
                _meshRenderer.material.color = Color.white;
            });
        }
    }
}
