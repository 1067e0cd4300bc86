/*
 * Drives the menu flow through the test host, from the main menu through map selection and seat
 * setup to the loading scene. Each test saves setup parameters as JSON before starting the host
 * with a region and an online flag. It then sends scripted clicks and typing by object path, and
 * checks toggles, button states, popups, loaded scenes and the parameters the game wrote back.
 */
using System.Linq;
using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.View;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Map selection, setup, loading.
    public class FlowTests : HostTest
    {
        /// <summary>
        /// With the tutorial flag off, one Play on the main menu reaches map selection. Without
        /// saved parameters, the tutorial question must first be answered No, as the store-map test
        /// does.
        /// </summary>
        private void StartAtMapSelection(string parameters = "{\"NeedToPlayTutorial\":false}", string region = null, bool online = false)
        {
            SaveParams(parameters);
            Start(region, online);
            Do("click Play");
        }

        /// <summary>
        /// USA is always open, and Europe is locked unless MapUnlocked is true. With no stored map
        /// the region decides (us gives USA, fr gives Europe), and a stored map wins over the
        /// region. A shown locked map disables Play and raises ConnectToInternetPopup when offline
        /// or UnlockMapPopup when online. For example, row four clicks Europe online while it is
        /// locked, so UnlockMapPopup shows.
        /// </summary>
        [Theory]
        [InlineData("us", "", false, false, null, "USA", null)]
        [InlineData("fr", "", false, false, null, "Europe", null)]
        [InlineData("us", "Europe", false, false, null, "Europe", "ConnectToInternetPopup")]
        [InlineData("us", "", false, true, "Europe", "Europe", "UnlockMapPopup")]
        [InlineData("us", "Europe", false, false, "USA", "USA", null)]
        [InlineData("us", "Europe", true, false, null, "Europe", null)]
        public void MapSelection_StoredOrRegionMap_OtherLockedUntilUnlocked(string region, string stored, bool unlocked, bool online, string choose, string shownMap, string popup)
        {
            StartAtMapSelection("{\"NeedToPlayTutorial\":false,\"Map\":\"" + stored + "\",\"MapUnlocked\":" + (unlocked ? "true" : "false") + "}", region, online);
            if (choose != null)
            {
                Do("click " + choose);
            }
            Assert.True(Get<Toggle>(shownMap).isOn);
            Assert.Equal(shownMap, Text("MapName"));
            // Play stays clickable exactly when the row expects no popup.
            Assert.Equal(popup == null, Get<Button>("Play").interactable);
            foreach (string p in new[] { "UnlockMapPopup", "ConnectToInternetPopup" })
            {
                Assert.Equal(p == popup, Shown(p));
            }
            NoErrors();
        }

        [Fact]
        public void MapSelectionPlay_StoresMapAndOpensSetup()
        {
            Start("fr");
            Do("click Play", "click No", "click Play");
            Assert.True(Loaded("5_SetupGame"));
            SetupGameParameters saved = SavedParams();
            Assert.Equal("Europe", saved.Map);
            Assert.False(saved.NeedToPlayTutorial);
            NoErrors();
        }

        /// <summary>
        /// Flattens a seat as avatar:name:id:on/off:kind, where kind is the robot difficulty or
        /// human. A robot seat shows its difficulty even while off.
        /// </summary>
        private static string Seat(SetupGamePlayer p)
        {
            return p.AvatarId + ":" + p.Name + ":" + p.Id + ":" + (p.IsActivated ? "on" : "off") + ":" + (p.IsBot ? p.AIDifficulty.ToString() : "human");
        }

        [Fact]
        public void Setup_SeatsEditedThenSavedOnPlay()
        {
            StartAtMapSelection();
            Do("click Play", "click Player3/Add");
            Assert.False(Get<Button>("Play").interactable);
            Do("click Player3/Robot", "click Player3/ValidateType", "click Player3/Expert", "click Player3/ValidateDifficulty",
                "type Player1/Name Zoe", "click Player2/Remove");
            Assert.True(Get<Button>("Play").interactable);
            // Removing the second seat renumbers the turn order. The third seat now plays second:
            // its saved Id is the zero-based order (1) and Number shows that plus one.
            Assert.Equal("2", Text("Player3/Number"));
            NoErrors();
            Do("click Play");
            Assert.True(Loaded("9_Loading"));
            Assert.Equal(new[] { "1:Zoe:0:on:human", "2:Basile:-1:off:Easy", "3:Chloe:1:on:Expert", "4:Dorian:-1:off:human" },
                SavedParams().PlayerParameters.Select(Seat));
        }

        [Fact]
        public void Setup_RestoresFourSavedSeatsInTheirTurnOrder()
        {
            // Saved Ids are zero-based turn order, with -1 for an empty seat. So the first seat
            // comes back as an Add button, Cyd (Id 0) plays first, and AIDifficulty 1 is restored
            // as Normal.
            StartAtMapSelection("{\"NeedToPlayTutorial\":false,\"PlayerParameters\":["
                + "{\"Name\":\"Ann\",\"Id\":-1,\"AvatarId\":1},{\"Name\":\"Bob\",\"Id\":1,\"AvatarId\":2,\"IsActivated\":true},"
                + "{\"Name\":\"Cyd\",\"Id\":0,\"AvatarId\":3,\"IsActivated\":true,\"IsBot\":true,\"AIDifficulty\":1},{\"Name\":\"Dan\",\"Id\":-1,\"AvatarId\":4}]}");
            Do("click Play");
            Assert.NotNull(HostRunner.Find("Player1/Add"));
            Assert.Equal("2", Text("Player2/Number"));
            Assert.Equal("1", Text("Player3/Number"));
            Assert.Equal("Bob", Get<TMPro.TMP_InputField>("Player2/Name").text);
            Do("click Play");
            // An inactive seat keeps its default name.
            Assert.Equal(new[] { "1:Ada:-1:off:human", "2:Bob:1:on:human", "3:Cyd:0:on:Normal", "4:Dorian:-1:off:human" },
                SavedParams().PlayerParameters.Select(Seat));
        }

        [Theory]
        [InlineData("click Player2/Remove", "Not enough players")]
        [InlineData("click Player1/Edit;click Player1/Robot;click Player1/ValidateType;click Player1/ValidateDifficulty", "Only robots")]
        public void SetupPlay_RefusesTooFewPlayersOrOnlyRobots(string actions, string title)
        {
            StartAtMapSelection();
            Do("click Play");
            Do(actions.Split(';'));
            Do("click Play");
            Assert.True(Shown("SetupPopup"));
            Assert.Equal(title, Text("SetupPopupTitle"));
            // A refused Play stays on setup and writes no seats. The stored list is empty because
            // these parameters never had one.
            Assert.True(Loaded("5_SetupGame"));
            Assert.False(Loaded("9_Loading"));
            Assert.Empty(SavedParams().PlayerParameters);
            NoErrors();
        }

        [Fact]
        public void Loading_UnloadsMenu_LoadsMapAndGame_CoverUpForMaximumTime()
        {
            Start();
            Do("click Play");
            float start = Time.unscaledTime;
            Do("click Yes");
            float maximum = LoadingView.Instance.MaximumTime;
            // Each step simulates 0.1 seconds. The unscaled-time bounds turn a stuck load into a
            // failed assertion instead of an endless loop.
            while (!Loaded("6_Game") && Time.unscaledTime - start < 10)
            {
                HostRunner.Run(0.1f);
            }
            Assert.True(Loaded("Map_USA"));
            Assert.False(Loaded("2_MainMenu"));
            Assert.True(Loaded("9_Loading"));
            while (Loaded("9_Loading") && Time.unscaledTime - start < 15)
            {
                HostRunner.Run(0.1f);
            }
            Assert.False(Loaded("9_Loading"));
            // The cover is held until MaximumTime has passed since Yes, even when loading finishes
            // sooner.
            Assert.True(Time.unscaledTime - start >= maximum);
            Assert.Equal("Map_USA", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains("[Log] unload Scene 2_MainMenu", Log);
            Assert.Contains("[Log] LaunchGame", Log);
            NoErrors();
        }
    }
}
