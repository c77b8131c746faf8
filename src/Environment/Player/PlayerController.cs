/*
 * Stores the PlayerView passed to its constructor and does nothing else.
 */
namespace Fennolix.Environment.Player
{
    public class PlayerController
    {
        private PlayerView _view;

        public PlayerController(PlayerView view)
        {
            this._view = view;
        }
    }
}
