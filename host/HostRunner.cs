// Host (stands in for the Unity editor and player: scenes built in code, frames, player input); see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.UI;
using Host.Scenes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The settings Start reads before anything is loaded. Start replaces a null HostOptions with a
    /// default one, so every field here is optional.
    /// </summary>
    public class HostOptions
    {
        /// <summary>
        /// When set, Start creates this directory and uses its full path as
        /// Application.persistentDataPath. When null or empty, that path is left as it was.
        /// </summary>
        public string DataDir;
        /// <summary>
        /// An empty string is turned into null before it is given to PreciseLocale.RegionOverride,
        /// so "" and null both clear the override.
        /// </summary>
        public string Region;
        /// <summary>
        /// Chooses what Application.internetReachability reports: true gives
        /// ReachableViaLocalAreaNetwork, false gives NotReachable.
        /// </summary>
        public bool Online;
        public bool Debug;
        /// <summary>
        /// UnityEngine.Random is seeded only when this has a value. Otherwise the random state is
        /// left as Start found it.
        /// </summary>
        public int? Seed;
        /// <summary>
        /// The first scene to load. Start falls back to the same "2_MainMenu" when this is set to
        /// null or empty.
        /// </summary>
        public string Scene = "2_MainMenu";
    }

    // Does the engine's part: registers the global prefab and the scene builders, loads the first scene,
    // runs frames on the simulated clock and turns the player's actions into the calls the scenes wire.
    public static class HostRunner
    {
        // Simulated time let run after each action so that the UI reacts.
        public static float SettleTime = 0.5f;

        /// <summary>
        /// Every line the runner prints goes through this delegate: the echoed actions, the
        /// messages and the show report. Replacing it redirects or captures the whole transcript.
        /// </summary>
        public static Action<string> Output = line => Console.Out.WriteLine(line);

        /// <summary>
        /// The order matters. State is reset first, so a second Start in the same process does not
        /// inherit the previous run. The environment is set next. The scene builders are registered
        /// before SceneManager.LoadScene, because loading a scene looks up its builder by name.
        /// </summary>
        public static void Start(HostOptions options)
        {
            options ??= new HostOptions();
            // Clears the engine's objects, scenes and quit flag, and whatever Build has cached,
            // before any of them is used again.
            EngineHost.Reset();
            Build.ClearCache();
            // A fixed 1920x1080 screen matches the 1920x1080 canvases the scene builders make.
            // This keeps the screen points computed for clicks and taps where the UI puts its
            // pieces.
            UnityEngine.Screen.width = 1920;
            UnityEngine.Screen.height = 1080;
            UnityEngine.Screen.dpi = 96;
            if (!string.IsNullOrEmpty(options.DataDir))
            {
                Directory.CreateDirectory(options.DataDir);
                Application.persistentDataPath = Path.GetFullPath(options.DataDir);
            }
            Application.internetReachability = options.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            UnityEngine.Debug.isDebugBuild = options.Debug;
            PreciseLocale.RegionOverride = string.IsNullOrEmpty(options.Region) ? null : options.Region;
            if (options.Seed.HasValue)
            {
                UnityEngine.Random.InitState(options.Seed.Value);
            }

            GlobalPrefab.Register();
            MenuScenes.Register();
            MapScenes.Register();
            GameScene.Register();

            // An empty Scene falls back to the main menu, like the field's default.
            string scene = string.IsNullOrEmpty(options.Scene) ? "2_MainMenu" : options.Scene;
            // The check is done only for a start directly on the loading scene. The main menu path
            // stores a map before reaching it.
            if (scene == "9_Loading" && string.IsNullOrEmpty(PersistenceManager.Instance.Parameters.Map))
            {
                // Loading builds "Map_" + the stored map: a debug start with nothing stored plays the region's map.
                PersistenceManager.Instance.Parameters.Map = MapRegionManager.Instance.GetDefaultMapRegionName();
                Output("[Host] no stored map: the game loads " + PersistenceManager.Instance.Parameters.Map);
            }
            Output("[Host] load " + scene);
            SceneManager.LoadScene(scene);
            // One simulated second lets the first scene's start-up frames run before the first
            // action is done.
            Run(1f);
        }

        // Runs the actions in order; stops when the game quits. Returns false if it quit.
        public static bool RunAll(IEnumerable<string> actions)
        {
            foreach (string action in actions)
            {
                // Checked before each action, so nothing is done once the game has quit. The
                // remaining actions are skipped.
                if (EngineHost.QuitRequested)
                {
                    break;
                }
                Do(action);
            }
            // Checked again after the loop, so a quit caused by the last action also returns
            // false.
            if (EngineHost.QuitRequested)
            {
                Output("[Host] the game quit");
                return false;
            }
            return true;
        }

        // One action (see the host README). Unknown actions or objects print a message.
        public static void Do(string action)
        {
            // A null action counts as empty. Blank lines and lines starting with "#" are comments:
            // they print nothing and let no time pass.
            action = (action ?? string.Empty).Trim();
            if (action.Length == 0 || action.StartsWith("#"))
            {
                return;
            }
            Output("> " + action);
            // Words are split on spaces and tabs only for the verb and the verbs that take
            // numbers. rest keeps the original text after the verb, so names and typed text with
            // inner spaces survive; only the ends are trimmed.
            string[] words = action.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Verbs are matched case-insensitively. Object names are matched exactly first, then
            // case-insensitively.
            string verb = words[0].ToLowerInvariant();
            string rest = action.Substring(words[0].Length).Trim();
            // An exception thrown by a handler is logged as Unity would log it, and the run goes
            // on. Time still settles afterwards.
            try
            {
                switch (verb)
                {
                    case "click": Click(rest); break;
                    case "press": Press(rest, true); break;
                    case "release": Press(rest, false); break;
                    case "slider": Slider(words); break;
                    case "type": Type(rest); break;
                    case "key": Key(rest); break;
                    case "tap": Tap(rest); break;
                    case "scroll": Scroll(words); break;
                    case "drag": Drag(words); break;
                    case "dragcard": DragCard(words); break;
                    // wait, show and unknown verbs return before the settle step. So "wait 0" runs
                    // no frame, and show lets no time pass.
                    case "wait": Wait(rest); return;
                    case "show": Output(Show()); return;
                    default: Output("[Host] unknown action '" + verb + "' (click, press, release, slider, type, key, tap, scroll, drag, dragcard, wait, show)"); return;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            // Every other action, even one that failed or found nothing, is followed by SettleTime
            // seconds of frames. This lets animations and listeners react before the next action.
            Run(SettleTime);
        }

        // Lets simulated time run; exceptions escaping a frame are logged as Unity would and the run goes on.
        public static void Run(float seconds)
        {
            // The end time is fixed once. The 1e-4 margin stops an extra frame from running when
            // accumulated frame times land a hair short of the target. With seconds at 0, no frame
            // runs at all.
            double end = Time.unscaledTime + seconds - 1e-4;
            // The loop relies on EngineHost.Step advancing Time.unscaledTime. It also stops at
            // once when a frame requests quit.
            while (Time.unscaledTime < end && !EngineHost.QuitRequested)
            {
                try
                {
                    EngineHost.Step();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        // ------------------------------------------------------------ finding objects

        // The active object named NAME ("A/B": B with an ancestor named A); of several, an interactable one,
        // then the most recently created.
        public static GameObject Find(string spec)
        {
            // The last part of the spec is the object's name. The earlier parts are ancestor
            // names, outermost first. For example, "A/B" splits into ancestors ["A"] and name "B".
            spec = spec.Trim();
            string[] parts = spec.Split('/');
            string name = parts[parts.Length - 1];
            // Only objects active in the hierarchy are candidates, so hidden popups and pooled
            // pieces are never found.
            List<GameObject> live = EngineHost.AllLiveObjects().Where(g => g != null && g.activeInHierarchy).ToList();
            List<GameObject> found = live.Where(g => g.name == name && AncestorsMatch(g, parts, StringComparison.Ordinal)).ToList();
            if (found.Count == 0)
            {
                // The case-insensitive pass runs only when no exact match exists. An exact match
                // always wins, even over a more interactable case-insensitive one.
                found = live.Where(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase) && AncestorsMatch(g, parts, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (found.Count == 0)
            {
                return null;
            }
            // "Last" relies on the order in which EngineHost.AllLiveObjects lists objects. An
            // interactable Selectable is preferred; if there is none, the last candidate is taken
            // even when disabled.
            GameObject best = found.LastOrDefault(g => g.GetComponent<Selectable>() is Selectable s && s.IsInteractable());
            return best != null ? best : found.Last();
        }

        /// <summary>
        /// Walks up from the object's parent, matching the ancestor parts from the innermost
        /// outwards. Unmatched ancestors in between are skipped, but the parts must appear in
        /// order. For example, "Player1/Edit" on Root/Player1/Row/Edit skips Row, finds Player1 and
        /// returns true. A one-part spec loops zero times and always matches.
        /// </summary>
        private static bool AncestorsMatch(GameObject go, string[] parts, StringComparison comparison)
        {
            Transform t = go.transform.parent;
            for (int i = parts.Length - 2; i >= 0; i--)
            {
                while (t != null && !string.Equals(t.name, parts[i], comparison))
                {
                    t = t.parent;
                }
                if (t == null)
                {
                    return false;
                }
                // Moving past the matched ancestor makes the next, outer part match strictly
                // higher up. Without it, "A/A/B" would match a single A.
                t = t.parent;
            }
            return true;
        }

        /// <summary>
        /// Returns null after printing a message, so callers only need to check for null.
        /// </summary>
        private static GameObject FindOrSay(string spec)
        {
            GameObject go = Find(spec);
            if (go == null)
            {
                Output("[Host] no active object named '" + spec + "' on screen");
            }
            return go;
        }

        // ------------------------------------------------------------ screen and pointers

        // The camera that shows an object: its canvas's camera, else the board camera, else the main camera.
        private static Camera CameraFor(GameObject go)
        {
            // A null object is allowed here, and falls through to the board or main camera.
            Canvas canvas = go != null ? go.GetComponentInParent<Canvas>() : null;
            if (canvas != null && canvas.worldCamera != null)
            {
                return canvas.worldCamera;
            }
            if (CameraManager.Instance != null && CameraManager.Instance.Camera != null)
            {
                return CameraManager.Instance.Camera;
            }
            return Camera.main;
        }

        public static Vector2 ScreenPoint(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            // In a screen space overlay canvas, the transform position is already in screen
            // pixels, so no projection is needed.
            if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                return go.transform.position;
            }
            Camera camera = CameraFor(go);
            if (camera == null)
            {
                // With no camera at all, the screen centre stands in. With the fixed 1920x1080
                // screen, that is (960, 540).
                return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            }
            // The game's canvases are screen space camera canvases. Their children are projected
            // through the canvas's worldCamera, which is the HUD camera in the game scene.
            return camera.WorldToScreenPoint(go.transform.position);
        }

        private static PointerEventData Pointer(Vector2 position, GameObject target)
        {
            // A left-button event, built as the input module would have filled it after a raycast
            // that hit target. pointerId -1 is the module's id for the left mouse button.
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                pointerId = -1,
                position = position,
                pressPosition = position,
                clickTime = Time.unscaledTime,
                clickCount = 1,
                eligibleForClick = true,
            };
            RaycastResult hit = new RaycastResult
            {
                gameObject = target,
                screenPosition = position,
                worldPosition = target != null ? target.transform.position : Vector3.zero,
            };
            data.pointerCurrentRaycast = hit;
            data.pointerPressRaycast = hit;
            // hovered lists the target and every ancestor, as the module keeps them after the
            // pointer enters. A null target leaves it empty.
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                data.hovered.Add(t.gameObject);
            }
            data.pointerEnter = target;
            return data;
        }

        /// <summary>
        /// The delta is taken from the previous position before that position is overwritten. A
        /// null over means the raycast reports nothing under the pointer.
        /// </summary>
        private static void MovePointer(PointerEventData data, Vector2 position, GameObject over = null)
        {
            data.delta = position - data.position;
            data.position = position;
            RaycastResult hit = data.pointerCurrentRaycast;
            hit.screenPosition = position;
            hit.gameObject = over;
            hit.worldPosition = over != null ? over.transform.position : Vector3.zero;
            data.pointerCurrentRaycast = hit;
        }

        /// <summary>
        /// An object without a Selectable counts as interactable. Only a present, non-interactable
        /// Selectable blocks the action.
        /// </summary>
        private static bool Interactable(GameObject go, string spec)
        {
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable())
            {
                Output("[Host] " + spec + " is not interactable");
                return false;
            }
            return true;
        }

        // click NAME: pointer down, up and click on the object (or the first parent that takes them), as the
        // input module sends them: a Button raises onClick, a Toggle switches (on, in a group), a PressButton
        // raises Pressed, an EventTrigger calls its entries.
        private static void Click(string spec)
        {
            GameObject go = FindOrSay(spec);
            if (go == null || !Interactable(go, spec))
            {
                return;
            }
            PointerEventData data = Pointer(ScreenPoint(go), go);
            // ExecuteHierarchy sends pointer down to the first object, from go upwards, that
            // handles it, and returns that object or null.
            GameObject down = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            // The click handler is looked up separately. It can be a different object from the one
            // that took pointer down.
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            // When nothing took pointer down, the click handler stands in as the pressed object,
            // so pointer up still reaches a Button.
            data.pointerPress = down ?? clickHandler;
            data.rawPointerPress = go;
            // Pointer up goes only to the pressed object, not up its hierarchy, as the input
            // module does.
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (clickHandler != null)
            {
                ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }
            else if (down == null)
            {
                // The message is printed only when neither pointer down nor click found a handler.
                Output("[Host] " + spec + " does not take clicks");
            }
        }

        // press NAME: only the pointer down. release NAME: the pointer, now over NAME, goes up: as the input
        // module does, pointer up goes to the pressed object and a click follows only if NAME is that object.
        private static PointerEventData _held;

        private static void Press(string spec, bool down)
        {
            GameObject go = FindOrSay(spec);
            if (go == null)
            {
                return;
            }
            if (down)
            {
                _held = Pointer(ScreenPoint(go), go);
                GameObject handler = ExecuteEvents.ExecuteHierarchy(go, _held, ExecuteEvents.pointerDownHandler);
                if (handler == null)
                {
                    Output("[Host] " + spec + " does not take presses");
                }
                // As in Click, the click handler stands in as the pressed object when nothing took
                // pointer down.
                _held.pointerPress = handler ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            }
            else
            {
                // A release without a press builds a fresh event at NAME. Its pointerPress is
                // null, so pointer up then bubbles through NAME's own hierarchy.
                PointerEventData data = _held ?? Pointer(ScreenPoint(go), go);
                _held = null;
                MovePointer(data, ScreenPoint(go), go);
                // hovered is rebuilt for NAME and its ancestors, because the pointer now rests
                // over NAME rather than over the pressed object.
                data.hovered = Pointer(data.position, go).hovered;
                ExecuteEvents.ExecuteHierarchy(data.pointerPress ?? go, data, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                // The click fires only when NAME's click handler is the pressed object. Press A
                // then release A gives a click; press A then release B gives pointer up to A only.
                if (clickHandler != null && clickHandler == data.pointerPress)
                {
                    ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
                }
            }
        }

        // slider NAME VALUE
        private static void Slider(string[] words)
        {
            // The value is the last word, parsed with the invariant culture, so "0.5" works and
            // "0,5" does not. The words between the verb and the value, joined by single spaces,
            // form the name.
            if (words.Length < 3 || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                Output("[Host] usage: slider NAME VALUE");
                return;
            }
            // For example, "slider Music Volume 0.25" gives the name "Music Volume" and the value
            // 0.25.
            string spec = string.Join(" ", words.Skip(1).Take(words.Length - 2));
            GameObject go = FindOrSay(spec);
            if (go == null || !Interactable(go, spec))
            {
                return;
            }
            // Only a Scrollbar counts as a slider here. Its value is set directly, with no pointer
            // events.
            Scrollbar bar = go.GetComponent<Scrollbar>();
            if (bar == null)
            {
                Output("[Host] " + spec + " is not a slider");
                return;
            }
            bar.value = value;
        }

        // type NAME TEXT: the input field's text, then its end of edit.
        private static void Type(string rest)
        {
            // The first space ends the name, so the name cannot contain spaces. Everything after
            // that space is the text, inner spaces included. "type Name" alone sets an empty text.
            int space = rest.IndexOf(' ');
            string spec = space < 0 ? rest : rest.Substring(0, space);
            string text = space < 0 ? string.Empty : rest.Substring(space + 1);
            GameObject go = FindOrSay(spec);
            if (go == null || !Interactable(go, spec))
            {
                return;
            }
            TMP_InputField field = go.GetComponent<TMP_InputField>();
            if (field == null)
            {
                Output("[Host] " + spec + " is not an input field");
                return;
            }
            // The text is set while the field is active, so the deactivation that follows ends an
            // edit that already holds the new text.
            field.ActivateInputField();
            field.text = text;
            field.DeactivateInputField();
        }

        private static void Key(string name)
        {
            // KeyCode names are matched case-insensitively, so "escape" and "Escape" both work. As
            // with any Enum.TryParse, a number string also parses.
            if (!Enum.TryParse(name.Trim(), true, out KeyCode key))
            {
                Output("[Host] unknown key '" + name + "' (Escape, Return, ...)");
                return;
            }
            Input.PressKey(key);
        }

        private static void Wait(string rest)
        {
            // A negative or unparsable duration prints the usage and lets no time pass.
            if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
            {
                Output("[Host] usage: wait SECONDS");
                return;
            }
            Run(seconds);
        }

        private static bool BoardShown()
        {
            // The board verbs need an InputManager that is active and enabled, which happens only
            // while the game scene's board input is on screen.
            if (InputManager.Instance == null || !InputManager.Instance.isActiveAndEnabled)
            {
                Output("[Host] no board on screen");
                return false;
            }
            return true;
        }

        // tap NAME: a tap on the board at the object's screen point.
        private static void Tap(string spec)
        {
            if (!BoardShown())
            {
                return;
            }
            GameObject go = FindOrSay(spec);
            if (go == null)
            {
                return;
            }
            // InputManager's handlers are called directly, with the same event object for both
            // down and up. This bypasses the EventSystem and anything drawn above the board.
            PointerEventData data = Pointer(ScreenPoint(go), go);
            InputManager.Instance.OnPointerDown(data);
            // A tenth of a simulated second between down and up makes a short press rather than an
            // instant one.
            Run(0.1f);
            InputManager.Instance.OnPointerUp(data);
        }

        // scroll up|down [NAME]: the mouse wheel over the board (at the object, else the centre).
        private static void Scroll(string[] words)
        {
            // The direction word is compared exactly, so only lowercase "up" and "down" are
            // accepted.
            if (words.Length < 2 || (words[1] != "up" && words[1] != "down"))
            {
                Output("[Host] usage: scroll up|down [NAME]");
                return;
            }
            if (!BoardShown())
            {
                return;
            }
            // The name is optional. An unknown name prints a message and falls back to the centre,
            // with no object under the pointer.
            GameObject over = words.Length > 2 ? FindOrSay(string.Join(" ", words.Skip(2))) : null;
            Vector2 at = over != null ? ScreenPoint(over) : new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            PointerEventData data = Pointer(at, over);
            // One wheel notch: +1 for up, -1 for down.
            data.scrollDelta = new Vector2(0, words[1] == "up" ? 1 : -1);
            InputManager.Instance.OnScroll(data);
        }

        // drag DX DY: a one-finger drag across the board from the centre, over a few frames.
        private static void Drag(string[] words)
        {
            if (words.Length < 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
            {
                Output("[Host] usage: drag DX DY (pixels)");
                return;
            }
            if (!BoardShown())
            {
                return;
            }
            // Starts at the screen centre, which is (960, 540) on the fixed screen. No object is
            // under the pointer.
            Vector2 start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            PointerEventData data = Pointer(start, null);
            InputManager input = InputManager.Instance;
            input.OnPointerDown(data);
            // One frame between pointer down and the first move, so the board sees the press
            // before the drag begins.
            EngineHost.Step();
            const int steps = 10;
            // Each of the ten steps moves one tenth of the offset. For example, "drag 100 0" moves
            // 10 px per frame and ends at (1060, 540).
            for (int i = 1; i <= steps; i++)
            {
                MovePointer(data, start + new Vector2(dx, dy) * i / steps);
                // Begin-drag is sent on the first move only. Drag follows on every step, including
                // the first.
                if (i == 1)
                {
                    data.dragging = true;
                    input.OnBeginDrag(data);
                }
                input.OnDrag(data);
                EngineHost.Step();
            }
            // The input module sends the pointer up before the end of the drag.
            input.OnPointerUp(data);
            input.OnEndDrag(data);
        }

        // dragcard COLOR NAME: press on the wagon deck of that colour, move over NAME (holding there while
        // the board zooms), release.
        private static void DragCard(string[] words)
        {
            // The colour name is matched case-insensitively against CardColor. Everything after
            // it, joined by single spaces, names the target.
            if (words.Length < 3 || !Enum.TryParse(words[1], true, out CardColor color))
            {
                Output("[Host] usage: dragcard COLOR NAME (White, Red, Green, Blue, Yellow, Black, Joker)");
                return;
            }
            if (!BoardShown())
            {
                return;
            }
            // Takes the last active, enabled deck of that colour among all WagonDecks found.
            WagonDeck deck = UnityEngine.Object.FindObjectsOfType<WagonDeck>().LastOrDefault(d => d.Color == color && d.isActiveAndEnabled);
            if (deck == null)
            {
                Output("[Host] no " + color + " wagon deck on screen");
                return;
            }
            string spec = string.Join(" ", words.Skip(2));
            GameObject target = FindOrSay(spec);
            if (target == null)
            {
                return;
            }
            // The press point is the deck's selector collider when it has one. In the game scene,
            // that collider sits on the deck's own object.
            GameObject pressed = deck.ui.SelectorTrigger != null ? deck.ui.SelectorTrigger.gameObject : deck.gameObject;
            Vector2 start = ScreenPoint(pressed);
            PointerEventData data = Pointer(start, pressed);
            // The deck's handlers are called directly, as they would be through the deck's
            // EventTrigger.
            deck.OnPointerDown_WagonDeck(data);
            EngineHost.Step();

            // The card is drawn DragCardDelta (a fraction of the screen) away from the finger: aim the card.
            InputManager input = InputManager.Instance;
            // Aim is recomputed every frame, because the target's screen point moves while the
            // board camera zooms. With the game scene's DragCardDelta of (0, 0.08) on a 1080-pixel
            // screen, the finger sits 86.4 px below the target.
            Vector2 Aim() => ScreenPoint(target) - new Vector2(UnityEngine.Screen.width * input.DragCardDelta.x, UnityEngine.Screen.height * input.DragCardDelta.y);
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                data.dragging = true;
                // The pointer moves linearly from the deck to the aim point over ten frames. Only
                // the last frame reports the target under the pointer.
                MovePointer(data, Vector2.Lerp(start, Aim(), (float)i / steps), i == steps ? target : null);
                EngineHost.Step();
            }
            // The pointer is held over the target for 1.5 simulated seconds, re-aimed every frame,
            // unless the game quits first.
            double end = Time.unscaledTime + 1.5f;
            while (Time.unscaledTime < end && !EngineHost.QuitRequested)
            {
                MovePointer(data, Aim(), target);
                EngineHost.Step();
            }
            deck.OnPointerUp_WagonDeck(data);
        }

        // ------------------------------------------------------------ show

        // What the screen shows: loaded scenes, open popups, active texts, active buttons and other controls.
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            Scene active = SceneManager.GetActiveScene();
            // The time shown is Time.time, the scaled clock, to one decimal. The active scene is
            // marked with "*".
            sb.Append("== t=").Append(Time.time.ToString("0.0", CultureInfo.InvariantCulture)).Append("s scenes: ");
            sb.Append(string.Join(", ", EngineHost.LoadedScenes.Select(s => s.name + (s == active ? "*" : string.Empty))));
            sb.AppendLine();

            if (GameManager.Instance != null && GameManager.Instance.isActiveAndEnabled)
            {
                GameManager game = GameManager.Instance;
                sb.Append("board: ").Append(game.State);
                // The index is checked against the player list before CurrentPlayer is read, so a
                // session without a valid current player just omits the turn.
                if (game.Session != null && game.Session.CurrentPlayerIndex >= 0 && game.Session.CurrentPlayerIndex < game.Session.Players.Count)
                {
                    sb.Append(", turn of ").Append(game.CurrentPlayer.Name);
                }
                if (game.SelectedPath != null)
                {
                    sb.Append(", selected ").Append(game.SelectedPath.name);
                }
                if (CameraManager.Instance != null && CameraManager.Instance.Camera != null)
                {
                    sb.Append(", camera size ").Append(CameraManager.Instance.Camera.orthographicSize.ToString("0.0", CultureInfo.InvariantCulture));
                }
                sb.AppendLine();
            }

            List<GameObject> live = EngineHost.AllLiveObjects().Where(g => g != null && g.activeInHierarchy).ToList();
            // Popups that are not Hidden are listed. Any state other than Visible is shown in
            // brackets.
            List<string> popups = live.Select(g => g.GetComponent<Popup>()).Where(p => p != null && p.Visibility != Visibility.Hidden)
                .Select(p => p.name + (p.Visibility == Visibility.Visible ? string.Empty : " (" + p.Visibility + ")")).ToList();
            sb.AppendLine("popups: " + (popups.Count > 0 ? string.Join(", ", popups) : "none"));
            if (SoundManager.Instance != null && SoundManager.Instance.AudioSourceMusic != null)
            {
                AudioSource music = SoundManager.Instance.AudioSourceMusic;
                sb.Append("music: ").Append(music.clip != null ? music.clip.name : "none")
                    .Append(music.isPlaying ? (music.mute ? " (muted)" : " playing, volume " + music.volume.ToString("0.00", CultureInfo.InvariantCulture)) : " (stopped)")
                    .Append("; language: ").AppendLine(I2.Loc.LocalizationManager.CurrentLanguage);
            }

            // A name shown more than once is qualified by its nearest ancestor with a unique name ("Player1/Edit"),
            // the form `click` accepts.
            Dictionary<string, int> counts = live.GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
            // Searches the ancestors nearest first and stops at the first one whose name is unique
            // on screen. If none is unique, the plain name is returned, and Find then picks among
            // the duplicates. For example, two "Edit" objects under unique "Player1" and "Player2"
            // give "Player1/Edit" and "Player2/Edit".
            string Label(GameObject go)
            {
                if (counts[go.name] > 1)
                {
                    for (Transform t = go.transform.parent; t != null; t = t.parent)
                    {
                        if (counts.TryGetValue(t.name, out int n) && n == 1)
                        {
                            return t.name + "/" + go.name;
                        }
                    }
                }
                return go.name;
            }

            sb.AppendLine("texts:");
            foreach (GameObject go in live)
            {
                TMP_Text text = go.GetComponent<TMP_Text>();
                // Only enabled texts that are not blank are listed. Carriage returns are dropped
                // and line breaks become " / ", so each text stays on one line.
                if (text != null && text.enabled && !string.IsNullOrWhiteSpace(text.text))
                {
                    sb.Append("  ").Append(Label(go)).Append(": ").AppendLine(text.text.Replace("\r", string.Empty).Replace("\n", " / "));
                }
            }

            List<string> controls = new List<string>();
            foreach (GameObject go in live)
            {
                Selectable s = go.GetComponent<Selectable>();
                string off = s != null && !s.IsInteractable() ? " (disabled)" : string.Empty;
                // The specific Selectable types come before default, which covers Buttons and
                // every other Selectable. The null case lists plain objects only when they take
                // pointer clicks or presses, for example through an EventTrigger.
                switch (s)
                {
                    case Toggle toggle:
                        controls.Add(Label(go) + (toggle.isOn ? "[on]" : "[off]") + off);
                        break;
                    case Scrollbar bar:
                        controls.Add(Label(go) + "=" + bar.value.ToString("0.00", CultureInfo.InvariantCulture) + off);
                        break;
                    case TMP_InputField field:
                        controls.Add(Label(go) + "=\"" + field.text + "\"" + off);
                        break;
                    case null:
                        if (go.GetComponents<Component>().Any(c => c is IPointerClickHandler || c is IPointerDownHandler))
                        {
                            controls.Add(Label(go));
                        }
                        break;
                    default:
                        controls.Add(Label(go) + off);
                        break;
                }
            }
            // The report ends without a newline after the controls line.
            sb.Append("buttons: ").Append(string.Join(", ", controls));
            return sb.ToString();
        }
    }
}
