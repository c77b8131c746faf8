/*
 * Declares a class with no members, so it holds no state or behaviour.
 */
namespace Fennolix.GameOver
{
    public class GameOverPanelController
    {
    }
}
