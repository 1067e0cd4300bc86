/*
 * Exercises the shared random plugin and small UI, animation and mesh components in isolation.
 * Most tests call Start to boot the game, then register a throwaway scene built from Build helpers
 * and load it through SceneManager. They run the host briefly so the new objects are set up before
 * input is replayed. Sounds are checked through the static AudioSource.PlayLog, which tests clear
 * just before the action they inspect, and component state is read back through HostRunner.Find
 * and Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.UI;
using Host;
using I2.Loc;
using RentaBex.Common.Plugin.Manager.Random;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The common plugin and the small parts.
    public class PartsTests : HostTest
    {
        [Fact]
        public void RandomManager_OverUnitySource_SameSeedReplaysTheSequence()
        {
            // The manager has to be given its source through Init before any seeding or drawing.
            RandomManager.Init(new RandomManagerUnity());
            // Draw makes eight draws, alternating raw values, formatted with "R" so any bit
            // difference shows, and integers from GetValue(0, 3).
            string Draw() => string.Join(" ", Enumerable.Range(0, 8).Select(i => i % 2 == 0 ? RandomManager.GetValue().ToString("R") : RandomManager.GetValue(0, 3).ToString()));
            // Reseeding with 42 must replay the string exactly, a different seed must change it,
            // and GetSeed reports the last seed set.
            RandomManager.SetSeed(42);
            string first = Draw();
            Assert.Equal(42, RandomManager.GetSeed());
            RandomManager.SetSeed(7);
            Assert.NotEqual(first, Draw());
            RandomManager.SetSeed(42);
            Assert.Equal(first, Draw());
            // Fifty draws from GetValue(0, 3) all fall between 0 and 2, so the upper bound is
            // never returned.
            Assert.All(Enumerable.Range(0, 50).Select(i => RandomManager.GetValue(0, 3)), v => Assert.InRange(v, 0, 2));
        }

        /// <summary>
        /// Keeps only play-log lines naming a button sound and cuts each one after its first ": ",
        /// leaving entries such as "PlayOneShot ButtonClick".
        /// </summary>
        private static string[] ButtonSounds() => AudioSource.PlayLog.Where(l => l.Contains("Button")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();

        /// <summary>
        /// A plain button plays the click sound and a toggle plays the toggle sound. Switching
        /// French on leaves English deselected at scale 0.75. Pressing a button shrinks it to 0.95,
        /// and releasing restores 1.
        /// </summary>
        [Fact]
        public void ButtonSound_ClickAndToggleSounds_PressFeedback()
        {
            Start();
            Do("click Options");
            AudioSource.PlayLog.Clear();
            Do("click SoundFXPlus");
            Assert.Equal(new[] { "PlayOneShot ButtonClick" }, ButtonSounds());
            AudioSource.PlayLog.Clear();
            Do("click French");
            Assert.Equal(new[] { "PlayOneShot ButtonToggle" }, ButtonSounds());
            Assert.Equal(0.75f, HostRunner.Find("English").transform.localScale.x, 2);
            Do("press SoundFXMinus");
            Assert.Equal(0.95f, HostRunner.Find("SoundFXMinus").transform.localScale.x, 2);
            Do("release SoundFXMinus");
            Assert.Equal(1f, HostRunner.Find("SoundFXMinus").transform.localScale.x, 2);
            // A toggle switched off by its own click ends shrunk and half faded, past the press animation's restore.
            EngineHost.RegisterScene("ToggleScene", () => Build.Toggle(Build.Canvas("Canvas").transform, "Switch", isOn: true));
            // The scene holds only a canvas and one toggle that starts on. The 0.2-second run sets
            // it up before the click, and the one-second wait lets the press animation finish
            // before scale and alpha are read.
            SceneManager.LoadScene("ToggleScene");
            HostRunner.Run(0.2f);
            Do("click Switch", "wait 1");
            Assert.Equal(0.75f, HostRunner.Find("Switch").transform.localScale.x, 2);
            Assert.Equal(0.5f, Get<Image>("Switch").color.a, 2);
            NoErrors();
        }

        /// <summary>
        /// On press, PressButton tints its first target with the pressed color and plays the click
        /// sound. Pointer up always plays the release sound and restores white. The Pressed
        /// callback, counted by the captured pressed variable, fires only when the release lands on
        /// the knob itself.
        /// </summary>
        [Fact]
        public void PressButton_PressTintsAndSounds_OnlyReleaseOverItRaisesPressed()
        {
            Start();
            int pressed = 0;
            EngineHost.RegisterScene("PressButtonScene", () =>
            {
                Transform canvas = Build.Canvas("Canvas").transform;
                Build.PressButton(canvas, "Knob", () => pressed++);
                // Elsewhere gives the pointer a second object to be released over.
                Build.Image(canvas, "Elsewhere");
            });
            SceneManager.LoadScene("PressButtonScene");
            HostRunner.Run(0.2f);
            PressButton knob = Get<PressButton>("Knob");
            AudioSource.PlayLog.Clear();
            Do("press Knob");
            Assert.Equal(knob.colors.pressedColor, knob.Targets[0].canvasRenderer.GetColor());
            Assert.Equal(0, pressed);
            Do("release Knob");
            Assert.Equal(1, pressed);
            Assert.Equal(new[] { "PlayOneShot ButtonClick", "PlayOneShot ButtonRelease" }, ButtonSounds());
            // Released elsewhere: the pressed knob gets the pointer up (its sound, white again) but no Pressed.
            AudioSource.PlayLog.Clear();
            Do("press Knob", "release Elsewhere");
            Assert.Equal(1, pressed);
            Assert.Equal(Color.white, knob.Targets[0].canvasRenderer.GetColor());
            Assert.Equal(new[] { "PlayOneShot ButtonClick", "PlayOneShot ButtonRelease" }, ButtonSounds());
            NoErrors();
        }

        [Fact]
        public void LanguageButton_OptionsApplyTheSavedLanguage()
        {
            SaveParams("{\"Language\":\"French\"}");
            Start();
            // Forcing English after boot shows that opening Options re-applies the saved language.
            // The French toggle must switch on, and both localization and the Play label must
            // return to French.
            LocalizationManager.CurrentLanguage = "English";
            Do("click Options");
            Assert.True(Get<Toggle>("French").isOn);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal("Jouer", Text("PlayLabel"));
            NoErrors();
        }

        /// <summary>
        /// ExpandablePopup disables the layout groups and content size fitters of the popup, scroll
        /// view and viewport once Content grows past MaxHeight. It enables all six again when
        /// Content shrinks below that height. The heights tried are MaxHeight plus 10 and minus 10,
        /// and each change gets 0.1 seconds to be picked up.
        /// </summary>
        [Fact]
        public void ExpandablePopup_FittersOffAboveMaxHeight()
        {
            Start();
            ExpandablePopup popup = null;
            EngineHost.RegisterScene("ExpandableScene", () =>
            {
                // Popup > ScrollView > Viewport > Content, each of the three with its fitters; the script sits on Content.
                Transform parent = Build.Canvas("Canvas").transform;
                ExpandablePopup.UI.Fitter[] fitters = new ExpandablePopup.UI.Fitter[3];
                // Each pass nests the next object inside the one just created, so the loop leaves
                // parent at Viewport, where Content is made.
                for (int i = 0; i < 3; i++)
                {
                    parent = Build.UiGo(new[] { "Popup", "ScrollView", "Viewport" }[i], parent).transform;
                    fitters[i] = new ExpandablePopup.UI.Fitter { HLGroup = Build.Add<HorizontalLayoutGroup>(parent.gameObject), ContentSizeFitter = Build.Add<ContentSizeFitter>(parent.gameObject) };
                }
                popup = Build.Make<ExpandablePopup>(parent, "Content");
                popup.ui.Content = (RectTransform)popup.transform;
                (popup.ui.FitterPopup, popup.ui.FitterScrollView, popup.ui.FitterViewport) = (fitters[0], fitters[1], fitters[2]);
            });
            SceneManager.LoadScene("ExpandableScene");
            HostRunner.Run(0.2f);
            Behaviour[] all = new[] { popup.ui.FitterPopup, popup.ui.FitterScrollView, popup.ui.FitterViewport }.SelectMany(f => new Behaviour[] { f.HLGroup, f.ContentSizeFitter }).ToArray();
            popup.ui.Content.sizeDelta = new Vector2(300, popup.MaxHeight + 10);
            HostRunner.Run(0.1f);
            Assert.All(all, b => Assert.False(b.enabled));
            popup.ui.Content.sizeDelta = new Vector2(300, popup.MaxHeight - 10);
            HostRunner.Run(0.1f);
            Assert.All(all, b => Assert.True(b.enabled));
            NoErrors();
        }

        /// <summary>
        /// CallMethodOnExit sits on the Open state, and entering Open calls nothing. Each exit runs
        /// the parameter callbacks in insertion order, each with its own GameObject, and then the
        /// plain callbacks. A second open and close repeats the whole sequence, so the callbacks
        /// stay registered after they fire.
        /// </summary>
        [Fact]
        public void CallMethodOnExit_EachExitRunsObjectCallbacksThenPlainOnes()
        {
            Start();
            Animator animator = new GameObject("Door").AddComponent<Animator>();
            CallMethodOnExit onExit = animator.AddBehaviour<CallMethodOnExit>("Open");
            List<string> calls = new List<string>();
            onExit.EventOnExit.Add(() => calls.Add("plain"));
            foreach (string name in new[] { "Left", "Right" })
            {
                onExit.EventOnExitParameter.Add(new Assets.Code.Utils.Tuple<Action<GameObject>, GameObject>(go => calls.Add(go.name), new GameObject(name)));
            }
            // GetBehaviour must return the same instance that AddBehaviour created.
            Assert.Same(onExit, animator.GetBehaviour<CallMethodOnExit>());
            animator.Play("Open");
            Assert.Empty(calls);
            animator.Play("Closed");
            Assert.Equal(new[] { "Left", "Right", "plain" }, calls);
            animator.Play("Open");
            animator.Play("Closed");
            Assert.Equal(new[] { "Left", "Right", "plain", "Left", "Right", "plain" }, calls);
            NoErrors();
        }

        /// <summary>
        /// ColorMesh leaves the shared mesh untouched in play mode. One step with
        /// Application.isPlaying false makes each object paint its own copy, giving all three
        /// vertices its color, while the shared mesh stays uncolored. isPlaying goes back to true
        /// right after that step.
        /// </summary>
        [Fact]
        public void ColorMesh_PaintsItsOwnCopyOfTheMeshInEditModeOnly()
        {
            Start();
            Mesh shared = new Mesh { vertices = new Vector3[3] };
            MeshFilter red = null, blue = null;
            EngineHost.RegisterScene("MeshScene", () =>
            {
                MeshFilter Painted(string name, Color color)
                {
                    Assets.Code.Utils.ColorMesh paint = Build.Make3D<Assets.Code.Utils.ColorMesh>(null, name);
                    paint.color = color;
                    MeshFilter filter = Build.Add<MeshFilter>(paint.gameObject);
                    filter.sharedMesh = shared;
                    return filter;
                }
                red = Painted("Red", Color.red);
                blue = Painted("Blue", Color.blue);
            });
            SceneManager.LoadScene("MeshScene");
            HostRunner.Run(0.2f);
            // After loading in play mode, both filters still use the shared, uncolored mesh.
            Assert.Same(shared, red.sharedMesh);
            Assert.Empty(shared.colors);
            Application.isPlaying = false;
            EngineHost.Step();
            Application.isPlaying = true;
            Assert.Equal(new[] { Color.red, Color.red, Color.red }, red.sharedMesh.colors);
            Assert.Equal(new[] { Color.blue, Color.blue, Color.blue }, blue.sharedMesh.colors);
            Assert.Empty(shared.colors);
            NoErrors();
        }
    }
}
