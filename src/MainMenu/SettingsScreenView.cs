/*
 * Settings panel that binds graphics sliders and toggles to saved settings. Init hooks the
 * controls so each change applies live to the terrain, camera and QualitySettings, then pushes the
 * saved values onto those objects. Show copies the saved values into the controls before
 * activating the panel. The back button writes the control values into SavingManager's settings,
 * persists them and raises OnBackButtonPressed. Init is meant to run before Show, because Show's
 * slider assignments trigger the listeners Init registers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennolix.SavingSystem;

namespace Fennolix.MainMenu
{
    public class SettingsScreenView : MonoBehaviour
    {
        [SerializeField] private Button _backButton;
        [SerializeField] private Slider _detailDistanceSlider;
        [SerializeField] private Slider _cameraDistanceSlider;
        [SerializeField] private Slider _qualitySlider;
        [SerializeField] private Text _qualityValueText;
        [SerializeField] private Text _cameraDistanceValueText;
        [SerializeField] private Text _detailDistanceValueText;
        [SerializeField] private Toggle _shadowsToggle;
        [SerializeField] private Toggle _soundsToggle;

        [Header("Objects to see changes")]
        [SerializeField] private Terrain _startTerrain;
        [SerializeField] private Camera _camera;
        
        /// <summary>
        /// Raised at the end of Save, only after the settings have been persisted.
        /// </summary>
        public event EventHandler OnBackButtonPressed;

        public void Init()
        {
            _backButton.onClick.AddListener(() => Save());
            _shadowsToggle.onValueChanged.AddListener(isOn => ShadowToggled(isOn));
            _detailDistanceSlider.onValueChanged.AddListener(value =>
            {
                // The cast truncates the slider value, e.g. 120.8 becomes 120 for both the terrain
                // and the label.
                _startTerrain.detailObjectDistance = (int) value;
                _detailDistanceValueText.text = ((int) value).ToString();
            });
            _cameraDistanceSlider.onValueChanged.AddListener(value =>
            {
                _camera.farClipPlane = (int) value;
                _cameraDistanceValueText.text = ((int) value).ToString();
            });
            _qualitySlider.onValueChanged.AddListener(value =>
            {
                // Applied unrounded, while the label shows one decimal, e.g. 2 as "2.0".
                QualitySettings.lodBias = value;
                _qualityValueText.text = value.ToString("0.0");
            });

                // Saved values go straight to the scene objects here; the sliders themselves are
                // only set in Show.
                _startTerrain.detailObjectDistance =
                    SavingManager.Instance.SaveData.Settings.DetailsDistance;
                _camera.farClipPlane = SavingManager.Instance.SaveData.Settings.CameraDistance;
                QualitySettings.lodBias = SavingManager.Instance.SaveData.Settings.LodBias;
            
        }

        private void ShadowToggled(bool value)
        {
            // On gives hard shadows only and off disables them; this choice is not written to the
            // save data.
            QualitySettings.shadows = value ? ShadowQuality.HardOnly : ShadowQuality.Disable;
        }

        private void Save()
        {
            // Truncated to int like the live listeners, so the saved values match what was
            // applied.
            SavingManager.Instance.SaveData.Settings.DetailsDistance = (int)_detailDistanceSlider.value;
            SavingManager.Instance.SaveData.Settings.CameraDistance = (int)_cameraDistanceSlider.value;
            SavingManager.Instance.SaveData.Settings.LodBias = _qualitySlider.value;
            SavingManager.Instance.SaveData.Settings.Sounds = _soundsToggle.isOn;
            SavingManager.Instance.Save();
            OnBackButtonPressed?.Invoke(this, EventArgs.Empty);
        }
        
        public void Show()
        {
            // Assigning a different value fires the slider's listener and reapplies it live; the
            // labels are set explicitly in case the value was unchanged and no listener ran.
            _detailDistanceSlider.value = SavingManager.Instance.SaveData.Settings.DetailsDistance;
            _detailDistanceValueText.text = _detailDistanceSlider.value.ToString();
            _cameraDistanceSlider.value = SavingManager.Instance.SaveData.Settings.CameraDistance;
            _cameraDistanceValueText.text = _cameraDistanceSlider.value.ToString();
            _qualitySlider.value = SavingManager.Instance.SaveData.Settings.LodBias;
            _qualityValueText.text = _qualitySlider.value.ToString("0.0");
            _soundsToggle.isOn = SavingManager.Instance.SaveData.Settings.Sounds;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
