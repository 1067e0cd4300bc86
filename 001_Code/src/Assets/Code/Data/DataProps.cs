/*
 * Menu-creatable asset pairing an icon sprite with an award name.
 */
using UnityEngine;
using Assets.Code.Utils;

namespace Assets.Code.Data
{
    [CreateAssetMenu]
    public class DataProps : SerializableScriptableObject
    {
        public Sprite Icon;
        public string AwardName;
    }
}
