/*
 * Static accessors over SavingManager's current world: its start point, player point and size.
 * CurrentWorld must be set before any call, and the start point and player point are stored as
 * separate values. Size is whatever was written at creation, World.DefaultSize for worlds made by
 * the worlds screen.
 */
using UnityEngine;

namespace Fennolix.SavingSystem.Repositories
{
    public static class WorldSaveRepository
    {
        public static World GetCurrentWorld()
        {
            return SavingManager.Instance.SaveData.CurrentWorld;
        }

        public static void SetStartPoint(Vector3 startPoint)
        {
            SavingManager.Instance.SaveData.CurrentWorld.StartPoint = startPoint;
        }

        public static Vector3 GetStartPoint()
        {
            return SavingManager.Instance.SaveData.CurrentWorld.StartPoint;
        }

        public static Vector3 GetPlayerPoint()
        {
            return SavingManager.Instance.SaveData.CurrentWorld.PlayerPoint;
        }

        public static void SetPlayerPoint(Vector3 position)
        {
            SavingManager.Instance.SaveData.CurrentWorld.PlayerPoint = position;
        }

        public static int GetSize()
        {
            return SavingManager.Instance.SaveData.CurrentWorld.Size;
        }                        
    }
}
