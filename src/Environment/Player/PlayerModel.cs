/*
 * Constants and nested types shared by the player code: stat limits and rates, the alive or dead
 * state, and the payload of a damage event.
 */
namespace Fennolix.Environment.Player
{
    using System;

    public class PlayerModel
    {
        public const int MaxHungryPoints = 100;

        public const int MaxHealthPoints = 100;

        public const int MaxOxygen = 30;

        public const int OxygenDecreaseInterval = 1;

        public const int OxygenDecreaseValue = 1;

        /// <summary>
        /// PlayerView.Update treats this as seconds between OnHungry events.
        /// </summary>
        public const int StarvationInterval = 6;

        public const int StarvationValue = 1;

        public const int StarvationFullnessValue = 4;

        public const int StarvationNormalValue = 50;

        public enum PlayerState
        {
            Alive,
            Dead,
        }

        public class TakeDamageEventArgs : EventArgs
        {
            public int Damage;
        }
    }
}
