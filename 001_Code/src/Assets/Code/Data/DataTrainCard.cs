/*
 * Menu-creatable asset binding a card color to a sprite and a UV vector.
 */
using Assets.Code.Model;
using UnityEngine;

namespace Assets.Code.Data
{
    [CreateAssetMenu]
    public class DataTrainCard : ScriptableObject
    {
        public CardColor Color;
        public Sprite Sprite;
        public Vector2 UV;
    }
}
