/*
 * Runs a scripted tutorial game: it prepares a fixed two-player session, then shows a sequence of
 * steps, each a localized popup with arrows, a finger and highlight masks placed over UI targets.
 * InitTutorial must run first: it merges the serialized Steps with matching steps from
 * MapTutorialManager, seeds the random generator, builds the card pile and sets up a human player
 * and an easy bot with preset cards and objectives. Each advance increments CurrentStep, lays out
 * the step in a coroutine and stores a per-step callback in _action, which EvalAction runs on
 * request. EndTutorial reports to analytics, clears the tutorial flag and loads the map-selection
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Model;
using Assets.Code.UI;
using Assets.Code.View;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.Manager
{
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Overlay widgets for the tutorial. Arrows and Masks are pools addressed by index,
        /// matching the position of each entry in a step's arrow and mask arrays.
        /// </summary>
        [Serializable]
        public class UI
        {
            public Popup TutorialPopup;
            public Image BlockingBackground;
            public Image TransparentBackground;
            public Localize TextLocalize;
            public Button NextStepButton;
            public Button StartGameButton;
            public List<Image> Arrows;
            public List<RectTransform> Masks;
            public LocalizationParamsManager LocalizationParams;
            public LayoutElement TextLayoutElement;
            public RectTransform Finger;
            public Button SkipTutorialButton;
        }

        [Serializable]
        public class TutorialStep
        {
            [Serializable]
            public class TutorialArrow
            {
                /// <summary>
                /// With a Target set, Position is an offset from the target's pivot in world space;
                /// without one it becomes the arrow's local position. Position_Wide replaces it on
                /// wide screens unless it is zero.
                /// </summary>
                public Vector3 Position;
                public Vector3 Position_Wide;
                public float Rotation;
                public RectTransform Target;
                /// <summary>
                /// When true, the single shared Finger is placed instead of the arrow at this
                /// index, and Color is not applied.
                /// </summary>
                public bool ShowHand;
                public Color Color = Color.white;
            }

            [Serializable]
            public class TutorialMask
            {
                /// <summary>
                /// With a Target, Position is a world offset from the target and the target's
                /// rotation is used. Without a Target, Position is the world position and Rotation
                /// applies.
                /// </summary>
                public Vector3 Position;
                public Vector3 Position_Wide;
                public Vector2 Size;
                public Vector2 Size_Wide;
                public float Rotation;
                public bool IsValidator;
                public RectTransform Target;
            }

            /// <summary>
            /// Used both as the localization term and as the key that SpecificActionOnStep and
            /// CanNextPlayerTurn match on. An empty key hides the popup for that step.
            /// </summary>
            public string Message_KEY;
            /// <summary>
            /// Seconds to keep the popup hidden before this step appears. An extra 0.33 s is added,
            /// so a Delay of 1 gives 1.33 s; 0 skips the wait.
            /// </summary>
            public float Delay;
            public GameObject Validator;
            /// <summary>
            /// Enables the next-step button and raycasts on the transparent background. If the step
            /// sets no specific action, advancing becomes its action.
            /// </summary>
            public bool NextStepOnValidator;
            public Vector2 PopupPosition;
            /// <summary>
            /// Values of 0 or less fall back to DefaultPopupWidth.
            /// </summary>
            public float PopupWidth;

            public TutorialArrow[] Arrows;
            public TutorialMask[] Masks;
        }


        public float DefaultPopupWidth = 430;

        public UI ui;

        public TutorialStep[] Steps;

        /// <summary>
        /// Index in Steps of the step on screen. InitTutorial sets it to -1, so the first advance
        /// shows step 0.
        /// </summary>
        public int CurrentStep = 0;
        public static TutorialManager Instance;
        /// <summary>
        /// Callback that EvalAction runs for the current step; SpecificActionOnStep clears it on
        /// each new step before setting its own.
        /// </summary>
        private System.Action _action;
        /// <summary>
        /// Blocks overlapping step coroutines. It is true from the start of a step until 0.5 s
        /// after the step is laid out.
        /// </summary>
        private bool _tutorialStepIsPlaying = false;

        private void OnEnable()
        {
            Instance = this;
        }

        /// <summary>
        /// City parameters get localized names through ScriptLocalization, while sprite parameters
        /// get the asset names of the objective and city icon sprites.
        /// </summary>
        private void LoadLocalizationParameters(MapTutorialManager mapTuto)
        {
            ui.LocalizationParams.SetParameterValue("BLUE_CITY_A_NAME", ScriptLocalization.Get(mapTuto.BlueObjective.City1.LocalizationKey), true);
            ui.LocalizationParams.SetParameterValue("BLUE_CITY_B_NAME", ScriptLocalization.Get(mapTuto.BlueObjective.City2.LocalizationKey), true);
            ui.LocalizationParams.SetParameterValue("GREEN_CITY_A_NAME", ScriptLocalization.Get(mapTuto.GreenObjective.City1.LocalizationKey), true);
            ui.LocalizationParams.SetParameterValue("GREEN_CITY_B_NAME", ScriptLocalization.Get(mapTuto.GreenObjective.City2.LocalizationKey), true);

            ui.LocalizationParams.SetParameterValue("PATH_CITY_1_NAME", ScriptLocalization.Get(mapTuto.CityA.LocalizationKey), true);
            ui.LocalizationParams.SetParameterValue("PATH_CITY_2_NAME", ScriptLocalization.Get(mapTuto.CityB.LocalizationKey), true);


            ui.LocalizationParams.SetParameterValue("OBJECTIVE_A_SPRITE", mapTuto.BlueObjective.Sprite.name, true);
            ui.LocalizationParams.SetParameterValue("OBJECTIVE_B_SPRITE", mapTuto.GreenObjective.Sprite.name, true);

           
            ui.LocalizationParams.SetParameterValue("BLUE_CITY_A_SPRITE", mapTuto.BlueObjective.City1.ObjectiveIcon.name, true);
            ui.LocalizationParams.SetParameterValue("BLUE_CITY_B_SPRITE", mapTuto.BlueObjective.City2.ObjectiveIcon.name, true);
            ui.LocalizationParams.SetParameterValue("GREEN_CITY_A_SPRITE", mapTuto.GreenObjective.City1.ObjectiveIcon.name, true);
            ui.LocalizationParams.SetParameterValue("GREEN_CITY_B_SPRITE", mapTuto.GreenObjective.City2.ObjectiveIcon.name, true);
        }

        public void InitTutorial()
        {
            LoadLocalizationParameters(MapTutorialManager.Instance);

            for(int i=0; i<Steps.Length; i++)
            {
                // Matched by Message_KEY; only the first scene step with that key is used, and
                // serialized steps without a match stay as they are.
                TutorialStep tutoStepFromScene = MapTutorialManager.Instance.Steps.Find(s => s.Message_KEY == Steps[i].Message_KEY);
                if(tutoStepFromScene != null)
                {
                    // The scene's step object itself is used, not a copy, so the Masks and
                    // Validator assignments below also change it.
                    List<TutorialStep.TutorialMask> masks = new List<TutorialStep.TutorialMask>();

                    // Scene masks come first, so they take the lower slots of the mask pool.
                    // Example: 2 scene masks plus 1 serialized mask gives 3, so ui.Masks needs at
                    // least 3 entries.
                    masks.AddRange(tutoStepFromScene.Masks);
                    masks.AddRange(Steps[i].Masks);

                    // A serialized Validator overrides the scene's; otherwise the scene's
                    // Validator is kept.
                    if(Steps[i].Validator != null)
                    {
                        tutoStepFromScene.Validator = Steps[i].Validator;
                    }

                    Steps[i] = tutoStepFromScene;
                    Steps[i].Masks = masks.ToArray();
                }
            }

            // Set to -1 so the first ShowTutorialNextStep increments it to step 0.
            CurrentStep = -1;
            ui.BlockingBackground.gameObject.SetActive(true);
            ui.TransparentBackground.gameObject.SetActive(false);
            HideArrowsAndMasks();

            ui.SkipTutorialButton.gameObject.SetActive(true);

            // The preset card list replaces CardIds before the session and pile are created from
            // it.
            GameManager.Instance.CardIds = new List<CardColor>();
            GameManager.Instance.CardIds.AddRange(MapTutorialManager.Instance.RandomCards);

            // The fixed seed makes UnityEngine.Random draws after this point repeat from run to
            // run. It comes before the pile and the players are set up, so any random use there is
            // the same each time.
            UnityEngine.Random.InitState(1234);

            GameManager.Instance.Session = new GameSession();
            GameManager.Instance.CreateTrainCardsPile();

            // player data
            var player = new Player(DataManager.Instance.DataPlayers[0]);
            // DataPlayers needs at least two entries: index 0 becomes the human player and index 1
            // the bot.
            player.Name = DataManager.Instance.DataPlayers[0].BotName;
            player.FirstTurn = false;
            GameManager.Instance.Session.Players.Add(player);
            MapTutorialManager.Instance.PlayerCards.ForEach(pc => player.AddTrainCard(pc));
            player.DataObjectivesCards.Add(MapTutorialManager.Instance.BlueObjective);
            player.DataObjectivesCards.Add(MapTutorialManager.Instance.GreenObjective);

            // bot data
            var bot = new Player(DataManager.Instance.DataPlayers[1]);
            bot.Name = DataManager.Instance.DataPlayers[1].BotName;
            bot.IsBot = true;
            bot.AIDifficulty = AIDifficulty.Easy;
            bot.RangeErrorsAI = new Vector2(0.5f, 0.5f);
            bot.FirstTurn = false;
            GameManager.Instance.Session.Players.Add(bot);
            MapTutorialManager.Instance.BotCards.ForEach(pc => bot.AddTrainCard(pc));
            bot.DataObjectivesCards.Add(MapTutorialManager.Instance.BotBlueObjective);
            bot.DataObjectivesCards.Add(MapTutorialManager.Instance.BotGreenObjective);
        }

        public void ShowTutorialNextStep()
        {
            // Steps do not advance while the current player is a bot.
            if(GameManager.Instance.CurrentPlayer.IsBot)
            {
                return;
            }
            StartCoroutine(ShowTutorialNextStepAsync());
        }

        /// <summary>
        /// Shows the given step's content, but CurrentStep is still incremented as for a normal
        /// advance.
        /// </summary>
        public void ShowTutorialNextStep(TutorialStep step)
        {
            StartCoroutine(ShowTutorialNextStepAsync(step));
        }

        public IEnumerator ShowTutorialNextStepAsync(TutorialStep stepDebug = null)
        {
            // A call made while a step is still playing is dropped, not queued.
            if(_tutorialStepIsPlaying)
            {
                yield break;
            }
            _tutorialStepIsPlaying = true;
            CurrentStep++;

            TutorialStep step = null;
            if (stepDebug != null)
            {
                step = stepDebug;
            }
            else
            {
                // CurrentStep must stay below Steps.Length; advancing past the last step throws
                // IndexOutOfRangeException here.
                step = Steps[CurrentStep];
            }

            Debug.Log(step.Message_KEY);
            TutorialStep previousStep = null;
            // Reaching a new step reports the previous one to analytics with the first flag set,
            // when an AnalyticsManager exists.
            if (CurrentStep > 0)
            {
                previousStep = Steps[CurrentStep - 1];
            }

            if(AnalyticsManager.Instance != null && previousStep != null)
            {
                AnalyticsManager.Instance.TutorialStep(previousStep.Message_KEY, CurrentStep-1, true, false);
            }

            HideArrowsAndMasks();

            // The Application.isPlaying checks let a step also be laid out outside play mode,
            // skipping the waits and tweens.
            if (Application.isPlaying && step.Delay > 0)
            {
                ui.TutorialPopup.Hide();
                yield return new WaitForSeconds(step.Delay);
                yield return new WaitForSeconds(0.33f);
            }

            if (!string.IsNullOrEmpty(step.Message_KEY))
            {
                // A popup that is already showing is hidden while the background is kept, and gets
                // 0.33 s before the new text appears.
                if(ui.TutorialPopup.gameObject.activeSelf)
                {
                    ui.TutorialPopup.HideKeepBackground();
                    yield return new WaitForSeconds(0.33f);
                }

                ui.TutorialPopup.Show();
                ui.TextLocalize.SetTerm(step.Message_KEY);
                ui.TutorialPopup.transform.localPosition = step.PopupPosition;
                ui.TextLayoutElement.preferredWidth = step.PopupWidth > 0 ? step.PopupWidth : DefaultPopupWidth; 
            }
            else
            {
                ui.TutorialPopup.Hide();
            }

            // Arrow i uses ui.Arrows[i], so a step cannot have more arrows than the pool holds.
            // Every finger entry moves the same Finger, so the last one wins.
            for (int i = 0; i < step.Arrows.Length; i++)
            {
                TutorialStep.TutorialArrow stepArrow = step.Arrows[i];
                RectTransform arrowRect = null;
                if(stepArrow.ShowHand)
                {
                    arrowRect = ui.Finger;
                }
                else
                {
                    arrowRect = ui.Arrows[i].rectTransform;
                    ui.Arrows[i].color = stepArrow.Color;
                }

                arrowRect.gameObject.SetActive(true);
                arrowRect.transform.rotation = Quaternion.Euler(0f, 0f, stepArrow.Rotation);
                // Position_Wide is used on wide screens only when it is non-zero, so Vector3.zero
                // means the normal position is kept.
                Vector3 stepPosition = CameraManager.Instance.IsWide() && stepArrow.Position_Wide != Vector3.zero ? stepArrow.Position_Wide : stepArrow.Position;

                if (stepArrow.Target != null)
                {
                    // The offset is added to the target's pivot in world space, so the arrow
                    // follows wherever the target is laid out.
                    arrowRect.transform.position = (stepArrow.Target.TransformPoint(Vector3.zero) + stepPosition);
                }
                else
                {
                    arrowRect.transform.localPosition = stepPosition;
                }

            }

            for (int i = 0; i < step.Masks.Length; i++)
            {
                RectTransform maskRect = ui.Masks[i];
                TutorialStep.TutorialMask stepMask = step.Masks[i];
                maskRect.gameObject.SetActive(true);
                maskRect.sizeDelta = CameraManager.Instance.IsWide() && stepMask.Size_Wide != Vector2.zero ?stepMask.Size_Wide : stepMask.Size;

                if (stepMask.Target != null)
                {
                    Vector3 pos = stepMask.Target.TransformPoint(Vector3.zero);   
                    maskRect.position = pos + ( CameraManager.Instance.IsWide() && stepMask.Position_Wide != Vector3.zero ?stepMask.Position_Wide : stepMask.Position);
                    // A mask placed on a target takes the target's rotation; TutorialMask.Rotation
                    // applies only when there is no target.
                    maskRect.rotation = stepMask.Target.rotation;
                }
                else
                {
                    maskRect.position = CameraManager.Instance.IsWide() && stepMask.Position_Wide != Vector3.zero ? stepMask.Position_Wide : stepMask.Position;
                    maskRect.rotation = Quaternion.Euler(0f, 0f, stepMask.Rotation);
                }

                if (Application.isPlaying)
                {
                    // The mask pops from half size to full size over 0.15 s, with an ease that
                    // overshoots.
                    maskRect.transform.localScale = 0.5f * Vector3.one;
                    maskRect.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack);
                }
                else
                {
                    maskRect.transform.localScale = Vector3.one;
                }
            }

            SpecificActionOnStep(step);

            // The button and background clicks are live only on steps flagged NextStepOnValidator.
            ui.NextStepButton.gameObject.SetActive(step.NextStepOnValidator);
            ui.NextStepButton.interactable = step.NextStepOnValidator;
            ui.TransparentBackground.raycastTarget = step.NextStepOnValidator;

            // Runs after SpecificActionOnStep, so a step-specific action takes priority and plain
            // validator steps just advance.
            if (step.NextStepOnValidator && _action == null)
            {
                _action = ShowTutorialNextStep;
            }

            // The guard stays set for 0.5 s after layout, so EvalAction and new advances are
            // ignored during that window.
            yield return new WaitForSeconds(0.5f);
            _tutorialStepIsPlaying = false;
            yield return null;
        }

        public bool CanPlayNextStep()
        {
            return !_tutorialStepIsPlaying;
        }

        /// <summary>
        /// On these two steps the human cannot pass the turn; turns are not blocked while the bot
        /// is playing.
        /// </summary>
        public bool CanNextPlayerTurn()
        {
            var step = Steps[CurrentStep];
            if (step.Message_KEY == "TUTORIAL_YOU_HAVE_ONE_POINT" || step.Message_KEY == "TUTORIAL_COAST_TO_COAST")
            {
                if(!GameManager.Instance.CurrentPlayer.IsBot)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hides the finger and every pooled arrow and mask, not only the ones the last step used.
        /// </summary>
        public void HideArrowsAndMasks()
        {
            ui.Finger.gameObject.SetActive(false);
            ui.Arrows.ForEach(a => a.gameObject.SetActive(false));
            ui.Masks.ForEach(a => a.gameObject.SetActive(false));
        }

        /// <summary>
        /// Clears _action, then sets behaviour for the step whose Message_KEY matches. A step
        /// matching none keeps _action null unless NextStepOnValidator sets it afterwards.
        /// </summary>
        private void SpecificActionOnStep(TutorialStep step)
        {
            if(!Application.isPlaying)
            {
                return;
            }

            _action = null;

            if(step.Message_KEY == "TUTORIAL_WELCOME_PRESS_PLAY")
            {
                // Listeners are added each time this step is shown and are not removed in this
                // class, so later presses of these buttons also call ShowTutorialNextStep.
                GameView.Instance.ui.NextPlayerSlotButton.Pressed.AddListener(ShowTutorialNextStep);
                GameView.Instance.ui.NextPlayerButton.onClick.AddListener(ShowTutorialNextStep);
            }

            if (step.Message_KEY == "TUTORIAL_NEW_TICKETS")
            {
                _action = () =>
                {
                    GameView.Instance.ui.PickerObjectives.Show();
                    ShowTutorialNextStep();
                };
            }

            if (step.Message_KEY == "TUTORIAL_YOUR_TURN")
            {
                GameView.Instance.ui.PickerObjectives.Hide();
            }

            if (step.Message_KEY == "TUTORIAL_COMPLETE_RAILWAY")
            {
                _action = () =>
                {
                    MapTutorialManager.Instance.PathTriggerToSelect.Zoom(MapTutorialManager.Instance.OverrideCameraPresetToSelect ? MapTutorialManager.Instance.ZoomInPresetToSelect : null);
                    ShowTutorialNextStep();
                };

            }

            if (step.Message_KEY == "TUTORIAL_JOKER")
            {
                _action = ()=> 
                {
                    // This action and the pick-card action do not call ShowTutorialNextStep
                    // themselves; they only hide the popup and overlays.
                    GameView.Instance.ui.CardHands[0].CardHandClicked();
                    ui.TutorialPopup.Hide();
                    HideArrowsAndMasks();
                };
            }

            if (step.Message_KEY == "TUTORIAL_PICK_TRAIN_CARD")
            {
                _action = () =>
                {
                    GameView.Instance.PickTrainCards();
                    ui.TutorialPopup.Hide();
                    HideArrowsAndMasks();
                };
            }

            if (step.Message_KEY == "TUTORIAL_YOU_CAN_COMPLETE_OBJECTIVE")
            {
                _action = () =>
                {
                    MapTutorialManager.Instance.PathTriggerToSelectForCompletion.Zoom(MapTutorialManager.Instance.OverrideCameraPresetForCompletion ? MapTutorialManager.Instance.ZoomInPresetForCompletion : null);
                    ShowTutorialNextStep();
                };
            }

            if (step.Message_KEY == "TUTORIAL_COMPLETE_OBJECTIVE")
            {
                _action = () =>
                {
                    GameView.Instance.ui.CardHands[0].CardHandClicked();
                    ShowTutorialNextStep();
                };
            }

            if (step.Message_KEY == "TUTORIAL_COAST_TO_COAST")
            {
                _action = () =>
                {
                    // Hands the turn to the bot; CanNextPlayerTurn refuses the human's own turn
                    // change on this step.
                    GameManager.Instance.NextPlayer();
                    ui.TutorialPopup.Hide();
                    HideArrowsAndMasks();
                };
            }

            if (step.Message_KEY == "TUTORIAL_CHANGE_OBJECTIVES")
            {
                // The picker opens as soon as the step appears, and the action only advances.
                GameView.Instance.ui.PickerObjectives.Show();
                _action = () =>
                {
                    ShowTutorialNextStep();
                };
            }

            if (step.Message_KEY == "TUTORIAL_SIX_POINTS")
            {
                GameView.Instance.ui.PickerObjectives.Hide();
                _action = () =>
                {
                    ShowTutorialNextStep();
                };
            }

            if (step.Message_KEY == "TUTORIAL_CONGRATULATIONS")
            {
                // The last step shows the start-game button instead of setting an action.
                ui.StartGameButton.gameObject.SetActive(true);
            }
        }

        public void EvalAction()
        {
            // Runs the stored action only between steps; calls made during layout or its 0.5 s
            // tail are ignored.
            if (_action != null && !_tutorialStepIsPlaying)
            {
                _action();
            }
        }

        /// <summary>
        /// With skip, the current step is reported with both analytics flags cleared; otherwise
        /// both flags are set. Either way the tutorial flag is cleared, parameters are saved and a
        /// new game starts in the map-selection scene. CurrentStep must be a valid index at this
        /// point.
        /// </summary>
        public void EndTutorial(bool skip)
        {
            if (skip)
            {
                SkipTutorialStep();
            }
            else
            {
                var step = Steps[CurrentStep];
                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.TutorialStep(step.Message_KEY, CurrentStep, true, true);
                }
            }

            PersistenceManager.Instance.InitGameState = InitGameState.NewGame;
            PersistenceManager.Instance.Parameters.NeedToPlayTutorial = false;
            PersistenceManager.Instance.SaveParameters();
            // The scene is loaded by name, so it must be included in the build settings.
            SceneManager.LoadScene("4_MapSelection");
        }

        public void SkipTutorialStep()
        {
            var step = Steps[CurrentStep];
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.TutorialStep(step.Message_KEY, CurrentStep, false, false);
            }
        }

    }
}
