/*
 * Builds the end-of-game screen from the players in PersistenceManager. It fades in the panel and
 * score track, shows the winner portraits and each player's name, and places one token per player
 * on a score track according to completed objective cards. When a popup was unlocked, it also
 * offers a gift reveal. Init runs once from Start and schedules every tween with staggered delays,
 * so tokens appear one after another and the bar grows after the last token or after the gift
 * opens. The three navigation methods clear UnlockedPopup before leaving.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Manager;
using Assets.Code.Model;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.View
{
    public class GameOverView : MonoBehaviour, IView
    {
        [Serializable]
        public class UI
        {
            /// <summary>
            /// One layout per number of winners; the index is the winner count minus one.
            /// </summary>
            public List<WinnersUI>            WinnersUI;
            /// <summary>
            /// Indexed by tie size: the offsets of the tokens that share one score anchor.
            /// </summary>
            public List<TemplateTokenAlignment> TemplateTokenAlignments;
            public List<TokenName>            TokenNames;
            public List<Transform>            ScoreAnchors;
            public List<Transform>            ScoreToken;
            public ParticleSystem             ParticleSystem;
            public CanvasGroup              ScoreTrack;
            public Image                    IconPopup;
            public CanvasGroup              WinnersContainer;
            public CanvasGroup              GoldenTicketContainer;
            public Image                    GoldenTicket;
            public RectTransform            GiftContainer;
            public CanvasGroup              PropsContainer;
            public Image                    Gift;
            public Transform                PropsPosition;
            public TextMeshProUGUI          GiftText;
            public Image                    Bar;
            public CanvasGroup              Panel;
            public Image                    Background;
            public Image                    Finger;
        }

        [Serializable]
        public class WinnersUI
        {
            public Transform ParentNode;
            public List<Image> PlayerAvatar;
        }

        [Serializable]
        public class TemplateTokenAlignment
        {
            public List<Transform> Anchors;
        }

        [Serializable]
        public class TokenName
        {
            public Image Parent;
            public TextMeshProUGUI Name;
        }

        public UI ui;

        /// <summary>
        /// LoadingView uses this scene name to unload the screen while it is the CurrentView.
        /// </summary>
        public string ViewName => "7_GameOver";

        private void Start()
        {
            // Registering as CurrentView lets LoadingView unload this scene after StartNewGame
            // loads the loading scene on top.
            PersistenceManager.Instance.CurrentView = this;
            Init();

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

        private void Init()
        {
            ui.Background.color = new Color(0, 0, 0, 0);
            ui.Background.DOFade(0.75f, 1.0f);

            float delay = 0.5f;

            ui.ParticleSystem.gameObject.SetActive(false);
            ui.Panel.alpha = 0;
            ui.Panel.DOFade(1, 0.5F).SetDelay(delay);
            // From() tweens from local X -400 back to the current position, so the panel slides in
            // from the left while the score track slides in from the right.
            ui.Panel.transform.DOLocalMoveX(-400, 0.5f).From().SetEase(Ease.OutBack).SetDelay(delay);
            ui.ScoreTrack.alpha = 0;
            ui.ScoreTrack.DOFade(1, 0.5F).SetDelay(delay).OnComplete(() => ui.ParticleSystem.gameObject.SetActive(true));
            ui.ScoreTrack.transform.DOLocalMoveX(400, 0.5f).From().SetEase(Ease.OutBack).SetDelay(delay);
            ui.Bar.transform.localScale = new Vector3(0, 1, 1);

            var winners = PersistenceManager.Instance.Players.FindAll(p => p.Winner);

            ui.WinnersUI.ForEach(w => w.ParentNode.gameObject.SetActive(false));
            ui.TokenNames.ForEach(tn => tn.Parent.gameObject.SetActive(false));
            ui.ScoreToken.ForEach(st => st.gameObject.SetActive(false));

            // Two winners use WinnersUI[1]. Each avatar reads winners[e], so the layout's
            // PlayerAvatar count must not exceed the winner count.
            var winnersUI = ui.WinnersUI[winners.Count - 1];
            winnersUI.ParentNode.gameObject.SetActive(true);

            for (int e = 0; e < winnersUI.PlayerAvatar.Count; e++)
            {
                winnersUI.PlayerAvatar[e].sprite = winners[e].DataPlayer.Portrait;
            }

            // Groups players by their number of completed objective cards; the groups are visited
            // in ascending order of that count.
            var scores = new SortedDictionary<int, List<Player>>();

            for (var i = 0; i < PersistenceManager.Instance.Players.Count; i++)
            {
                var player = PersistenceManager.Instance.Players[i];

                // Names follow player order, while score tokens are indexed by AvatarId.
                ui.TokenNames[i].Parent.gameObject.SetActive(true);
                ui.TokenNames[i].Parent.color = player.DataPlayer.Color;
                ui.TokenNames[i].Name.SetText(player.Name.Trim());

                if (!scores.ContainsKey(player.DataObjectivesCardsCompleted.Count))
                {
                    scores.Add(player.DataObjectivesCardsCompleted.Count, new List<Player>());
                }

                scores[player.DataObjectivesCardsCompleted.Count].Add(player);
            }

            int incr = 0;
            foreach (var key in scores.Keys)
            {
                for (int i = 0; i < scores[key].Count; i++)
                {
                    Player player = scores[key][i];
                    Transform token = ui.ScoreToken[player.DataPlayer.AvatarId];
                    token.gameObject.SetActive(true);
                    incr++;

                    token.localScale = Vector3.zero;
                    // incr counts tokens across all groups, lowest scores first. With delay 0.5
                    // the first token pops at 1.2 s and the fourth at 1.8 s.
                    token.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(incr * 0.2f + delay + 0.5f);

                    // Players with no completed cards keep their token where the scene places it.
                    if (key > 0)
                    {
                        int alignmentIndex = scores[key].Count - 1;

                        // The template is chosen by how many players share this score. The anchor
                        // offset is shrunk to a fifth and rotated a quarter turn, so (x, y)
                        // becomes (-y, x).
                        Vector3 delta = ui.TemplateTokenAlignments[alignmentIndex].Anchors[i].localPosition / 5f;

                        // Score 1 uses anchor 0 and score 3 uses anchor 2; every score of 6 or
                        // more shares anchor 5.
                        int anchorIndex = Math.Min(5, key - 1);
                        token.position = ui.ScoreAnchors[anchorIndex].position + new Vector3(-delta.y, delta.x, 0);
                    }
                }
            }

            // With a popup unlocked, the gift stays shown and the bar waits for Gift_PointerUp.
            // Otherwise the gift and finger are hidden and the ticket and winners move to the
            // props position.
            if (PersistenceManager.Instance.UnlockedPopup != null)
            {
                ui.IconPopup.sprite = PersistenceManager.Instance.UnlockedPopup.Icon;
            }
            else
            {
                ui.GiftContainer.gameObject.SetActive(false);
                ui.GoldenTicketContainer.transform.position = ui.PropsPosition.position;
                ui.WinnersContainer.transform.position = ui.PropsPosition.position;
                ui.Finger.transform.parent.gameObject.SetActive(false);
                // The bar starts just after the last token finishes. With 4 players the last token
                // scales from 1.8 s to 2.0 s, and the bar starts at 2.05 s.
                ui.Bar.transform.DOScaleX(1, 0.5f).SetEase(Ease.OutBack).SetDelay(PersistenceManager.Instance.Players.Count * 0.2f + delay + 0.75f);
            }
        }

        public void StartNewGame()
        {
            PersistenceManager.Instance.UnlockedPopup = null;
            PersistenceManager.Instance.InitGameState = InitGameState.NewGame;
            // The additive load keeps this scene loaded; LoadingView later unloads it through
            // CurrentView.
            SceneManager.LoadScene("9_Loading", LoadSceneMode.Additive);
        }

        public void ShowMainMenu()
        {
            PersistenceManager.Instance.UnlockedPopup = null;
            SceneManager.LoadScene("2_MainMenu");
        }

        public void ShowCollection()
        {
            PersistenceManager.Instance.UnlockedPopup = null;
            
            SceneManager.LoadScene("10_Collection");
        }

        public void Gift_PointerDown(BaseEventData eventData)
        {
            ui.Gift.transform.DOScale(0.8f, 0.1f);
            ui.Gift.DOColor(new Color(0.8f, 0.8f, 0.8f), 0.1f);
        }

        public void Gift_PointerUp(BaseEventData eventData)
        {
            ui.Gift.transform.DOScale(2f, 0.3f);
            // Once the gift has grown and faded (0.3 s), the golden ticket container returns at
            // the props position with its ticket image hidden. The unlocked text and props then
            // pop in, and the bar grows after 0.8 s.
            ui.Gift.DOFade(0, 0.3f).OnComplete(() =>
            {
                ui.Gift.gameObject.SetActive(false);
                ui.GoldenTicketContainer.transform.position = ui.PropsPosition.position;
                ui.GoldenTicket.gameObject.SetActive(false);
                ui.GoldenTicketContainer.transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);
                ui.GoldenTicketContainer.DOFade(1, 0.8f);
                ui.GiftText.text = ScriptLocalization.Script.GAME_OVER_POPUP_UNLOCKED;

                ui.PropsContainer.gameObject.SetActive(true);
                ui.PropsContainer.transform.DOScale(0, 1f).From().SetEase(Ease.OutElastic);
                ui.PropsContainer.DOFade(0, 0.8f).From();

                ui.Bar.transform.DOScaleX(1, 0.5f).SetEase(Ease.OutBack).SetDelay(0.8f);
            });

            // These 0.2 s fades run alongside the gift tween and finish before its completion
            // callback.
            ui.GoldenTicketContainer.transform.DOScale(0, 0.2f);
            ui.GoldenTicketContainer.DOFade(0, 0.2f);

            ui.WinnersContainer.transform.DOScale(0, 0.2f);
            ui.WinnersContainer.DOFade(0, 0.2f);
            ui.Finger.DOFade(0, 0.2f);
        }
    }
}
