/*
 * Sets the localization language from the system language, mapping Russian and Spanish and using
 * English for any other language. It then loads the main menu scene asynchronously. Awake runs
 * before Start, so the language is set before loading begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using SmartLocalization;
namespace Fennolix.LoadingScreen {
    public class LoadingScreenView : MonoBehaviour {
        private void Awake() {
            switch (Application.systemLanguage) {
                case SystemLanguage.Russian:
                    LanguageManager.Instance.ChangeLanguage("ru");
                    break;
                case SystemLanguage.Spanish:
                    LanguageManager.Instance.ChangeLanguage("es");
                    break;
                default:
                    LanguageManager.Instance.ChangeLanguage("en");
                    break;
            }
        }

        private void Start() {
            StartCoroutine(LoadMainMenuAsyncScene());
        }

        private IEnumerator LoadMainMenuAsyncScene() {
            var asyncLoad = SceneManager.LoadSceneAsync("FennolixMenuScene");

            // Waits frame by frame until loading finishes; a single-mode load then replaces this
            // scene.
            while (!asyncLoad.isDone) {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
