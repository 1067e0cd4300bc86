/*
 * Inspector data for one map choice: its toggle, preview sprite and icon, the localization term
 * for its name, and the decor transform that MapSelectionView shows, scales and hides.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.View.MapSelection.UI
{
    public class MapSelector : MonoBehaviour
    {
        [Serializable]
        public class UI
        {
            public Toggle Toggle;
        }

        public UI ui;

        public Sprite MapSprite;
        public Sprite MapIcon;
        
        public string LocalizeName;
        public Transform Decors; 
    }
}
