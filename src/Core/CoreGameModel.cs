/*
 * Mutable state shared by the controller's handlers: the survival or game-over phase, the
 * build-mode toggle, and the pickup waiting to complete.
 */
using Fennolix.Environment.Player;
using UnityEngine;

namespace Fennolix.Core
{
    public class CoreGameModel
    {
        public CoreGameState CurrentGameState;
        public bool IsShowingBuildMode;
        public PlayerObjectsInteractor.ObjectInteractItemEventArgs CurrentObjectInteractEventArgs;

        public enum CoreGameState
        {
            Survival,
            GameOver
        }
    }
}
