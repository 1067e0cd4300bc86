using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.UI;
using System.IO;
using System.Collections.Generic;
using BestHTTP.JSON;
using System.Linq;
using RentaBex.CrossPromo.Plugin.View;
using RentaBex.CrossPromo.Plugin.Utils;

namespace Assets.Code.View
{
  public class MainMenuView : MonoBehaviour, IView
  {
    private const string SAVE_FILENAME = "ttr1jsavefile.json";

    public static MainMenuView Instance;

    [Serializable]
    public class UI
    {
      [Header ("Popups")]
      public Popup SavedGamePopup;
      public Popup QuitPopup;
      public Popup TutorialPopup;
      public Popup MessagePopup;
      public Popup OptionsPopup;
      [Header ("Misc")]
      public Transform PlayButton;
      public Transform RulesButton;
      public Transform ShopButton;
      public Transform QuitButton;
      public Image MapIconPopupSavedGame;
      public Transform PromoTTR;
      public Animator Animator;
      [Header ("Account Management")]
      public Transform AccountManagementButton;
      public Image ConnectImage;
      public Image ConnectedImage;
      public Image ConnectedImageContainer;
    }

    public UI ui;
    public Sprite IconUSA;
    public Sprite IconEurope;
    [Header ("TTR for Parents urls")]
    public string TTR_AndroidURL;
    public string TTR_iOSURL;
    public string TTR_SteamURL;
    public string TTR_DefaultURL;
    [Header ("Social networks urls")]
    public string FacebookURL;
    public string TwitterURL;
    public string InstagramURL;
    public string YoutubeURL;
    [Header ("UI Animations")]
    public Vector3 TranslationPromoTTR;
    public float DelayButtonAnimation = 6f;
    public float DelaySoundLocoBraking = 4f;
    public float DelaySoundLocoHorn = 4f;

    public string ViewName { get { return "2_MainMenu"; } }
    private void OnEnable()
    {
      Instance = this;
    }

    private void Start()
    {
      PersistenceManager.Instance.CurrentView = this;
      PersistenceManager.Instance.Init();
      AnalyticsManager.Instance.AppBoot(false);
      CheckLanguage();
      SoundManager.Instance.PlayMenuMusic();

      bool firstLoad = Time.time < 5f;

      StartCoroutine(AnimateButton(ui.PlayButton, firstLoad ? DelayButtonAnimation : 0f));
      StartCoroutine(AnimateButton(ui.RulesButton, 0.2f + (firstLoad ? DelayButtonAnimation : 0f)));
      StartCoroutine(AnimateButton(ui.ShopButton, 0.4f + (firstLoad ? DelayButtonAnimation : 0f)));
      StartCoroutine(AnimateButton(ui.QuitButton, 0.6f + (firstLoad ? DelayButtonAnimation : 0f)));
      StartCoroutine(AnimateButton(ui.AccountManagementButton, 0.6f + (firstLoad ? DelayButtonAnimation : 0f)));
      StartCoroutine(ShowPromoTTR(0.6f + (firstLoad ? DelayButtonAnimation : 0f)));
      if (firstLoad)
      {
        StartCoroutine(Invoke(SoundManager.Instance.PlayTrainBraking, DelaySoundLocoBraking));
        StartCoroutine(Invoke(SoundManager.Instance.PlayTrainHorn, DelaySoundLocoHorn));
      }
      ui.Animator.SetTrigger(firstLoad ? "ShowMainMenu" : "ShowMainMenuIdle");

      if (AnalyticsManager.Instance != null)
        AnalyticsManager.Instance.ScreenDisplay(ViewName);
    }

    public void Update()
    {
      if (Input.GetKeyUp(KeyCode.Escape)
          && PopupManager.Instance.CurrentPopup == null
          && CrossPromoView.Instance.IsVisible == false) {
        ShowQuitPopup();
      }
    }

    private void CheckLanguage()
    {
      if (string.IsNullOrEmpty(PersistenceManager.Instance.Parameters.Language))
      {
        PersistenceManager.Instance.Parameters.Language = I2.Loc.LocalizationManager.CurrentLanguage;
        I2.Loc.LocalizationManager.CurrentLanguage = PersistenceManager.Instance.Parameters.Language;
      }
    }

    private IEnumerator AnimateButton(Transform menuButton, float delay)
    {
      menuButton.localScale = Vector3.zero;
      yield return new WaitForSeconds(delay);
      Sequence seq = DOTween.Sequence();
      seq.Append(menuButton.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutCubic));
      seq.Append(menuButton.DOShakeScale(0.5f, 0.5f, 10, 90, true));
      seq.Play();
      SoundManager.Instance.PlaySwish();
    }

    private IEnumerator ShowPromoTTR(float delay)
    {
      ui.PromoTTR.localPosition = TranslationPromoTTR;
      yield return new WaitForSeconds(delay);
      Sequence seq = DOTween.Sequence();
      seq.Append(ui.PromoTTR.DOLocalMove(new Vector3(0f, 50f, 0f), 0.3f).SetEase(Ease.OutCubic));
      seq.Append(ui.PromoTTR.DOShakeScale(0.5f, 0.3f, 10, 90, true));
      seq.Play();
    }

    public void ShowSetupGameView()
    {
      GameSession lastGameSession = LoadPreviousGameSession();
      if (PersistenceManager.Instance.Parameters.NeedToPlayTutorial)
      {
        ui.TutorialPopup.Show();
      }
      else if (lastGameSession != null)
      {
        ui.MapIconPopupSavedGame.sprite = PersistenceManager.Instance.Parameters.Map == "USA" ? IconUSA : IconEurope;
        ui.SavedGamePopup.Show();
      }
      else
      {
        StartNewGame();
      }
    }

    public void LoadSavedGame()
    {
      PersistenceManager.Instance.InitGameState = InitGameState.Load;
      SceneManager.LoadScene("9_Loading", LoadSceneMode.Additive);
    }

    public void StartNewGame()
    {
      var lastGameSession = LoadPreviousGameSession();
      if (lastGameSession != null)
      {
        AnalyticsManager.Instance.MatchStop(lastGameSession != null ? lastGameSession.GameId : "empty_id", PersistenceManager.Instance.Parameters.Map,
                                      lastGameSession != null ? lastGameSession.Players.FindAll(p => p.IsBot == false).Count : 1,
                                      lastGameSession != null ? lastGameSession.ActiveTime : 0, lastGameSession != null ? lastGameSession.Turn : 0,
                                      AnalyticsManager.GameOverReason.DoesNotResume);
      }
      PersistenceManager.Instance.InitGameState = InitGameState.NewGame;
      SceneManager.LoadScene("4_MapSelection");
    }

    public void StartTutorial()
    {
      PersistenceManager.Instance.InitGameState = InitGameState.Tutorial;
      PersistenceManager.Instance.Parameters.Map = MapRegionManager.Instance.GetDefaultMapRegionName();
      SceneManager.LoadScene("9_Loading", LoadSceneMode.Additive);
    }

    private GameSession LoadPreviousGameSession()
    {
      var path = Path.Combine(Application.persistentDataPath, Path.GetFileName(SAVE_FILENAME));
      if (File.Exists(path))
      {
        string json = File.ReadAllText(path);
        return JsonUtility.FromJson<GameSession>(json);
      }
      return null;
    }

    public void ShowQuitPopup()
    {
      ui.QuitPopup.Show();
    }

    public void QuitGame()
    {
      Application.Quit();
    }

    public void ShowCrossPromo()
    {
      StartCoroutine(WebChecker.WebRequest(() => { CrossPromoView.Instance.ShowMoreGamesPopup(); }, () =>
      {
        ui.MessagePopup.Show(string.Empty, I2.Loc.ScriptLocalization.Script.ACCOUNT_NO_NETWORK, delegate { }, false, false); return;
      }));
    }

    public void LoadPromoTTR()
    {
      OneSignalManager.Instance.SendTag("TOUCH_PROMO_TTR", true);
#if UNITY_ANDROID
      string targetUrl = TTR_AndroidURL;
#elif UNITY_IPHONE
      string targetUrl = TTR_iOSURL;
#elif UNITY_STANDALONE_WIN
        string targetUrl = TTR_SteamURL;
#else
      string targetUrl = TTR_DefaultURL;
#endif
      Application.OpenURL(targetUrl);
    }

    public void LoadFacebook()
    {
      Application.OpenURL(FacebookURL);
    }

    public void LoadTwitter()
    {
      Application.OpenURL(TwitterURL);
    }

    public void LoadInstagram()
    {
      Application.OpenURL(InstagramURL);
    }

    public void LoadYoutube()
    {
      Application.OpenURL(YoutubeURL);
    }

    private IEnumerator Invoke(Action action, float time)
    {
      yield return new WaitForSeconds(time);
      action();
    }
  }
}
