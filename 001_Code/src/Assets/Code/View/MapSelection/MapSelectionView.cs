/*
 * Drives the map selection screen, which has two map selectors. On Start it registers itself as
 * the current view and decides which selector is the player's home region and which is the other
 * region. It then turns on the toggle of the saved map, or the home region when no selector
 * matches. When a toggle turns on, MapSelector_OnValueChanged updates the name, preview and decor.
 * For the other region while MapUnlocked is false, it runs a web check that shows the unlock or
 * connect popup, dims the preview and disables the buttons. Play, tutorial and collection each
 * copy the active toggle's name into the persisted Map before loading their scene.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Manager;
using Assets.Code.UI;
using Assets.Code.View.MapSelection.UI;
using RentaBex.CrossPromo.Plugin.Utils;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.View.MapSelection
{
    public class MapSelectionView : MonoBehaviour, IView
    {
        [System.Serializable]
        public class UI
        {
            public List<MapSelector> MapSelectors;
            public ToggleGroup MapsSelectorToggleGroup;

            public TextMeshProUGUI MapNameText;
            public Image MapPreview;
            public Image MapIcon;

            public LocalizationParamsManager LocalizationParams;
            public Popup UnlockMapPopup;
            public Popup ConnectToInternetPopup;
            public Popup PlayTutorialPopup;
            public Button PlayButton;
            public Button PlayTutorialButton;
            public Button CollectionButton;
        }

        public UI ui;

        /// <summary>
        /// Home-region selector, chosen in Start: index 1 when IsEuropean is true, index 0
        /// otherwise.
        /// </summary>
        private MapSelector _playerRegionMapSelector;
        /// <summary>
        /// The other region's selector; it counts as locked while Parameters.MapUnlocked is false.
        /// </summary>
        private MapSelector _playerOtherRegionMapSelector;

        public string ViewName { get { return "4_MapSelection"; } }

        private void Start()
        {
            PersistenceManager.Instance.CurrentView = this;

            // Matches the saved Map against selector GameObject names; gives null when none
            // matches, and then the home region is turned on below.
            var mapSelectorNeedToBeOnToggle = ui.MapSelectors.Find(mp => mp.name == PersistenceManager.Instance.Parameters.Map);

            if (MapRegionManager.Instance.IsEuropean())
            {
                // Assumes at least two selectors in the list.
                _playerRegionMapSelector = ui.MapSelectors[1];
                _playerOtherRegionMapSelector = ui.MapSelectors[0];
            }
            else
            {
                _playerRegionMapSelector = ui.MapSelectors[0];
                _playerOtherRegionMapSelector = ui.MapSelectors[1];
            }

            // Puts the localized name of the other region's map into the LOCKED_MAP_NAME
            // parameter, so localized texts using that parameter show it.
            ui.LocalizationParams.SetParameterValue("LOCKED_MAP_NAME", ScriptLocalization.Get(_playerOtherRegionMapSelector.LocalizeName), true);

            if (mapSelectorNeedToBeOnToggle != null)
            {
                // Setting isOn raises the Toggle's value-changed event instead of calling the
                // handler directly.
                mapSelectorNeedToBeOnToggle.ui.Toggle.isOn = true;
            }
            else
            {
                _playerRegionMapSelector.ui.Toggle.isOn = true;
            }

            // Analytics is optional; screen display is only reported when a manager instance
            // exists.
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.ScreenDisplay(ViewName);
            }
        }

        public void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ShowMainMenu();
            }
        }

        #region EVENTS

        /// <summary>
        /// Returns early when called with false, so the refresh runs for the toggle that turned on,
        /// not the one that turned off.
        /// </summary>
        public void MapSelector_OnValueChanged(bool selected)
        {
            if (!selected)
            {
                return;
            }

            var mapSelected = ui.MapSelectors.Find(mp => mp.ui.Toggle.isOn);
            // With two selectors and one toggle on, this finds the other selector, whose decor is
            // hidden below.
            var mapUnselected = ui.MapSelectors.Find(mp => !mp.ui.Toggle.isOn);

            ui.MapNameText.text = ScriptLocalization.Get(mapSelected.LocalizeName);
            ui.MapPreview.sprite = mapSelected.MapSprite;
            ui.MapIcon.sprite = mapSelected.MapIcon;

            mapSelected.Decors.gameObject.SetActive(true);
            // Decor appears at 80% scale and tweens to full size over 0.2 s with an OutCubic ease.
            mapSelected.Decors.localScale = 0.8f * Vector3.one;
            mapSelected.Decors.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
            mapUnselected.Decors.gameObject.SetActive(false);

            if (mapSelected == _playerOtherRegionMapSelector && !PersistenceManager.Instance.Parameters.MapUnlocked)
            {
                // The first callback shows the unlock popup and the second the connect-to-internet
                // popup; the preview drops to half opacity and the three buttons are disabled so
                // the locked map cannot be started.
                StartCoroutine(WebChecker.WebRequest(() => ui.UnlockMapPopup.Show(), () => ui.ConnectToInternetPopup.Show()));
                ui.MapPreview.DOFade(0.5f, 0.2f);
                ui.PlayButton.interactable = false;
                ui.PlayTutorialButton.interactable = false;
                ui.CollectionButton.interactable = false;
            }
            else
            {
                // Hides the unlock popup if it is Visible, otherwise the connect popup, then
                // restores full preview opacity and the buttons.
                if (ui.UnlockMapPopup.Visibility == Visibility.Visible)
                {
                    ui.UnlockMapPopup.Hide();
                }
                else
                {
                    ui.ConnectToInternetPopup.Hide();
                }

                ui.MapPreview.DOFade(1, 0.2f);
                ui.PlayButton.interactable = true;
                ui.PlayTutorialButton.interactable = true;
                ui.CollectionButton.interactable = true;
            }
        }

        #endregion

        public void ShowMainMenu()
        {
            SceneManager.LoadScene("2_MainMenu");
        }

        /// <summary>
        /// Sets NeedToShowAccountManagement on PersistenceManager before the main menu scene loads.
        /// </summary>
        public void ShowMainMenuAndCreateAccount()
        {
            PersistenceManager.Instance.NeedToShowAccountManagement = true;
            ShowMainMenu();
        }

        /// <summary>
        /// Clears NeedToPlayTutorial, stores the active toggle's name as the map and saves before
        /// loading setup; First() throws if no toggle in the group is on.
        /// </summary>
        public void ShowSetupGame()
        {
            PersistenceManager.Instance.Parameters.NeedToPlayTutorial = false;
            PersistenceManager.Instance.Parameters.Map = ui.MapsSelectorToggleGroup.ActiveToggles().First().name;
            PersistenceManager.Instance.SaveParameters();
            SceneManager.LoadScene("5_SetupGame");
        }

        /// <summary>
        /// Marks the start as Tutorial and stores the map in memory only (no SaveParameters call),
        /// then loads the loading scene alone.
        /// </summary>
        public void PlayTutorial()
        {
            PersistenceManager.Instance.InitGameState = InitGameState.Tutorial;
            PersistenceManager.Instance.Parameters.Map = ui.MapsSelectorToggleGroup.ActiveToggles().First().name;
            SceneManager.LoadScene("9_Loading", LoadSceneMode.Single);
        }

        /// <summary>
        /// Stores the selected map in memory only, without saving, before opening the collection
        /// scene.
        /// </summary>
        public void ShowCollection()
        {
            PersistenceManager.Instance.Parameters.Map = ui.MapsSelectorToggleGroup.ActiveToggles().First().name;
            SceneManager.LoadScene("10_Collection");
        }
    }
}
