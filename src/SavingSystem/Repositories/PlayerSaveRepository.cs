/*
 * Static accessors for the current character's hunger points, health, oxygen and gold in
 * SavingManager's save data; CurrentCharacter must be set before any call. Subtractions clamp at 0
 * and the hunger and health additions clamp at the PlayerModel maximums, while the setters store
 * values unchecked. Only health reaching 0 raises an event.
 */
using UnityEngine;
using Fennolix.Environment.Player;

namespace Fennolix.SavingSystem.Repositories
{
    public static class PlayerSaveRepository
    {
        /// <summary>
        /// Raised by SubstractHealthPoints whenever health ends at 0, including repeat calls while
        /// already at 0.
        /// </summary>
        public static event System.Action OnHealthEmpty;

        public static void SetHungryPoints(int value)
        {
            SavingManager.Instance.SaveData.CurrentCharacter.HnP = value;
        }

        public static int GetHungryPoints()
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.HnP;
        }

        public static void SubstractHungryPoints(int value)
        {
            // Clamps at 0: hunger points 3 minus 5 store 0.
            SavingManager.Instance.SaveData.CurrentCharacter.HnP = SavingManager.Instance.SaveData.CurrentCharacter.HnP - value > 0 ? SavingManager.Instance.SaveData.CurrentCharacter.HnP - value : 0;
        }

        public static void AddHungryPoints(int value)
        {
            // Caps at PlayerModel.MaxHungryPoints: if that were 100, 90 plus 20 would store 100.
            SavingManager.Instance.SaveData.CurrentCharacter.HnP = SavingManager.Instance.SaveData.CurrentCharacter.HnP + value < PlayerModel.MaxHungryPoints ? SavingManager.Instance.SaveData.CurrentCharacter.HnP + value : PlayerModel.MaxHungryPoints;
        }

        public static void SetHealthPoints(int value)
        {
            SavingManager.Instance.SaveData.CurrentCharacter.Hp = value;
        }

        public static int GetHealthPoints()
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Hp;
        }

        public static void AddHealthPoints(int value)
        {
            // Same cap as AddHungryPoints, using PlayerModel.MaxHealthPoints instead.
            SavingManager.Instance.SaveData.CurrentCharacter.Hp = SavingManager.Instance.SaveData.CurrentCharacter.Hp + value < PlayerModel.MaxHealthPoints ? SavingManager.Instance.SaveData.CurrentCharacter.Hp + value : PlayerModel.MaxHealthPoints;
        }

        public static void SubstractHealthPoints(int value)
        {
            // Clamps at 0 before the check below, so any damage at or above the current health
            // triggers OnHealthEmpty.
            SavingManager.Instance.SaveData.CurrentCharacter.Hp = SavingManager.Instance.SaveData.CurrentCharacter.Hp - value > 0 ? SavingManager.Instance.SaveData.CurrentCharacter.Hp - value : 0;

            if (SavingManager.Instance.SaveData.CurrentCharacter.Hp == 0)
            {
                OnHealthEmpty?.Invoke();
            }
        }

        public static void SetOxygen(int value)
        {
            SavingManager.Instance.SaveData.CurrentCharacter.Oxygen = value;
        }

        public static int GetOxygen()
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Oxygen;
        }

        public static void SubstractOxygen(int value)
        {
            // Clamps at 0 like health but raises no event.
            SavingManager.Instance.SaveData.CurrentCharacter.Oxygen = SavingManager.Instance.SaveData.CurrentCharacter.Oxygen - value > 0 ? SavingManager.Instance.SaveData.CurrentCharacter.Oxygen - value : 0;
        }

        public static void SetGold(int value)
        {
            SavingManager.Instance.SaveData.CurrentCharacter.Gold = value;
        }

        public static int GetGold()
        {
            return SavingManager.Instance.SaveData.CurrentCharacter.Gold;
        }

        public static void AddGold(int value)
        {
            // Adds without an upper cap, unlike the health and hunger additions.
            SavingManager.Instance.SaveData.CurrentCharacter.Gold += value;
        }

        public static void SubstractGold(int value)
        {
            // Clamps at 0, so spending more than the balance leaves 0 rather than a negative
            // amount.
            SavingManager.Instance.SaveData.CurrentCharacter.Gold = SavingManager.Instance.SaveData.CurrentCharacter.Gold - value > 0 ? SavingManager.Instance.SaveData.CurrentCharacter.Gold - value : 0;
        }
    }
}
