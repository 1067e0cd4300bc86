/*
 * Menu-creatable asset holding one player's look: an avatar id, a bot name, three colors, portrait
 * and mini-wagon sprites, and the rail material.
 */
using UnityEngine;
using Assets.Code.Utils;

namespace Assets.Code.Data
{
    [CreateAssetMenu]
    public class DataPlayer : SerializableScriptableObject
    {
        public int AvatarId;
        public string BotName;
        public Color Color;
        public Color LightColor;
        public Color NameColor;
        public Sprite PortraitToken;
        public Sprite Portrait;
        public Sprite MiniWagon;
        public Sprite MiniWagonGameOver;
        public Material RailMaterial;
    }
}
