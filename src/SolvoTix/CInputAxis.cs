/*
 * A serializable pair of keys for one input axis; Clone returns a memberwise copy.
 */
using System;

using UnityEngine;

namespace SolvoTix {
    [System.Serializable]
    public class CInputAxis : ICloneable {
        public KeyCode Positive;
        public KeyCode Negative;

        public object Clone() {
            return MemberwiseClone();
        }
    }
}
