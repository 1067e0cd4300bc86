/*
 * One setup slot with four panels: deactivated, choose human or robot, choose difficulty, and
 * activated. Each panel is shown or hidden with a short fade-and-scale tween. The flow goes from
 * type selection, through difficulty for robots, to activated, and back returns to the panel it
 * came from. ShowActivated and ShowDeactivated set IsActivated and IsInEditMode, update
 * SetupGameView.Instance's activation list and numbering, and raise OnEditModeChanged. The view
 * uses that event to enable or disable Play. Type and difficulty choices restyle their icons with
 * elastic tweens.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Data;
using Assets.Code.Manager;
using Assets.Code.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using I2.Loc;
using TMPro;

namespace Assets.Code.View.SetupGame.UI
{
    public class PlayerSlot : MonoBehaviour
    {
        [Serializable]
        public class UI
        {
            [Header("Deactivated")]
            public CanvasGroup CanvasGroupDeactivated;

            [Header("Select Player Type")]
            public CanvasGroup CanvasGroupSelectPlayerType;
            public TextMeshProUGUI PlayerTypeText;
            public Image SelectPlayerTypeHumanIcon;
            public Image SelectPlayerTypeRobotIcon;

            [Header("Select Difficulty")]
            public CanvasGroup CanvasGroupSelectDifficulty;
            public List<Image> RobotDifficultyIcons;
            public Localize RobotDifficultyLocalize;

            [Header("Activated")]
            public CanvasGroup CanvasGroupActivated;
            public Image PlayerAvatarIcon;
            public TextMeshProUGUI PlayerNameText;
            public TMP_InputField PlayerNameInput;
            public Image PlayerTypeIcon;
            public Image PlayerNameFrame;
            public Image FrontTicket;
            public Image Token;
            public TextMeshProUGUI PlayerIdText;
            public Image Pencil;
        }

        public bool IsBot { get; set; }
        public AIDifficulty AIDifficulty { get; set; }
        public bool IsTutorial { get; set; }
        public bool IsActivated;
        public bool IsInEditMode;
        /// <summary>
        /// Starts at -1 unless set in the inspector; it is the id registered with the view, and
        /// RefreshPlayerOrder uses it minus one as a slot index.
        /// </summary>
        public int AvatarId = -1;
        /// <summary>
        /// Index 0 is the human icon; indexes 1 to 3 are robot icons chosen by AIDifficulty plus
        /// one.
        /// </summary>
        public List<Sprite> PlayerTypeSprites;
        /// <summary>
        /// Localization terms indexed by the AIDifficulty value, so three entries are needed.
        /// </summary>
        public string[] AIDifficultyKeyNames;
        public PlayerSlot.UI ui;


        /// <summary>
        /// Panel tween length in seconds, and the scale panels grow from or shrink to.
        /// </summary>
        private float duration = 0.1f;
        private float scaleHidden = 0.85f;

        /// <summary>
        /// Records whether type selection was opened from the activated panel, so
        /// BackSelectPlayerType returns there.
        /// </summary>
        private bool _fromActivated = false;

        public PlayerSlot()
        {
            // IsTutorial starts true for every slot instance.
            IsTutorial = true;
        }

        public event Action<bool> OnEditModeChanged;

        /// <summary>
        /// Activates the panel at 85% scale and alpha 0, then tweens both to full over 0.1 s.
        /// </summary>
        public void ShowCanvasGroup(CanvasGroup canvasGroup)
        {
            canvasGroup.gameObject.SetActive(true);
            canvasGroup.transform.localScale = Vector3.one * scaleHidden;
            canvasGroup.transform.DOScale(1f, duration);

            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1f, duration);
        }

        /// <summary>
        /// Tweens the panel down to 85% scale and alpha 0; the GameObject is deactivated only on
        /// completion, so the fade stays visible.
        /// </summary>
        public void HideCanvasGroup(CanvasGroup canvasGroup)
        {
            canvasGroup.transform.localScale = Vector3.one;
            canvasGroup.transform.DOScale(scaleHidden, duration);

            canvasGroup.alpha = 1f;
            canvasGroup.DOFade(0f, duration).OnComplete(() =>
            {
                canvasGroup.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Clears the flags before notifying, removes this avatar from the view's list and
        /// renumbers the rest. Relies on SetupGameView.Instance being set.
        /// </summary>
        public void ShowDeactivated()
        {
            IsInEditMode = false;
            IsActivated = false;
            ShowCanvasGroup(ui.CanvasGroupDeactivated);
            SetupGameView.Instance.DeactivatePlayerSlot(AvatarId);
            SetupGameView.Instance.RefreshPlayerOrder();

            if (OnEditModeChanged != null)
            {
                OnEditModeChanged(IsInEditMode);
            }
        }

        public void HideDeactivated()
        {
            HideCanvasGroup(ui.CanvasGroupDeactivated);
        }

        public void ShowSelectPlayerType(bool fromActivated)
        {
            // Entering edit mode disables Play through the view's handler.
            IsInEditMode = true;
            _fromActivated = fromActivated;
            ShowCanvasGroup(ui.CanvasGroupSelectPlayerType);
            RefreshPlayerType();

            if (OnEditModeChanged != null)
            {
                OnEditModeChanged(IsInEditMode);
            }
        }

        public void BackSelectPlayerType()
        {
            HideSelectPlayerType();

            if (_fromActivated)
            {
                ShowActivated();
            }
            else
            {
                ShowDeactivated();
            }
        }

        public void HideSelectPlayerType()
        {
            HideCanvasGroup(ui.CanvasGroupSelectPlayerType);
        }

        public void ChangePlayerType(bool isBotSelected)
        {
            IsBot = isBotSelected;
            RefreshPlayerType(true);
        }

        public void RefreshPlayerType(bool animate = false)
        {
            var disableColor = new Color(1f, 1f, 1f, 0.5f);

            // Zero duration when not animated makes the icons snap to their final look; this local
            // shadows the panel-tween field.
            float duration = animate ? 0.4f : 0f;

            ui.PlayerTypeText.text = IsBot ? ScriptLocalization.Script.PLAYERS_SELECTION_ROBOT : ScriptLocalization.Script.PLAYERS_SELECTION_HUMAN; 

            // The chosen icon grows to full size and white; the other shrinks to 80% and half
            // transparency.
            var activated = IsBot ? ui.SelectPlayerTypeRobotIcon : ui.SelectPlayerTypeHumanIcon;
            var deactivated = IsBot ? ui.SelectPlayerTypeHumanIcon : ui.SelectPlayerTypeRobotIcon;

            activated.transform.DOScale(1f, duration).SetEase(Ease.OutElastic);
            activated.DOColor(Color.white, duration).SetEase(Ease.OutElastic);

            deactivated.transform.DOScale(0.8f, duration).SetEase(Ease.OutElastic);
            deactivated.DOColor(disableColor, duration).SetEase(Ease.OutElastic);
        }

        public void ValidateSelectPlayerType()
        {
            HideSelectPlayerType();

            // Robots go through difficulty selection; humans go straight to the activated panel.
            if (IsBot)
            {
                ShowSelectAIDifficulty();
            }
            else
            {
                ShowActivated();
            }
        }

        public void ShowSelectAIDifficulty()
        {
            ShowCanvasGroup(ui.CanvasGroupSelectDifficulty);
            RefreshAIDifficulty(false);
        }

        public void HideSelectAIDifficulty()
        {
            HideCanvasGroup(ui.CanvasGroupSelectDifficulty);
        }

        public void ChangeAIDifficulty(int index)
        {
            // The UI index is cast directly: 0 Easy, 1 Normal, 2 Expert.
            AIDifficulty = (AIDifficulty)index;
            RefreshAIDifficulty(true);
        }

        public void RefreshAIDifficulty(bool animate)
        {
            var disableColor = new Color(1f, 1f, 1f, 0.5f);

            float duration = animate ? 0.4f : 0f;

            ui.RobotDifficultyLocalize.SetTerm(AIDifficultyKeyNames[(int) AIDifficulty]);

            // Three icons match the three difficulties. For example, Normal keeps icon 1 full size
            // and white and dims icons 0 and 2.
            for (int i = 0; i < 3; i++)
            {
                var icon = ui.RobotDifficultyIcons[i];
                if (i == (int)AIDifficulty)
                {
                    icon.transform.DOScale(1f, duration).SetEase(Ease.OutElastic);
                    icon.DOColor(Color.white, duration).SetEase(Ease.OutElastic);
                    continue;
                }

                icon.transform.DOScale(0.8f, duration).SetEase(Ease.OutElastic);
                icon.DOColor(disableColor, duration).SetEase(Ease.OutElastic);
            }
        }

        public void ValidateSelectAIDifficulty()
        {
            HideSelectAIDifficulty();
            ShowActivated();
        }

        public void ShowActivated(bool hideHuman = false)
        {
            // Sets the flags first, so the view's handler sees this slot as activated and out of
            // edit mode when the event fires last.
            IsActivated = true;
            IsInEditMode = false;
            ShowCanvasGroup(ui.CanvasGroupActivated);
			// Registers with the view only when an Instance exists.
			if (SetupGameView.Instance != null)
			{
			    SetupGameView.Instance.ActivatePlayerSlot(AvatarId);
			    SetupGameView.Instance.RefreshPlayerOrder();
			}
            RefreshActivatedSlot(hideHuman);

            if (OnEditModeChanged != null)
            {
                OnEditModeChanged(IsInEditMode);
            }
        }

        public void HideActivated()
        {
            HideCanvasGroup(ui.CanvasGroupActivated);
            // Renumbers without removing the avatar id from the view's list; removal happens in
            // ShowDeactivated.
            IsActivated = false;
            SetupGameView.Instance.RefreshPlayerOrder();
        }

        public void RefreshActivatedSlot(bool hideHuman = false)
        {
            if (IsBot)
            {
                ui.PlayerTypeIcon.gameObject.SetActive(true);
                // Robot icon index is difficulty plus one; for example, Expert (2) uses sprite 3.
                ui.PlayerTypeIcon.sprite = PlayerTypeSprites[(int) AIDifficulty + 1];
            }
            else
            {
                // hideHuman hides the type icon only for human players.
                ui.PlayerTypeIcon.gameObject.SetActive(!hideHuman);
                ui.PlayerTypeIcon.sprite = PlayerTypeSprites[0];
            }
        }

        public void OnValueChanged(string value)
        {
            // The pencil is hidden while the name is typed and shown again in OnEndEdit.
            ui.Pencil.gameObject.SetActive(false);
        }

        public void OnEndEdit(string value)
        {
            ui.Pencil.gameObject.SetActive(true);
        }
    }
}
