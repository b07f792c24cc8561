/*
 * Holds input bindings in two forms. CInputData keeps dictionaries keyed by action id for lookups
 * and edits, and its Clone produces an independent copy. CInputDataSerializer holds the same
 * content as flat key/value arrays, since JsonUtility cannot serialize dictionaries.
 */
namespace SolvoTix
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    public class CInputData : ICloneable
    {
        public Dictionary<int, KeyCode> Buttons = new Dictionary<int, KeyCode>(new IntDictionaryComparer());
        public Dictionary<int, CInputAxis> Axis = new Dictionary<int, CInputAxis>(new IntDictionaryComparer());
        public Dictionary<int, string> UnityAxis = new Dictionary<int, string>(new IntDictionaryComparer());
        public bool MouseInvert;
        public float MouseSensitivity;

        /// <summary>
        /// The clone gets its own dictionaries and CInputAxis objects, so later edits do not show in it.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies MouseInvert and MouseSensitivity; the shared dictionary
            // references it also copies are replaced below.
            CInputData clone = (CInputData)MemberwiseClone();
            // Passing the comparer keeps IntDictionaryComparer in the copy.
            clone.Buttons = new Dictionary<int, KeyCode>(Buttons, Buttons.Comparer);
            clone.UnityAxis = new Dictionary<int, string>(UnityAxis, UnityAxis.Comparer);
            clone.Axis = new Dictionary<int, CInputAxis>(Axis.Comparer);
            // Axis values are mutable objects edited in place by ChangeAxis and FlushKey, so each
            // one is cloned rather than shared by reference.
            foreach (var pair in Axis)
                clone.Axis[pair.Key] = (CInputAxis)pair.Value.Clone();
            return clone;
        }

    }

    [Serializable]
    public class CInputDataSerializer
    {
        [Serializable]
        public struct SButtonSerializer
        {
            public int Key; 
            public KeyCode Value;
        }

        [Serializable]
        public struct SAxisSerializer
        {
            public int Key; 
            public CInputAxis Value;
        }

        [Serializable]
        public struct SUnityAxisSerializer
        {
            public int Key; 
            public string Value;
        }

        public bool MouseInvert;
        public float MouseSensitivity;
        public SButtonSerializer[] Buttons;
        public SAxisSerializer[] Axis;
        public SUnityAxisSerializer[] UnityAxis;
    }
}
