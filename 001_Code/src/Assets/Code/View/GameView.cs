using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;
using Assets.Code.Manager;
using Assets.Code.Utils;
using Assets.Code.Model;
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Utility;
using DG.Tweening.Core;
using TMPro;
using Assets.Code.Data;
using System.Linq;
using Assets.Code.UI;
using Assets.Code.View.Game;
using Assets.Code.View.SetupGame.UI;
using Assets.Code.View.Game.UI;

namespace Assets.Code.View
{
    /// <summary>
    /// View of GameView
    /// Rôle :
    ///     * Manage the Next Player in animate-drawn MonoBehaviour
    ///     * Trigger all graphics modifications according to the GameState
    ///     * Command only the View
    ///     * Launch Coroutines
	/// </summary>
    public class GameView : MonoBehaviour, IView
    {
        #region Singleton
        /// <summary>
        /// Assigned in OnEnable rather than Awake, so the static instance always points at the most
        /// recently enabled GameView.
        /// </summary>
        public static GameView Instance;
        #endregion

        #region Public fields
        public UI ui;                                           // The references of the GameView screen
        public List<CardColor> CardColorOrder;

        [HideInInspector]
        public int TopLayer;
        [HideInInspector]
        public int DefaultLayer;

        public string ViewName
        {
            get
            {
                return "6_Game";
            }
        }
        #endregion

        #region Private fields
        private List<Assets.Code.Utils.Tuple<PathCities, List<Sequence>>> _wagonSequences = new List<Assets.Code.Utils.Tuple<PathCities, List<Sequence>>>();
        private Dictionary<Player, Assets.Code.Utils.Tuple<bool, Tweener>> _dicTokenBreathing = new Dictionary<Player, Assets.Code.Utils.Tuple<bool, Tweener>>();
        private bool _isSelectedCardVisible;
        private Visibility _screenBorderVisibility;
        #endregion

        #region MonoBehaviour

        void OnEnable()
        {
            Instance = this;
            PersistenceManager.Instance.CurrentView = this;
        }

        void Awake()
        {
            PersistenceManager.Instance.Init();
            SoundManager.Instance.PlayInGameMusic();

            TopLayer = SortingLayer.NameToID("Front");
            DefaultLayer = SortingLayer.NameToID("Default");

            DOTween.Init();
			if(AnalyticsManager.Instance != null)
                AnalyticsManager.Instance.ScreenDisplay(ViewName);
        }

        #endregion

        #region Pick cards
        public void PickTrainCards()
        {
            // Wait that others train cards has been picked
            if (!GameManager.Instance.CanPickTrainCards())
                return;

            SoundManager.Instance.PlayTurnAction();

            // Verify there is enough train cards to draw to continue
            if (GameManager.Instance.Session.TrainCardsPile.Count + GameManager.Instance.Session.TrainCardsDiscardsPile.Count < 2)
            {
                Debug.Log("No more train cards to draw");
                ui.MessagePopup.Show();
                return;
            }

            GameManager.Instance.SetState(GameState.PickTrainCards);
            
            if (ui.PickerObjectives.IsVisible)
                ui.PickerObjectives.Hide();

            SetPlayerSummariesVisibility(false);
            
            StartCoroutine(PickTrainCardsAsync());
        }

        private IEnumerator PickTrainCardsAsync(bool firstDistribution = false)
        {
            // The first distribution deals 4 cards and a normal pick deals 2. The sort below sets
            // the display order.
            int countCards = firstDistribution ? 4 : 2;
            List<DataTrainCard> pickedDataTrainCards = new List<DataTrainCard>();

            // For each cards wanted, ask GameManager to pick a new card
            for (int i = 0; i < countCards; i++)
            {
                pickedDataTrainCards.Add(GameManager.Instance.PickNewTrainCard());
            }

            // Sort picked card by color
            pickedDataTrainCards.Sort((d1, d2) => d1.Color.CompareTo(d2.Color));

            // For each picked train card
            for (int i = 0; i < countCards; i++)
            {
                DataTrainCard dataTrainCard = pickedDataTrainCards[i];

                // A first distribution fills PickedTrainCards slots 0 to 3. A normal pick fills
                // slots 1 and 2. The list therefore needs at least 4 entries.
                TrainCard pickedTrainCard = ui.PickedTrainCards[i + (firstDistribution ? 0 : 1)];

                // Init it with the picked DataTrainCard
                pickedTrainCard.Init(dataTrainCard);
                pickedTrainCard.gameObject.SetActive(true);

                // Disable the card animator
                pickedTrainCard.ui.Anim.enabled = false;

                // Setup the initial position of the train card
                pickedTrainCard.transform.position = ui.PickerTrainCards.TransformPoint(Vector3.zero);
                pickedTrainCard.transform.rotation = Quaternion.Euler(0, 180, 0);
                pickedTrainCard.transform.localScale = Vector3.one * 0.8f;
                pickedTrainCard.ui.Face.gameObject.SetActive(false);
                pickedTrainCard.ui.Back.gameObject.SetActive(true);

                // Move it to its anchor of visual
                pickedTrainCard.transform.DOScale(ui.ScalePickedCard, ui.CardMoveToPickDuration);
                pickedTrainCard.transform.DOMove(pickedTrainCard.ui.AnchorPick.position, ui.CardMoveToPickDuration);

                // Wait its end
                yield return new WaitForSeconds(ui.CardMoveToPickDuration);

                RefreshWagonDeckPick(pickedTrainCard.DataTrainCard.Color, true);
                pickedTrainCard.transform.SetParent(pickedTrainCard.ui.AnchorPick);
                pickedTrainCard.ui.Anim.enabled = true;

                pickedTrainCard.ui.Anim.Rebind();
                pickedTrainCard.ui.Anim.SetTrigger("PickTrainCard");

                // The card's move took CardMoveToPickDuration, so this waits only the remainder of
                // DelayBetweenTrainCards. Abs keeps the value positive when the move is longer.
                // With 0.2 and 0.3, each card takes 0.3 + 0.1 = 0.4 s.
                yield return new WaitForSeconds(Mathf.Abs(ui.DelayBetweenTrainCards - ui.CardMoveToPickDuration));
            }
            // With the default delay this is 2.7 s, which leaves time for the "PickTrainCard"
            // animations to finish. The first distribution ends the turn elsewhere, so it skips
            // CheckEndTurn.
            yield return new WaitForSeconds(ui.DelayBetweenTrainCards + 2.5f);
            if (!firstDistribution)
            {
                GameManager.Instance.CurrentPlayer.LastAction = ActionType.PickNewWagonCards;
                yield return GameManager.Instance.CheckEndTurn();
            }
        }

        public void ShoveTrainCard(TrainCard trainCard)
        {
            trainCard.ui.Anim.enabled = false;

            // Get the train card deck where to move the train card
            WagonDeck wagonDeck = ui.WagonDecks.Find(wd => wd.Color == trainCard.DataTrainCard.Color);

            // Set the position of the anchor at the good position (it will follow that point)
            trainCard.ui.AnchorDeck.position = wagonDeck.ui.AnchorCard.transform.position;

            // Set train card to its slot, train card follows its anchor (which move to the wagon deck)
            trainCard.transform.SetParent(trainCard.ui.Slot);
            // When the follow ends, ArrangeTrainCard adds the card to the player and refreshes the
            // deck. The player's hand changes only at that point, not when the card is picked.
            trainCard.Follow(wagonDeck.ui.AnchorCard, ui.CardMoveToDeckAnimationDuration, () => ArrangeTrainCard(trainCard));
            trainCard.transform.DOScale(ui.ArrangeTrainCardInDeckScale, ui.CardMoveToDeckAnimationDuration).SetEase(Ease.OutCubic);

            // The card stays on the front sorting layer for 0.1 s and then drops to the default
            // layer while it is still moving.
            Invoke(t => t.SetOnDefault(), trainCard, 0.1f);
        }

        private void ArrangeTrainCard(TrainCard trainCard)
        {
            // Set train card to its slot and deactivate the animation -> The animator control it
            trainCard.transform.SetParent(trainCard.ui.AnchorDeck);
            trainCard.transform.localPosition = Vector3.zero;

            trainCard.ui.Anim.enabled = true;

            trainCard.ui.Anim.Rebind();
            trainCard.ui.Anim.SetTrigger("ArrangeInDeck");

            // Get the train card deck associated
            WagonDeck wagonDeck = ui.WagonDecks.Find(wd => wd.Color == trainCard.DataTrainCard.Color);

            // Add it on the player
            GameManager.Instance.CurrentPlayer.AddTrainCard(trainCard.DataTrainCard);

            // Refresh the train card deck
            wagonDeck.Refresh();
            
            // Train card plus one effect
            PlusOne plusOne = ui.CachePlusOne.FindLast(po => !po.Visible);
            plusOne.transform.position = wagonDeck.ui.CountTrainCards.transform.position;
            plusOne.Show();
        }

        public void EndAnimArrangeInDeck(TrainCard trainCard)
        {
            trainCard.ui.Anim.enabled = false;
            trainCard.ui.FollowDeck.enabled = false;
            trainCard.transform.SetParent(trainCard.ui.Slot);
            trainCard.gameObject.SetActive(false);
            trainCard.SetOnFront();
        }
        #endregion

        public void ChangeObjectives()
        {
            if (!GameManager.Instance.CanPickObjectives())
                return;

            StartCoroutine(ChangeObjectivesAsync());
        }

        private IEnumerator ChangeObjectivesAsync()
        {
            SoundManager.Instance.PlayTurnAction();

            SetPlayerSummariesVisibility(false);

            ui.PickerObjectives.Hide();

            yield return new WaitForSeconds(0.2f);

            GameManager.Instance.SetState(GameState.PickNewObjective);
            // Discards the first two objectives, so the player must hold at least two. The list is
            // then replaced by an empty one, and CheckEndTurn drives the new pick.
            GameManager.Instance.Session.ObjectiveCardsDiscardsPile.Add(GameManager.Instance.CurrentPlayer.DataObjectivesCards[0]);
            GameManager.Instance.Session.ObjectiveCardsDiscardsPile.Add(GameManager.Instance.CurrentPlayer.DataObjectivesCards[1]);
            GameManager.Instance.CurrentPlayer.DataObjectivesCards = new List<DataObjectiveCard>();

            // Ask GameManager to check end turn, but the GameManager will refresh current GameView view with RefreshPlayerInfosAsync()
            yield return GameManager.Instance.CheckEndTurn();

            yield return new WaitForSeconds(0.5f);
        }

        #region Railway   

        public IEnumerator SelectPathTriggerAsync(PathTrigger pathTrigger, CardColor? forcedCardColor = null)
        {
            // If the PathTrigger is already the selected path, ignore it
            if (GameManager.Instance.SelectedPath == pathTrigger)
                yield break;

            // Deselect previous path selected
            yield return DeselectPathTriggerAsync();

            // And the PathTrigger selected is the one requested
            GameManager.Instance.SelectedPath = pathTrigger;

            // Set the state of the GameManager on WagonPath_Selected to enable the movement only of the railway
            GameManager.Instance.SetState(GameState.PathSelected);

            int countColoredCards = 0;
            int countJokerCards = 0;
            int remainingCards = 0;
            // The player cannot claim any route of this trigger if they already occupy one of its
            // parallel routes.
            bool canPlaceCards = !pathTrigger.PathsCities.Exists(p => p.Occupied == GameManager.Instance.CurrentPlayer);
            // The wagon check uses the length of the first route only, so all routes of one
            // trigger are assumed to have the same number of tiles.
            bool hasEnoughWagon = GameManager.Instance.CurrentPlayer.CountTrain >= pathTrigger.PathsCities[0].Tiles.Length;
            if(!hasEnoughWagon)
            {
                Debug.Log("Not enough wagon");
                canPlaceCards = false;
            }
            foreach (PathCities pathCities in pathTrigger.PathsCities)
            {
                if (!pathCities.IsOccupied)
                {
                    // The route passes when no color is forced, when the forced color matches the
                    // route, or when the forced color is Joker, which fits any route.
                    bool rightColor = !forcedCardColor.HasValue || (pathCities.Color == forcedCardColor && forcedCardColor.HasValue) || (forcedCardColor == CardColor.Joker && forcedCardColor.HasValue);
                    bool hasEnoughCards = GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities, out countColoredCards, out countJokerCards, out remainingCards);
                    if(!hasEnoughCards || !hasEnoughWagon || !canPlaceCards || !rightColor)
                    {
                        // Cannot occupy it, so display a lock
                        for (int i = 0; i < pathCities.Tiles.Length; i++)
                        {
                            // Reuses a hidden lock first, then one that is still fading out. If
                            // none is free, that tile gets no lock.
                            Lock lockHUD = ui.Locks.Find(l => l.Visibility == Visibility.Hidden);
                            if (lockHUD == null)
                            {
                                lockHUD = ui.Locks.Find(l => l.Visibility == Visibility.Hiding);
                            }
                            if (lockHUD != null)
                            {
                                lockHUD.transform.SetParent(pathCities.Tiles[i].transform);
                                lockHUD.transform.position = pathCities.Tiles[i].transform.position + new Vector3(0, 1, 0);
                                // A render queue of 5000 draws the lock after the board geometry,
                                // so tiles do not hide it.
                                lockHUD.ui.MeshRenderer.material.renderQueue = 5000;
                                lockHUD.Show();
                            }
                        }
                    }
                    else
                    {
                        // Show wagon shadows
                        pathCities.ShowRail(GameManager.Instance.CurrentPlayer, true);
                    }
                }
            }

            // Locks and shadows stay visible. Only the card-hand part below is skipped.
            if(!canPlaceCards)
                yield break;

            // This temporary state blocks input while the tile bounce and card hands play. It
            // returns to PathSelected at the end.
            GameManager.Instance.SetState(GameState.PathSelected_CardHandAnim);

            foreach (PathCities pathCities in pathTrigger.PathsCities)
            {
                for (int i = 0; i < pathCities.Tiles.Length; i++)
                {
                    // Each tile rises 1.5 and falls back, starting 0.1 s after the previous one,
                    // which makes a wave along the route.
                    pathCities.Tiles[i].transform.DOLocalMoveY(1.5f, 0.2f).SetLoops(2, LoopType.Yoyo).SetDelay(0.1f * i);
                }
            }

            // Show CardHand effects                    
            if (!forcedCardColor.HasValue)
            {
                // Sorts the trigger's own list in place. DeselectPathTriggerAsync later re-sorts
                // and reverses this same list.
                pathTrigger.PathsCities.Sort(new PathCitiesComparer());

                // Train card plus one effect
                foreach (PathCities pathCities in pathTrigger.PathsCities)
                {
                    if (pathCities.IsOccupied)
                        continue;

                    bool hasEnoughCards = GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities, out countColoredCards, out countJokerCards, out remainingCards);
                    // No colored cards means the route would be paid with jokers only. The deck
                    // for the route color is forced visible so the card hand has a deck to sit on.
                    if (hasEnoughCards && countColoredCards == 0)
                    {
                        RefreshWagonDeckPick(pathCities.Color, true);
                        yield return new WaitForSeconds(0.4f);
                    }
                }

                foreach (PathCities pathCities in pathTrigger.PathsCities)
                {
                    if (pathCities.IsOccupied)
                        continue;

                    bool hasEnoughCards = GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities, out countColoredCards, out countJokerCards, out remainingCards);
                    if (hasEnoughCards)
                    {
                        WagonDeck wagonDeck = ui.WagonDecks.Find(wd => wd.Color == pathCities.Color);
                        // Needs a hidden CardHand for each affordable route of the trigger.
                        CardHand cardHand = ui.CardHands.Find(ch => !ch.Visible);
                        cardHand.Init(pathCities.Color, countColoredCards, countJokerCards);
                        cardHand.transform.position = wagonDeck.transform.position;

                        cardHand.transform.SetParent(wagonDeck.transform);
                        cardHand.Show();
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }

            // Animations
            foreach (PathCities pathCities in pathTrigger.PathsCities)
            {
                if (!pathCities.IsOccupied && GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities))
                    pathCities.BreathingTiles();
            }

            GameManager.Instance.SetState(GameState.PathSelected);
        }
        #endregion

        #region Wagons
        public void PlaceWagonOnPath(PathCities pathCities)
        {
            StartCoroutine(PlaceWagonOnPathAsync(pathCities));
        }

        private IEnumerator PlaceWagonOnPathAsync(PathCities pathCities)
        {
            GameManager.Instance.SetState(GameState.CardHand_Picked);

            GameManager.Instance.CurrentPlayer.AddPathCities(pathCities);
            // Occupied is set before HideRail, which only hides unoccupied routes, so the chosen
            // route keeps its rail.
            pathCities.Occupied = GameManager.Instance.CurrentPlayer;

            SetBackButtonVisibility(false);

            HideRail();
            HideLocks();

            // Destroy all cardsHand not used
            foreach (PathCities pc in pathCities.PathTrigger.PathsCities)
            {
                // Card hands are matched by color, so two routes of one trigger with the same
                // color would share one hand.
                CardHand cardHand = ui.CardHands.Find(ch => ch.Visible && ch.CardColor == pc.Color);
                if(cardHand != null)
                {
                    if (pc == pathCities)
                        cardHand.Use();
                    else
                        cardHand.Hide();
                }
            }

            pathCities.StopBreathingTiles();

            int countColoredCards = 0;
            int countJokerCards = 0;
            int remainingCards = 0;

            // Waits 0.2 s per tile while the card hand is used. A 3-tile route waits 0.6 s.
            yield return new WaitForSeconds(0.2f * pathCities.Tiles.Length);

            // Train card plus one effect
            GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities, out countColoredCards, out countJokerCards, out remainingCards);

            Debug.LogFormat("{0} put {1} {2} and {3} joker on wagon{4} on {5} -> {6}", GameManager.Instance.CurrentPlayer.DataPlayer.name, countColoredCards, pathCities.Color, countJokerCards, pathCities.Tiles.Length == 1 ? string.Empty : "s", pathCities.PathTrigger.CityA.name, pathCities.PathTrigger.CityB.name);

            for (int i = 0; i < pathCities.Tiles.Length; i++)
            {
                CardColor cardColor = pathCities.Color;
                // Colored cards are spent first and jokers after. Four tiles with 3 colored and 1
                // joker remove three colored cards, then one joker.
                if (countColoredCards <= 0)
                    cardColor = CardColor.Joker;

                GameManager.Instance.CurrentPlayer.RemoveTrainCard(cardColor);
                RefreshWagonDeckPick(cardColor, false);
                // The discard pile stores colors as their integer enum value.
                GameManager.Instance.Session.TrainCardsDiscardsPile.Add((int)cardColor);
                countColoredCards--;

                yield return new WaitForSeconds(0.1f);
            }

            foreach (PathCities pc in pathCities.PathTrigger.PathsCities)
            {
                if (pc != pathCities)
                {
                    RefreshWagonDeckPick(pc.Color, false);
                    pc.StopBreathingTiles();
                }
            }

            yield return new WaitForSeconds(0.5f);
            
            // The wagons start from the locomotive in the HUD. Bots start from their score token
            // instead, in ShowAIMoveAsync.
            yield return PutWagonAsync(pathCities, ui.Locomotive.transform, ui.WagonSpeed);
            
            GameManager.Instance.SelectedPath = null;
            CameraManager.Instance.ZoomOut(false);
            SetBackButtonVisibility(false);
            yield return new WaitForSeconds(1);

            GameManager.Instance.CurrentPlayer.LastAction = ActionType.PutWagonOnBoard;
            yield return GameManager.Instance.CheckEndTurn();
        }

        public IEnumerator PutWagonAsync(PathCities pathCities, Transform hud, float speed)
        {
            // Start sfx
            StartCoroutine(RailWaySelectedSoundAsync(0.3f));

            // Display construction effect
            foreach (Tile tile in pathCities.Tiles)
            {
                ParticleSystemDestroyer particle = ui.CacheParticleSystems.Find(tc => !tc.gameObject.activeInHierarchy);
                if (particle != null)
                {
                    particle.transform.position = tile.transform.position + new Vector3(0, 0.6f, 0);
                    particle.StartParticleSystem();
                }
            }

            // Show wagon
            pathCities.ShowRail(GameManager.Instance.CurrentPlayer, true);

            // Calculate start position
            Vector3 viewportPosHUD = ui.HUDCamera.WorldToViewportPoint(hud.position);
            // The HUD position is taken through the viewport into main-camera world space at depth
            // -10, so the wagons seem to leave the HUD.
            Vector3 startPosition = ui.MainCamera.ViewportToWorldPoint(new Vector3(viewportPosHUD.x, viewportPosHUD.y, -10));

            // Get distance for each tile
            SortedList<float, Tile> dicTilesDistance = new SortedList<float, Tile>();
            foreach (Tile tile in pathCities.Tiles)
            {
                float distance = Vector3.Distance(tile.transform.position, startPosition);
                // The SortedList is keyed by distance. Two tiles at exactly the same distance make
                // Add throw an ArgumentException.
                dicTilesDistance.Add(distance, tile);
            }

            // The number of wagon displayed, it will help to know when all animation has been completed
            int countWagon = dicTilesDistance.Count;

            // Add animation of each tile
            float duration = 0f;
            // Iterates from the largest distance down, so the wagon farthest from the start leaves
            // first.
            for (int i = dicTilesDistance.Count - 1; i >= 0; i--)
            {
                Tile tile = dicTilesDistance.Values[i];
                Wagon wagon = tile.Wagon;
                wagon.Init(GameManager.Instance.CurrentPlayer);

                wagon.gameObject.SetActive(true);
                wagon.Renderer.sortingLayerID = TopLayer;

                Vector3 scale = wagon.transform.localScale;
                Vector3 position = wagon.transform.position;
                wagon.transform.SetParent(tile.transform.parent);
                wagon.transform.position = startPosition;
                wagon.transform.localScale = Vector3.one * 0.05f;

                float distance = Vector3.Distance(tile.transform.position, hud.position);
                
                // The speed is in seconds per world unit. At 0.007 and a distance of 100, the
                // flight takes 0.7 s. This distance is measured to the HUD transform, not to
                // startPosition.
                duration = speed * distance;
                wagon.transform.DOMove(position, duration).SetEase(Ease.InOutCubic);
                wagon.transform.DOScale(scale, duration);
                tile.transform.DOScale(0, duration);

                // When the wagon lands, the tile mesh is hidden and the wagon returns to the
                // default sorting layer.
                this.Invoke(t =>
                {
                    tile.MeshRenderer.enabled = false;

                    wagon.Renderer.sortingLayerID = DefaultLayer;

                    countWagon--;
                }, tile, duration);

                // One wagon is removed from the player's stock for each tile.
                GameManager.Instance.CurrentPlayer.CountTrain--;

                // If it's a bot player there is no locomotive, so refresh the number of train card deck on the HUD here
                if (!GameManager.Instance.CurrentPlayer.IsBot)
                    RefreshLocomotive();
                else
                {
                    // Remove train card
                    GameManager.Instance.CurrentPlayer.RemoveTrainCard(pathCities.Color);

                    // Refresh the player summary to show the new number of train cards
                    PlayerSummary playerSummary = ui.PlayerSummaries.Find(ps => ps.Player == GameManager.Instance.CurrentPlayer);
                    playerSummary.Refresh(GameManager.Instance.CurrentPlayer);
                }

                yield return new WaitForSeconds(ui.BetweenWagonDuration);
            }

            // Wait
            if (duration > ui.BetweenWagonDuration)
                yield return new WaitForSeconds(duration - ui.BetweenWagonDuration);
            yield return new WaitForSeconds(0.65f);
        }

        private IEnumerator RailWaySelectedSoundAsync(float duration)
        {
            SoundManager.Instance.PlayTurnAction();
            yield return new WaitForSeconds(duration);
            SoundManager.Instance.PlayConstuction();
        }
        #endregion

        #region Interactivity
        /// <summary>
        /// Hide the rail
        /// </summary>
        public void HideRail()
        {
            if (GameManager.Instance.SelectedPath != null)
                GameManager.Instance.SelectedPath.PathsCities.FindAll(pc => !pc.IsOccupied).ForEach(pc => pc.HideRail());
        }

        /// <summary>
        /// Deselect last PathTrigger selected
        /// </summary>
        public void DeselectPathTrigger(bool hideWagonDeck = true)
        {
            StartCoroutine(DeselectPathTriggerAsync(hideWagonDeck));
        }

        /// <summary>
        /// Deselect last PathTrigger selected
        /// </summary>
        public IEnumerator DeselectPathTriggerAsync(bool hideWagonDeck = true)
        {
            // If there is no path selected ignore request
            if (GameManager.Instance.SelectedPath == null)
                yield break;

            // This is the trigger's own list. Sort followed by Reverse leaves it in the opposite
            // order to the one used in SelectPathTriggerAsync.
            List<PathCities> pathsCities = GameManager.Instance.SelectedPath.PathsCities;
            pathsCities.Sort(new PathCitiesComparer());
            pathsCities.Reverse();

            bool jokerUsed = false;
            
            // Remove locks
            HideLocks();

            // Remove rail
            HideRail();


            // Reset selected path
            GameManager.Instance.SelectedPath = null;
            
            // Stop animation on all Tiles
            foreach (PathCities pc in pathsCities)
                pc.StopBreathingTiles();

            // While a selected card is being dragged, the card hands and decks are left for that
            // flow.
            if (!_isSelectedCardVisible)
            {
                // Remove cardhand tokens
                foreach (PathCities pathCities in pathsCities)
                {
                    int countColoredCards = 0;
                    int countJokerCards = 0;
                    int remainingCards = 0;
                    bool hasEnoughCards = GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities, out countColoredCards, out countJokerCards, out remainingCards);

                    if (hasEnoughCards)
                    {
                        // Records whether any affordable route would have been paid with jokers
                        // only. Those are the decks forced visible at selection.
                        jokerUsed |= countColoredCards == 0;
                        CardHand cardHand = ui.CardHands.Find(ch => ch.Visible && ch.CardColor == pathCities.Color);
                        if(cardHand != null)
                        {
                            cardHand.Hide();

                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                }

                // The forced decks are refreshed without forceVisible, so the empty ones hide
                // again. This is skipped when hideWagonDeck is false.
                if (jokerUsed && hideWagonDeck)
                {
                    yield return new WaitForSeconds(0.75f);

                    foreach (PathCities pathCities in pathsCities)
                    {
                        int countColoredCards = 0;
                        int countJokerCards = 0;
                        int remainingCards = 0;
                        bool hasEnoughCards = GameManager.Instance.CurrentPlayer.HasEnoughCards(pathCities, out countColoredCards, out countJokerCards, out remainingCards);

                        if (hasEnoughCards && countColoredCards == 0)
                        {                        
                            RefreshWagonDeckPick(pathCities.Color, false);
                            
                            yield return new WaitForSeconds(0.4f);
                        }
                    }
                }
            }
        }
        #endregion

        #region Refresh elements
        /// <summary>
        /// Refresh all GameView elements
        /// </summary>
        public IEnumerator RefreshPlayerInfosAsync()
        {
            GameManager.Instance.SetState(GameState.Distribution);

            // Enter animation of HUD
            ui.HUDAnimator.SetTrigger("Enter");

            // Gives the HUD animator one physics step to take the "Enter" trigger before the
            // refreshes run.
            yield return new WaitForFixedUpdate();

            // Refresh
            RefreshLocomotive();
            RefreshWagonDeck();
            // The score and objective refreshes run in parallel, and this method does not wait for
            // them.
            StartCoroutine(RefreshScoreAsync(false));
            StartCoroutine(RefreshObjectivesAsync());
            RefreshLastWagonsOnBoard();
            RefreshLocomotive();
            
            // Wait
            yield return new WaitForSeconds(1.5f);

            SetUIVisible();

            // Wait
            yield return new WaitForSeconds(0.5f);

            // Distribution
            if (GameManager.Instance.CurrentPlayer.FirstTurn)
                yield return FirstDistributionAsync();

            // Objectives are checked only after the optional 4-card first distribution.
            yield return GameManager.Instance.CheckObjectiveToPickAndCompleted();

            // FirstTurn is cleared only here, after both the distribution and the objective check.
            GameManager.Instance.CurrentPlayer.FirstTurn = false;
            GameManager.Instance.SetState(GameState.ZoomOut);
        }

        /// <summary>
        /// Draw 4 train cards for the first turn
        /// </summary>
        public IEnumerator FirstDistributionAsync()
        {
            GameManager.Instance.SetState(GameState.Distribution);

            // Show only deck used
            foreach (WagonDeck wd in ui.WagonDecks)
            {
                // At this point only colors the player already holds are shown. The picks below
                // reveal the rest through RefreshWagonDeckPick.
                if (GameManager.Instance.CurrentPlayer.GetQuantityTrainCard(wd.Color) > 0)
                    wd.SetVisible();
                else
                    wd.SetInvisible();
            }

            // Show the 4 wagon cards starting animation
            yield return PickTrainCardsAsync(true);
        }

        /// <summary>
        /// Display new objective card after completion (without loop animation)
        /// </summary>
        public IEnumerator ShowNewObjectiveCardAsync(DataObjectiveCard objectiveCard)
        {
            // Init the objective card to be displayed with the datas
            ui.PauseButton.interactable = false;
            ui.CompletedObjectiveCard.Init(objectiveCard);
            ui.TextCoastToCoast.gameObject.SetActive(false);
            ui.CompletedObjectiveCardAnimator.SetTrigger("PickNewObjectiveAfterCompleted");
            yield return new WaitForSeconds(2.5f);

            yield return RefreshObjectivesAsync();

            yield return new WaitForSeconds(0.5f);
            ui.PauseButton.interactable = true;
        }

        /// <summary>
        /// Refresh objectives markers and city breathing effects
        /// </summary>
        public IEnumerator RefreshObjectivesAsync()
        {
            // No objectives UI for the player
            if (GameManager.Instance.CurrentPlayer.IsBot)
                yield break;

            // If objectives has been changed, hide the old marker
            bool hideObjectiveMarker = false;
            // The non-short-circuit |= makes all four markers run HideIfNotInObjectives, even
            // after one has returned true.
            hideObjectiveMarker |= ui.ObjectiveMarker1A.HideIfNotInObjectives(GameManager.Instance.CurrentPlayer.DataObjectivesCards);
            hideObjectiveMarker |= ui.ObjectiveMarker1B.HideIfNotInObjectives(GameManager.Instance.CurrentPlayer.DataObjectivesCards);
            hideObjectiveMarker |= ui.ObjectiveMarker2A.HideIfNotInObjectives(GameManager.Instance.CurrentPlayer.DataObjectivesCards);
            hideObjectiveMarker |= ui.ObjectiveMarker2B.HideIfNotInObjectives(GameManager.Instance.CurrentPlayer.DataObjectivesCards);

            // Delay to display the marker if previous markers disappears
            if (hideObjectiveMarker)
                yield return new WaitForSeconds(0.5f);

            // Deselect objectives on the map
            MapGameView.Instance.ui.Cities.ForEach(c => c.Deselect());

            List<List<ObjectiveMarker>> markers = new List<List<ObjectiveMarker>>();
            markers.Add(new List<ObjectiveMarker>() { ui.ObjectiveMarker1A, ui.ObjectiveMarker1B });
            markers.Add(new List<ObjectiveMarker>() { ui.ObjectiveMarker2A, ui.ObjectiveMarker2B });

            // Refresh objectives and display them
            for (int i = 0; i < GameManager.Instance.CurrentPlayer.DataObjectivesCards.Count; i++)
            {
                DataObjectiveCard dataObjectiveCard = GameManager.Instance.CurrentPlayer.DataObjectivesCards[i];

                // Don't process it if it's already shown
                bool objectiveIsShown = markers.Exists(marker => marker[0].ContainsObjectiveCard(dataObjectiveCard));
                if (objectiveIsShown)
                    continue;

                // If it's the second objective and it's not the first turn wait a little
                if (i == 1 && !GameManager.Instance.CurrentPlayer.FirstTurn)
                    yield return new WaitForSeconds(ui.DelayBreatheMarkerSecondObjective);

                // Takes the first pair whose marker has no card. If both pairs are in use, the
                // objective gets no marker.
                List<ObjectiveMarker> markersFree = markers.Find(marker => !marker[0].HaveObjectiveCard());

                if (markersFree != null)
                {
                    for (int j = 0; j < markersFree.Count; j++)
                    {
                        ObjectiveMarker objectiveMarker = markersFree[j];

                        // Marker A goes on City1 and marker B on City2.
                        City city = MapGameView.Instance.ui.Cities.Find(c => c.DataCity == (j == 0 ? dataObjectiveCard.City1 : dataObjectiveCard.City2));

                        // Move the marker to the city
                        objectiveMarker.transform.SetParent(city.Socle.transform);
                        objectiveMarker.transform.localPosition = Vector3.zero;
                        objectiveMarker.Show(dataObjectiveCard);

                        // Select the objectives city on the map
                        Invoke(city.Select, 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Refresh the locomotive with the player datas
        /// </summary>
        public void RefreshLocomotive()
        {
            // At this moment the locomotive is hidden, so let's show it before everything
            ui.Locomotive.gameObject.SetActive(true);

            // Change player datas
            ui.HUDTokenPortrait.sprite = GameManager.Instance.CurrentPlayer.DataPlayer.PortraitToken;
            ui.HUDMiniWagon.sprite = GameManager.Instance.CurrentPlayer.DataPlayer.MiniWagon;
            ui.HUDCountWagon.text = GameManager.Instance.CurrentPlayer.CountTrain.ToString();
        }

        /// <summary>
        /// Refresh wagon decks
        /// </summary>
        public void RefreshWagonDeck()
        {
            // Get a list of card colors sorted on HUD -> base on enum, ordered by color
            List<CardColor> wagonDecksToDisplay = GameManager.Instance.CurrentPlayer.QuantityTrainCards.FindAll(qtc => qtc.Quantity > 0).ConvertAll(qtc => qtc.CardColor);
            wagonDecksToDisplay.Sort();

            // Reset all train deck, hide them
            ui.WagonDecks.ForEach(wd => wd.SetInvisible());

            // Then for each color to show, refresh its quantity and move it to the anchor collection with its index
            int deckIndex = 1;
            foreach (CardColor cardColor in wagonDecksToDisplay)
            {
                WagonDeck wagonDeck = ui.WagonDecks.Find(wd => wd.Color == cardColor);

                wagonDeck.Refresh();

                // The deck is deactivated while it is reparented and reactivated afterwards, which
                // restarts its components at the new anchor.
                wagonDeck.gameObject.SetActive(false);
                wagonDeck.transform.SetParent(ui.AnchorWagonDecks[deckIndex]);
                wagonDeck.transform.localPosition = Vector3.zero;
                wagonDeck.SetVisible();
                wagonDeck.Index = deckIndex;

                wagonDeck.gameObject.SetActive(true);

                deckIndex++;
            }
        }

        /// <summary>
        /// Refresh a specific wagon deck with pick animation if needed
        /// </summary>
        public void RefreshWagonDeckPick(CardColor cardColor, bool forceVisible = false)
        {
            // Update the quantity of that card wagon color
            int quantity = GameManager.Instance.CurrentPlayer.GetQuantityTrainCard(cardColor);
            WagonDeck wagonDeck = ui.WagonDecks.Find(wd => wd.Color == cardColor);
            wagonDeck.Refresh();

            // If the wagon deck is hidden and has cards, display it
            if ((!wagonDeck.IsVisible) && (quantity > 0 || forceVisible))
            {
                // Place the wagon deck on its anchor
                int wagonDeckIndex = ui.WagonDecks.FindAll(wd => wd.IsVisible && wd.Color < wagonDeck.Color).Count;

                wagonDeck.gameObject.SetActive(false);
                wagonDeck.transform.SetParent(ui.AnchorWagonDecks[wagonDeckIndex + 1]);
                wagonDeck.transform.localPosition = Vector3.zero;
                wagonDeck.Index = wagonDeckIndex + 1;
                wagonDeck.gameObject.SetActive(true);

                // Show wagon deck
                wagonDeck.Show();

                // Refresh position of other wagon decks
                List<WagonDeck> wagonDecks = ui.WagonDecks.FindAll(wd => wd.IsVisible && wd.Color > wagonDeck.Color);
                // Each deck of a higher color slides one anchor to the right, taken from its
                // current Index.
                for (int i = 0; i < wagonDecks.Count; i++)
                {
                    Transform wagonDeckAnchor = ui.AnchorWagonDecks[wagonDecks[i].Index + 1];
                    wagonDecks[i].TranslateToRight(wagonDeckAnchor);
                }
            }
            else if(wagonDeck.IsVisible && quantity == 0 && !forceVisible)
            {
                // Hide wagon deck
                wagonDeck.Hide();

                // The remaining decks close the gap after 0.5 s, once the hide animation has
                // played.
                Invoke(() => 
                {
                    // Refresh other wagon decks position
                    List<WagonDeck> wagonDecks = ui.WagonDecks.FindAll(wd => wd.IsVisible && wd.Color > wagonDeck.Color);
                    for (int i = 0; i < wagonDecks.Count; i++)
                    {
                        Transform wagonDeckAnchor = ui.AnchorWagonDecks[wagonDecks[i].Index - 1];
                        wagonDecks[i].TranslateToLeft(wagonDeckAnchor);
                    }
                }, 0.5f);
            }
        }

        /// <summary>
        /// Refresh the player score, the player slot and the crown on the score track
        /// </summary>
        public IEnumerator RefreshScoreAsync(bool animation = false)
        {
            int maxScore = 0;
            int score = 0;
            int countPlayerSamePosition = 0;
            RectTransform tokenPlayer = null;
            Dictionary<int, int> dicScorePosition = new Dictionary<int, int>();

            // Change UI for animation, showing track on center
            if (animation)
            {
                Instance.ui.PauseButton.interactable = false;
                ui.ScoreCanvas.sortingLayerName = "Front";
                ui.ScoreCanvas.sortingOrder = 11;
                ui.ScoreTrack.CenterOnScreen();
                yield return new WaitForSeconds(0.4f);
            }

            ui.ScorePlayerTokens.ForEach(spt => spt.gameObject.SetActive(false));

            // The order of display depends on the current player, from bottom to top (last player playing -> first player playing)
            List<int> indexPlayer = new List<int>();
            int indice = GameManager.Instance.Session.CurrentPlayerIndex;
            for (int i = 0; i < GameManager.Instance.Session.Players.Count; i++)
            {
                indexPlayer.Add(indice);
                indice--;
                if (indice < 0)
                    indice = GameManager.Instance.Session.Players.Count - 1;
            }

            // We need the reverse order of indice to arrange the players on the score track
            indexPlayer.Reverse();
            for (int i = 0; i < indexPlayer.Count; i++)
            {
                Player player = GameManager.Instance.Session.Players[indexPlayer[i]];
                
                tokenPlayer = ui.ScorePlayerTokens[player.DataPlayer.AvatarId];
                // The score is the number of completed objectives, capped at 6. Score s uses
                // ScoreAnchors[s - 1], and a score of 0 hides the token.
                score = Math.Min(player.DataObjectivesCardsCompleted.Count, 6);

                // Refresh the maxScore if needed
                maxScore = Math.Max(maxScore, score);

                // Management of players with the same score to be displayed on the same anchor with a small delta
                if (dicScorePosition.ContainsKey(score))
                {
                    countPlayerSamePosition = dicScorePosition[score];
                    dicScorePosition[score] += 1;
                }
                else
                {
                    countPlayerSamePosition = 0;
                    dicScorePosition.Add(score, 1);
                }

                // Serialize the token of the player
                tokenPlayer.SetSiblingIndex(i);
                tokenPlayer.gameObject.SetActive(true);

                // Item1 tells whether the breathing is running. The tween is created once per
                // player and replayed or rewound after that.
                if (!_dicTokenBreathing.ContainsKey(player))
                    _dicTokenBreathing.Add(player, new Assets.Code.Utils.Tuple<bool, Tweener>(false, null));

                // Optionnal animation, breathing effect
                Assets.Code.Utils.Tuple<bool, Tweener> tokenBreathing = _dicTokenBreathing[player];
                if (player == GameManager.Instance.CurrentPlayer)
                {
                    if (!tokenBreathing.Item1)
                    {
                        if(tokenBreathing.Item2 == null)
                        {
                            // Breathes between 1 and 1.2 forever. Only the current player's token
                            // breathes.
                            tokenBreathing.Item2 = tokenPlayer.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic).ChangeStartValue(1f);
                        }
                        else
                        {
                            tokenBreathing.Item2.PlayForward();
                        }
                        tokenBreathing.Item1 = true;
                    }
                }
                else if (tokenBreathing.Item1)
                {
                    if (tokenBreathing.Item2 != null)
                    {
                        tokenBreathing.Item2.SmoothRewind();
                    }

                    tokenBreathing.Item1 = false;
                }
                
                // Only display the player if it has score
                if (score > 0)
                {
                    Vector3 finalePosition = ui.ScoreAnchors[score - 1].position + ui.ScoreDeltaPosition * countPlayerSamePosition;

                    // Animation
                    if (animation && finalePosition != tokenPlayer.transform.position && player == GameManager.Instance.CurrentPlayer)
                    {
                        // If the player has the match score, the crown is coming back with a little delay
                        if (score == maxScore)
                        {
                            Sequence seqCrown = DOTween.Sequence();

                            seqCrown.Append(ui.ScoreCrown.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
                            {
                                    ui.ScoreCrown.SetParent(tokenPlayer);
                                    ui.ScoreCrown.localPosition = ui.ScoreCrownDeltaPosition;
                                    ui.ScoreCrown.rotation = Quaternion.Euler(0, 0, 25);
                                    ui.ScoreCrown.gameObject.SetActive(true);
                            }));

                            seqCrown.AppendInterval(0.4f);

                            seqCrown.Append(ui.ScoreCrown.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic).OnPlay(() =>
                            {
                                SoundManager.Instance.PlayPlayerWinCrown();
                                ui.ScoreParticles.transform.position = finalePosition;
                                ui.ScoreParticlesDestroyer.StartParticleSystem();

                            }));

                            seqCrown.AppendInterval(0.3f).OnComplete(() =>
                            {
                                ui.ScoreParticlesDestroyer.StopParticleSystem();
                            });

                            // Play the animation
                            seqCrown.Play();
                        }

                        // The breathing is rewound so the jump scale starts from 1, and marked
                        // stopped so the next refresh plays it again.
                        tokenBreathing.Item2.SmoothRewind();
                        tokenBreathing.Item1 = false;

                        Sequence seqToken = DOTween.Sequence();
                        seqToken.PrependInterval(0.25f);
                        seqToken.Append(tokenPlayer.DOScale(1.5f, 0.2f).SetEase(Ease.InOutCubic).OnPlay(() =>
                        {
                            SoundManager.Instance.PlayPlayerJump();
                        }));
                        seqToken.Join(tokenPlayer.DOMove(finalePosition, 0.2f).SetEase(Ease.InOutCubic));
                        seqToken.Append(tokenPlayer.DOScale(1f, 0.2f).SetEase(Ease.InOutCubic));
                        seqToken.SetAutoKill();

                        // Play the animation
                        seqToken.Play();

                        // Wait
                        yield return new WaitForSeconds(1.4f);
                    }
                    // No animation, just position the token and the crown
                    else
                    {
                        tokenPlayer.transform.position = finalePosition;

                        if (score == maxScore)
                        {
                            ui.ScoreCrown.SetParent(tokenPlayer);
                            ui.ScoreCrown.localPosition = ui.ScoreCrownDeltaPosition;
                            ui.ScoreCrown.rotation = Quaternion.Euler(0, 0, 25);
                            ui.ScoreCrown.gameObject.SetActive(true);
                        }
                    }
                }
            }

            // Change UI for animation, showing track on center
            if (animation)
            {
                Instance.ui.PauseButton.interactable = true;
                ui.ScoreTrack.ShowNormal();
                yield return new WaitForSeconds(ui.ScoreTrack.CenteringDuration);
                ui.ScoreCanvas.sortingLayerName = "Default";
                ui.ScoreCanvas.sortingOrder = 0;
            }
        }

        private PathCities GetPathCitiesFromPathCitiesSaved(PathCitiesSaved pathCitiesSaved)
        {
            PathTrigger pathTrigger = MapGameView.Instance.ui.PathsTrigger.Find(pt => pt.CityA == pathCitiesSaved.CityA && pt.CityB == pathCitiesSaved.CityB);
            // Parallel routes between the same two cities are told apart by their color.
            PathCities pathCities = pathTrigger.PathsCities.Find(pc => pc.Color == pathCitiesSaved.CardColor);

            return pathCities;
        }

        public void RefreshLastWagonsOnBoard()
        {
            // Restart all sequences
            _wagonSequences.ForEach(ls => ls.Item2.ForEach(s => s.Restart(true)));

            for (int i = 0; i < GameManager.Instance.Session.Players.Count; i++)
            {
                Player player = GameManager.Instance.Session.Players[i];

                PathCities lastPathCities = null;

                // Unprocessed wagon?
                bool destroySequences = false;
                bool processNewPathCities = false;

                // If the player has made an action to put a wagon on board then process
                if ((player.LastAction & ActionType.PutWagonOnBoard) == ActionType.PutWagonOnBoard)
                {
                    // PathCities not processed, so proces it
                    lastPathCities = GetPathCitiesFromPathCitiesSaved(player.PathCitiesSaved.Last());
                    // We need to manage all wagons, so delete wagons not processed
                    if (!_wagonSequences.Exists(s => s.Item1 == lastPathCities))
                    {
                        destroySequences = true;
                        processNewPathCities = true;
                    }
                }
                else destroySequences = true;

                // Remove all unused sequence
                if (destroySequences)
                {
                    // Finds the player's previous pulse through the route's occupant, so each
                    // player keeps at most one pulsing route.
                    Assets.Code.Utils.Tuple<PathCities, List<Sequence>> sequences = _wagonSequences.Find(s => s.Item1.Occupied == player);
                    if(sequences != null)
                    {
                        sequences.Item2.ForEach(s => s.Kill(true));
                        _wagonSequences.Remove(sequences);
                    }
                }

                // Initialize players with last wagons
                if(processNewPathCities)
                {
                    List<Sequence> sequences = new List<Sequence>();
                    _wagonSequences.Add(new Assets.Code.Utils.Tuple<PathCities, List<Sequence>>(lastPathCities, sequences));

                    for (int wagonIndex = 0; wagonIndex < lastPathCities.Tiles.Length; wagonIndex++)
                    {
                        // Wagons start 0.2 s apart. Each loop pads with LoopDurationWagon minus
                        // that delay, so every loop has the same period. With the defaults, wagon
                        // 2 pads 0.6 s.
                        float delayBetweenWagon = ui.DelayBetweenWagon * wagonIndex;
                        Transform wagonT = lastPathCities.Tiles[wagonIndex].Wagon.transform;
                        float localScale = wagonT.localScale.x;
                        Sequence seq = DOTween.Sequence()
                            .Append(wagonT.DOScale(localScale * ui.MaxScaleWagon, ui.ScaleDurationWagon).SetEase(Ease.InOutCubic).SetLoops(2, LoopType.Yoyo).SetDelay(delayBetweenWagon)).AppendInterval(ui.LoopDurationWagon - delayBetweenWagon).SetLoops(-1);

                        sequences.Add(seq);
                    }
                }
            }

            // Restart all sequences
            _wagonSequences.ForEach(ls => ls.Item2.ForEach(s => s.Restart(true)));
        }

        public void PauseLastWagonsOnBoard()
        {
            // Rewind returns the wagons to their resting scale without killing the sequences, so
            // RefreshLastWagonsOnBoard can restart them.
            _wagonSequences.ForEach(ls => ls.Item2.ForEach(s => s.Rewind(true)));
        }

        /// <summary>
        /// Display an animation when an objective is complete
        /// </summary>
        public IEnumerator ObjectiveCompletedAsync(List<DataObjectiveCard> completedObjectives)
        {
            GameManager.Instance.SetState(GameState.ObjectiveCompleted);
            ui.PauseButton.interactable = false;

            PauseLastWagonsOnBoard();

            float cityWaypointduration = 1.5f;
            float tileWaypointduration = 0.3f;

            foreach (DataObjectiveCard completedObjective in completedObjectives)
            {
                SoundManager.Instance.PlayObjectiveCompleteJingle();

                // Calculate distances
                DijkstraResolution resolution = new DijkstraResolution();
                // Returns the cities along the player's completed route in order. The first city
                // is zoomed to directly, and the others become camera waypoints.
                List<DijkstraCell> cities = resolution.Compute(MapGameView.Instance.ui.PathsTrigger, completedObjective, true, GameManager.Instance.CurrentPlayer);

                List<Vector3> cameraPosition = new List<Vector3>();
                List<int> citiesIndexWaypoint = new List<int>();

                float tileCount = 0;

                for (int i = 0; i < cities.Count; i++)
                {
                    DataCity dataCityA = cities[i].Cell.City;
                    City cityA = MapGameView.Instance.ui.Cities.Find(c => c.DataCity == dataCityA);

                    if (i == 0)
                        CameraManager.Instance.ZoomInTo3DPoint(cityA.transform.position);
                    else
                    {
                        cameraPosition.Add(CameraManager.Instance.GetCameraZoomInPosition3D(cityA.transform.position, true));
                        citiesIndexWaypoint.Add(cameraPosition.Count - 1);
                    }

                    if (i + 1 < cities.Count)
                    {
                        DataCity dataCityB = cities[i + 1].Cell.City;

                        // A trigger matches when it links both cities in either direction. The
                        // player's own route of that trigger is the one that is walked.
                        PathTrigger pathTrigger = MapGameView.Instance.ui.PathsTrigger.Find(pt => (pt.CityA == dataCityA || pt.CityB == dataCityA) && (pt.CityA == dataCityB || pt.CityB == dataCityB));
                        PathCities pathCities = pathTrigger.PathsCities.Find(pc => pc.Occupied == GameManager.Instance.CurrentPlayer);

                        SortedList<float, Tile> sortedTiles = new SortedList<float, Tile>();
                        // Same distance-keyed SortedList as in PutWagonAsync, so tiles at equal
                        // distances throw on Add.
                        foreach (Tile tile in pathCities.Tiles)
                        {
                            float distance = Vector3.Distance(cityA.transform.position, tile.transform.position);
                            sortedTiles.Add(distance, tile);
                        }

                        foreach (Tile tile in sortedTiles.Values)
                        {
                            cameraPosition.Add(CameraManager.Instance.GetCameraZoomInPosition3D(tile.transform.position, true));
                            tileCount++;
                        }
                    }
                }

                Sequence seqCameraPath = DOTween.Sequence();
                // The duration is 0.3 s per city plus tileWaypointduration per tile. The camera
                // slows to a time scale of 0.2 at each city waypoint except the last, and speeds
                // back up to 1 on the tiles.
                seqCameraPath.Append(ui.MainCamera.transform.DOPath(cameraPosition.ToArray(), cities.Count * 0.3f + tileCount * tileWaypointduration, PathType.CatmullRom, PathMode.Full3D, 2, Color.magenta).SetEase(Ease.Linear).OnWaypointChange((indexWayPoint) =>
                {
                    if (citiesIndexWaypoint.Contains(indexWayPoint) && citiesIndexWaypoint.Last() != indexWayPoint)
                    {
                        DOTween.To(() => seqCameraPath.timeScale, x => seqCameraPath.timeScale = x, 0.2f, 0.1f);
                    }
                    else if (seqCameraPath.timeScale != 1)
                    {
                        DOTween.To(() => seqCameraPath.timeScale, x => seqCameraPath.timeScale = x, 1, 0.1f);
                    }
                }));
                // Adds a 1 s pause before the path, matching the zoom-in on the first city.
                seqCameraPath.PrependInterval(1);
                seqCameraPath.Play();

                bool canContinue = false;
                // The coroutine waits for this flag, so the camera path can outlast the city and
                // wagon bounces below.
                seqCameraPath.OnComplete(() => canContinue = true);

                for (int i = 0; i < cities.Count; i++)
                {
                    DataCity dataCityA = cities[i].Cell.City;
                    City cityA = MapGameView.Instance.ui.Cities.Find(c => c.DataCity == dataCityA);

                    cityA.Bounce();
                    if (dataCityA.BounceSFX)
                    {
                        SoundManager.Instance.Play(dataCityA.BounceSFX, 1f);
                    }
                    // Unlock cities
                    List<DataProps> cityUnlockedDataProps = dataCityA.DataProps.FindAll(dp => dp != null && PersistenceManager.Instance.Parameters.GetCurrentUnlockedProps().UnlockedProps.Exists(up => up.PropName == dp.AwardName));
                    List<Props> cityUnlockedProps = MapGameView.Instance.ui.Props.FindAll(p => !p.IsVisible && cityUnlockedDataProps.Contains(p.DataProps));
                    Props propsToShow = cityUnlockedProps.FindRandom();

                    if (propsToShow != null)
                    {
                        propsToShow.Show();
                    }

                    yield return new WaitForSeconds(cityWaypointduration);

                    if (i + 1 < cities.Count)
                    {
                        DataCity dataCityB = cities[i + 1].Cell.City;

                        // Start animation on tiles
                        PathTrigger pathTrigger = MapGameView.Instance.ui.PathsTrigger.Find(pt => (pt.CityA == dataCityA || pt.CityB == dataCityA) && (pt.CityA == dataCityB || pt.CityB == dataCityB));
                        PathCities pathCities = pathTrigger.PathsCities.Find(pc => pc.Occupied == GameManager.Instance.CurrentPlayer);

                        SortedList<float, Tile> sortedTiles = new SortedList<float, Tile>();
                        foreach (Tile tile in pathCities.Tiles)
                        {
                            float distance = Vector3.Distance(cityA.transform.position, tile.transform.position);
                            sortedTiles.Add(distance, tile);
                        }

                        foreach (Tile tile in sortedTiles.Values)
                        {
                            Wagon wagon = tile.Wagon;
                            float localScale = wagon.transform.localScale.x;

                            wagon.transform.DOScale(localScale * 1.5f, tileWaypointduration).SetEase(Ease.InOutCubic).SetLoops(2, LoopType.Yoyo);

                            yield return new WaitForSeconds(tileWaypointduration);
                        }
                    }
                }

                while (!canContinue)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);

                CameraManager.Instance.ZoomOut(false);

                // Stays off until the 4 s card animation below has played.
                ui.PauseButton.interactable = false;

                yield return new WaitForSeconds(0.5f);

                ui.TextCoastToCoast.gameObject.SetActive(completedObjective.IsCoastToCoast);
                ui.CompletedObjectiveCard.Init(completedObjective);

                ui.CompletedObjectiveCardAnimator.SetTrigger("ObjectiveCompleted");
                yield return new WaitForSeconds(0.5f);
                SoundManager.Instance.PlayObjectiveCompleted();
                // The completed objective card loop animation is 4s
                yield return new WaitForSeconds(4f);
                ui.PauseButton.interactable = true;
            }
        }
        #endregion

        #region Next Player UI
        /// <summary>
        /// Show the new next player popup
        /// </summary>
        public void ShowNextPlayer()
        {
            StartCoroutine(ShowNextPlayerAsync());
        }

        /// <summary>
        /// Show the new next player popup
        /// </summary>
        public IEnumerator ShowNextPlayerAsync()
        {
            // Deselects the cities first so the markers of the previous player are not left
            // highlighted.
            MapGameView.Instance.ui.Cities.ForEach(c => c.Deselect());
            SetUIInvisible();

            if (GameManager.Instance.PreviousPlayer != null && !GameManager.Instance.PreviousPlayer.IsBot)
                ui.HUDAnimator.SetTrigger("Leave");

            yield return new WaitForSeconds(1);

            // Hide old markers
            ui.ObjectiveMarker1A.Hide();
            ui.ObjectiveMarker1B.Hide();
            ui.ObjectiveMarker2A.Hide();
            ui.ObjectiveMarker2B.Hide();

            ShowTransparentBackground();
            yield return RefreshScoreAsync();

            // Pause all wagon animation only for a player with animations
            PauseLastWagonsOnBoard();

            // Solo means exactly one human outside the tutorial. The popup then closes by itself
            // and shows no human variant.
            bool isSoloGame = GameManager.Instance.Session.Players.FindAll(p => !p.IsBot).Count == 1 && PersistenceManager.Instance.InitGameState != InitGameState.Tutorial;
            // The manual fast-forward from ButtonNextPlayer lasts only until a human's turn.
            if(GameManager.Instance.AIQuickSpeedManual)
            {
                if (!GameManager.Instance.CurrentPlayer.IsBot)
                    GameManager.Instance.AIQuickSpeedManual = false;
            }
            UpdateAISpeed();
            ShowTransparentBackground();
            ui.CanvasAnimator.SetBool("ShowNextPlayer", true);
            if(GameManager.Instance.CurrentPlayer.IsBot)
            {
                ui.CanvasAnimator.SetBool("ShowNextPlayerAI", true);
            }
            else if(!isSoloGame)
            {
                ui.CanvasAnimator.SetBool("ShowNextPlayerHuman", true);
            }
            ui.NextPlayerSlot.ui.PlayerNameText.text = GameManager.Instance.CurrentPlayer.Name;
            ui.NextPlayerSlot.ui.FrontTicket.color = GameManager.Instance.CurrentPlayer.DataPlayer.LightColor;
            ui.NextPlayerSlot.ui.Token.color = GameManager.Instance.CurrentPlayer.DataPlayer.Color;
            ui.NextPlayerSlot.ui.PlayerIdText.text = (GameManager.Instance.CurrentPlayer.PlayerId + 1).ToString();
            ui.NextPlayerSlot.ui.PlayerNameText.color = GameManager.Instance.CurrentPlayer.DataPlayer.NameColor;
            ui.NextPlayerSlot.ui.PlayerAvatarIcon.sprite = GameManager.Instance.CurrentPlayer.DataPlayer.Portrait;
            ui.NextPlayerSlot.IsBot = GameManager.Instance.CurrentPlayer.IsBot;
            ui.NextPlayerSlot.AIDifficulty = GameManager.Instance.CurrentPlayer.AIDifficulty;
            ui.NextPlayerSlot.ShowActivated(true);
            SoundManager.Instance.PlaySlowSwishUp();

            if(PersistenceManager.Instance.InitGameState == InitGameState.Tutorial && !GameManager.Instance.CurrentPlayer.IsBot && TutorialManager.Instance.CurrentStep == -1)
            {
                TutorialManager.Instance.ShowTutorialNextStep();
            }
            if (GameManager.Instance.CurrentPlayer.IsBot)
            {
                yield return new WaitForSeconds(1.5f);
                HideNextPlayerAIPopup();
                yield return new WaitForSeconds(0.2f);

                // If the current player is still a bot, let it play
                if (GameManager.Instance.CurrentPlayer.IsBot)
                {
                    StartCoroutine(GameManager.Instance.PlayAI());
                }
            }
            else if(isSoloGame)
            {
                yield return new WaitForSeconds(1.5f);
                HideNextPlayerPopup();
                yield return new WaitForSeconds(0.2f);
            }

            
        }

        /// <summary>
        /// Hide the next player popup with the animation
        /// </summary>
        public void HideNextPlayerAIPopup()
        {
            HideTransparentBackground();
            ui.CanvasAnimator.SetBool("ShowNextPlayer", false);
            ui.CanvasAnimator.SetBool("ShowNextPlayerAI", false);
            ui.ScoreTrack.ShowNormal();
            SoundManager.Instance.PlaySlowSwishDown();
        }

        /// <summary>
        /// Hide the next player popup with the animation
        /// </summary>
        public void HideNextPlayerPopup()
        {
            if (GameManager.Instance.State == GameState.WaitingPlayer)
            {
                HideTransparentBackground();
                ui.CanvasAnimator.SetBool("ShowNextPlayer", false);
                ui.CanvasAnimator.SetBool("ShowNextPlayerHuman", false);
                StartCoroutine(RefreshPlayerInfosAsync());
                SoundManager.Instance.PlaySlowSwishDown();
            }
        }

        /// <summary>
        /// Show all action done by a player AI
        /// </summary>
        public IEnumerator ShowAIMoveAsync()
        {
            yield return new WaitForSeconds(1);

            PlayerSummary playerSummary = ui.PlayerSummaries.Find(ps => ps.Player == GameManager.Instance.CurrentPlayer);

            // On the first turn, show the initial distribution of cards
            if (GameManager.Instance.CurrentPlayer.FirstTurn)
            {
                // Cleared before the animations, so the bot's first deal plays only once.
                GameManager.Instance.CurrentPlayer.FirstTurn = false;
                yield return AIPickNewTrainCardsAsync(playerSummary, 4);
                yield return AIPickNewObjectiveCardsAsync(playerSummary, 2);
            }

            if (GameManager.Instance.CurrentPlayer.LastAction == ActionType.PickNewWagonCards)
            {
                yield return AIPickNewTrainCardsAsync(playerSummary, 2);
            }
            else if (GameManager.Instance.CurrentPlayer.LastAction == ActionType.PutWagonOnBoard)
            {
                PathCities pathCities = GetPathCitiesFromPathCitiesSaved(GameManager.Instance.CurrentPlayer.PathCitiesSaved.Last());
                Transform from = ui.ScorePlayerTokens[GameManager.Instance.CurrentPlayer.DataPlayer.AvatarId];
                yield return PutWagonAsync(pathCities, from, ui.AIWagonSpeed);
            }
            else if (GameManager.Instance.CurrentPlayer.LastAction == ActionType.PickNewObjectives)
            {
                for (int i = 0; i < 2; i++)
                {
                    ObjectiveCard objectiveCard = ui.ObjectiveCards[i];
                    objectiveCard.ui.Back.gameObject.SetActive(true);
                    objectiveCard.ui.Face.gameObject.SetActive(false);
                    
                    Transform to = ui.ScorePlayerTokens[GameManager.Instance.CurrentPlayer.DataPlayer.AvatarId];
                    MoveObject(objectiveCard.transform, ui.PickerObjectives.transform, to, ui.AIObjectiveCardScale, ui.AIObjectiveCardScaleCurve, ui.AIObjectiveCardDuration);
                    yield return new WaitForSeconds(ui.AIBetweenObjectiveCardsDuration);
                }
                yield return new WaitForSeconds(ui.AIObjectiveCardDuration);
                yield return AIPickNewObjectiveCardsAsync(playerSummary, 2);
            }
        }

        private IEnumerator AIPickNewTrainCardsAsync(PlayerSummary playerSummary, int quantity)
        {
            for (int i = 0; i < quantity; i++)
            {
                // Uses cached cards from index 0, so CacheTrainCards needs as many entries as the
                // largest quantity, which is 4.
                TrainCard trainCard = ui.CacheTrainCards[i];
                trainCard.ui.Back.gameObject.SetActive(true);
                trainCard.ui.Face.gameObject.SetActive(false);

                Transform to = ui.ScorePlayerTokens[GameManager.Instance.CurrentPlayer.DataPlayer.AvatarId];
                MoveObject(trainCard.transform, ui.PickerTrainCards, to, ui.AITrainCardScale, ui.AITrainCardScaleCurve, ui.AITrainCardDuration);
                yield return new WaitForSeconds(ui.AIBetweenTrainCardsDuration);
            }
            yield return new WaitForSeconds(Mathf.Abs(ui.AIBetweenTrainCardsDuration - ui.AITrainCardDuration));
        }

        public IEnumerator AIPickNewObjectiveCardsAsync(PlayerSummary playerSummary, int quantity)
        {
            // Find the player if it's unknow
            if (playerSummary == null)
                playerSummary = ui.PlayerSummaries.Find(ps => ps.Player == GameManager.Instance.CurrentPlayer);

            for (int i = 0; i < quantity; i++)
            {
                ObjectiveCard objectiveCard = ui.ObjectiveCards[i];
                objectiveCard.ui.Back.gameObject.SetActive(true);
                objectiveCard.ui.Face.gameObject.SetActive(false);

                Transform to = ui.ScorePlayerTokens[GameManager.Instance.CurrentPlayer.DataPlayer.AvatarId];
                MoveObject(objectiveCard.transform, ui.PickerObjectives.transform, to, ui.AIObjectiveCardScale, ui.AIObjectiveCardScaleCurve, ui.AIObjectiveCardDuration);
                yield return new WaitForSeconds(ui.AIBetweenObjectiveCardsDuration);
            }
            yield return new WaitForSeconds(Mathf.Abs(ui.AIBetweenObjectiveCardsDuration - ui.AIObjectiveCardDuration));
        }

        private void MoveObject(Transform objectToMove, Transform from, Transform to, float scale, AnimationCurve scaleCurve, float duration)
        {
            SoundManager.Instance.PlayShoveCard();
            objectToMove.transform.localScale = Vector3.zero;
            objectToMove.transform.rotation = from.rotation;

            Vector3 fromPosition = from.position;
            // For a RectTransform, the local origin point is used as the start or end position.
            if (from is RectTransform)
                fromPosition = from.TransformPoint(Vector3.zero);

            Vector3 toPosition = to.position;
            if (to is RectTransform)
                toPosition = to.TransformPoint(Vector3.zero);

            objectToMove.transform.position = fromPosition;
            objectToMove.gameObject.SetActive(true);
            objectToMove.transform.DoScaleWithCurve(1, scale, scaleCurve, duration);
            objectToMove.transform.DOMove(toPosition, duration);
            objectToMove.transform.DORotateQuaternion(to.rotation, duration);

            // The moved object is deactivated once its flight ends. Coroutine delays follow
            // Time.timeScale, so fast AI speed shortens them.
            Invoke(() => objectToMove.gameObject.SetActive(false), duration);
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Called by button 'Button_NextPlayer'
        /// </summary>
        public void ButtonNextPlayer()
        {
            if (GameManager.Instance.State == GameState.WaitingPlayer && (PersistenceManager.Instance.InitGameState != InitGameState.Tutorial || TutorialManager.Instance.CanPlayNextStep()))
            {
                if (GameManager.Instance.CurrentPlayer.IsBot)
                {
                    GameManager.Instance.AIQuickSpeedManual = true;
                    UpdateAISpeed();
                }
                else
                {
                    HideNextPlayerPopup();
                }
            }
        }
        #endregion

        /// <summary>
        /// Update AI speed based on settings
        /// </summary>
        public void UpdateAISpeed()
        {
            // Quick speed for AI players
            if (GameManager.Instance.CurrentPlayer.IsBot && 
                PersistenceManager.Instance.InitGameState != InitGameState.Tutorial &&
                GameManager.Instance.State != GameState.GameOver &&
                GameManager.Instance.AIQuickSpeedManual | PersistenceManager.Instance.Parameters.AIQuickSpeed)
            {
                Time.timeScale = ui.AIQuickSpeedTimeScale;
                // Time.timeScale and DOTween.timeScale are set together, so both coroutine waits
                // and tweens speed up.
                DOTween.timeScale = ui.AIQuickSpeedTimeScale;
            }
            else
            {
                Time.timeScale = 1;
                DOTween.timeScale = 1;
            }
        }

        public void CreateWagonFromSession()
        {
            // Initialize players with wagons
            foreach(Player player in GameManager.Instance.Session.Players)
            {
                foreach(PathCitiesSaved pathCitiesSaved in player.PathCitiesSaved)
                {
                    PathTrigger pathTrigger = MapGameView.Instance.ui.PathsTrigger.Find(pt => pt.CityA == pathCitiesSaved.CityA && pt.CityB == pathCitiesSaved.CityB);
                    PathCities pathCities = pathTrigger.PathsCities.Find(pc => pc.Color == pathCitiesSaved.CardColor);
                    
                    CreateWagonOnPathCities(pathCities, player);
                }
            }
        }
        public void CreateWagonOnPathCities(PathCities pathCities, Player player)
        {
            pathCities.Occupied = player;

            // Activate the wagon of each tile
            foreach (Tile tile in pathCities.Tiles)
            {
                Wagon wagon = tile.Wagon;
                wagon.Init(player);
                wagon.gameObject.SetActive(true);
            }
            // Show the rail
            pathCities.ShowRail(player);
        }

        /// <summary>
        /// Hide the locomotive and all wagon decks
        /// It's used during the objective marker screen where players explain their target
        /// </summary>
        public void HideLocoAndWagons()
        {
            ui.Locomotive.gameObject.SetActive(false);
            ui.WagonDecks.ForEach(wd => wd.SetInvisible());
        }

        /// <summary>
        /// Show city names
        /// </summary>
        public void ShowCityNames()
        {
            MapGameView.Instance.ui.Cities.ForEach(c => c.ShowCityName());
        }

        /// <summary>
        /// Hide city names
        /// </summary>
        public void HideCityNames()
        {
            MapGameView.Instance.ui.Cities.ForEach(c => c.HideCityName());
        }

        public void ShowTransparentBackground()
        {
            ui.CanvasAnimator.SetBool("ShowTransparentBackground", true);
        }

        public void HideTransparentBackground()
        {
            ui.CanvasAnimator.SetBool("ShowTransparentBackground", false);
        }

        public void ShowOptionsPopup()
        {
            if (InputManager.Instance.SelectedCardColor != null)
                return;

            // The options popup runs at normal tween speed even during a fast bot turn. ResumeGame
            // restores the speed.
            DOTween.timeScale = 1;
            ui.OptionsPopup.Show();
        }

        public void ResumeGame()
        {
            UpdateAISpeed();
        }

        public void BackToPreviousCamera()
        {
            if(GameManager.Instance.CanPressBackButton())
            {
                DeselectPathTrigger();
                CameraManager.Instance.ZoomOut();
            }
        }

        public void TogglePlayersSummaries()
        {
            if(GameManager.Instance.CanPickTrainCards())
            {
                bool visible = !ui.AnimatorPlayersSummaries.GetBool("Show");
                SetPlayerSummariesVisibility(visible);
            }
        }

        public void SetPlayerSummariesVisibility(bool visible)
        {
            Action showBackground = () =>
            {
                ui.AnimatorPlayersSummaries.SetBool("Wide", CameraManager.Instance.IsWide());
                ui.AnimatorPlayersSummaries.SetBool("Show", visible);
            };

            // Showing reveals summaries from slot 0 upward. Hiding starts from the last slot
            // downward, so the stagger runs in reverse.
            Action displayPlayers = () =>
            {
                // Define order calcul
                int index = 0;
                int increment = 1;
                if (visible)
                {
                    // Start 0, playerIndex incrementation is 1 (0, 1, 2, 3..)
                    index = 0;
                    increment = 1;
                }
                else
                {
                    // Start at the last player and decrement
                    index = GameManager.Instance.Session.Players.Count - 1;
                    increment = -1;
                }

                // Display players
                for (int i = 0; i < GameManager.Instance.Session.Players.Count; i++)
                {
                    // Slot k shows the player k places after the current one, starting at slot 0.
                    // GetNextPlayer is given indices beyond Players.Count.
                    Player player = GameManager.Instance.GetNextPlayer(GameManager.Instance.Session.CurrentPlayerIndex + i * increment + index);
                    PlayerSummary playerSummary = ui.PlayerSummaries[i * increment + index];
                    playerSummary.gameObject.SetActive(true);
                    Invoke(() =>
                    {
                        playerSummary.Refresh(player);
                        if (visible) playerSummary.Show(); else playerSummary.Hide();
                    },
                    i * 0.1f);
                }
            };

            // When showing, the background opens first and the players follow after 0.2 s. When
            // hiding, the players go first and the background closes 0.5 s later.
            if (visible)
            {
                showBackground.Invoke();
                Invoke(displayPlayers, 0.2f);
            }
            else
            {
                displayPlayers.Invoke();
                Invoke(showBackground, 0.5f);
            }
        }

        public void SetBackButtonVisibility(bool visible)
        {
            ui.CanvasAnimator.SetBool("ShowBackButton", visible);
        }

        public void SetScreenBorderVisibility(bool visible)
        {
            // The state guard makes repeated calls a no-op. Showing during a fade-out pauses that
            // fade and fades back in from the current alpha.
            if(visible && _screenBorderVisibility != Visibility.Visible)
            {
                _screenBorderVisibility = Visibility.Visible;
                ui.ScreenBorder.DOPause();
                ui.ScreenBorder.DOAlpha(ui.ScreenBorder.color.a, 1f, 0.3f).SetDelay(0.3f).OnStart(() => ui.ScreenBorder.gameObject.SetActive(true));
            }
            else if (!visible && _screenBorderVisibility == Visibility.Visible)
            {
                _screenBorderVisibility = Visibility.Hiding;
                ui.ScreenBorder.DOPause();
                ui.ScreenBorder.DOAlpha(ui.ScreenBorder.color.a, 0f, 0.3f).SetDelay(0.3f).OnComplete(() =>
                {
                    ui.ScreenBorder.gameObject.SetActive(false);
                    _screenBorderVisibility = Visibility.Hidden;
                });
            }
        }

        public void ShowSelectedCard(CardColor cardColor)
        {
            _isSelectedCardVisible = true;

            ui.SelectedCard.gameObject.SetActive(true);
            ui.SelectedCardSprites[0].sprite = ResourceManager.Instance.ColorMaterials.Find(cm => cm.Color == cardColor).CardSprite;
            ui.SelectedCard.position = InputManager.Instance.GetInputPosition();
            ui.SelectedCard.localScale = Vector3.zero;

            ui.SelectedCard.DOKill();
            ui.SelectedCard.DOScale(1, 0.6f).SetEase(Ease.OutBounce);
        }

        public void HideSelectedCard(CardColor cardColor)
        {
            _isSelectedCardVisible = false;

            WagonDeck wagonDeck = ui.WagonDecks.Find(wd => wd.Color == cardColor);
            ui.SelectedCard.DOMove(wagonDeck.transform.position, 0.4f);
            // The card is only deactivated if it was not shown again while shrinking.
            ui.SelectedCard.DOScale(0, 0.4f).OnComplete(() => { if(!_isSelectedCardVisible) ui.SelectedCard.gameObject.SetActive(false); });
        }

        public void HideLocks()
        {
            ui.Locks.FindAll(l => l.Visibility == Visibility.Visible).ForEach(l => l.Hide());
        }

        #region UI Management
        public IEnumerator FoldGameView()
        {
            if (!GameManager.Instance.CurrentPlayer.IsBot)
            {
                ui.HUDAnimator.SetTrigger("Leave");
                yield return new WaitForSeconds(1.5f);
            }
            SetUIInvisible();
            HideTransparentBackground();
            ui.PauseButton.targetGraphic.DOFade(0, 0.5f);
            DOTween.To(() => ui.Rail.color, x => ui.Rail.color = x, new Color(1, 1, 1, 0), 0.5f);
            ui.Rail.transform.DOLocalMoveY(-50f, 0.5f);

            yield return new WaitForSeconds(0.5f);
        }

        public void SetUIVisible()
        {
            bool visible = true;
            ui.PauseButton.interactable = visible;
            ui.PickerObjectives.ChangeVisibility(visible);
            ui.CanvasAnimator.SetBool("Visible", visible);
            ui.ScoreTrack.ShowNormal();
        }

        public void SetUIInvisible()
        {
            bool visible = false;
            ui.PauseButton.interactable = visible;
            SetPlayerSummariesVisibility(visible);
            ui.PickerObjectives.ChangeVisibility(visible);
            ui.CanvasAnimator.SetBool("Visible", visible);
            ui.ScoreTrack.Hide();
        }
        #endregion        

        #region Invokes
        /// <summary>
        /// These coroutine-based delays take delegates. They follow Time.timeScale and stop when
        /// this object is disabled.
        /// </summary>
        private void Invoke<T>(Action<T> method, T parameter, float time)
        {
            StartCoroutine(InvokeAsync(method, parameter, time));
        }

        private void Invoke(Action method, float time)
        {
            StartCoroutine(InvokeAsync(method, time));
        }

        private IEnumerator InvokeAsync<T>(Action<T> method, T parameter, float time)
        {
            yield return new WaitForSeconds(time);
            method.Invoke(parameter);
        }

        private IEnumerator InvokeAsync(Action method, float time)
        {
            yield return new WaitForSeconds(time);

            method.Invoke();
        }
        #endregion

        #region UI
        [Serializable]
        public class UI
        {
            [Header("HUD")]
            public Animator HUDAnimator;                            // The animator of the HUD of the current player in the GameView screen
            public Transform Locomotive;                            // The locomotive of the Player in the GameView screen
            public SpriteRenderer HUDTokenPortrait;                 // The token on the locomotive of the Player in the GameView screen
            public SpriteRenderer HUDMiniWagon;                     // The miniature wagon on the HUD of the Player in the GameView screen
            public TextMeshPro HUDCountWagon;                       // The count of remaining wagon of the Player in the GameView screen
            public List<WagonDeck> WagonDecks;                      // Decks in GameView screen
            public List<Transform> AnchorWagonDecks;                // The different place to store the WagonDecks in GameView screen
            public List<CardHand> CardHands;                        // CardHands on wagons in GameView screen
            public List<Lock> Locks;                                // Locks on railway in GameView screen
            public SpriteRenderer Rail;                             // The rail in the HUD

            [Header("Selected card")]
            public RectTransform SelectedCard;                      // The card selected in the GameView screen
            public RectTransform SelectedCardCursor;                // The cursor of the card selected in the GameView screen
            public List<Image> SelectedCardSprites;                 // Sprites of the card selected in the GameView screen

            [Header("Cameras")]
            public Camera MainCamera;                               // The main camera in GameView screen
            public Camera HUDCamera;                                // The camera on the HUD

            [Header("Objective marker")]
            public ObjectiveMarker ObjectiveMarker1A;               // Objective marker of the first objective of the first pick
            public ObjectiveMarker ObjectiveMarker1B;               // Objective marker of the second objective of the first pick
            public ObjectiveMarker ObjectiveMarker2A;               // Objective marker of the first objective of the second pick
            public ObjectiveMarker ObjectiveMarker2B;               // Objective marker of the second objective of the second pick

            [Header("Player summaries")]
            public Animator AnimatorPlayersSummaries;
            public List<PlayerSummary> PlayerSummaries;             // The player summaries

            [Header("Scoring track")]
            public List<RectTransform> ScorePlayerTokens;           // The tokens of the player in the scoring track
            public List<Transform> ScoreAnchors;                    // List of reference point depending of the score
            public Vector3 ScoreDeltaPosition;                      // The delta used to position players tokens depending scores
            public Transform ScoreCrown;                            // The crown of the player with the most points
            public ScoreTrack ScoreTrack;                           // Score track
            public Canvas ScoreCanvas;                              // The canvas of the score track
            public ParticleSystemDestroyer ScoreParticlesDestroyer; // The particles displayed on score when the player with the biggest score reach the last point
            public ParticleSystem ScoreParticles;                   // The particles displayed on score when the player with the biggest score reach the last point

            public List<TrainCard> PickedTrainCards;                // List of gameobject which contains the TrainCard
            public List<TrainCard> CacheTrainCards;                 // List of gameobject which contains the TrainCard
            public List<PlusOne> CachePlusOne;                      // List of gameobject which contains the PlusOne
            public RectTransform PickerTrainCards;                  // The UI Area for pick train cards

            [Header("Objective Cards")]
            public ObjectiveCard[] ObjectiveCards;                  // The objective cards
            public Transform AnchorObjectives;                      // The anchor of the ObjectiveCards
            public TextMeshPro TextCoastToCoast;                    // The text to represent coast to coast objectives
            public ObjectiveCard CompletedObjectiveCard;            // The objective card displayed when objective is completed
            public Animator CompletedObjectiveCardAnimator;         // The animator of the completed objective card
            public PickerObjectives PickerObjectives;               // The button in the HUD to pick objectives

            public List<ParticleSystemDestroyer> CacheParticleSystems;
                                                                    
            [Header("Next Player Popup")]
            public PlayerSlot NextPlayerSlot;                       // The player slot of the next player
            public PressButton NextPlayerSlotButton;                // Button to close the new next player popup
            public Button NextPlayerButton;                         // The button to validate that we want to show the next player

            [Header("UI")]
            public Canvas Canvas;                                   // The main canvas
            public Animator CanvasAnimator;                         // The animator of the main canvas
            public OptionsPopup OptionsPopup;                       // The options popup
            public Button PauseButton;                              // The button to show the options popup
            public Image ScreenBorder;                              // The screen border
            public JokerPopup JokerPopup;                           // The joker popup
            public Popup MessagePopup;                              // The message popup

            [Header("AI Turn")]
            public float AITrainCardScale;
            public AnimationCurve AITrainCardScaleCurve;
            public float AITrainCardDuration;
            public float AIBetweenTrainCardsDuration;

            [Space(10)]
            public float AIObjectiveCardScale;
            public AnimationCurve AIObjectiveCardScaleCurve;
            public float AIObjectiveCardDuration;
            public float AIBetweenObjectiveCardsDuration;

            /// <summary>
            /// The time between the display of the first objective and the display of the second objective
            /// </summary>
            public float DelayBreatheMarkerSecondObjective = 1f;

            /// <summary>
            /// Delta position of the token on the score track
            /// </summary>
            public Vector3 ScoreCrownDeltaPosition = new Vector3(-1, 2, 3.23f);

            /// <summary>
            /// Train card - When a card is picked, we apply a scale factor
            /// </summary>
            [Header("Train Cards")]
            public float ScalePickedCard = 2f;
            /// <summary>
            /// Train card - The duration of the card move to the picker
            /// </summary>
            public float CardMoveToPickDuration = 0.3f;
            /// <summary>
            /// Train card - The delay between the start of the display of each cards
            /// </summary>
            public float DelayBetweenTrainCards = 0.2f;
            /// <summary>
            /// Train card - The delat between each train card animation to be showned on the deck
            /// </summary>
            public float DelayShowWagonDeck = 0.1f;
            /// <summary>
            /// Train card - The duration of the card move from the Anchor to the Deck
            /// </summary>
            public float CardMoveToDeckAnimationDuration = 0.75f;
            /// <summary>
            /// Train card - The scale of the card when it's in the pile
            /// </summary>
            public float ArrangeTrainCardInDeckScale = 1f;

            /// <summary>
            /// Wagon Breathing - The maximum wagon scale factor
            /// </summary>
            [Header("Wagon Breathing")]
            public float MaxScaleWagon = 1.5f;
            /// <summary>
            /// Wagon Breathing - The duration of the wagon scale up/down
            /// </summary>
            public float ScaleDurationWagon = 0.3f;
            /// <summary>
            /// Wagon Breathing - The duration time of the wagon scale up/down/up/down
            /// </summary>
            public float LoopDurationWagon = 1f;
            /// <summary>
            /// Wagon Breathing - The delay between the start of animation of each wagon
            /// </summary>
            public float DelayBetweenWagon = 0.2f;

            [Header("Wagon put on board")]
            public float WagonSpeed = 0.007f;
            public float BetweenWagonDuration = 0.1f;

            /// <summary>
            /// The duration time for the animation of the wagon to go on board
            /// </summary>
            [Header("Paths")]
            public float WagonBoardAnimationDuration = 0.75f;

            [Space(10)]
            public float AIWagonSpeed = 0.01f;

            [Space(10)]
            public float AIQuickSpeedTimeScale = 5;
        }
        #endregion
    }
}
