/*
 * Moves the scene between the main menu and the world. It switches the canvases, cameras, start
 * terrain, world root, player and CoreGameView on or off as opposite sets. The DayNight component
 * is enabled only in the World state.
 */
namespace Fennolix.Core
{
    using MainMenu;
    using UnityEngine;
    using Environment.Common;

    public class GameStateSwitcher : MonoBehaviour
    {
        [SerializeField]
        private DayNight _dayNight;
        [SerializeField]
        private Canvas _mainMenuCanvas;
        [SerializeField]
        private Canvas _worldCanvas;
        [SerializeField]
        private Terrain _startTerrain;
        [SerializeField]
        private GameObject _worldGameObject;
        [SerializeField]
        private GameObject _player;
        [SerializeField]
        private GameObject _mainMenuCamera;
        [SerializeField]
        private MainMenuView _mainMenuView;
        [SerializeField]
        private CoreGameView _coreGameView;

        public enum GameState
        {
            MainMenu,
            World
        }

        /// <summary>
        /// In World, CoreGameView is activated first, so its OnEnable sets the lifecycle to Run and
        /// raises OnViewEnabled while the player and world objects are still inactive. In MainMenu,
        /// the canvases are swapped first and CoreGameView is then disabled, raising
        /// OnViewDisabled.
        /// </summary>
        public void Switch(GameState state)
        {
            switch (state)
            {
                case GameState.World:
                    this._coreGameView.gameObject.SetActive(true);
                    this._mainMenuView.gameObject.SetActive(false);
                    this._player.gameObject.SetActive(true);
                    this._mainMenuCamera.gameObject.SetActive(false);
                    this._startTerrain.gameObject.SetActive(false);
                    this._worldGameObject.SetActive(true);
                    this._dayNight.enabled = true;
                    this._mainMenuCanvas.gameObject.SetActive(false);
                    this._worldCanvas.gameObject.SetActive(true);
                    break;

                case GameState.MainMenu:
                    this._mainMenuCanvas.gameObject.SetActive(true);
                    this._worldCanvas.gameObject.SetActive(false);

                    this._coreGameView.gameObject.SetActive(false);
                    this._mainMenuView.gameObject.SetActive(true);
                    this._player.gameObject.SetActive(false);
                    this._mainMenuCamera.gameObject.SetActive(true);
                    this._startTerrain.gameObject.SetActive(true);
                    this._worldGameObject.SetActive(false);
                    this._dayNight.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Toggles only the world root object, leaving the canvases, cameras, player and day/night
        /// untouched.
        /// </summary>
        public void IsWorldActive(bool isActive)
        {
            this._worldGameObject.gameObject.SetActive(isActive);
        }
    }
}
