// Host (stands in for the Unity editor and player: scenes built in code, frames, player input); see README.
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.Animation;
using Assets.Code.Data;
using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.UI;
using Assets.Code.Utils;
using Assets.Code.View;
using Assets.Code.View.Game.UI;
using Assets.Code.View.SetupGame.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

namespace Host.Scenes
{
    // The "6_Game" scene, loaded beside a board scene (MapScenes): the game's managers, its view with the
    // whole HUD, the camera over the board, the input, the tutorial, and the popups.
    //
    // The HUD lives in its own space, HudCenter, seen by the HUD camera: a 1920x1080 canvas scaled 0.01
    // (19.2 x 10.8 units) plus the HUD's 3D parts (locomotive, wagon decks, train cards). It sits about
    // 100 units from the board, so that the wagons' flight from the HUD to a route lasts what the view's
    // speeds expect (WagonSpeed 0.007 s per unit).
    public static class GameScene
    {
        /// <summary>
        /// Every HUD piece, the three canvases and the HUD camera are placed relative to this
        /// point, 100 units below the board's origin.
        /// </summary>
        public static readonly Vector3 HudCenter = new Vector3(0f, -100f, 0f);
        /// <summary>
        /// With this scale, one canvas pixel is 0.01 unit. A UI piece placed at x = 850 px
        /// therefore sits 8.5 units from HudCenter, in the same space as the 3D HUD pieces.
        /// </summary>
        const float CanvasScale = 0.01f;

        /// <summary>
        /// Only "6_Game" is registered here. BuildGame runs each time that scene loads.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene("6_Game", BuildGame);
        }

        // ---------------------------------------------------------------- Tutorial script

        sealed class StepDef
        {
            /// <summary>
            /// The localisation key, which is also how TutorialStep and Step look a step up.
            /// </summary>
            public string Key;
            /// <summary>
            /// Seconds waited before the step shows. It is copied to the step's Delay.
            /// </summary>
            public float Delay;
            /// <summary>
            /// Copied to NextStepOnValidator. Only the first and last steps have it false.
            /// </summary>
            public bool NextButton;
            /// <summary>
            /// The popup's position, in canvas pixels. x is always 0.
            /// </summary>
            public Vector2 Position;
        }

        /// <summary>
        /// y defaults to 250. Only the welcome step overrides it, with 320.
        /// </summary>
        static StepDef S(string key, float delay, bool nextButton, float y = 250f)
        {
            return new StepDef { Key = key, Delay = delay, NextButton = nextButton, Position = new Vector2(0f, y) };
        }

        // The tutorial in play order. Turn 1: the next-player button, tickets, the route to claim (zoom), the
        // Joker (claim). Turn 2: pick two cards. Turn 3: the route that completes the blue objective (zoom,
        // claim), the point scored, coast to coast (ends the turn). Turn 4: change objectives, six points,
        // the end. A delay lets what the previous action started finish before the step shows: the HUD's
        // entry (2 s), the zoom (0.5 s), the claim and the completed objective's animations (24 s).
        static readonly StepDef[] Script =
        {
            S("TUTORIAL_WELCOME_PRESS_PLAY", 0f, false, 320f),
            S("TUTORIAL_NEW_TICKETS", 2f, true),
            S("TUTORIAL_YOUR_TURN", 0f, true),
            S("TUTORIAL_COMPLETE_RAILWAY", 0f, true),
            S("TUTORIAL_JOKER", 0.5f, true),
            S("TUTORIAL_PICK_TRAIN_CARD", 2f, true),
            S("TUTORIAL_YOU_CAN_COMPLETE_OBJECTIVE", 2f, true),
            S("TUTORIAL_COMPLETE_OBJECTIVE", 0.5f, true),
            S("TUTORIAL_YOU_HAVE_ONE_POINT", 24f, true),
            S("TUTORIAL_COAST_TO_COAST", 0f, true),
            S("TUTORIAL_CHANGE_OBJECTIVES", 2f, true),
            S("TUTORIAL_SIX_POINTS", 0f, true),
            S("TUTORIAL_CONGRATULATIONS", 0f, false),
        };

        // A fresh step of the script (no arrows, no masks); board scenes add their own masks to theirs.
        public static TutorialManager.TutorialStep TutorialStep(string key)
        {
            // The key must be in Script. An unknown key makes def null, and reading def.Delay then
            // throws. Fresh empty arrays are made on every call, so a caller can replace one
            // step's arrows or masks without touching any other step.
            StepDef def = System.Array.Find(Script, s => s.Key == key);
            return new TutorialManager.TutorialStep
            {
                Message_KEY = key,
                Delay = def.Delay,
                NextStepOnValidator = def.NextButton,
                PopupPosition = def.Position,
                PopupWidth = 0f,
                Arrows = new TutorialManager.TutorialStep.TutorialArrow[0],
                Masks = new TutorialManager.TutorialStep.TutorialMask[0],
            };
        }

        // ---------------------------------------------------------------- Scene

        static void BuildGame()
        {
            GameObject root = Build.Go("Game");

            // Managers.
            GameManager gameManager = Build.Make3D<GameManager>(root.transform, "GameManager");
            // Three ranges, and one AI difficulty per player slot.
            gameManager.RangeErrorsAI = new List<Vector2> { new Vector2(0.5f, 1f), new Vector2(0.2f, 0.5f), new Vector2(0f, 0.15f) };
            gameManager.DebugPlayerAIDifficulty = new[] { AIDifficulty.Easy, AIDifficulty.Easy, AIDifficulty.Normal, AIDifficulty.Expert };
            // The resources are built before the view and HUD that use their sprites and
            // materials.
            BuildResources(root.transform);

            // Cameras: the board camera (main, orthographic) and the HUD camera.
            Camera mainCamera = Build.Camera("MainCamera", root.transform, MapScenes.ZoomOutSizeWide);
            // The board camera starts at the zoomed-out preset over the board's centre, pitched by
            // the map's camera pitch.
            mainCamera.transform.position = MapScenes.Preset(0f, 0f, MapScenes.ZoomOutSizeWide).Position;
            mainCamera.transform.rotation = Quaternion.Euler(MapScenes.CameraPitch, 0f, 0f);
            // An orthographic size of 5.4 shows 10.8 units, the height of the 1080-pixel canvas at
            // 0.01 scale. The camera is "Untagged", so Camera.main, which looks for the MainCamera
            // tag, never returns it.
            Camera hudCamera = Build.Camera("HUDCamera", root.transform, 5.4f, "Untagged");
            // The HUD camera sits 10 units on the -z side of HudCenter. The canvases placed
            // between it and HudCenter, at z offsets of 0, -0.5 and -1, are drawn in front of the
            // HUD's 3D parts.
            hudCamera.transform.position = HudCenter + new Vector3(0f, 0f, -10f);

            CameraManager cameraManager = Build.Make3D<CameraManager>(root.transform, "CameraManager");
            cameraManager.Camera = mainCamera;
            cameraManager.ZoomInPreset = MapScenes.Preset(0f, 0f, MapScenes.ZoomInSize);
            // The zoom-in offset and the bounding area both use -CameraHeight, so the 60 x 40 unit
            // area is shifted the same way as the zoomed view.
            cameraManager.DeltaYZoomIn = -MapScenes.CameraHeight;
            cameraManager.BoundingAreaBottomLeft = new Vector2(-30f, -20f - MapScenes.CameraHeight);
            cameraManager.BoundingAreaTopRight = new Vector2(30f, 20f - MapScenes.CameraHeight);
            cameraManager.SpeedCamera = new Vector2(60f, 35f);

            // The view and its HUD.
            GameView view = Build.Make3D<GameView>(root.transform, "GameView");
            // Seven colours, White through Joker.
            view.CardColorOrder = new List<CardColor> { CardColor.White, CardColor.Red, CardColor.Green, CardColor.Blue, CardColor.Yellow, CardColor.Black, CardColor.Joker };
            GameView.UI ui = view.ui;
            ui.MainCamera = mainCamera;
            ui.HUDCamera = hudCamera;

            Transform hud = Build.Go("HUD", root.transform).transform;
            hud.position = HudCenter;
            // This canvas renders through the HUD camera. HostRunner's CameraFor therefore picks
            // the HUD camera for every child of it, and ScreenPoint projects their positions
            // through that camera.
            Canvas canvas = Build.Canvas("GameCanvas", root.transform);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = hudCamera;
            Place(canvas.transform, HudCenter, CanvasScale);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            ui.Canvas = canvas;
            Transform c = canvas.transform;

            // The board's input area comes first, under every other piece of the canvas.
            BuildInput(c);

            // The HUD's 3D part and cards are built before the canvas, and BuildTutorial runs
            // last. BuildTutorial reads NextPlayerButton, PickerObjectives, PickerTrainCards and
            // the ScoreTrack, which BuildCanvas and BuildScore set on ui.
            BuildHud(hud, ui);
            BuildCards(hud, ui);
            BuildScore(root.transform, hudCamera, ui);
            BuildCanvas(c, view, gameManager, ui);
            BuildTutorial(root.transform, hudCamera, ui);
        }

        /// <summary>
        /// Sets a world position, with a uniform local scale that defaults to 1.
        /// </summary>
        static void Place(Transform t, Vector3 position, float scale = 1f)
        {
            t.position = position;
            t.localScale = Vector3.one * scale;
        }

        // A UI piece at (x, y) pixels from the canvas centre.
        static T At<T>(T component, float x, float y) where T : Component
        {
            // The position is local to the parent. Under a canvas scaled 0.01, the numbers are
            // therefore canvas pixels from its centre.
            component.transform.localPosition = new Vector3(x, y, 0f);
            return component;
        }

        static SpriteRenderer SpriteObject(Transform parent, string name, string sprite = null)
        {
            SpriteRenderer renderer = Build.Make3D<SpriteRenderer>(parent, name);
            // When no sprite name is given, the sprite has the same name as the object.
            renderer.sprite = Build.Sprite(sprite ?? name);
            return renderer;
        }

        static Button LabelledButton(Transform parent, string name, UnityAction action, string label = null)
        {
            // The label text is a child named name + "Label". When no label is given, its text is
            // the button's name.
            Button button = Build.Button(parent, name, action);
            Build.Text(button.transform, name + "Label", label ?? name);
            return button;
        }

        static void BuildResources(Transform root)
        {
            ResourceManager resources = Build.Make3D<ResourceManager>(root, "ResourceManager");
            resources.ColorMaterials = new List<ResourceManager.ColorMaterial>();
            for (int color = (int)CardColor.White; color <= (int)CardColor.Joker; color++)
            {
                // The loop runs over the integer values from White to Joker inclusive, so every
                // CardColor in that span gets a card sprite named "TrainCard_" plus its colour.
                resources.ColorMaterials.Add(new ResourceManager.ColorMaterial { Color = (CardColor)color, CardSprite = Build.Sprite("TrainCard_" + (CardColor)color) });
            }
            resources.ActionSprites = new List<ResourceManager.ActionTypeSprite>();
            // Only these four action types get a sprite.
            foreach (ActionType action in new[] { ActionType.PickNewWagonCards, ActionType.PutWagonOnBoard, ActionType.PickNewObjectives, ActionType.CompletedObjective })
            {
                resources.ActionSprites.Add(new ResourceManager.ActionTypeSprite { ActionType = action, ActionSprite = Build.Sprite("Action_" + action) });
            }
            resources.VertexColorMaterial = Build.Material("VertexColor");
            resources.SocleHighlightedMaterial = Build.Material("SocleHighlighted");
            resources.SocleNormalMaterial = Build.Material("SocleNormal");
            // The wagon prefab whose mesh each player's coloured wagon mesh copies.
            resources.PrefabWagon = EngineHost.BuildTemplate(() =>
            {
                GameObject wagon = Build.Go("Wagon");
                Wagon w = Build.Add<Wagon>(wagon);
                w.MeshFilter = Build.Add<MeshFilter>(wagon);
                w.MeshFilter.sharedMesh = WagonMesh();
                w.Renderer = Build.Add<MeshRenderer>(wagon);
                w.Renderer.sharedMaterial = Build.Material("VertexColor");
                return wagon;
            }).GetComponent<Wagon>();
        }

        // A small box: the placeholder wagon shape.
        static Mesh WagonMesh()
        {
            Mesh mesh = Build.Mesh("WagonBox");
            Vector3[] vertices = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // The bits of i choose the corner: bit 0 chooses x (-0.3 or 0.3), bit 1 chooses y
                // (0 or 0.4) and bit 2 chooses z (-0.7 or 0.7). This gives a 0.6 x 0.4 x 1.4 box
                // standing on y = 0. For example, i = 5 is (0.3, 0, 0.7).
                vertices[i] = new Vector3((i & 1) == 0 ? -0.3f : 0.3f, (i & 2) == 0 ? 0f : 0.4f, (i & 4) == 0 ? -0.7f : 0.7f);
            }
            mesh.vertices = vertices;
            // Twelve triangles, two for each of the six faces, over the eight shared corners.
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            Vector3[] normals = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // Each normal points from the box's local origin out through its corner. Because
                // the origin lies on the bottom face, the bottom corners' normals are horizontal;
                // for example, (-0.3, 0, -0.7) normalises to a y of 0.
                normals[i] = vertices[i].normalized;
            }
            mesh.normals = normals;
            return mesh;
        }

        static void BuildInput(Transform canvas)
        {
            // The whole screen behind the HUD: board taps, drags, pinches and scrolls.
            Image area = Build.Image(canvas, "BoardInput");
            ((RectTransform)area.transform).sizeDelta = new Vector2(1920f, 1080f);
            // InputManager and its EventTrigger sit on the full-screen image, which is the first
            // child of the canvas. Every other canvas piece is drawn above it and takes events
            // there first.
            InputManager input = Build.Add<InputManager>(area.gameObject);
            // With a height of 1080, the dragged card is drawn 0.08 x 1080 = 86.4 px from the
            // finger. HostRunner's DragCard aims with the same value.
            input.DragCardDelta = new Vector2(0f, 0.08f);
            input.DragFactorZoom = new Vector2(20f, 12f);
            EventTrigger trigger = Build.Add<EventTrigger>(area.gameObject);
            // Each EventSystem event type is sent to the InputManager method of the same name, so
            // board input goes through the normal pointer events.
            MenuScenes.AddTrigger(trigger, EventTriggerType.PointerDown, input.OnPointerDown);
            MenuScenes.AddTrigger(trigger, EventTriggerType.PointerUp, input.OnPointerUp);
            MenuScenes.AddTrigger(trigger, EventTriggerType.BeginDrag, input.OnBeginDrag);
            MenuScenes.AddTrigger(trigger, EventTriggerType.Drag, input.OnDrag);
            MenuScenes.AddTrigger(trigger, EventTriggerType.EndDrag, input.OnEndDrag);
            MenuScenes.AddTrigger(trigger, EventTriggerType.Scroll, input.OnScroll);
        }

        // ---------------------------------------------------------------- HUD (3D part)

        static void BuildHud(Transform hud, GameView.UI ui)
        {
            // The HUD animator: the human player's train (locomotive, rail, wagon decks) enters (horn, then
            // brakes) and leaves (horn) the screen.
            Transform train = Build.Go("HUDTrain", hud).transform;
            // Each entry reads as parameter, value, seconds and message. For example, setting
            // Enter to true sends TrainIn at once, the horn at 0.1 s and the brakes at 0.9 s.
            ui.HUDAnimator = Build.Animator(hud.gameObject,
                ("Enter", true, 0f, "TrainIn"),
                ("Enter", true, 0.1f, "PlaySoundTrainHorn"),
                ("Enter", true, 0.9f, "PlaySoundTrainBraking"),
                ("Leave", true, 0.1f, "PlaySoundTrainHorn"),
                ("Leave", true, 0.9f, "TrainOut"));
            Build.Add<HUDTrainAnimation>(hud.gameObject);
            // HudClips receives TrainIn and TrainOut, and turns the whole train object on and off.
            Build.Add<HudClips>(hud.gameObject).Train = train.gameObject;

            ui.Rail = SpriteObject(train, "HUDRail");
            // At -4.8 units, the rail sits just inside the bottom edge of the HUD view, which
            // reaches 5.4 units below HudCenter.
            ui.Rail.transform.localPosition = new Vector3(0f, -4.8f, 0f);

            ui.Locomotive = Build.Go("Locomotive", train).transform;
            // At -8.2 units, the locomotive is near the left edge of the 19.2-unit-wide view,
            // which reaches 9.6 units from the centre.
            ui.Locomotive.localPosition = new Vector3(-8.2f, -4.2f, 0f);
            SpriteObject(ui.Locomotive, "LocomotiveBody");
            ui.HUDTokenPortrait = SpriteObject(ui.Locomotive, "LocomotiveToken");
            ui.HUDMiniWagon = SpriteObject(ui.Locomotive, "LocomotiveMiniWagon");
            ui.HUDCountWagon = Build.Text3D(ui.Locomotive, "WagonsLeft");
            // The locomotive stays hidden until the game view turns it on.
            ui.Locomotive.gameObject.SetActive(false);

            // Wagon deck places along the bottom (index 1 is the first used).
            ui.AnchorWagonDecks = new List<Transform>();
            Transform anchors = Build.Go("WagonDeckAnchors", train).transform;
            // Ten anchors, 1.5 units apart from x = -7.4. Anchor 9 lands at -7.4 + 13.5 = 6.1.
            for (int i = 0; i < 10; i++)
            {
                Transform anchor = Build.Go("WagonDeckAnchor_" + i, anchors).transform;
                anchor.localPosition = new Vector3(-7.4f + 1.5f * i, -4.2f, 0f);
                ui.AnchorWagonDecks.Add(anchor);
            }

            ui.WagonDecks = new List<WagonDeck>();
            Transform decks = Build.Go("WagonDecks", train).transform;
            // One deck is built for each colour from White to Joker inclusive.
            for (int color = (int)CardColor.White; color <= (int)CardColor.Joker; color++)
            {
                ui.WagonDecks.Add(BuildWagonDeck(decks, (CardColor)color));
            }

            // Card hands (sit on a deck when the selected route can be paid with its colour).
            ui.CardHands = new List<CardHand>();
            Transform hands = Build.Go("CardHands", hud).transform;
            for (int i = 0; i < 4; i++)
            {
                ui.CardHands.Add(BuildCardHand(hands, i));
            }

            // Locks (put on the tiles of routes that cannot be paid).
            ui.Locks = new List<Lock>();
            Transform locks = Build.Go("Locks", hud).transform;
            // A pool of twelve locks, all hidden and inactive until they are placed on route
            // tiles.
            for (int i = 0; i < 12; i++)
            {
                GameObject go = Build.Go("Lock_" + i, locks);
                Lock l = Build.Add<Lock>(go);
                l.Visibility = Visibility.Hidden;
                l.ui.MeshRenderer = Build.MeshRenderer(go, "Lock");
                go.SetActive(false);
                ui.Locks.Add(l);
            }

            // Objective markers (put on the cities of the current player's objectives).
            Transform markers = Build.Go("ObjectiveMarkers", hud).transform;
            // Only the A markers carry a label; the B markers have none.
            ui.ObjectiveMarker1A = BuildMarker(markers, "ObjectiveMarker1A", "Objective1");
            ui.ObjectiveMarker1B = BuildMarker(markers, "ObjectiveMarker1B", null);
            ui.ObjectiveMarker2A = BuildMarker(markers, "ObjectiveMarker2A", "Objective2");
            ui.ObjectiveMarker2B = BuildMarker(markers, "ObjectiveMarker2B", null);

            // "+1" over a deck when a card joins it.
            ui.CachePlusOne = new List<PlusOne>();
            Transform plusOnes = Build.Go("PlusOnes", hud).transform;
            // Six pooled "+1" texts, all inactive until they are used.
            for (int i = 0; i < 6; i++)
            {
                GameObject go = Build.Go("PlusOne_" + i, plusOnes);
                PlusOne plusOne = Build.Add<PlusOne>(go);
                plusOne.ui.Text = Build.Text3D(go.transform, "PlusOneText_" + i, "+1");
                go.SetActive(false);
                ui.CachePlusOne.Add(plusOne);
            }

            // Construction dust over the tiles while wagons land.
            ui.CacheParticleSystems = new List<ParticleSystemDestroyer>();
            Transform particles = Build.Go("ConstructionParticles", hud).transform;
            // Eight pooled particle objects, each with its destroyer, all inactive.
            for (int i = 0; i < 8; i++)
            {
                GameObject go = Build.Go("Construction_" + i, particles);
                Build.Add<ParticleSystem>(go);
                ui.CacheParticleSystems.Add(Build.Add<ParticleSystemDestroyer>(go));
                go.SetActive(false);
            }

            // Objective cards: two that fly to a computer player's token, and the completed one.
            Transform objectives = Build.Go("ObjectiveCards", hud).transform;
            ui.AnchorObjectives = objectives;
            // Two objective cards, inactive until the game view uses them.
            ui.ObjectiveCards = new ObjectiveCard[2];
            for (int i = 0; i < 2; i++)
            {
                ui.ObjectiveCards[i] = BuildObjectiveCard(objectives, "ObjectiveCard_" + i);
                ui.ObjectiveCards[i].gameObject.SetActive(false);
            }
            // The completed (or newly drawn) objective card: its clips show it, stamp it, then put it away.
            GameObject completed = Build.Go("CompletedObjectiveCard", objectives);
            GameObject visual = Build.Go("CompletedObjectiveVisual", completed.transform);
            ui.CompletedObjectiveCard = Build.Add<ObjectiveCard>(completed);
            ui.CompletedObjectiveCard.ui.Face = SpriteObject(visual.transform, "CompletedObjectiveFace", "ObjectiveCardFace");
            ui.CompletedObjectiveCard.ui.Back = SpriteObject(visual.transform, "CompletedObjectiveBack", "ObjectiveCardBack");
            Label(visual, "ObjectiveCardText", null, ui.CompletedObjectiveCard);
            ui.TextCoastToCoast = Build.Text3D(visual.transform, "CoastToCoastText", "Coast to coast!");
            ui.TextCoastToCoast.gameObject.SetActive(false);
            // The visual starts hidden. Only CardClips' CardIn and CardOut show and hide it, while
            // the card's own object stays active for its animator.
            visual.SetActive(false);
            Build.Add<ObjectiveCompletedAnimation>(completed);
            Build.Add<CardClips>(completed).Visual = visual;
            // For a completed objective, the card comes in at 0 s, is stamped at 0.6 s, cheered at
            // 1.2 s and put away at 4.5 s. For a new objective after a completion, it comes in, is
            // stamped at 0.8 s and is put away at 2.5 s.
            ui.CompletedObjectiveCardAnimator = Build.Animator(completed,
                ("ObjectiveCompleted", true, 0f, "CardIn"),
                ("ObjectiveCompleted", true, 0.6f, "PlaySoundStamp"),
                ("ObjectiveCompleted", true, 1.2f, "PlaySoundYeah"),
                ("ObjectiveCompleted", true, 4.5f, "CardOut"),
                ("PickNewObjectiveAfterCompleted", true, 0f, "CardIn"),
                ("PickNewObjectiveAfterCompleted", true, 0.8f, "PlaySoundStamp"),
                ("PickNewObjectiveAfterCompleted", true, 2.5f, "CardOut"));
        }

        // A text naming the objective's two cities, for the marker or card it sits on.
        static void Label(GameObject parent, string name, ObjectiveMarker marker, ObjectiveCard card)
        {
            // The label follows whichever of marker and card is set. The text sits 1.2 units above
            // its parent.
            ObjectiveLabel label = Build.Add<ObjectiveLabel>(parent);
            label.Marker = marker;
            label.Card = card;
            label.Text = Build.Text3D(parent.transform, name);
            label.Text.transform.localPosition = new Vector3(0f, 1.2f, 0f);
        }

        static WagonDeck BuildWagonDeck(Transform parent, CardColor color)
        {
            // The name "WagonDeck_" plus the colour makes each deck findable by name.
            GameObject go = Build.Go("WagonDeck_" + color, parent);
            WagonDeck deck = Build.Add<WagonDeck>(go);
            deck.Color = color;
            deck.MaxDeltaY = 0.73f;
            deck.BackSortingLayer = "Back";
            deck.FrontSortingLayer = "Front";

            WagonDeck.UI ui = deck.ui;
            ui.Sprites = Build.Go("Sprites", go.transform).transform;
            ui.Wagon = SpriteObject(ui.Sprites, "DeckWagon_" + color);
            // The deck's card reuses the train card sprite name of its colour, the same name
            // ResourceManager's card sprites use.
            ui.Card = SpriteObject(ui.Sprites, "DeckCard_" + color, "TrainCard_" + color);
            ui.Token = SpriteObject(ui.Sprites, "DeckToken_" + color);
            ui.CountTrainCards = Build.Text3D(ui.Sprites, "DeckCount_" + color, "0");
            ui.CountTrainCards.transform.localPosition = new Vector3(0f, -0.6f, 0f);
            ui.AnchorCard = Build.Go("AnchorCard", go.transform).transform;
            ui.AnchorCard.localPosition = new Vector3(0f, 0.4f, 0f);
            // This collider sits on the deck's own object. HostRunner's DragCard presses at its
            // screen point.
            ui.SelectorTrigger = Build.Add<BoxCollider>(go);
            ui.SelectorTrigger.size = new Vector3(1.2f, 1.8f, 0.2f);

            // Slides between deck places end by re-parenting the deck; the hide slide ends with it gone.
            ui.Animator = Build.Animator(go,
                ("Right", true, 0.3f, "EndAnimTranslate"),
                ("Left", true, 0.3f, "EndAnimTranslate"),
                ("Hide", true, 0.3f, "SetInvisible"));

            // Press on the deck to take a card of its colour, release over a route or a card hand.
            EventTrigger trigger = Build.Add<EventTrigger>(go);
            MenuScenes.AddTrigger(trigger, EventTriggerType.PointerDown, deck.OnPointerDown_WagonDeck);
            MenuScenes.AddTrigger(trigger, EventTriggerType.PointerUp, deck.OnPointerUp_WagonDeck);
            // Decks start inactive, until the game view shows the colours the player holds.
            go.SetActive(false);
            return deck;
        }

        static CardHand BuildCardHand(Transform parent, int index)
        {
            GameObject go = Build.Go("CardHand_" + index, parent);
            go.tag = "CardHand";
            CardHand hand = Build.Add<CardHand>(go);
            // The hand starts with the white card sprite. Both counts start at "0".
            hand.ui.ColoredCard = SpriteObject(go.transform, "CardHandCard_" + index, "TrainCard_White");
            hand.ui.CountColoredCards = Build.Text3D(hand.ui.ColoredCard.transform, "CardHandColourCount_" + index, "0");
            hand.ui.Joker = SpriteObject(go.transform, "CardHandJoker_" + index, "TrainCard_Joker").gameObject;
            hand.ui.CountJokerCards = Build.Text3D(hand.ui.Joker.transform, "CardHandJokerCount_" + index, "0");
            // The 1.2 x 1.6 collider gives the 3D hand an area the pointer can hit.
            BoxCollider collider = Build.Add<BoxCollider>(go);
            collider.size = new Vector3(1.2f, 1.6f, 0.2f);
            // A tap on the hand claims the selected route of its colour.
            Button button = Build.Add<Button>(go);
            button.onClick.AddListener(hand.CardHandClicked);
            // CardHandName renames the object after the colour the hand shows, so a hand can be
            // clicked by its colour.
            Build.Add<CardHandName>(go).Hand = hand;
            go.SetActive(false);
            return hand;
        }

        // A marker (on the objective's first city, the label naming the objective).
        static ObjectiveMarker BuildMarker(Transform parent, string name, string label)
        {
            GameObject go = Build.Go(name, parent);
            ObjectiveMarker marker = Build.Add<ObjectiveMarker>(go);
            Build.MeshRenderer(go, "ObjectiveMarker");
            if (label != null)
            {
                // A marker given a null label gets no text.
                Label(go, label, marker, null);
            }
            go.SetActive(false);
            return marker;
        }

        static ObjectiveCard BuildObjectiveCard(Transform parent, string name)
        {
            GameObject go = Build.Go(name, parent);
            ObjectiveCard card = Build.Add<ObjectiveCard>(go);
            card.ui.Face = SpriteObject(go.transform, name + "Face", "ObjectiveCardFace");
            card.ui.Back = SpriteObject(go.transform, name + "Back", "ObjectiveCardBack");
            return card;
        }

        // ---------------------------------------------------------------- Train cards

        static void BuildCards(Transform hud, GameView.UI ui)
        {
            Transform cards = Build.Go("TrainCards", hud).transform;
            ui.PickedTrainCards = new List<TrainCard>();
            for (int i = 0; i < 4; i++)
            {
                // The four picked cards are shown at x = -2.4, -0.8, 0.8 and 2.4 units from
                // HudCenter. They are 1 unit toward the HUD camera, so they are drawn in front of
                // the other 3D parts.
                ui.PickedTrainCards.Add(BuildTrainCard(cards, "PickedTrainCard_" + i, HudCenter + new Vector3(-2.4f + 1.6f * i, 0.5f, -1f)));
            }
            ui.CacheTrainCards = new List<TrainCard>();
            for (int i = 0; i < 4; i++)
            {
                // The four cards used for computer players all start and are shown at HudCenter
                // itself.
                ui.CacheTrainCards.Add(BuildTrainCard(cards, "AITrainCard_" + i, HudCenter));
            }

            ui.AITrainCardScale = 1f;
            // The scale rises from 0.5 to 1.2 halfway through, then falls to 0.3, over 0.6 s per
            // card. The cards follow each other 0.25 s apart; objective cards follow 0.3 s apart.
            ui.AITrainCardScaleCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 1.2f), new Keyframe(1f, 0.3f));
            ui.AITrainCardDuration = 0.6f;
            ui.AIBetweenTrainCardsDuration = 0.25f;
            ui.AIObjectiveCardScale = 1f;
            ui.AIObjectiveCardScaleCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 1.2f), new Keyframe(1f, 0.3f));
            ui.AIObjectiveCardDuration = 0.6f;
            ui.AIBetweenObjectiveCardsDuration = 0.3f;
        }

        // A train card in its slot, with the anchor it is shown on when picked and the anchor that follows
        // its deck. Its animator: "PickTrainCard" (turns it over, then shoves it to its deck) and
        // "ArrangeInDeck" (settles it in the deck, then puts it away).
        static TrainCard BuildTrainCard(Transform parent, string name, Vector3 pickPosition)
        {
            Transform slot = Build.Go(name + "_Slot", parent).transform;
            // At 0.01 scale, 8.5 units is the 850 px where the PickCards button sits, so every
            // card's slot is at that button's x, 1 unit below centre.
            slot.position = HudCenter + new Vector3(8.5f, -1f, 0f);
            GameObject go = Build.Go(name, slot);
            TrainCard card = Build.Add<TrainCard>(go);
            card.ui.Slot = slot;
            card.ui.Face = SpriteObject(go.transform, name + "_Face", "TrainCard_White");
            card.ui.Back = SpriteObject(go.transform, name + "_Back", "TrainCardBack");
            // Entries read as parameter, value, seconds and message. The pick sound plays at 0.05
            // s and the shove comes 1 s after the pick starts.
            card.ui.Anim = Build.Animator(go,
                ("PickTrainCard", true, 0.05f, "PlaySoundPickCard"),
                ("PickTrainCard", true, 1f, "ShoveCard"),
                ("ArrangeInDeck", true, 0.3f, "EndAnimArrangeInDeck"));
            Build.Add<PickCardAnimation>(go).TrainCard = card;
            card.ui.Follow = Build.Add<FollowEase>(go);
            // Both following components start disabled. The card stays still until the game view
            // enables them.
            card.ui.Follow.enabled = false;

            // The anchors are siblings of the slots, not children of the card, so they do not move
            // with it.
            card.ui.AnchorPick = Build.Go(name + "_AnchorPick", parent).transform;
            card.ui.AnchorPick.position = pickPosition;
            GameObject anchorDeck = Build.Go(name + "_AnchorDeck", parent);
            card.ui.AnchorDeck = anchorDeck.transform;
            card.ui.FollowDeck = Build.Add<Follow>(anchorDeck);
            card.ui.FollowDeck.enabled = false;
            go.SetActive(false);
            return card;
        }

        // ---------------------------------------------------------------- Score track and player summaries

        static void BuildScore(Transform root, Camera hudCamera, GameView.UI ui)
        {
            Canvas scoreCanvas = Build.Canvas("ScoreCanvas", root);
            scoreCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            scoreCanvas.worldCamera = hudCamera;
            // Half a unit nearer the HUD camera than the game canvas, so the score track is drawn
            // in front of the HUD. The tutorial canvas sits at -1, in front of both.
            Place(scoreCanvas.transform, HudCenter + new Vector3(0f, 0f, -0.5f), CanvasScale);
            ((RectTransform)scoreCanvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            ui.ScoreCanvas = scoreCanvas;
            Transform c = scoreCanvas.transform;

            ScoreTrack track = Build.Make<ScoreTrack>(c, "ScoreTrack");
            track.ui.CanvasGroup = Build.Add<CanvasGroup>(track.gameObject);
            // NormalAnchor is 470 px above centre, near the top edge at 540 px. CenterAnchor is at
            // the canvas centre.
            track.ui.NormalAnchor = At(Build.UiGo("ScoreTrackNormal", c).transform, 0f, 470f);
            track.ui.CenterAnchor = At(Build.UiGo("ScoreTrackCenter", c).transform, 0f, 0f);
            track.ui.Track = Build.UiGo("Track", track.transform).transform;
            track.ui.Track.localPosition = new Vector3(0f, 470f, 0f);
            ui.ScoreTrack = track;
            Build.Image(track.ui.Track, "ScoreTrackBackground");

            ui.ScoreAnchors = new List<Transform>();
            for (int i = 0; i < 6; i++)
            {
                // Six anchors, named 1 to 6, 100 px apart from -250 px to 250 px along the track.
                ui.ScoreAnchors.Add(At(Build.Image(track.ui.Track, "ScoreAnchor_" + (i + 1)), -250f + 100f * i, 0f).transform);
            }
            ui.ScoreDeltaPosition = new Vector3(0.15f, 0.15f, 0f);

            // Tokens by AvatarId (1..4); index 0 is unused.
            ui.ScorePlayerTokens = new List<RectTransform>();
            Transform tokens = Build.UiGo("ScoreTokens", track.ui.Track).transform;
            // Five tokens, for avatar ids 0 to 4. Each starts hidden at -350 px, left of the first
            // anchor.
            for (int avatar = 0; avatar <= 4; avatar++)
            {
                Image token = At(Build.Image(tokens, "ScoreToken_" + avatar, Build.Sprite("PortraitToken" + avatar)), -350f, 0f);
                ui.ScorePlayerTokens.Add((RectTransform)token.transform);
                token.gameObject.SetActive(false);
            }

            ui.ScoreCrown = Build.Image(track.ui.Track, "ScoreCrown").transform;
            ui.ScoreCrown.gameObject.SetActive(false);
            GameObject particles = Build.UiGo("ScoreParticles", track.ui.Track);
            ui.ScoreParticles = Build.Add<ParticleSystem>(particles);
            ui.ScoreParticlesDestroyer = Build.Add<ParticleSystemDestroyer>(particles);
            particles.SetActive(false);
        }

        // ---------------------------------------------------------------- Canvas (buttons, popups, next player)

        static void BuildCanvas(Transform c, GameView view, GameManager gameManager, GameView.UI ui)
        {
            // The canvas animator: what its clips show and hide (CanvasClips) and the computer player's
            // train smoke (CanvasAnimation).
            CanvasClips clips = Build.Add<CanvasClips>(c.gameObject);
            CanvasAnimation canvasAnimation = Build.Add<CanvasAnimation>(c.gameObject);
            GameObject smoke = Build.UiGo("AITrainSmoke", c);
            Build.Add<ParticleSystem>(smoke);
            canvasAnimation.ui.ParticleSystemDestroyer = Build.Add<ParticleSystemDestroyer>(smoke);
            smoke.SetActive(false);
            // Entries read as parameter, value, seconds and message, and CanvasClips receives
            // them. ShowNextPlayerAI also starts the smoke at 0.2 s and stops it at once when
            // cleared.
            ui.CanvasAnimator = Build.Animator(c.gameObject,
                ("Visible", true, 0.3f, "HudIn"),
                ("Visible", false, 0f, "HudOut"),
                ("ShowTransparentBackground", true, 0f, "BackgroundIn"),
                ("ShowTransparentBackground", false, 0.3f, "BackgroundOut"),
                ("ShowBackButton", true, 0.2f, "BackButtonIn"),
                ("ShowBackButton", false, 0f, "BackButtonOut"),
                ("ShowNextPlayer", true, 0f, "NextPlayerIn"),
                ("ShowNextPlayer", false, 0.3f, "NextPlayerOut"),
                ("ShowNextPlayerHuman", true, 0.3f, "NextPlayerButtonIn"),
                ("ShowNextPlayerHuman", false, 0f, "NextPlayerButtonOut"),
                ("ShowNextPlayerAI", true, 0.3f, "NextPlayerButtonIn"),
                ("ShowNextPlayerAI", false, 0f, "NextPlayerButtonOut"),
                ("ShowNextPlayerAI", true, 0.2f, "StartParticlesTrainAI"),
                ("ShowNextPlayerAI", false, 0f, "StopParticlesTrainAI"));

            Image background = Build.Image(c, "GameTransparentBackground");
            background.gameObject.SetActive(false);
            clips.TransparentBackground = background.gameObject;
            // One transparent background is shared by every popup built on this canvas.
            Animator popupBackground = Build.TransparentBackground(c, "PopupBackground");

            // HUD buttons, shown with the HUD.
            GameObject hudButtons = Build.UiGo("HUDButtons", c);
            clips.Hud = hudButtons;
            // PickerTrainCards points at this button. The tutorial masks it and puts an arrow on
            // it.
            Button pick = At(LabelledButton(hudButtons.transform, "PickCards", view.PickTrainCards, "Pick 2 cards"), 850f, -120f);
            ui.PickerTrainCards = (RectTransform)pick.transform;
            At(LabelledButton(hudButtons.transform, "Players", view.TogglePlayersSummaries), -850f, 250f);
            // The HUD buttons stay hidden until HudIn runs, 0.3 s after Visible is set.
            hudButtons.SetActive(false);

            // The objectives pile: new objectives.
            PickerObjectives picker = At(Build.Make<PickerObjectives>(c, "ChangeObjectives"), 850f, 150f);
            Build.Image(picker.transform, "ObjectivesPile");
            picker.ui.Button = Build.Add<Button>(picker.gameObject);
            picker.ui.Button.targetGraphic = Build.Add<Image>(picker.gameObject);
            picker.ui.Button.onClick.AddListener(picker.PickerObjectivesClicked);
            Build.Sound(picker.ui.Button);
            Build.Text(picker.transform, "ChangeObjectivesLabel", "New objectives");
            picker.gameObject.SetActive(false);
            ui.PickerObjectives = picker;

            ui.PauseButton = At(LabelledButton(c, "Pause", view.ShowOptionsPopup), -880f, 480f);
            // Shown and hidden only by BackButtonIn and BackButtonOut.
            Button back = At(LabelledButton(c, "Back", view.BackToPreviousCamera), -880f, 360f);
            back.gameObject.SetActive(false);
            clips.BackButton = back.gameObject;
            ui.ScreenBorder = Build.Image(c, "ScreenBorder");
            ((RectTransform)ui.ScreenBorder.transform).sizeDelta = new Vector2(1920f, 1080f);
            ui.ScreenBorder.gameObject.SetActive(false);

            // The card dragged from a deck.
            ui.SelectedCard = (RectTransform)Build.UiGo("SelectedCard", c).transform;
            ui.SelectedCardSprites = new List<Image> { Build.Image(ui.SelectedCard, "SelectedCardImage") };
            ui.SelectedCardCursor = (RectTransform)Build.Image(ui.SelectedCard, "SelectedCardCursor").transform;
            // The dragged card image and its cursor stay hidden until a card is dragged from a
            // deck.
            ui.SelectedCard.gameObject.SetActive(false);

            // Players summaries.
            GameObject summaries = Build.UiGo("PlayersSummaries", c);
            At(summaries.transform, -700f, 0f);
            ui.AnimatorPlayersSummaries = Build.Animator(summaries);
            ui.PlayerSummaries = new List<PlayerSummary>();
            for (int i = 0; i < 4; i++)
            {
                // Four summaries, stacked 100 px apart from y = 150 down to y = -150.
                PlayerSummary summary = At(Build.Make<PlayerSummary>(summaries.transform, "PlayerSummary_" + i), 0f, 150f - 100f * i);
                summary.ui.CanvasGroup = Build.Add<CanvasGroup>(summary.gameObject);
                summary.ui.Portrait = Build.Image(summary.transform, "SummaryPortrait_" + i);
                summary.ui.Token = Build.Image(summary.transform, "SummaryToken_" + i);
                summary.ui.PlayerNameText = Build.Text(summary.transform, "SummaryName_" + i);
                summary.ui.CountTrainCardsText = Build.Text(summary.transform, "SummaryTrainCards_" + i);
                summary.ui.CountWagonsText = Build.Text(summary.transform, "SummaryWagons_" + i);
                summary.ui.CountObjectivesText = Build.Text(summary.transform, "SummaryObjectives_" + i);
                summary.gameObject.SetActive(false);
                ui.PlayerSummaries.Add(summary);
            }

            // The next player popup: the player's ticket (a press on it starts the turn) and the button.
            GameObject nextPlayer = Build.UiGo("NextPlayerPopup", c);
            clips.NextPlayer = nextPlayer;
            // Both the ticket and the Play button call ButtonNextPlayer, so either of them starts
            // the turn.
            ui.NextPlayerSlotButton = Build.PressButton(nextPlayer.transform, "NextPlayerSlot", view.ButtonNextPlayer);
            PlayerSlot slot = MenuScenes.BuildPlayerSlot(ui.NextPlayerSlotButton.transform, "NextPlayerTicket", 1, false);
            // The slot reuses the menu's player slot. Its Edit, Remove and Pencil children are
            // hidden here.
            foreach (string unused in new[] { "Edit", "Remove", "Pencil" })
            {
                Build.Find(slot.transform, unused).gameObject.SetActive(false);
            }
            ui.NextPlayerSlot = slot;
            ui.NextPlayerButton = At(LabelledButton(nextPlayer.transform, "NextPlayer", view.ButtonNextPlayer, "Play"), 0f, -200f);
            // The Play button appears only through NextPlayerButtonIn, 0.3 s after a
            // ShowNextPlayer parameter for a human or computer player is set.
            ui.NextPlayerButton.gameObject.SetActive(false);
            clips.NextPlayerButton = ui.NextPlayerButton.gameObject;
            nextPlayer.SetActive(false);

            // Popups.
            ui.MessagePopup = Build.Popup<Popup>(c, "MessagePopup", "Ok", null, popupBackground);
            // The message popup only ever shows this one text about train cards.
            ui.MessagePopup.ui.TitleText.text = "Train cards";
            ui.MessagePopup.ui.MessageText.text = "There are not enough train cards left to draw.";

            ui.JokerPopup = Build.Popup<JokerPopup>(c, "JokerPopup", null, "Cancel", popupBackground);
            ui.JokerPopup.ui.TitleText.text = "Joker";
            ui.JokerPopup.ui.MessageText.text = "Which route?";
            ui.JokerPopup.uiJokerPopup.RouteCards = new List<Image>();
            ui.JokerPopup.uiJokerPopup.RouteLengthTexts = new List<TextMeshProUGUI>();
            for (int i = 0; i < 2; i++)
            {
                // A copy per pass of the loop. Without it, both lambdas would capture the shared
                // i, and both buttons would call ChooseRoute(2).
                int index = i;
                Button route = Build.Button(ui.JokerPopup.transform, "JokerRoute" + (i + 1), () => ui.JokerPopup.ChooseRoute(index));
                ui.JokerPopup.uiJokerPopup.RouteCards.Add((Image)route.targetGraphic);
                // CardCaption writes the colour of the sprite the route card shows.
                Build.Add<CardCaption>(route.gameObject).Text = Build.Text(route.transform, "JokerRouteColour" + (i + 1));
                ui.JokerPopup.uiJokerPopup.RouteLengthTexts.Add(Build.Text(route.transform, "JokerRouteLength" + (i + 1)));
            }

            RulesPopup rules = MenuScenes.BuildRulesPopup(c, popupBackground);
            // The options popup gets the rules popup and the game manager's DebugGameOver.
            ui.OptionsPopup = MenuScenes.BuildOptionsPopup(c, rules, popupBackground, true, gameManager.DebugGameOver);
        }

        // ---------------------------------------------------------------- Tutorial

        static void BuildTutorial(Transform root, Camera hudCamera, GameView.UI gameUi)
        {
            TutorialManager tutorial = Build.Make3D<TutorialManager>(root, "TutorialManager");
            Canvas canvas = Build.Canvas("TutorialCanvas", tutorial.transform);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = hudCamera;
            // At -1 unit, nearest the HUD camera, the tutorial canvas is drawn over the game and
            // score canvases.
            Place(canvas.transform, HudCenter + new Vector3(0f, 0f, -1f), CanvasScale);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            Transform c = canvas.transform;
            TutorialManager.UI ui = tutorial.ui;

            ui.BlockingBackground = Build.Image(c, "TutorialBlockingBackground");
            ui.BlockingBackground.gameObject.SetActive(false);
            ui.TransparentBackground = Build.Image(c, "TutorialTransparentBackground");
            ui.TransparentBackground.gameObject.SetActive(false);

            ui.Masks = new List<RectTransform>();
            // A pool of four masks and two arrows, all hidden, for the tutorial steps to use.
            for (int i = 0; i < 4; i++)
            {
                RectTransform mask = (RectTransform)Build.Image(c, "TutorialMask_" + i).transform;
                mask.gameObject.SetActive(false);
                ui.Masks.Add(mask);
            }
            ui.Arrows = new List<Image>();
            for (int i = 0; i < 2; i++)
            {
                Image arrow = Build.Image(c, "TutorialArrow_" + i);
                arrow.gameObject.SetActive(false);
                ui.Arrows.Add(arrow);
            }
            ui.Finger = (RectTransform)Build.Image(c, "TutorialFinger").transform;
            ui.Finger.gameObject.SetActive(false);

            // The popup: the step's text, "next" (the step's action) and, on the last step, "start game".
            Popup popup = Build.Popup<Popup>(c, "TutorialPopup", null);
            // The back button cannot close the tutorial popup.
            popup.HidingByPressingBackButton = false;
            ui.TutorialPopup = popup;
            ui.LocalizationParams = Build.Add<LocalizationParamsManager>(popup.gameObject);
            ui.TextLocalize = Build.Add<Localize>(popup.ui.MessageText.gameObject);
            ui.TextLayoutElement = Build.Add<LayoutElement>(popup.ui.MessageText.gameObject);
            // Next is also the popup's validate button. Both run the step's action through
            // EvalAction.
            ui.NextStepButton = At(LabelledButton(popup.transform, "NextStep", tutorial.EvalAction, "Next"), 150f, -120f);
            popup.ui.ValidateButton = ui.NextStepButton;
            // Starting a game ends the tutorial with false; skipping it ends the tutorial with
            // true.
            ui.StartGameButton = At(LabelledButton(popup.transform, "StartGame", () => tutorial.EndTutorial(false), "Start a game"), 0f, -120f);
            ui.StartGameButton.gameObject.SetActive(false);
            ui.SkipTutorialButton = At(LabelledButton(c, "Skip", () => tutorial.EndTutorial(true), "Skip the tutorial"), 820f, 480f);
            ui.SkipTutorialButton.gameObject.SetActive(false);

            // The steps, with arrows and masks on the HUD pieces they talk about.
            TutorialManager.TutorialStep[] steps = new TutorialManager.TutorialStep[Script.Length];
            // The steps follow Script's order, each with fresh empty arrows and masks.
            for (int i = 0; i < Script.Length; i++)
            {
                steps[i] = TutorialStep(Script[i].Key);
            }
            Step(steps, "TUTORIAL_WELCOME_PRESS_PLAY").Arrows = new[] { Hand((RectTransform)gameUi.NextPlayerButton.transform) };
            Step(steps, "TUTORIAL_NEW_TICKETS").Masks = new[] { Mask((RectTransform)gameUi.PickerObjectives.transform, new Vector2(220f, 260f)) };
            // Both lines for TUTORIAL_PICK_TRAIN_CARD change the same step object, so it gets both
            // a mask and an arrow.
            Step(steps, "TUTORIAL_PICK_TRAIN_CARD").Masks = new[] { Mask(gameUi.PickerTrainCards, new Vector2(220f, 120f)) };
            Step(steps, "TUTORIAL_PICK_TRAIN_CARD").Arrows = new[] { Arrow(gameUi.PickerTrainCards, 90f) };
            Step(steps, "TUTORIAL_CHANGE_OBJECTIVES").Masks = new[] { Mask((RectTransform)gameUi.PickerObjectives.transform, new Vector2(220f, 260f)) };
            Step(steps, "TUTORIAL_YOU_HAVE_ONE_POINT").Masks = new[] { Mask((RectTransform)gameUi.ScoreTrack.ui.Track, new Vector2(700f, 120f)) };
            tutorial.Steps = steps;
        }

        static TutorialManager.TutorialStep Step(TutorialManager.TutorialStep[] steps, string key)
        {
            // Returns null for a key that is not among the steps.
            return System.Array.Find(steps, s => s.Message_KEY == key);
        }

        static TutorialManager.TutorialStep.TutorialMask Mask(RectTransform target, Vector2 size)
        {
            // The same size is used for normal and wide screens.
            return new TutorialManager.TutorialStep.TutorialMask { Target = target, Size = size, Size_Wide = size };
        }

        static TutorialManager.TutorialStep.TutorialArrow Arrow(RectTransform target, float rotation)
        {
            // The arrow sits 1.6 units to the left of its target, turned by rotation degrees.
            return new TutorialManager.TutorialStep.TutorialArrow { Target = target, Position = new Vector3(-1.6f, 0f, 0f), Rotation = rotation, Color = Color.white };
        }

        static TutorialManager.TutorialStep.TutorialArrow Hand(RectTransform target)
        {
            // A hand arrow, offset by (0.3, -0.4) from its target.
            return new TutorialManager.TutorialStep.TutorialArrow { Target = target, Position = new Vector3(0.3f, -0.4f, 0f), ShowHand = true, Color = Color.white };
        }

        // ---------------------------------------------------------------- Host-side pieces

        // What the game canvas's animation clips do to its objects: the HUD buttons, the transparent
        // background, the back button and the next player popup come and go with the animator's
        // parameters (the messages are sent by the animator's events).
        public sealed class CanvasClips : MonoBehaviour
        {
            public GameObject Hud;
            public GameObject TransparentBackground;
            public GameObject BackButton;
            public GameObject NextPlayer;
            public GameObject NextPlayerButton;

            /// <summary>
            /// Each method is a message sent by the canvas animator's events. It only turns its
            /// object on or off.
            /// </summary>
            void HudIn() { Hud.SetActive(true); }
            void HudOut() { Hud.SetActive(false); }
            void BackgroundIn() { TransparentBackground.SetActive(true); }
            void BackgroundOut() { TransparentBackground.SetActive(false); }
            void BackButtonIn() { BackButton.SetActive(true); }
            void BackButtonOut() { BackButton.SetActive(false); }
            void NextPlayerIn() { NextPlayer.SetActive(true); }
            void NextPlayerOut() { NextPlayer.SetActive(false); }
            void NextPlayerButtonIn() { NextPlayerButton.SetActive(true); }
            void NextPlayerButtonOut() { NextPlayerButton.SetActive(false); }
        }

        // What the HUD's animation clips do: the human player's train enters and leaves the screen.
        public sealed class HudClips : MonoBehaviour
        {
            public GameObject Train;

            /// <summary>
            /// Sent by the HUD animator: TrainIn when Enter is set, TrainOut 0.9 s after Leave is
            /// set.
            /// </summary>
            void TrainIn() { Train.SetActive(true); }
            void TrainOut() { Train.SetActive(false); }
        }

        // What the completed objective card's clips do: the card comes on screen, then goes.
        public sealed class CardClips : MonoBehaviour
        {
            public GameObject Visual;

            /// <summary>
            /// Sent by the card's animator. Only the visual child is hidden, so the animator keeps
            /// running.
            /// </summary>
            void CardIn() { Visual.SetActive(true); }
            void CardOut() { Visual.SetActive(false); }
        }

        // Writes the two cities of the objective that a marker or card shows (its printed face).
        public sealed class ObjectiveLabel : MonoBehaviour
        {
            public ObjectiveMarker Marker;
            public ObjectiveCard Card;
            public TextMeshPro Text;

            /// <summary>
            /// Recomputed every frame, after the game's updates. The text is only assigned when it
            /// changes.
            /// </summary>
            void LateUpdate()
            {
                // The marker is preferred over the card. A label with neither of them, or with no
                // data, shows an empty text.
                DataObjectiveCard data = Marker != null ? Marker.DataObjectiveCard : Card != null ? Card.DataObjectiveCard : null;
                // Both cities must be set; otherwise the text is empty. When they are, the result
                // is the two localised city names joined by " - ".
                string text = data == null || data.City1 == null || data.City2 == null ? string.Empty
                    : ScriptLocalization.Get(data.City1.LocalizationKey) + " - " + ScriptLocalization.Get(data.City2.LocalizationKey);
                if (Text.text != text)
                {
                    Text.text = text;
                }
            }
        }

        // Writes the colour of the train card an image shows (its printed face: "Red").
        public sealed class CardCaption : MonoBehaviour
        {
            public TMP_Text Text;

            void LateUpdate()
            {
                Image image = GetComponent<Image>();
                // Strips "TrainCard_" from the sprite's name. For example, the sprite
                // "TrainCard_Red" shows "Red". An image with no sprite shows nothing.
                string text = image != null && image.sprite != null ? image.sprite.name.Replace("TrainCard_", string.Empty) : string.Empty;
                if (Text.text != text)
                {
                    Text.text = text;
                }
            }
        }

        // Names a card hand after the colour it shows ("CardHand_Red"), so the player can tap it by name.
        public sealed class CardHandName : MonoBehaviour
        {
            public CardHand Hand;

            void LateUpdate()
            {
                // The name is built from the colour the hand holds, for example "CardHand_Red".
                string name = "CardHand_" + Hand.CardColor;
                // Only a visible hand is renamed. A hidden hand keeps its last name until it shows
                // again.
                if (Hand.Visible && gameObject.name != name)
                {
                    gameObject.name = name;
                }
            }
        }
    }
}
