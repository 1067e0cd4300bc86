/*
 * Holds scene-assigned assets that other code reaches through the static Instance, and builds one
 * coloured wagon mesh per player each time the component is enabled. Each mesh copies the prefab
 * wagon's shared vertices, triangles and normals and sets every vertex colour to that player's
 * colour. DataManager.Instance and its DataPlayers must already exist when this component is
 * enabled.
 */
using System.Collections.Generic;
using Assets.Code.Data;
using Assets.Code.Model;
using UnityEngine;

namespace Assets.Code.Manager
{
    public class ResourceManager : MonoBehaviour
    {
        public static ResourceManager Instance;

        public List<ColorMaterial> ColorMaterials;
        public List<ActionTypeSprite> ActionSprites;

        public Material VertexColorMaterial;
        public Material SocleHighlightedMaterial;
        public Material SocleNormalMaterial;

        public Wagon PrefabWagon;

        /// <summary>
        /// Filled in OnEnable with one entry per player; keys must be unique, because
        /// Dictionary.Add throws if the same player data is added a second time.
        /// </summary>
        public Dictionary<DataPlayer, Mesh> WagonMeshPlayer = new Dictionary<DataPlayer, Mesh>();

        private void OnEnable()
        {
            Instance = this;
            GenerateWagonMesh();
        }

        private void GenerateWagonMesh()
        {
            foreach (var player in DataManager.Instance.DataPlayers)
            {
                var mesh = new Mesh();
                mesh.name = "Wagon " + player.BotName;
                // Geometry arrays are copied from the prefab's shared mesh, so the prefab asset
                // itself is left unchanged.
                mesh.vertices = PrefabWagon.MeshFilter.sharedMesh.vertices;
                mesh.triangles = PrefabWagon.MeshFilter.sharedMesh.triangles;
                mesh.normals = PrefabWagon.MeshFilter.sharedMesh.normals;

                // The colour array is sized to the source vertex count, since Mesh.colors needs
                // exactly one entry per vertex. For example, a 120-vertex wagon gets 120 identical
                // colours.
                var colors = new Color[PrefabWagon.MeshFilter.sharedMesh.vertexCount];
                for (int i = 0; i < PrefabWagon.MeshFilter.sharedMesh.vertexCount; i++)
                {
                    colors[i] = player.Color;
                }

                mesh.colors = colors;
                WagonMeshPlayer.Add(player, mesh);
            }
        }

        [System.Serializable]
        public class ColorMaterial
        {
            public CardColor Color;
            public Sprite CardSprite;
        }

        [System.Serializable]
        public class ActionTypeSprite
        {
            public ActionType ActionType;
            public Sprite ActionSprite;
        }
    }
}
