/*
 * Runs the player setup screen, which has four PlayerSlot entries. OnEnable publishes a static
 * Instance so slots can call back into the view. Start restores a saved four-player setup, or
 * otherwise defaults to one human and one easy robot. It then colours the names and subscribes to
 * each slot's edit-mode event. _playerSlotActivated keeps activated avatar ids in order; each id's
 * position gives the player number shown by RefreshPlayerOrder and the Id saved by
 * RefreshParameters. StartGame requires at least two players with at least one human, then
 * rebuilds and saves the parameters and loads the loading scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Data;
using Assets.Code.Manager;
using Assets.Code.Model;
using Assets.Code.UI;
using Assets.Code.View.SetupGame.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.View.SetupGame
{
    public class SetupGameView : MonoBehaviour, IView
    {
        [Serializable]
        public class UI
        {
            public List<PlayerSlot> PlayerSlots;
            public Popup Popup;
            public Button PlayButton;
        }

        /// <summary>
        /// Assigned in OnEnable; PlayerSlot calls the view through it.
        /// </summary>
        public static SetupGameView Instance;

        public UI ui;

        [Header("Sprites references")]
        public Color DeactivatedColor;
        public List<DataPlayer> DatasPlayer;

		/// <summary>
		/// Avatar ids of activated slots in join order; position plus one is the player number
		/// shown in the slot.
		/// </summary>
		private List<int> _playerSlotActivated = new List<int>();

        public string ViewName { get { return "5_SetupGame"; } }

        void OnEnable()
        {
            Instance = this;
        }

        void Start()
        {
            PersistenceManager.Instance.CurrentView = this;
            
            		
			// Saved setup is used only when loading succeeds and it has exactly four entries;
			// otherwise the defaults below apply.
			if (PersistenceManager.Instance.LoadParameters() && PersistenceManager.Instance.Parameters.PlayerParameters.Count == 4)
			{
				RefreshPlayerSlotFromParameters();
			}
			else
			{
			    // Defaults: slot 0 human, slot 1 Easy robot, slots 2 and 3 off; each ShowActivated
			    // adds that slot's AvatarId to the activation list.
			    ui.PlayerSlots[0].IsBot = false;
			    ui.PlayerSlots[0].ShowActivated();
			    ui.PlayerSlots[1].IsBot = true;
			    ui.PlayerSlots[1].AIDifficulty = AIDifficulty.Easy;
			    ui.PlayerSlots[1].ShowActivated();
			    for (int i = 2; i < 4; i++)
			    {
			        ui.PlayerSlots[i].ShowDeactivated();
			    }
			}
            
            // Assumes four slots and four DatasPlayer entries. Subscribing after the slots are
            // first shown means those first events reach no handler from this view.
            for (int i = 0; i < 4; i++)
            {
                ui.PlayerSlots[i].ui.PlayerNameText.color = DatasPlayer[i].NameColor;
                ui.PlayerSlots[i].OnEditModeChanged += PlayerSlotsOnEditModeChanged;
            }
        }

        public void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ShowPreviousScreen();
            }
        }

		/// <summary>
		/// Pre-fills one zero per activated entry so each saved Id can index its spot. For example,
		/// two activated entries with Id 0 and 1 and avatars 1 and 3 turn [0,0] into [1,3]. Slots
		/// and entries are paired by position through i.
		/// </summary>
		private void RefreshPlayerSlotFromParameters()
		{
			int i = 0;
			for(int j = 0; j < PersistenceManager.Instance.Parameters.PlayerParameters.Where(pp => pp.IsActivated).Count();j++)
			{
				_playerSlotActivated.Add(0);
			}
			foreach(PlayerSlot playerSlot in ui.PlayerSlots)
			{
				i++;
				SetupGamePlayer pp = PersistenceManager.Instance.Parameters.PlayerParameters[i-1];
			    
				if (pp.IsActivated)
				{
					// pp.Id must lie between 0 and the activated count minus one, or the indexer
					// throws.
					_playerSlotActivated[pp.Id] = pp.AvatarId;
					playerSlot.IsBot = pp.IsBot;
					playerSlot.AIDifficulty = pp.AIDifficulty;
					playerSlot.ui.PlayerNameInput.text = pp.Name;
					// Saved Id is zero-based; the slot shows it plus one.
					playerSlot.ui.PlayerIdText.text = (pp.Id + 1).ToString();
					playerSlot.ShowActivated();
				}
				else
				{
					playerSlot.ShowDeactivated();
				}
			}
		}

        public void ActivatePlayerSlot(int avatarId)
        {
            // The Contains check keeps each avatar id at most once, so repeated activation does
            // not add extra players.
            if (!_playerSlotActivated.Contains(avatarId))
            {
                _playerSlotActivated.Add(avatarId);
            }
        }

        public void DeactivatePlayerSlot(int avatarId)
        {
            // Removing an id shifts every later player up one position, which RefreshPlayerOrder
            // then renumbers.
            if (_playerSlotActivated.Contains(avatarId))
            {
                _playerSlotActivated.Remove(avatarId);
            }
        }

        public void PlayerSlotsOnEditModeChanged(bool isInEditMode)
        {
            // Ignores its argument and rechecks all slots: Play is enabled only when no slot is in
            // edit mode.
            ui.PlayButton.interactable = !ui.PlayerSlots.Exists(ps => ps.IsInEditMode);
        }

        /// <summary>
        /// Treats each listed id minus one as a slot index and skips ids below 1, such as zero
        /// placeholders. For example, [1,3] makes slot 0 show "1" and slot 2 show "2".
        /// </summary>
        public void RefreshPlayerOrder()
        {
            for (int i = 0; i < _playerSlotActivated.Count; i++)
            {
                int number = _playerSlotActivated[i] - 1;

                if (number >= 0)
                {
                    var playerSlot = ui.PlayerSlots[number];

                    playerSlot.ui.PlayerIdText.text = (i + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Replaces the parameter list with four entries, then overwrites each one in slot order.
        /// The name comes from PlayerNameText, and Id is the slot's position in the activation
        /// list.
        /// </summary>
        private void RefreshParameters()
        {
            var setupGameParameters = PersistenceManager.Instance.Parameters;
            setupGameParameters.PlayerParameters = new List<SetupGamePlayer>()
            {
                new SetupGamePlayer(),
                new SetupGamePlayer(),
                new SetupGamePlayer(),
                new SetupGamePlayer()
            };

            int i = 0;
            foreach (var playerSlot in ui.PlayerSlots)
            {
                i++;
                // FindIndex gives -1 when the slot's avatar is not in the activation list, so
                // deactivated slots are saved with Id -1.
                var playerIdStr = _playerSlotActivated.FindIndex(ps => ps == playerSlot.AvatarId);

                var playerParameter = new SetupGamePlayer()
                {
                    AvatarId = playerSlot.AvatarId,
                    Id = playerIdStr,
                    Name = playerSlot.ui.PlayerNameText.text,
                    IsActivated = playerSlot.IsActivated,
                    IsBot = playerSlot.IsBot,
                    AIDifficulty = playerSlot.AIDifficulty
                };

                PersistenceManager.Instance.Parameters.PlayerParameters[i - 1] = playerParameter;
            }
        }

        public void StartGame()
        {
            // Only activated slots count; deactivated ones are ignored whatever their type.
            int countPlayerHuman = ui.PlayerSlots.Count(ps => ps.IsActivated && !ps.IsBot);
            int countPlayerBot = ui.PlayerSlots.Count(ps => ps.IsActivated && ps.IsBot);

            // First check: fewer than two players in total shows the not-enough-players popup.
            if (countPlayerHuman + countPlayerBot < 2)
            {
                ui.Popup.Show(ScriptLocalization.Script.PLAYERS_SELECTION_NOT_ENOUGH_PLAYERS_TITLE, ScriptLocalization.Script.PLAYERS_SELECTION_NOT_ENOUGH_PLAYERS_MESSAGE, null, false, false);
                return;
            }

            // Second check: a game with only robots is refused.
            if (countPlayerHuman == 0)
            {
                ui.Popup.Show(ScriptLocalization.Script.PLAYERS_SELECTION_ONLY_ROBOTS_TITLE, ScriptLocalization.Script.PLAYERS_SELECTION_ONLY_ROBOTS_MESSAGE, null, false, false);
                return;
            }

            // Parameters are rebuilt from the slots and saved before the loading scene is loaded.
            RefreshParameters();
            PersistenceManager.Instance.SaveParameters();
            SceneManager.LoadScene("9_Loading", LoadSceneMode.Single);
        }

        public void ShowPreviousScreen()
        {
             SceneManager.LoadScene("4_MapSelection");
        }
    }
}
