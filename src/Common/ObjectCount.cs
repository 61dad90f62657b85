/*
 * Pairs a GameObject with an integer count for inspector serialization.
 */
using UnityEngine;

namespace Common
{
    [System.Serializable]
    public struct ObjectCount
    {
        public GameObject Go;
        public int Count;
    }
}
