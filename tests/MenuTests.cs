/*
 * Drives the game's menu scenes end to end through the HostTest harness. Each test may seed saved
 * parameters or a save file in Dir, then calls Start to boot into the main menu. It replays user
 * input with Do commands such as clicks, key presses, slider moves and waits. It then checks
 * scenes, popups, manager singletons, audio sources, saved settings and the captured Log. Seeding
 * has to come before Start because the boot reads those files, and every test ends with NoErrors
 * so that any logged error fails it.
 */
using System.IO;
using System.Linq;
using Assets.Code.Manager;
using Assets.Code.Model;
using Host;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Boot, main menu, options, rules, credits, debug build.
    public class MenuTests : HostTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Boot_ManagersSettingsLanguageAndMenuMusic(bool saved)
        {
            // When saved is true the game boots twice. The first Start applies the seeded
            // parameters and lets French be picked in Options, and Close writes the choice out.
            // The Start below then checks what a restart restores.
            if (saved)
            {
                // A first run where the player picks French; the game must come back in French.
                SaveParams("{\"MusicVolume\":0.2,\"NeedToPlayTutorial\":false}");
                Start();
                Do("click Options", "click French", "click Close");
            }
            Start();
            Assert.True(Loaded("2_MainMenu"));
            Assert.NotNull(SoundManager.Instance);
            Assert.NotNull(DataManager.Instance);
            Assert.NotNull(PopupManager.Instance);
            Assert.NotNull(MapRegionManager.Instance);
            // A fresh boot expects music at 0.5, the tutorial still pending and English. The saved
            // run expects the seeded 0.2, the tutorial flag false and the French picked before the
            // restart.
            Assert.Equal(saved ? 0.2f : 0.5f, Params.MusicVolume);
            Assert.Equal(!saved, Params.NeedToPlayTutorial);
            Assert.Equal(saved ? "French" : "English", Params.Language);
            // Localization must follow Params.Language, and the Play label shows the language
            // reached real UI text.
            Assert.Equal(Params.Language, LocalizationManager.CurrentLanguage);
            Assert.Equal(saved ? "Jouer" : "Play", Text("PlayLabel"));
            AudioSource music = SoundManager.Instance.AudioSourceMusic;
            // The music source must hold the menu clip, be playing already and use the volume from
            // Params.
            Assert.Same(SoundManager.Instance.MenuMusic, music.clip);
            Assert.True(music.isPlaying);
            Assert.Equal(Params.MusicVolume, music.volume);
            Assert.Contains("[Log] Analytics app_boot from_notification=False", Log);
            NoErrors();
        }

        /// <summary>
        /// Play takes one of three routes. With no saved parameters the tutorial has not been
        /// played, so the tutorial popup appears. Once the tutorial is done, a save file brings up
        /// the saved-game popup, and without one the map selection scene loads in place of the main
        /// menu.
        /// </summary>
        [Theory]
        [InlineData(null, false, "TutorialPopup")]
        [InlineData("{\"NeedToPlayTutorial\":false}", true, "SavedGamePopup")]
        [InlineData("{\"NeedToPlayTutorial\":false}", false, "4_MapSelection")]
        public void MainMenuPlay_OffersTutorialSavedGameOrMapSelection(string parameters, bool savedGame, string expected)
        {
            if (parameters != null)
            {
                SaveParams(parameters);
            }
            if (savedGame)
            {
                // The save file is written straight into Dir before Start, so the boot finds it.
                File.WriteAllText(Path.Combine(Dir, "ttr1jsavefile.json"), "{\"GameId\":\"g1\",\"Turn\":3}");
            }
            Start();
            Do("click Play");
            // Names ending in Popup are checked with Shown. Scene names must be loaded, and the
            // main menu must be gone.
            Assert.True(expected.EndsWith("Popup") ? Shown(expected) : Loaded(expected) && !Loaded("2_MainMenu"));
            NoErrors();
        }

        /// <summary>
        /// Each popup choice must load the right scene and set PersistenceManager.InitGameState.
        /// Accepting the tutorial and continuing a save both go to the loading scene, while a new
        /// game goes to map selection.
        /// </summary>
        [Theory]
        [InlineData(false, "Yes", "9_Loading", InitGameState.Tutorial)]
        [InlineData(true, "Continue", "9_Loading", InitGameState.Load)]
        [InlineData(true, "NewGame", "4_MapSelection", InitGameState.NewGame)]
        public void MainMenuPopups_StartTutorialResumeOrNewGame(bool savedGame, string choice, string scene, InitGameState state)
        {
            if (savedGame)
            {
                SaveParams("{\"NeedToPlayTutorial\":false}");
                File.WriteAllText(Path.Combine(Dir, "ttr1jsavefile.json"), "{\"GameId\":\"g1\",\"Turn\":3}");
            }
            Start();
            Do("click Play", "click " + choice);
            Assert.True(Loaded(scene));
            Assert.Equal(state, PersistenceManager.Instance.InitGameState);
            NoErrors();
        }

        /// <summary>
        /// Both the Quit button and Escape must open a confirmation first, and
        /// EngineHost.QuitRequested stays false until Yes is clicked.
        /// </summary>
        [Theory]
        [InlineData("click Quit")]
        [InlineData("key Escape")]
        public void MainMenuQuit_AsksThenQuits(string ask)
        {
            Start();
            Do(ask);
            Assert.True(Shown("QuitPopup"));
            Assert.False(EngineHost.QuitRequested);
            Do("click Yes");
            Assert.True(EngineHost.QuitRequested);
            NoErrors();
        }

        /// <summary>
        /// Two buttons only log the page they open. The Shop button depends on connectivity: online
        /// it logs that the cross-promo popup has nothing to show, and offline it shows the
        /// no-network message popup.
        /// </summary>
        [Theory]
        [InlineData("Facebook", false, "[Log] OpenURL https://www.facebook.com/")]
        [InlineData("Promo", false, "[Log] OpenURL https://example.com/promo")]
        [InlineData("Shop", true, "[Log] CrossPromo: the more-games popup has no content here; nothing is shown.")]
        [InlineData("Shop", false, null)]
        public void MainMenuLinks_GoToTheirStandIns(string button, bool online, string line)
        {
            Start(online: online);
            Do("click " + button);
            // A null expected log line selects the offline case, which is checked through the
            // popup instead of the Log.
            if (line != null)
            {
                Assert.Contains(line, Log);
            }
            else
            {
                Assert.True(Shown("MessagePopup"));
                Assert.Equal("No network connection. Please try again later.", Text("MessagePopupMessage"));
            }
            NoErrors();
        }

        /// <summary>
        /// Options changes take effect at once, but nothing is written to ParamsPath until Close.
        /// Worked example: moving the Music slider to 0.3 and then clicking MusicPlus gives 0.4, so
        /// one step adds 0.1. SoundFXMute stores a SoundFX volume of 0, and SpeedFast sets
        /// AIQuickSpeed.
        /// </summary>
        [Fact]
        public void Options_ChangesApplyAndAreSavedOnClose()
        {
            Start();
            Do("click Options");
            Assert.True(Shown("OptionsPopup"));
            Do("slider Music 0.3", "click MusicPlus", "click SoundFXMute", "click SpeedFast", "click French");
            SoundManager sound = SoundManager.Instance;
            // The precision argument of 3 absorbs float rounding from 0.3 plus 0.1.
            Assert.Equal(0.4f, sound.AudioSourceMusic.volume, 3);
            Assert.True(sound.AudioSourceSoundFX.mute);
            Assert.Equal("Jouer", Text("PlayLabel"));
            Assert.False(File.Exists(ParamsPath));
            Do("click Close");
            Assert.False(Shown("OptionsPopup"));
            SetupGameParameters saved = SavedParams();
            Assert.Equal(0.4f, saved.MusicVolume, 3);
            Assert.Equal(0f, saved.SoundFXVolume);
            Assert.True(saved.AIQuickSpeed);
            Assert.Equal("French", saved.Language);
            NoErrors();
        }

        /// <summary>
        /// With both volumes saved as 0, the music source starts muted. Unmuting either channel
        /// from zero sets its scrollbar to 0.5 rather than leaving it at 0, and the music then
        /// plays again.
        /// </summary>
        [Fact]
        public void Options_UnmutingFromZeroVolumeRestoresHalf()
        {
            SaveParams("{\"SoundFXVolume\":0,\"MusicVolume\":0}");
            Start();
            Assert.True(SoundManager.Instance.AudioSourceMusic.mute);
            Do("click Options", "click SoundFXMute", "click MusicMute");
            Assert.Equal(0.5f, Get<Scrollbar>("SoundFX").value);
            Assert.Equal(0.5f, Get<Scrollbar>("Music").value);
            Assert.False(SoundManager.Instance.AudioSourceMusic.mute);
            Assert.True(SoundManager.Instance.AudioSourceMusic.isPlaying);
            NoErrors();
        }

        /// <summary>
        /// Rules replaces the Options popup and opens on the Goal chapter. Chapter5 followed by
        /// Next must show "Coast to coast", which has its own text block and no chapter image. Next
        /// followed by Previous must then show "End of the game", with the image back and the text
        /// gone.
        /// </summary>
        [Fact]
        public void Rules_ChaptersByToggleNextPrevious_CloseReopensOptions()
        {
            Start();
            Do("click Options", "click Rules");
            Assert.True(Shown("RulesPopup"));
            Assert.False(Shown("OptionsPopup"));
            Assert.Equal("Goal", Text("ChapterTitle"));
            Do("click Chapter5", "click Next");
            Assert.Equal("Coast to coast", Text("ChapterTitle"));
            Assert.NotNull(HostRunner.Find("CoastToCoastText"));
            Assert.Null(HostRunner.Find("ChapterImage"));
            Do("click Next", "click Previous");
            Assert.Equal("End of the game", Text("ChapterTitle"));
            Assert.Null(HostRunner.Find("CoastToCoastText"));
            Assert.NotNull(HostRunner.Find("ChapterImage"));
            // The path-qualified name picks the rules popup's own Close button, and closing it
            // must bring Options back.
            Do("click RulesPopup/Close");
            Assert.False(Shown("RulesPopup"));
            Assert.True(Shown("OptionsPopup"));
            NoErrors();
        }

        /// <summary>
        /// The credits scroll by themselves, so the scrollbar value drops over two seconds.
        /// Pressing the credits area freezes it, and either Escape or Back returns to the main menu
        /// and unloads the credits scene.
        /// </summary>
        [Theory]
        [InlineData("key Escape")]
        [InlineData("click Back")]
        public void Credits_ScrollUntilPressed_BackReturnsToMenu(string back)
        {
            Start();
            Do("click Options", "click Credits");
            Assert.True(Loaded("8_Credits"));
            Scrollbar bar = Get<Scrollbar>("CreditsScrollbar");
            float top = bar.value;
            Do("wait 2");
            Assert.True(bar.value < top);
            Do("press CreditsArea");
            float stopped = bar.value;
            Do("wait 2");
            Assert.Equal(stopped, bar.value);
            Do(back);
            Assert.True(Loaded("2_MainMenu"));
            Assert.False(Loaded("8_Credits"));
            NoErrors();
        }

        /// <summary>
        /// A debug build shows the version canvas with its text and enables both the log reporter
        /// and its message receiver. A release build hides the canvas, leaves the text empty and
        /// disables both. The options version label gets its "d" suffix only in debug.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DebugBuild_ShowsVersionAndLogViewer(bool debug)
        {
            Start(debug: debug);
            // Single fails the test if the scene holds zero VersionManager instances or more than
            // one.
            VersionManager version = UnityEngine.Object.FindObjectsOfType<VersionManager>().Single();
            Assert.Equal(debug, version.ui.CanvasVersion.gameObject.activeSelf);
            Assert.Equal(debug ? "v1.0" : string.Empty, version.ui.Version.text);
            ReporterManager reporter = UnityEngine.Object.FindObjectsOfType<ReporterManager>().Single();
            Assert.Equal(debug, reporter.Reporter.enabled);
            Assert.Equal(debug, reporter.ReporterMessageReceiver.enabled);
            Do("click Options");
            Assert.Equal(debug ? "1.0d" : "1.0", Text("OptionsVersion"));
            NoErrors();
        }
    }
}
