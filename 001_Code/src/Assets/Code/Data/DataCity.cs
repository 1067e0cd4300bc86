/*
 * Asset, creatable from the Create menu, describing a city by an objective icon, a bounce sound
 * clip, a prop list and a localization key.
 */
using Assets.Code.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Data
{
    [CreateAssetMenu]
    public class DataCity : SerializableScriptableObject
    {
        public Sprite ObjectiveIcon;
        public AudioClip BounceSFX;
        public List<DataProps> DataProps;
        public string LocalizationKey;

        public DataCity()
        {

        }

        public DataCity(string name)
        {
            // The name being set belongs to UnityEngine.Object, not to a field here.
            this.name = name;
        }
    }
}
