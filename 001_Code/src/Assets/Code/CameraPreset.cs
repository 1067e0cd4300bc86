/*
 * Serializable record of a camera's position, rotation and field of view.
 */
using UnityEngine;

namespace Assets.Code
{
    [System.Serializable]
    public class CameraPreset
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public float FOV;
    }
}
