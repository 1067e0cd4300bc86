/*
 * Keeps lists of train-card and player data on a scene object and exposes them through a static
 * Instance set in OnEnable.
 */
using UnityEngine;
using Assets.Code.Data;
using System.Collections.Generic;

namespace Assets.Code.Manager
{
    public class DataManager : MonoBehaviour
    {
        public static DataManager Instance;

        public List<DataTrainCard> DataTrainCards = new List<DataTrainCard>();
        public List<DataPlayer> DataPlayers = new List<DataPlayer>();
        
        private void OnEnable()
        {
            Instance = this;
        }
    }
}
