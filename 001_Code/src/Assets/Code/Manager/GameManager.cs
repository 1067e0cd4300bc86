using Assets.Code.Data;
using Assets.Code.Model;
using Assets.Code.Utils;
using Assets.Code.View;
using Assets.Code.View.Game;
using RentaBex.AccountManagement.Plugin.Manager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Manager
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance;

        private const string SAVE_FILENAME = "ttr1jsavefile.json";

        [HeaderAttribute("Debug mode")]
        public bool DebugMode;
        public bool ForceTutorial;
        public bool SkipDistribution;
        public PathTrigger SelectedPath;

        [RangeAttribute(2, 4)]
        public int DebugCountPlayers = 4;
        public bool[] DebugPlayerIsBot = new bool[] { false, true, true, true };
        public AIDifficulty[] DebugPlayerAIDifficulty = new AIDifficulty[4];
        [RangeAttribute(0, 12)]
        public int DebugCountStartingCards = 4;
        public List<DataObjectiveCard> DebugObjectiveCards = new List<DataObjectiveCard>();
        public List<DataObjectiveCard> ObjectiveCardsPile;

        [HeaderAttribute("Misc")]
        public GameState State = GameState.PathSelected;
        public GameSession Session;

        public Player PreviousPlayer { get { return this._previousPlayerIndex == -1 ? null : this.Session.Players[this._previousPlayerIndex]; } }
        public Player CurrentPlayer { get { return this.Session.Players[this.Session.CurrentPlayerIndex]; } }

        private float _lastTimeSessionRefreshed;
        private bool _canLaunchGame;
        private int _previousPlayerIndex = -1;

        public List<CardColor> CardIds = new List<CardColor>();
        public bool AIQuickSpeedManual;
        [Assets.Code.Utils.MinMaxSlider(0, 1)]
        public List<Vector2> RangeErrorsAI;

        private void OnEnable()
        {
            Instance = this;
        }

        void Start()
        {
            GameView.Instance.HideLocoAndWagons();
            StartCoroutine(this.InitGame());
        }

        public IEnumerator InitGame()
        {
            var launchedFromEditor = false;

#if UNITY_EDITOR
            launchedFromEditor = true;
#endif

            SkipDistribution = false;
            if (!Debug.isDebugBuild)
            {
                this.DebugMode = false;
            }
            this._lastTimeSessionRefreshed = Time.unscaledTime;

            this.ObjectiveCardsPile = new List<DataObjectiveCard>();
            this.ObjectiveCardsPile.AddRange(MapDataManager.Instance.DataObjectiveCards);

            PersistenceManager.Instance.Parameters.Init();

            if (PersistenceManager.Instance.InitGameState == InitGameState.Load)
            {
                LoadSavedGame();

                ObjectiveCardsPile.RemoveAll(oc => Session.ObjectiveCardsDiscardsPile.Contains(oc));

                foreach (var player in Session.Players)
                {
                    ObjectiveCardsPile.RemoveAll(oc => player.DataObjectivesCards.Contains(oc));
                    ObjectiveCardsPile.RemoveAll(oc => player.DataObjectivesCardsCompleted.Contains(oc));
                }

                GameView.Instance.CreateWagonFromSession();
            }
            else if (PersistenceManager.Instance.InitGameState == InitGameState.NewGame)
            {
                Debug.Log("InitGameState.NewGame");

                this.Session = new GameSession();
                Session.GameId = Guid.NewGuid().ToString();

                this.CreateTrainCardsPile();

                foreach (SetupGamePlayer parameterPlayer in PersistenceManager.Instance.Parameters.PlayerParameters)
                {
                    if (parameterPlayer.IsActivated)
                    {
                        var player = new Player(DataManager.Instance.DataPlayers[parameterPlayer.AvatarId - 1]);
                        Session.Players.Add(player);
                        player.PlayerId = parameterPlayer.Id;
                        player.CountTrain = 20;
                        player.IsBot = parameterPlayer.IsBot;
                        player.AIDifficulty = parameterPlayer.AIDifficulty;
                        player.Name = parameterPlayer.Name;

                        if (parameterPlayer.IsBot)
                        {
                            player.RangeErrorsAI = this.RangeErrorsAI[(int)parameterPlayer.AIDifficulty];
                        }
                    }
                }

                Session.Players.Sort((p1, p2) => p1.PlayerId.CompareTo(p2.PlayerId));

                AnalyticsManager.Instance.MatchStart(
                        Session.GameId,
                        PersistenceManager.Instance.Parameters.Map,
                        Session.Players.FindAll(p => !p.IsBot).Count,
                        Session.Players.FindAll(p => p.IsBot).Count,
                        Session.Players.ConvertAll(p => p.DataPlayer.AvatarId)
                    );
            }
            else if (PersistenceManager.Instance.InitGameState == InitGameState.Tutorial)
            {
                TutorialManager.Instance.InitTutorial();
            }
            else if (PersistenceManager.Instance.InitGameState == InitGameState.Debug)
            {
                this.Session = new GameSession();

                this.CreateTrainCardsPile();

                for (int i = 0; i < this.DebugCountPlayers; i++)
                {
                    Player player = new Player(DataManager.Instance.DataPlayers[i]);
                    Session.Players.Add(player);
                    player.PlayerId = i;
                    player.CountTrain = 20;
                    player.IsBot = this.DebugPlayerIsBot[i];
                    player.AIDifficulty = this.DebugPlayerAIDifficulty[i];
                    player.Name = DataManager.Instance.DataPlayers[i].BotName;
                    Session.CurrentPlayerIndex = i;

                    if (DebugPlayerIsBot[i])
                    {
                        player.RangeErrorsAI = this.RangeErrorsAI[(int)this.DebugPlayerAIDifficulty[i]];
                    }

                    player.DataObjectivesCards.Add(this.PickNewObjectiveCard());
                    player.DataObjectivesCards.Add(this.PickNewObjectiveCard());
                    for (int j = 0; j < this.DebugCountStartingCards; j++)
                    {
                        player.AddTrainCard(this.PickNewTrainCard());
                    }
                    Session.CurrentPlayerIndex = 0;
                }
            }

            SetState(GameState.WaitingPlayer);
            GameView.Instance.SetUIInvisible();
            StartCoroutine(GameView.Instance.RefreshScoreAsync(false));

            if (launchedFromEditor)
            {
                this._canLaunchGame = true;
            }

            while (!this._canLaunchGame)
            {
                yield return null;
            }

            GameView.Instance.ShowNextPlayer();
        }

        public void CreateTrainCardsPile()
        {
            for (int color = 1; color <= Enum.GetValues(typeof(CardColor)).Length; color++)
            {
                for (int j = 0; j < 10; j++)
                {
                    Session.TrainCardsPile.Add(color);
                }
            }
            Session.TrainCardsPile.Add((int)CardColor.Joker);
            Session.TrainCardsPile.Add((int)CardColor.Joker);
        }

        public void LaunchGame()
        {
            Debug.Log("LaunchGame");
            this._canLaunchGame = true;
        }

        public DataTrainCard PickNewTrainCard()
        {
            if (Session.TrainCardsPile.Count == 0)
            {
                Debug.Log("No more train cards in the draw, refresh draw from discard pile");
                Session.TrainCardsPile.AddRange(Session.TrainCardsDiscardsPile);
                Session.TrainCardsDiscardsPile = new List<int>();
            }

            CardColor cardColor = CardColor.Joker;
            
            if (CardIds.Count > 0)
            {
                cardColor = CardIds[0];
                CardIds.RemoveAt(0);
            }
            else
            {
                cardColor = (CardColor)Session.TrainCardsPile.FindRandomAndRemove();
            }

            DataTrainCard trainCard = DataManager.Instance.DataTrainCards.Find(dtc => dtc.Color == cardColor);
            Debug.LogFormat("{0} draw a {1} wagon card", CurrentPlayer.DataPlayer.name, cardColor);
            return trainCard;
        }

        public DataObjectiveCard PickNewObjectiveCard()
        {
            if (this.ObjectiveCardsPile.Count == 0)
            {
                this.ObjectiveCardsPile.AddRange(this.Session.ObjectiveCardsDiscardsPile);
                this.Session.ObjectiveCardsDiscardsPile = new List<DataObjectiveCard>();
            }
            DataObjectiveCard objectiveCard = null;
            if (this.DebugMode && this.DebugObjectiveCards.Count > 0)
            {
                objectiveCard = this.DebugObjectiveCards[0];
                this.DebugObjectiveCards.RemoveAt(0);
            }
            else
            {
                objectiveCard = this.ObjectiveCardsPile.FindRandomAndRemove();
            }
            Debug.LogFormat("{0} draw the objective : {1} -> {2}", CurrentPlayer.DataPlayer.name, objectiveCard.City1.name, objectiveCard.City2.name);
            return objectiveCard;
        }

        public void NextPlayer()
        {
            this._previousPlayerIndex = this.Session.CurrentPlayerIndex;
            this.Session.CurrentPlayerIndex++;
            if (this.Session.CurrentPlayerIndex == this.Session.Players.Count)
            {
                this.Session.CurrentPlayerIndex = 0;
            }
            this.Session.Turn++;

            this.SaveGame();

            this.SetState(GameState.WaitingPlayer);

            GameView.Instance.ShowNextPlayer();
        }

        public Player GetNextPlayer(int nextIndex)
        {
            nextIndex = nextIndex % this.Session.Players.Count;
            
            return this.Session.Players[nextIndex];
        }

        public IEnumerator PlayAI()
        {
            float timeBefore = Time.time;

            var solutions = new List<List<DijkstraCell>>();
            List<DijkstraCell> bestSolution = null;

            this.CurrentPlayer.LastAction = ActionType.None;

            if (this.CurrentPlayer.FirstTurn)
            {
                this.CurrentPlayer.DataObjectivesCards.Add(this.PickNewObjectiveCard());
                this.CurrentPlayer.DataObjectivesCards.Add(this.PickNewObjectiveCard());

                // get starting card in addition
                for (int i = 0; i < 4; i++)
                {
                    this.CurrentPlayer.AddTrainCard(this.PickNewTrainCard());
                }
            }

            // calcul des objectifs
            foreach (DataObjectiveCard doc in this.CurrentPlayer.DataObjectivesCards)
            {
                var resolution = new DijkstraResolution();
                var solution = resolution.Compute(MapGameView.Instance.ui.PathsTrigger, doc, false, this.CurrentPlayer);
                solutions.Add(solution);
                if (solution != null)
                {
                    if (bestSolution == null || solution[solution.Count - 1].TotalCost < bestSolution[bestSolution.Count - 1].TotalCost)
                    {
                        bestSolution = solution;
                    }
                }
            }

            if (bestSolution == null || bestSolution[bestSolution.Count - 1].TotalCost > 40f)
            {
                Debug.LogFormat("{0} change his objectives", CurrentPlayer.DataPlayer.name);
                if (this.CurrentPlayer.DataObjectivesCards[0] != null)
                {
                    this.Session.ObjectiveCardsDiscardsPile.Add(this.CurrentPlayer.DataObjectivesCards[0]);
                }
                if (this.CurrentPlayer.DataObjectivesCards[1] != null)
                {
                    this.Session.ObjectiveCardsDiscardsPile.Add(this.CurrentPlayer.DataObjectivesCards[1]);
                }
                this.CurrentPlayer.DataObjectivesCards = new List<DataObjectiveCard>();
                this.CurrentPlayer.DataObjectivesCards.Add(this.PickNewObjectiveCard());
                this.CurrentPlayer.DataObjectivesCards.Add(this.PickNewObjectiveCard());
                CurrentPlayer.LastAction = ActionType.PickNewObjectives;
            }
            else
            {
                // detect best move
                DijkstraCell bestCell = null;
                foreach (DijkstraCell dc in bestSolution)
                {
                    if (dc.ParentCell != null && dc.InnerCost() > 0)
                    {
                        if (bestCell == null || dc.InnerCost() < bestCell.InnerCost())
                        {
                            bestCell = dc;
                        }
                    }
                }
                if (bestCell != null)
                {
                    var trigger = MapGameView.Instance.ui.PathsTrigger.Find(pt => (pt.CityA == bestCell.Cell.City || pt.CityB == bestCell.Cell.City) &&
                                                                                    (pt.CityA == bestCell.ParentCell.Cell.City || pt.CityB == bestCell.ParentCell.Cell.City));
                    var pathCities = trigger.PathsCities.Find(pc => pc.Color == bestCell.Color);
                    int usedColorCards;
                    int usedLocomotiveCards;
                    int colorCardsLocomotiveIndex;

                    var hasEnough = this.CurrentPlayer.HasEnoughCards(pathCities, out usedColorCards, out usedLocomotiveCards, out colorCardsLocomotiveIndex);
                    if (hasEnough && this.CurrentPlayer.CountTrain >= bestCell.CountSection)
                    {
                        Debug.LogFormat("{0} put {1} {2} and {3} joker on wagon{4} on {5} -> {6}", CurrentPlayer.DataPlayer.name, usedColorCards, pathCities.Color, usedLocomotiveCards, pathCities.Tiles.Length == 1 ? string.Empty : "s", pathCities.PathTrigger.CityA.name, pathCities.PathTrigger.CityB.name);

                        for (int i = 0; i < usedColorCards; i++)
                        {
                            Instance.Session.TrainCardsDiscardsPile.Add((int)bestCell.Color);
                        }
                        for (int i = 0; i < usedLocomotiveCards; i++)
                        {
                            Instance.Session.TrainCardsDiscardsPile.Add((int)CardColor.Joker);
                        }

                        this.CurrentPlayer.AddPathCities(pathCities);

                        pathCities.Occupied = this.CurrentPlayer;

                        CurrentPlayer.LastAction = ActionType.PutWagonOnBoard;
                    }
                }

                if (CurrentPlayer.LastAction == ActionType.None)
                {
                    if (bestCell == null)
                    {
                        Debug.LogFormat("{0} no best cell", CurrentPlayer.DataPlayer.name);
                    }
                    if (Session.TrainCardsPile.Count + Session.TrainCardsDiscardsPile.Count >= 2)
                    {
                        this.CurrentPlayer.AddTrainCard(this.PickNewTrainCard());
                        this.CurrentPlayer.AddTrainCard(this.PickNewTrainCard());
                    }

                    CurrentPlayer.LastAction = ActionType.PickNewWagonCards;
                }
            }

            yield return GameView.Instance.ShowAIMoveAsync();

            yield return this.CheckEndTurn();
        }

        public void SetState(GameState state)
        {
            this.State = state;
        }

        public bool CanSelectPath()
        {
            return this.State == GameState.ZoomIn || this.State == GameState.PathSelected || this.State == GameState.ZoomOut;
        }
        public bool CanSelectPathFromZoomIn()
        {
            return this.State == GameState.ZoomIn || this.State == GameState.PathSelected;
        }
        internal bool CanMoveCamera()
        {
            return this.State == GameState.ZoomIn || this.State == GameState.MoveBoard;
        }
        public bool CanPickObjectives()
        {
            return this.State == GameState.ZoomOut && !InputManager.Instance.SelectedCardColor.HasValue;
        }
        public bool CanDragCard()
        {
            return this.State == GameState.ZoomOut || this.State == GameState.ZoomIn;
        }
        public bool CanDragCardFromSelectedPath()
        {
            return this.State == GameState.PathSelected;
        }
        public bool CanPickObjectiveWithZoomOut()
        {
            return this.State == GameState.ZoomIn;
        }
        public bool CanPickTrainCards()
        {
            return this.State == GameState.ZoomOut && !InputManager.Instance.SelectedCardColor.HasValue;
        }
        public bool CanZoom()
        {
            return (this.State == GameState.PathSelected || this.State == GameState.ZoomIn || this.State == GameState.ZoomOut || this.State == GameState.MoveBoard) && PersistenceManager.Instance.InitGameState != InitGameState.Tutorial;
        }
        public bool CanPressBackButton()
        {
            return this.State == GameState.PathSelected || this.State == GameState.ZoomIn;
        }

        public IEnumerator CheckObjectiveToPickAndCompleted()
        {
            var continueCheckObjectiveCompleted = true;
            while (continueCheckObjectiveCompleted)
            {
                if (this.CurrentPlayer.DataObjectivesCards.Count < 2)
                {
                    yield return GameView.Instance.RefreshObjectivesAsync();

                    DataObjectiveCard newDataObjectiveCard = this.PickNewObjectiveCard();
                    this.CurrentPlayer.DataObjectivesCards.Add(newDataObjectiveCard);

                    if (this.CurrentPlayer.IsBot)
                    {
                        yield return GameView.Instance.AIPickNewObjectiveCardsAsync(null, 1);
                    }
                    else
                    {
                        yield return GameView.Instance.ShowNewObjectiveCardAsync(newDataObjectiveCard);
                    }
                }

                List<DataObjectiveCard> completedObjectives = new List<DataObjectiveCard>();

                foreach (DataObjectiveCard doc in this.CurrentPlayer.DataObjectivesCards)
                {
                    DijkstraResolution resolution = new DijkstraResolution();
                    List<DijkstraCell> solution = resolution.Compute(MapGameView.Instance.ui.PathsTrigger, doc, true, this.CurrentPlayer);
                    if (solution != null && solution.Count > 0)
                    {
                        completedObjectives.Add(doc);
                    }
                }

                DataObjectiveCard coastToCoastObjective = CheckCoastToCoastObjective();
                if (coastToCoastObjective != null)
                {
                    completedObjectives.Add(coastToCoastObjective);

                    if (!this.CurrentPlayer.IsBot)
                    {
                        AchievementManager.Instance.IncrementCoastToCoastStat();
                    }
                }

                DataObjectiveCard specialDataObjectiveCard = new DataObjectiveCard();
                specialDataObjectiveCard.City1 = MapDataManager.Instance.City1SpecialAchievement;
                specialDataObjectiveCard.City2 = MapDataManager.Instance.City2SpecialAchievement;
                DijkstraResolution resolutionSpecialAchievement = new DijkstraResolution();
                List<DijkstraCell> solutionSpecialAchievement = resolutionSpecialAchievement.Compute(MapGameView.Instance.ui.PathsTrigger, specialDataObjectiveCard, true, this.CurrentPlayer);
                if (!this.CurrentPlayer.IsBot && solutionSpecialAchievement != null && solutionSpecialAchievement.Count > 0)
                {
                    Debug.Log("Special achievement unlocked");
                    AchievementManager.Instance.UnlockAchievement(MapDataManager.Instance.DataAchievementSpecial);
                }

                    completedObjectives.ForEach(o =>
                {
                    Debug.LogFormat("{0} complete {1}", CurrentPlayer.DataPlayer.name, o.name);
                });
                if (completedObjectives.Count > 0)
                {
                    CurrentPlayer.LastAction |= ActionType.CompletedObjective;
                    yield return GameView.Instance.ObjectiveCompletedAsync(completedObjectives);
                    this.CurrentPlayer.DataObjectivesCardsCompleted.AddRange(completedObjectives);
                    this.CurrentPlayer.DataObjectivesCards.RemoveAll(o => completedObjectives.Contains(o));
                    yield return GameView.Instance.RefreshScoreAsync(true);
                }

                continueCheckObjectiveCompleted = this.CurrentPlayer.DataObjectivesCards.Count < 2;

                if (this.CurrentPlayer.DataObjectivesCardsCompleted.Count >= 6)
                {
                    this.ShowWinners(new List<Player>() { Instance.CurrentPlayer });
                    yield return false;
                    yield break;
                }

                if (!this.CheckEnoughCountWagon() || PersistenceManager.Instance.InitGameState == InitGameState.Tutorial && !TutorialManager.Instance.CanNextPlayerTurn() && !continueCheckObjectiveCompleted)
                {
                    yield return false;
                    yield break; // will trigger game over
                }
            }

            yield return true;
        }

        public IEnumerator CheckEndTurn()
        {
            IEnumerator resultCheckObjectives = this.CheckObjectiveToPickAndCompleted();
            yield return resultCheckObjectives;

            if (resultCheckObjectives.Current is bool && ((bool)resultCheckObjectives.Current) == true)
            {
                this.NextPlayer();
            }

            yield return null;
        }

        public bool CheckEnoughCountWagon()
        {
            if (this.CurrentPlayer.CountTrain == 0)
            {
                int bestScore = int.MinValue;
                foreach (Player player in this.Session.Players)
                {
                    if (player.DataObjectivesCardsCompleted.Count > bestScore)
                    {
                        bestScore = player.DataObjectivesCardsCompleted.Count;
                    }
                }

                List<Player> bestPlayers = this.Session.Players.FindAll(p => p.DataObjectivesCardsCompleted.Count == bestScore);

                this.ShowWinners(bestPlayers);
                return false;
            }
            return true;
        }

        public DataObjectiveCard CheckCoastToCoastObjective()
        {
            if (this.CurrentPlayer.HasCoastToCoastObjective)
            {
                return null;
            }

            DataObjectiveCard coastToCoast = null;

            foreach (var dataCityEast in MapDataManager.Instance.CitiesEastCoast)
            {
                foreach (var dataCityWest in MapDataManager.Instance.CitiesWestCoast)
                {
                    coastToCoast = ScriptableObject.CreateInstance<DataObjectiveCard>();
                    coastToCoast.City1 = dataCityEast;
                    coastToCoast.City2 = dataCityWest;
                    coastToCoast.name = "Coast to coast";
                    coastToCoast.IsCoastToCoast = true;
                    DijkstraResolution resolution = new DijkstraResolution();
                    List<DijkstraCell> solution = resolution.Compute(MapGameView.Instance.ui.PathsTrigger, coastToCoast, true, this.CurrentPlayer);
                    if (solution != null && solution.Count > 0)
                    {
                        coastToCoast.Sprite = MapDataManager.Instance.DataObjectiveCardCoastToCoast.Sprite;
                        coastToCoast.IdSerialization = MapDataManager.Instance.DataObjectiveCardCoastToCoast.IdSerialization;
                        this.CurrentPlayer.HasCoastToCoastObjective = true;
                        return coastToCoast;
                    }
                }
            }

            return null;
        }

        private void DeleteSaveFile()
        {
            string filename = Path.Combine(Application.persistentDataPath, Path.GetFileName(SAVE_FILENAME));
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        public void ShowWinners(List<Player> winners)
        {
            DeleteSaveFile();

            winners.ForEach(w => { w.Winner = true; });
            PersistenceManager.Instance.Players = Session.Players;
            this.SetState(GameState.GameOver);

            GameView.Instance.UpdateAISpeed();

            this.UnlockRandomProps();

            AnalyticsManager.Instance.MatchStop(
                Session.GameId,
                PersistenceManager.Instance.Parameters.Map,
                Session.Players.FindAll(p => !p.IsBot).Count,
                Session.ActiveTime,
                Session.Turn,
                AnalyticsManager.GameOverReason.GameOver
            );
            if (PersistenceManager.Instance.UnlockedPopup != null)
            {
                AnalyticsManager.Instance.ContentUnlock(PersistenceManager.Instance.UnlockedPopup.AwardName, "props");
            }

            OneSignalManager.Instance.SendTag(string.Format("WON_ON_MAP_{0}", PersistenceManager.Instance.Parameters.Map.ToUpper()), true);

            if (winners.Exists(w => !w.IsBot))
            {
                if (PersistenceManager.Instance.Parameters.Map == "USA")
                {
                    AchievementManager.Instance.UnlockAchievement(AchievementManager.Instance.WinNorthAmericaGame);
                }
                else
                {
                    AchievementManager.Instance.UnlockAchievement(AchievementManager.Instance.WinEuropeGame);
                }

                if (this.CurrentPlayer.CountTrain == 0 && winners.Contains(this.CurrentPlayer))
                {
                    AchievementManager.Instance.UnlockAchievement(AchievementManager.Instance.WinBySpendingAllTrains);
                }

                if (PersistenceManager.Instance.UnlockedPopup != null)
                {
                    AchievementManager.Instance.IncrementStickersUnlockStat();
                }
            }

            StartCoroutine(ShowWinnersAsync());
        }

        private IEnumerator ShowWinnersAsync()
        {

            AsyncOperation loadingScene = SceneManager.LoadSceneAsync("7_GameOver", LoadSceneMode.Additive);
            loadingScene.allowSceneActivation = false;
            yield return GameView.Instance.FoldGameView();
            loadingScene.allowSceneActivation = true;
        }

        private void UnlockRandomProps()
        {
            List<DataProps> availableProps = new List<DataProps>(MapGameView.Instance.ui.Props.ConvertAll(p => p.DataProps));

            PersistenceManager.Instance.Parameters.Init();
            var unlockedProps = PersistenceManager.Instance.Parameters.GetCurrentUnlockedProps();

            availableProps.RemoveAll(dp => unlockedProps.UnlockedProps.Exists(up => up.PropName == dp.AwardName));

            DataProps unlockedProp = availableProps.FindRandom();

            if (unlockedProp != null)
            {
                unlockedProps.UnlockedProps.Add(new SetupGameParameters.UnlockedProps(unlockedProp.AwardName));
                PersistenceManager.Instance.UnlockedPopup = unlockedProp;
                PersistenceManager.Instance.SaveParameters();
                AccountManager.Instance.RestAPI.AddAwardToUser(AccountManager.Instance.AuthenticationTokens.access_token, new string[] { unlockedProp.AwardName });
            }
            else
            {
                PersistenceManager.Instance.UnlockedPopup = null;
            }
        }

        public void DebugGameOver()
        {
            var winnersLeft = 1;
            List<Player> bestPlayers = new List<Player>();
            foreach (var player in this.Session.Players)
            {
                if (winnersLeft > 0)
                {
                    player.Winner = true;
                    player.CountTrain = 1;
                    bestPlayers.Add(player);
                }
                winnersLeft--;
            }
            this.ShowWinners(bestPlayers);
        }

        private bool LoadSavedGame()
        {
            string filename = Path.Combine(Application.persistentDataPath, Path.GetFileName(SAVE_FILENAME));
            if (File.Exists(filename))
            {
                this.Session = JsonUtility.FromJson<GameSession>(File.ReadAllText(filename));
                return true;
            }
            return false;
        }

        private void SaveGame()
        {
            if (PersistenceManager.Instance.InitGameState != InitGameState.Tutorial && this.State != GameState.GameOver)
            {
                this.Session.ActiveTime += (int)(Time.unscaledTime - this._lastTimeSessionRefreshed);
                this._lastTimeSessionRefreshed = Time.unscaledTime;
                string saveString = JsonUtility.ToJson(this.Session);
                string filename = Path.Combine(Application.persistentDataPath, Path.GetFileName(SAVE_FILENAME));
                File.WriteAllText(filename, saveString);
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                this.SaveGame();
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                this._lastTimeSessionRefreshed = Time.unscaledTime;
            }
        }

        private void OnApplicationQuit()
        {
            this.SaveGame();
        }

        private void Invoke(Action method, float time)
        {
            StartCoroutine(InvokeAsync(method, time));
        }

        private IEnumerator InvokeAsync(Action method, float time)
        {
            yield return new WaitForSeconds(time);
            method.Invoke();
        }
    }
}
