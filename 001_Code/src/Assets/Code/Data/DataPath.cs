/*
 * Menu-creatable plain ScriptableObject pairing two DataCity assets as a path.
 */
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code.Data
{
    [CreateAssetMenu]
    public class DataPath : ScriptableObject
    {
        public DataCity City1;
        public DataCity City2;
    }
}
