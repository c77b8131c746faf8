/*
 * Animates a localised loading label by appending one to three dots, advancing every two frames
 * and restarting after three dots.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.Components
{
    public class LoadingComponent : MonoBehaviour
    {
        [SerializeField] private Text _loadingText;

        private int _counter;

        /// <summary>
        /// Enabling shows the bare text, but the counter keeps its value across disables, so the
        /// cycle resumes where it stopped.
        /// </summary>
        private void OnEnable()
        {
            _loadingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("#LOADING");
        }

        private void Update()
        {
            _counter++;
            Debug.Log("COUNTER: " + _counter);
            // Counts frames, not time: at 60 frames per second a full six-frame cycle lasts a
            // tenth of a second.
            if (_counter == 2)
            {
               _loadingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("#LOADING") + "."; 
            } else if (_counter == 4)
            {
                _loadingText.text =  SmartLocalization.LanguageManager.Instance.GetTextValue("#LOADING") + "..";
            } else if (_counter == 6)
            {
                _loadingText.text =  SmartLocalization.LanguageManager.Instance.GetTextValue("#LOADING") + "...";
                // Reset after three dots; they stay until frame two sets one dot again.
                _counter = 0;
            }
        }
    }
}
