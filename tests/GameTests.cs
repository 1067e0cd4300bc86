/*
 * Plays whole games through the test host, started from the menus or from the loading scene, and
 * checks the rules by their effects. Helpers build setup JSON from seats, start with a fixed seed,
 * click the three Play buttons, and poll in quarter-second steps until a condition holds. Tests
 * then rig the live session directly (hands, owned lanes, objectives, piles) and trigger a move or
 * the end-of-turn check. They assert on session state, the save file, Steam stats, the log and the
 * UI. Rigging must come after MyTurn, because the session exists only once the game has loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.Data;
using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.View;
using Assets.Code.View.Game;
using Assets.Code.View.Game.UI;
using Assets.Code.UI;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The game itself, started from the menus (or the debug start) as the host starts it.
    public class GameTests : HostTest
    {
        // A seat of the setup screen: id -1 is an empty seat, difficulty -1 a human.
        protected static string Seat(string name, int avatar, int id, int difficulty = -1)
        {
            // Seat("Bob", 2, 1, 0) gives Id 1, IsActivated true, IsBot true and AIDifficulty 0. A
            // human passes -1, which Math.Max turns into 0; IsBot alone marks the robot.
            return "{\"Name\":\"" + name + "\",\"AvatarId\":" + avatar + ",\"Id\":" + id + ",\"IsActivated\":" + (id >= 0 ? "true" : "false")
                + ",\"IsBot\":" + (difficulty >= 0 ? "true" : "false") + ",\"AIDifficulty\":" + Math.Max(difficulty, 0) + "}";
        }

        // Ann (human) plays first, then Bob (easy robot).
        protected static readonly string Solo = string.Join(",", Seat("Ann", 1, 0), Seat("Bob", 2, 1, 0), Seat("Cyd", 3, -1), Seat("Dan", 4, -1));

        protected static GameManager Game => GameManager.Instance;
        /// <summary>
        /// This is the player whose turn it is, so it names a different seat as turns pass. Tests
        /// that need one seat throughout copy it into a local first.
        /// </summary>
        protected static Player Me => Game.CurrentPlayer;
        protected string SavePath => Path.Combine(Dir, "ttr1jsavefile.json");

        /// <summary>
        /// Parameters are saved before the host starts. The fixed seed gives the same deal each
        /// run, which the exact counts below rely on.
        /// </summary>
        protected void StartSeeded(string parameters, int seed = 7, string scene = null)
        {
            SaveParams(parameters);
            HostRunner.Start(new HostOptions { DataDir = Dir, Seed = seed, Scene = scene });
        }

        // Main menu Play, map selection Play, setup Play: the game loads with these seats.
        protected void NewGame(string seats, bool quick = false, int seed = 7)
        {
            StartSeeded("{\"NeedToPlayTutorial\":false,\"Map\":\"USA\",\"AIQuickSpeed\":" + (quick ? "true" : "false") + ",\"PlayerParameters\":[" + seats + "]}", seed);
            Do("click Play", "click Play", "click Play");
        }

        /// <summary>
        /// Advances simulated time in 0.25-second steps until done holds, with the deadline in
        /// unscaled time so a raised timeScale during robot turns does not shorten it. A quit
        /// request stops early, and the final assertion reports the time reached when waiting
        /// fails.
        /// </summary>
        protected static void Until(Func<bool> done, float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (!done() && Time.unscaledTime < end && !EngineHost.QuitRequested)
            {
                HostRunner.Run(0.25f);
            }
            Assert.True(done(), "still waiting at t=" + Time.unscaledTime);
        }

        /// <summary>
        /// Game is null until the game scene loads. The tests wait for ZoomOut with a human to move
        /// before clicking a move.
        /// </summary>
        protected static bool HumanTurn() => Game != null && Game.State == GameState.ZoomOut && !Me.IsBot;

        // A solo game up to Ann's first move.
        protected void MyTurn(bool quick = false)
        {
            NewGame(Solo, quick);
            Until(HumanTurn, 40);
        }

        protected static PathTrigger Route(string name) => HostRunner.Find(name).GetComponent<PathTrigger>();

        protected static PathCities Lane(string route, CardColor color) => Route(route).GetPathCitiesOfColor(color);

        /// <summary>
        /// Matches either city order, since a card may list the two cities either way round.
        /// </summary>
        protected static DataObjectiveCard Objective(string a, string b) =>
            MapDataManager.Instance.DataObjectiveCards.Find(o => (o.City1.name == a && o.City2.name == b) || (o.City1.name == b && o.City2.name == a));

        // The player's hand, and the HUD's decks showing it (as at the start of a turn).
        protected static void Hand(Player player, params CardColor[] cards)
        {
            // InitQuantityTrainCards empties the hand first, so Hand(player) with no cards leaves
            // it empty, as the refill test needs. Only the current player's decks are shown, so
            // only theirs are refreshed.
            player.InitQuantityTrainCards();
            foreach (CardColor card in cards)
            {
                player.AddTrainCard(card);
            }
            if (player == Me)
            {
                GameView.Instance.RefreshWagonDeck();
            }
        }

        // The player owns these lanes, as the game records a claim.
        protected static void Own(Player player, params PathCities[] lanes)
        {
            foreach (PathCities lane in lanes)
            {
                // Records the lane on the player and as the lane's owner, as a claim does, but
                // spends no cards or trains. Tests that need fewer trains set CountTrain
                // themselves.
                player.AddPathCities(lane);
                lane.Occupied = player;
            }
        }

        protected static int Cards(Player player) => player.CountTrainCards();

        // ------------------------------------------------------------ new game

        [Fact]
        public void NewGame_SeatsInTurnOrder_FullDeck_NextPlayerPopup_FirstDealOfFour()
        {
            // Ids give the turn order and -1 drops a seat: ids 1, 0, -1 and 2 seat Bob, then Ann,
            // then Dan, and Cyd not at all. Dan's difficulty 2 is Expert, taking its error range
            // from RangeErrorsAI. The deck holds 72 cards with 12 Jokers. Bob's first deal of four
            // leaves 68 while the others still hold none, so each player is dealt only at their
            // own first turn.
            NewGame(string.Join(",", Seat("Ann", 1, 1), Seat("Bob", 2, 0), Seat("Cyd", 3, -1), Seat("Dan", 4, 2, 2)));
            Until(() => Game != null && HostRunner.Find("NextPlayer") != null, 10);
            Assert.Equal(new[] { "Bob", "Ann", "Dan" }, Game.Session.Players.Select(p => p.Name));
            Assert.Equal(new[] { 2, 1, 4 }, Game.Session.Players.Select(p => p.DataPlayer.AvatarId));
            Assert.Equal(Game.RangeErrorsAI[(int)AIDifficulty.Expert], Game.Session.Players[2].RangeErrorsAI);
            Assert.Equal(72, Game.Session.TrainCardsPile.Count);
            Assert.Equal(12, Game.Session.TrainCardsPile.Count(c => c == (int)CardColor.Joker));
            Assert.Equal("Bob", Text("NextPlayerTicket/Text"));
            Assert.Equal(GameState.WaitingPlayer, Game.State);

            Do("click NextPlayer");
            Until(HumanTurn, 20);
            Assert.Equal("Bob", Me.Name);
            Assert.Equal(4, Cards(Me));
            Assert.Equal(68, Game.Session.TrainCardsPile.Count);
            Assert.Equal(2, Me.DataObjectivesCards.Distinct().Count());
            Assert.False(Me.FirstTurn);
            Assert.All(Game.Session.Players.Skip(1), p => Assert.Equal(0, Cards(p)));
            NoErrors();
        }

        // ------------------------------------------------------------ pick train cards

        [Fact]
        public void PickCards_TwoCardsJoinTheHand_TurnPassesAndIsSaved()
        {
            // Two cards move from the pile to the hand and the turn passes. The save file already
            // holds CurrentPlayerIndex 1, so the game has saved by the time the turn passes.
            MyTurn();
            Player ann = Me;
            int cards = Cards(ann);
            int pile = Game.Session.TrainCardsPile.Count;
            Do("click PickCards");
            Until(() => Game.Session.CurrentPlayerIndex == 1, 10);
            Assert.Equal(cards + 2, Cards(ann));
            Assert.Equal(pile - 2, Game.Session.TrainCardsPile.Count);
            Assert.Equal(ActionType.PickNewWagonCards, ann.LastAction);
            Assert.Equal(1, JsonUtility.FromJson<GameSession>(File.ReadAllText(SavePath)).CurrentPlayerIndex);
            NoErrors();
        }

        /// <summary>
        /// Both rows end with one card in the pile and none discarded. Row one starts with pile 0
        /// and discards 3: the discards become the pile, two are drawn and one stays. Row two has
        /// one card in all, below the two a draw needs, so nothing moves, MessagePopup shows and
        /// the turn stays with player 0.
        /// </summary>
        [Theory]
        [InlineData(0, 3, true)]   // the pile is empty: the discards become the pile
        [InlineData(1, 0, false)]  // one card left in all: refused with the message
        public void PickCards_RefillsFromTheDiscards_RefusedBelowTwo(int pile, int discards, bool drawn)
        {
            MyTurn();
            Player ann = Me;
            Hand(ann);
            Game.Session.TrainCardsPile = Enumerable.Repeat((int)CardColor.Red, pile).ToList();
            Game.Session.TrainCardsDiscardsPile = Enumerable.Repeat((int)CardColor.Red, discards).ToList();
            Do("click PickCards");
            Until(() => Game.Session.CurrentPlayerIndex == 1 || Shown("MessagePopup"), 8);
            Assert.Equal(drawn ? 2 : 0, ann.GetQuantityTrainCard(CardColor.Red));
            Assert.Equal(1, Game.Session.TrainCardsPile.Count);
            Assert.Empty(Game.Session.TrainCardsDiscardsPile);
            Assert.Equal(!drawn, Shown("MessagePopup"));
            Assert.Equal(drawn ? 1 : 0, Game.Session.CurrentPlayerIndex);
        }

        // ------------------------------------------------------------ claim a route

        [Fact]
        public void ClaimRoute_LocksWhatCannotBePaid_CardHandSpendsColourThenJokers()
        {
            // One Red and two Jokers pay this length-3 route, as 20 trains falling to 17 shows.
            // For the Black lane there is no Black card, and two Jokers are short of three, so its
            // three tiles are locked. Payment spends the colour card before the Jokers, so the
            // discards read Red, Joker, Joker. They are emptied first so that this list is exact.
            MyTurn();
            Player ann = Me;
            Hand(ann, CardColor.Red, CardColor.Joker, CardColor.Joker);
            Game.Session.TrainCardsDiscardsPile.Clear();
            Do("tap Path_Denver_Chicago");
            Until(() => Game.State == GameState.PathSelected && HostRunner.Find("CardHand_Red") != null, 5);
            PathCities red = Lane("Path_Denver_Chicago", CardColor.Red), black = Lane("Path_Denver_Chicago", CardColor.Black);
            List<Lock> locks = GameView.Instance.ui.Locks.FindAll(l => l.Visibility == Visibility.Visible);
            Assert.Equal(3, locks.Count);
            Assert.All(locks, l => Assert.Contains(black.Tiles, t => t.transform == l.transform.parent));
            CardHand hand = Get<CardHand>("CardHand_Red");
            Assert.Equal(("1", "2"), (hand.ui.CountColoredCards.text, hand.ui.CountJokerCards.text));

            Do("click CardHand_Red");
            Until(() => Game.Session.CurrentPlayerIndex == 1, 15);
            Assert.Same(ann, red.Occupied);
            Assert.False(black.IsOccupied);
            Assert.Equal(0, Cards(ann));
            Assert.Equal(17, ann.CountTrain);
            Assert.Equal(new[] { (int)CardColor.Red, (int)CardColor.Joker, (int)CardColor.Joker }, Game.Session.TrainCardsDiscardsPile);
            Assert.All(red.Tiles, t => Assert.True(t.Wagon.gameObject.activeSelf));
            Assert.Equal("Denver Chicago Red", string.Join(" | ", ann.PathCitiesSaved.Select(s => s.CityA.name + " " + s.CityB.name + " " + s.CardColor)));
            NoErrors();
        }

        /// <summary>
        /// Three Jokers can pay either lane of a free double route, so the game asks which one.
        /// JokerRoute2 picks the second colour listed, Black.
        /// </summary>
        [Fact]
        public void DragJoker_OnAFreeDoubleRoute_AsksWhichRoute()
        {
            MyTurn();
            Player ann = Me;
            Hand(ann, CardColor.Joker, CardColor.Joker, CardColor.Joker);
            Do("dragcard Joker Path_Denver_Chicago");
            Assert.True(Shown("JokerPopup"));
            Assert.Equal(("Red", "Black"), (Text("JokerRouteColour1"), Text("JokerRouteColour2")));
            Do("click JokerRoute2");
            Until(() => Game.Session.CurrentPlayerIndex == 1, 15);
            Assert.Same(ann, Lane("Path_Denver_Chicago", CardColor.Black).Occupied);
            Assert.False(Lane("Path_Denver_Chicago", CardColor.Red).IsOccupied);
            Assert.Equal(0, Cards(ann));
            NoErrors();
        }

        // A press on a deck whose colour the selected route lacks takes no card; its release changes nothing.
        [Fact]
        public void ClaimRoute_ReleaseOnADeckThatGaveNoCard_KeepsTheRoute()
        {
            MyTurn();
            Hand(Me, CardColor.Blue);
            Do("tap Path_Denver_Chicago");
            Until(() => Game.State == GameState.PathSelected, 5);
            Do("press WagonDeck_Blue", "release WagonDeck_Blue", "wait 1");
            Assert.Equal(GameState.PathSelected, Game.State);
            NoErrors();
        }

        // ------------------------------------------------------------ change objectives

        [Fact]
        public void ChangeObjectives_DiscardsTheTwoHeld_DrawsTwoNew()
        {
            // Both held objectives go to the discards in their held order. Two new distinct ones
            // are drawn, neither of them among the discarded two.
            MyTurn();
            Player ann = Me;
            List<DataObjectiveCard> held = ann.DataObjectivesCards.ToList();
            Do("click ChangeObjectives");
            Until(() => Game.Session.CurrentPlayerIndex == 1, 20);
            Assert.Equal(held, Game.Session.ObjectiveCardsDiscardsPile);
            Assert.Equal(2, ann.DataObjectivesCards.Distinct().Count());
            Assert.Empty(ann.DataObjectivesCards.Intersect(held));
            NoErrors();
        }

        // ------------------------------------------------------------ computer turn

        [Fact]
        public void ComputerTurn_FirstDeal_ThenAMove_AtQuickSpeed()
        {
            // Bob (id 0, difficulty 2) moves first as a robot at quick speed. timeScale rises to
            // AIQuickSpeedTimeScale during its turn and returns to 1 at Ann's. Its first deal logs
            // two objective draws, or four if it also changed objectives. Its cards are then 6
            // after drawing two onto its first four, or 4 minus the trains placed after a claim,
            // one card per train.
            NewGame(string.Join(",", Seat("Ann", 1, 1), Seat("Bob", 2, 0, 2), Seat("Cyd", 3, -1), Seat("Dan", 4, -1)), quick: true);
            Until(() => Game != null && Game.Session.Players.Count == 2 && Me.IsBot && Time.timeScale > 1, 10);
            Assert.Equal(GameView.Instance.ui.AIQuickSpeedTimeScale, Time.timeScale);
            Until(HumanTurn, 30);
            Assert.Equal(1f, Time.timeScale);
            Player bob = Game.Session.Players[0];
            Assert.False(bob.FirstTurn);
            Assert.Equal(2, bob.DataObjectivesCards.Count);
            bool changed = bob.LastAction.HasFlag(ActionType.PickNewObjectives);
            Assert.Equal(changed ? 4 : 2, Log.Count(l => l.StartsWith("[Log] DataPlayer2 draw the objective")));
            int placed = 20 - bob.CountTrain;
            Assert.Equal(bob.LastAction.HasFlag(ActionType.PickNewWagonCards) ? 6 : 4 - placed, Cards(bob));
            Assert.Equal(placed > 0, bob.LastAction.HasFlag(ActionType.PutWagonOnBoard));
            NoErrors();
        }

        /// <summary>
        /// Ann passes with PickCards, and turn 2 begins once the robot has moved. FirstTurn false
        /// skips the robot's deal, so its hand is exactly the rigged one. With two Blue cards it
        /// claims the Blue Denver-Dallas lane of length 2: 20 trains become 18, both cards are
        /// spent and that objective completes. With no cards it draws two.
        /// </summary>
        [Theory]
        [InlineData(true)]   // two Blue cards: it claims Denver - Dallas (Blue 2), its cheapest step
        [InlineData(false)]  // no cards: it draws two
        public void ComputerTurn_ClaimsTheCheapestRouteWhenItCanPay_ElseDrawsTwo(bool canPay)
        {
            MyTurn();
            Player bob = Game.Session.Players[1];
            bob.FirstTurn = false;
            bob.DataObjectivesCards = new List<DataObjectiveCard> { Objective("Denver", "Dallas"), Objective("Seattle", "Denver") };
            Hand(bob, canPay ? new[] { CardColor.Blue, CardColor.Blue } : new CardColor[0]);
            Do("click PickCards");
            Until(() => Game.Session.Turn == 2, 60);
            PathCities blue = Lane("Path_Denver_Dallas", CardColor.Blue);
            Assert.Equal(canPay ? bob : null, blue.Occupied);
            Assert.Equal(canPay ? 18 : 20, bob.CountTrain);
            Assert.Equal(canPay ? 0 : 2, Cards(bob));
            Assert.True(bob.LastAction.HasFlag(canPay ? ActionType.PutWagonOnBoard : ActionType.PickNewWagonCards));
            Assert.Equal(canPay, bob.DataObjectivesCardsCompleted.Contains(Objective("Denver", "Dallas")));
            NoErrors();
        }

        // Every route to Miami is Ann's: neither of the robot's objectives can be reached. Its turn must still end.
        [Fact]
        public void ComputerTurn_NoObjectiveReachable_TurnStillEnds()
        {
            // Only the end of the robot's turn is checked; no claim or draw is asserted.
            MyTurn();
            Player bob = Game.Session.Players[1];
            bob.FirstTurn = false;
            bob.DataObjectivesCards = new List<DataObjectiveCard> { Objective("Denver", "Miami"), Objective("Seattle", "Miami") };
            Own(Me, Lane("Path_Dallas_Miami", CardColor.Yellow), Lane("Path_NewYork_Miami", CardColor.Red), Lane("Path_NewYork_Miami", CardColor.Black),
                Lane("Path_Chicago_Miami", CardColor.Blue));
            Do("click PickCards");
            Until(() => Game.Session.Turn == 2, 40);
            NoErrors();
        }

        // ------------------------------------------------------------ objective completed

        [Fact]
        public void ObjectiveCompleted_OverOwnRoutes_ScoredWithCoastToCoastAndSpecial_ReplacementsDrawn()
        {
            // The three owned lanes join Seattle, Denver, Dallas and Miami, so the end-of-turn
            // check, started by hand, completes both objectives. Seattle to Miami also counts as
            // coast to coast: it adds a third completed card with its flag, the special Steam
            // achievement, and the COAST_TO_COAST stat at 1.
            MyTurn();
            Player ann = Me;
            DataObjectiveCard[] done = { Objective("Denver", "Dallas"), Objective("Seattle", "Miami") };
            ann.DataObjectivesCards = done.ToList();
            Own(ann, Lane("Path_Seattle_Denver", CardColor.White), Lane("Path_Denver_Dallas", CardColor.Blue), Lane("Path_Dallas_Miami", CardColor.Yellow));
            string[] reached = { "Seattle", "Denver", "Dallas", "Miami" };
            // Objectives between any two of those four cities leave the pile. The two replacements
            // drawn therefore cannot complete at once, and the completed count stays at three.
            Game.ObjectiveCardsPile.RemoveAll(o => reached.Contains(o.City1.name) && reached.Contains(o.City2.name));
            Game.StartCoroutine(Game.CheckEndTurn());
            Until(() => Game.Session.CurrentPlayerIndex == 1, 60);

            Assert.Equal(3, ann.DataObjectivesCardsCompleted.Count);
            Assert.Equal(done, ann.DataObjectivesCardsCompleted.Take(2));
            Assert.True(ann.DataObjectivesCardsCompleted[2].IsCoastToCoast && ann.HasCoastToCoastObjective);
            Assert.Equal(2, ann.DataObjectivesCards.Count);
            Assert.Empty(ann.DataObjectivesCards.Intersect(done));
            Assert.True(Steamworks.SteamUserStats.GetAchievement(MapDataManager.Instance.DataAchievementSpecial.SteamID, out bool special) && special);
            Steamworks.SteamUserStats.GetStat("COAST_TO_COAST", out int coast);
            Assert.Equal(1, coast);
            GameView.UI ui = GameView.Instance.ui;
            Assert.Equal(ui.ScoreAnchors[2].position, ui.ScorePlayerTokens[ann.DataPlayer.AvatarId].position);
            NoErrors();
        }

        // ------------------------------------------------------------ end of game

        [Fact]
        public void EndOfGame_SixthObjective_WinnerStickerAchievementsGameOverScreen_NewGame()
        {
            // Ann passes once and the robot moves, so turn 2 starts with a save file on disk. Five
            // Chicago objectives are then marked done, and owning Denver-Dallas completes a sixth
            // for the check to find.
            MyTurn();
            Player ann = Me;
            Do("click PickCards");
            Until(() => HumanTurn() && Game.Session.Turn == 2, 60);
            Assert.True(File.Exists(SavePath));
            ann.DataObjectivesCardsCompleted.AddRange(Game.ObjectiveCardsPile.Where(o => o.City1.name == "Chicago" || o.City2.name == "Chicago").Take(5));
            ann.DataObjectivesCards = new List<DataObjectiveCard> { Objective("Denver", "Dallas"), Objective("Seattle", "LosAngeles") };
            Own(ann, Lane("Path_Denver_Dallas", CardColor.Blue));
            Game.StartCoroutine(Game.CheckEndTurn());
            Until(() => Loaded("7_GameOver"), 30);
            HostRunner.Run(3f);

            // Game over deletes the save. The unlock popup's sticker is stored as the only
            // unlocked prop of USA. Trains remain, so the all-trains achievement stays locked.
            Assert.False(File.Exists(SavePath));
            Assert.Equal(new[] { "Ann" }, PersistenceManager.Instance.Players.Where(p => p.Winner).Select(p => p.Name));
            string sticker = PersistenceManager.Instance.UnlockedPopup.AwardName;
            Assert.Equal(new[] { sticker }, SavedParams().MapsUnlockedProps.Single(m => m.Map == "USA").UnlockedProps.Select(u => u.PropName));
            Assert.True(Steamworks.SteamUserStats.GetAchievement(AchievementManager.Instance.WinNorthAmericaGame.SteamID, out bool won) && won);
            Steamworks.SteamUserStats.GetAchievement(AchievementManager.Instance.WinBySpendingAllTrains.SteamID, out bool allTrains);
            Assert.False(allTrains);
            Assert.Contains(Log, l => l.StartsWith("[Log] Analytics match_stop") && l.Contains("reason=GameOver"));
            Assert.NotNull(HostRunner.Find("Winners1"));
            Assert.Null(HostRunner.Find("Winners2"));
            Assert.Equal(("Ann", "Bob"), (Text("PlayerName1"), Text("PlayerName2")));
            Do("press Gift", "release Gift");
            Assert.Equal("New sticker unlocked!", Text("GiftText"));

            string gameId = Game.Session.GameId;
            // The new session is told apart by its GameId and carries over no completed
            // objectives.
            Do("click NewGame");
            Until(() => !Loaded("7_GameOver") && Game != null && Game.Session != null && Game.Session.GameId != gameId && HumanTurn(), 40);
            Assert.Equal(InitGameState.NewGame, PersistenceManager.Instance.InitGameState);
            Assert.All(Game.Session.Players, p => Assert.Empty(p.DataObjectivesCardsCompleted));
            NoErrors();
        }

        /// <summary>
        /// Trains at zero end the game at the check, and the most completed objectives win, with
        /// ties shared. Row one is two each, so both win and the human gets both achievements. Row
        /// two is one against two, so the robot alone wins and neither achievement is set.
        /// </summary>
        [Theory]
        [InlineData(2, 2, "Ann,Bob")]  // Ann spends her last train and ties: both win, her all-trains achievement
        [InlineData(1, 2, "Bob")]      // Bob has more objectives: the robot alone wins, no achievement
        public void EndOfGame_TrainsAtZero_MostObjectivesWin(int ann, int bob, string winners)
        {
            MyTurn();
            List<DataObjectiveCard> pile = Game.ObjectiveCardsPile;
            Me.DataObjectivesCardsCompleted.AddRange(pile.Take(ann));
            // Bob's cards start at index 3, so none is shared with Ann's first two.
            Game.Session.Players[1].DataObjectivesCardsCompleted.AddRange(pile.Skip(3).Take(bob));
            Me.CountTrain = 0;
            Game.StartCoroutine(Game.CheckEndTurn());
            Until(() => Loaded("7_GameOver"), 30);
            Assert.Equal(winners, string.Join(",", Game.Session.Players.Where(p => p.Winner).Select(p => p.Name)));
            Assert.Equal(GameState.GameOver, Game.State);
            bool human = winners.Contains("Ann");
            foreach (DataAchievement a in new[] { AchievementManager.Instance.WinNorthAmericaGame, AchievementManager.Instance.WinBySpendingAllTrains })
            {
                Steamworks.SteamUserStats.GetAchievement(a.SteamID, out bool got);
                Assert.Equal(human, got);
            }
            HostRunner.Run(2f);
            // One Winners object matches each winner count: Winners2 for the tie, Winners1 for a
            // single winner.
            Assert.NotNull(HostRunner.Find("Winners" + winners.Split(',').Length));
            // Quitting on the game-over screen does not save the finished game again.
            Application.Quit();
            Assert.False(File.Exists(SavePath));
            NoErrors();
        }

        // ------------------------------------------------------------ save and resume

        // Objectives come back in the map's card order, not the order they were held in.
        private static string Names(List<DataObjectiveCard> cards) => string.Join(",", cards.Select(o => o.name).OrderBy(n => n, StringComparer.Ordinal));

        // What a saved game holds, by name: each player's seat, hand, objectives, routes and trains, and the piles.
        private static string Describe(GameSession s)
        {
            // Sessions are compared through this string, so a loaded save that holds equal values
            // matches even though it is built from new objects.
            return string.Join(" / ", s.Players.Select(p => string.Join(";", p.Name, p.DataPlayer.name, p.IsBot, p.CountTrain, p.FirstTurn,
                string.Join(",", p.QuantityTrainCards.Select(q => q.Quantity)),
                Names(p.DataObjectivesCards), Names(p.DataObjectivesCardsCompleted),
                string.Join(",", p.PathCitiesSaved.Select(r => r.CityA.name + "-" + r.CityB.name + "-" + r.CardColor)))))
                + " / turn " + s.Turn + " of " + s.CurrentPlayerIndex + " / pile " + string.Join(",", s.TrainCardsPile) + " / discards " + string.Join(",", s.TrainCardsDiscardsPile);
        }

        [Fact]
        public void SaveAndResume_SavedEachTurn_ContinueRestoresPlayersHandsObjectivesRoutesAndWagons()
        {
            // Own spends no trains, so the count is lowered by hand to what the length-2 lane
            // would leave. After the robot's turn it is Ann's move on turn 2, and the file must
            // already describe the live session.
            MyTurn();
            Own(Me, Lane("Path_Denver_Dallas", CardColor.Blue));
            Me.CountTrain = 18;
            Do("click PickCards");
            Until(() => HumanTurn() && Game.Session.Turn == 2, 60);
            string saved = Describe(Game.Session);
            Assert.Equal(saved, Describe(JsonUtility.FromJson<GameSession>(File.ReadAllText(SavePath))));

            // A second start on the same data folder finds the save: Play offers it, and Continue
            // loads it with the claimed lane's wagons and rail shown.
            HostRunner.Start(new HostOptions { DataDir = Dir, Seed = 7 });
            Do("click Play");
            Assert.True(Shown("SavedGamePopup"));
            Do("click Continue");
            Until(HumanTurn, 40);
            Assert.Equal(InitGameState.Load, PersistenceManager.Instance.InitGameState);
            Assert.Equal(saved, Describe(Game.Session));
            PathCities blue = Lane("Path_Denver_Dallas", CardColor.Blue);
            Assert.Equal("Ann", blue.Occupied.Name);
            Assert.All(blue.Tiles, t => Assert.True(t.Wagon.gameObject.activeSelf));
            Assert.True(blue.Rail.gameObject.activeSelf);
            NoErrors();
        }

        // The save file's ids come back as the game's data: players through DataManager, objectives and cities
        // through MapDataManager, the coast-to-coast card from its flag.
        [Fact]
        public void SaveFile_RoundTrip_ResolvesIdsThroughTheManagers()
        {
            // Starting on the loading scene gives a four-seat debug game without the menus. After
            // a round trip through JSON, the player comes back as the same DataPlayer instance and
            // objectives match by name. The coast-to-coast card returns as the managers' own
            // object, and the claimed lane as its two cities and colour.
            StartSeeded("{}", scene: "9_Loading");
            Until(() => Game != null && Game.Session != null && Game.Session.Players.Count == 4, 10);
            Player ada = Game.Session.Players[0];
            ada.DataObjectivesCardsCompleted.Add(Objective("Denver", "Dallas"));
            ada.DataObjectivesCardsCompleted.Add(MapDataManager.Instance.DataObjectiveCardCoastToCoast);
            ada.HasCoastToCoastObjective = true;
            Own(ada, Lane("Path_Chicago_Miami", CardColor.Blue));

            Player back = JsonUtility.FromJson<GameSession>(JsonUtility.ToJson(Game.Session)).Players[0];
            Assert.Same(ada.DataPlayer, back.DataPlayer);
            Assert.Equal(Names(ada.DataObjectivesCards), Names(back.DataObjectivesCards));
            Assert.Equal(Names(ada.DataObjectivesCardsCompleted), Names(back.DataObjectivesCardsCompleted));
            Assert.Same(MapDataManager.Instance.DataObjectiveCardCoastToCoast, back.DataObjectivesCardsCompleted.Last());
            Assert.Equal(ada.QuantityTrainCards.Select(q => q.Quantity), back.QuantityTrainCards.Select(q => q.Quantity));
            PathCitiesSaved route = back.PathCitiesSaved.Single();
            Assert.Equal((Route("Path_Chicago_Miami").CityA, Route("Path_Chicago_Miami").CityB, CardColor.Blue), (route.CityA, route.CityB, route.CardColor));
        }

        // ------------------------------------------------------------ tutorial

        [Fact]
        public void Tutorial_ScriptedStepsToTheEnd_MarksItDone_GoesToMapSelection()
        {
            // Seed 3 with no saved parameters: Play then Yes starts the tutorial. The waits let
            // each scripted move finish before the next click.
            HostRunner.Start(new HostOptions { DataDir = Dir, Seed = 3 });
            Do("click Play", "click Yes", "wait 6", "click NextPlayer", "wait 4");
            Do("click NextStep", "wait 1", "click NextStep", "wait 1", "click NextStep", "wait 3", "click NextStep", "wait 40");   // tickets, route, Joker
            Player ann = Game.Session.Players[0];
            Assert.Same(ann, Lane("Path_Denver_Dallas", CardColor.Blue).Occupied);
            Do("click NextPlayer", "wait 5", "click NextStep", "wait 30");                                                         // two cards
            Do("click NextPlayer", "wait 5", "click NextStep", "wait 3", "click NextStep", "wait 40");                            // completes an objective
            Assert.Contains(Objective("Denver", "Miami"), ann.DataObjectivesCardsCompleted);
            Do("click NextStep", "wait 3", "click NextStep", "wait 30", "click NextPlayer", "wait 5");                            // coast to coast, robot
            Do("click NextStep", "wait 2", "click NextStep", "wait 2", "click StartGame", "wait 1");                              // change objectives, six points, end

            string[] steps = { "WELCOME_PRESS_PLAY", "NEW_TICKETS", "YOUR_TURN", "COMPLETE_RAILWAY", "JOKER", "PICK_TRAIN_CARD", "YOU_CAN_COMPLETE_OBJECTIVE",
                "COMPLETE_OBJECTIVE", "YOU_HAVE_ONE_POINT", "COAST_TO_COAST", "CHANGE_OBJECTIVES", "SIX_POINTS", "CONGRATULATIONS" };
            // Every tutorial step logs its key once, in this order. The end returns to map
            // selection with the tutorial marked done and no save left.
            Assert.Equal(steps.Select(k => "[Log] TUTORIAL_" + k), Log.Where(l => l.StartsWith("[Log] TUTORIAL_")));
            Assert.True(Loaded("4_MapSelection"));
            Assert.False(Loaded("6_Game"));
            Assert.False(SavedParams().NeedToPlayTutorial);
            Assert.Equal(InitGameState.NewGame, PersistenceManager.Instance.InitGameState);
            Assert.False(File.Exists(SavePath));
            NoErrors();
        }

        [Fact]
        public void Tutorial_Skip_MarksItDone_GoesToMapSelection()
        {
            // Skipping at the first step logs that step as not completed and still marks the
            // tutorial done.
            HostRunner.Start(new HostOptions { DataDir = Dir, Seed = 3 });
            Do("click Play", "click Yes", "wait 6", "click Skip");
            Assert.True(Loaded("4_MapSelection"));
            Assert.False(SavedParams().NeedToPlayTutorial);
            Assert.Contains(Log, l => l.Contains("tutorial_step") && l.Contains("step_key=TUTORIAL_WELCOME_PRESS_PLAY") && l.Contains("completed=False"));
            NoErrors();
        }

        // The tutorial reseeds the draws: whatever the seed the game started with, the same cards and objectives come.
        [Fact]
        public void Tutorial_FixedSeed_SameDrawsWhateverTheStartSeed()
        {
            // Draws eight train cards and four objectives straight from the game once the tutorial
            // has loaded. The first four cards are the tutorial's RandomCards, and start seeds 1
            // and 99 yield the same twelve draws.
            List<string> Draws(int seed)
            {
                HostRunner.Start(new HostOptions { DataDir = Dir, Seed = seed });
                Do("click Play", "click Yes", "wait 6");
                return Enumerable.Range(0, 8).Select(_ => Game.PickNewTrainCard().Color.ToString())
                    .Concat(Enumerable.Range(0, 4).Select(_ => Game.PickNewObjectiveCard().name)).ToList();
            }

            List<string> first = Draws(1);
            Assert.Equal(MapTutorialManager.Instance.RandomCards.Select(c => c.ToString()), first.Take(4));
            Assert.Equal(first, Draws(99));
        }

        // ------------------------------------------------------------ board camera

        [Fact]
        public void BoardCamera_ScrollZoom_PanWithInertiaInsideBounds_CityNamesWhileZoomed()
        {
            // Scrolling up zooms in to ZoomInSize and shows city names. Scrolling down returns to
            // the zoom-out preset's size and hides them.
            MyTurn();
            Camera camera = CameraManager.Instance.Camera;
            List<City> cities = MapGameView.Instance.ui.Cities;
            Do("scroll up");
            Assert.Equal(GameState.ZoomIn, Game.State);
            Assert.Equal(Host.Scenes.MapScenes.ZoomInSize, camera.orthographicSize, 2);
            Assert.All(cities, c => Assert.True(c.CityName.gameObject.activeSelf));

            float x0 = camera.transform.position.x;
            Do("drag -100 0");
            float x1 = camera.transform.position.x;
            // Expected pan for a 100-pixel drag: its share of the screen width times
            // SpeedCamera.x, scaled by the aspect ratio against 1024 by 768. At 1024 by 768 that
            // factor is 1, so the pan is 100/1024 of SpeedCamera.x. Inertia then adds 1 to 5 units
            // and stops within a second.
            float dragged = 100f / Screen.width * CameraManager.Instance.SpeedCamera.x * (Screen.width / (float)Screen.height / (1024f / 768f));
            Assert.InRange(x1 - x0, dragged + 1f, dragged + 5f);        // the drag, then the inertia that carries on
            Do("wait 1");
            Assert.Equal(x1, camera.transform.position.x, 2);           // and dies out
            Do("drag -6000 0");
            // Drags far beyond the board stop at the bounding area's top-right corner: a
            // horizontal drag moves x, and a vertical one moves z.
            Assert.Equal(CameraManager.Instance.BoundingAreaTopRight.x, camera.transform.position.x, 3);
            Do("drag 0 -6000");
            Assert.Equal(CameraManager.Instance.BoundingAreaTopRight.y, camera.transform.position.z, 3);

            Do("scroll down", "wait 1");
            Assert.Equal(GameState.ZoomOut, Game.State);
            Assert.Equal(CameraManager.Instance.GetZoomOutPreset().FOV, camera.orthographicSize, 2);
            Assert.All(cities, c => Assert.False(c.CityName.gameObject.activeSelf));
            NoErrors();
        }

        // ------------------------------------------------------------ debug game

        [Fact]
        public void DebugGame_FromLoading_DealsTheDebugPlayers()
        {
            // The debug seats are a human, then robots at Easy, Normal and Expert, each with its
            // difficulty's error range. All four are dealt two objectives, four cards and 20
            // trains at once, so 16 cards leave the 72-card pile.
            StartSeeded("{}", scene: "9_Loading");
            Until(() => Game != null && Game.Session != null && Game.Session.Players.Count == 4 && Game.State == GameState.WaitingPlayer, 10);
            List<Player> players = Game.Session.Players;
            Assert.Equal(new[] { "Ada", "Basile", "Chloe", "Dorian" }, players.Select(p => p.Name));
            Assert.Equal(new[] { false, true, true, true }, players.Select(p => p.IsBot));
            Assert.Equal(new[] { AIDifficulty.Easy, AIDifficulty.Normal, AIDifficulty.Expert }, players.Skip(1).Select(p => p.AIDifficulty));
            Assert.Equal(players.Skip(1).Select(p => Game.RangeErrorsAI[(int)p.AIDifficulty]), players.Skip(1).Select(p => p.RangeErrorsAI));
            Assert.All(players, p => Assert.Equal((2, 4, 20), (p.DataObjectivesCards.Distinct().Count(), Cards(p), p.CountTrain)));
            Assert.Equal(72 - 16, Game.Session.TrainCardsPile.Count);
            Assert.Equal(0, Game.Session.CurrentPlayerIndex);
            Assert.Equal(InitGameState.Debug, PersistenceManager.Instance.InitGameState);
            Assert.Contains("[Host] no stored map: the game loads USA", Log);
            NoErrors();
        }
    }
}
