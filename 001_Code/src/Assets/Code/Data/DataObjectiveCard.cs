/*
 * Menu-creatable asset for an objective card: its sprite, two cities and a coast-to-coast flag.
 */
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code.Data
{
    [CreateAssetMenu]
    public class DataObjectiveCard : SerializableScriptableObject
    {
        public Sprite Sprite;
        public DataCity City1;
        public DataCity City2;
        public bool IsCoastToCoast;
    }
}
