/*
 * Holds three read-only items with value equality. Both Equals overloads route to ==, which
 * compares the items with object.Equals, and GetHashCode combines the items' hashes.
 */
using System;

namespace SolvoTix {
    /// <summary>
    /// Immutable tuple class
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    public sealed class Tuple<T1, T2, T3> : IEquatable<Tuple<T1, T2, T3>> {
        #region Public Properties

        public readonly T1 Item1;

        public readonly T2 Item2;

        public readonly T3 Item3;

        #endregion

        #region Constructors

        public Tuple(T1 item1, T2 item2, T3 item3) {
            this.Item1 = item1;
            this.Item2 = item2;
            this.Item3 = item3;
        }

        #endregion

        #region System.Object Overrides

        public override string ToString() {
            return String.Format("Tuple({0}, {1}, {2})", Item1, Item2, Item3);
        }

        /// <summary>
        /// Folds the item hashes with 17 and 23, a null item counting as 0. Item hashes 1, 2 and 3
        /// give ((17 * 23 + 1) * 23 + 2) * 23 + 3 = 207417.
        /// </summary>
        public override int GetHashCode() {
            return ((17 * 23 + (Item1 == null ? 0 : Item1.GetHashCode())) * 23 +
                    (Item2 == null ? 0 : Item2.GetHashCode())) * 23 + (Item3 == null ? 0 : Item3.GetHashCode());
        }

        #endregion

        #region IEquatable

        public bool Equals(Tuple<T1, T2,
                T3>
                other) {
            return this == other;
        }

        /// <summary>
        /// Anything that is not a Tuple of the same three types, including null, is unequal.
        /// </summary>
        public override bool Equals(object o) {
            var v = o as Tuple<T1, T2, T3>;
            if (v == null) {
                return false;
            }

            return this == v;
        }

        #endregion

        #region Equality Operators

        /// <summary>
        /// Equal when both are the same reference or both null, and unequal when only one is null.
        /// Otherwise each pair of items must match under object.Equals, where null matches only
        /// null.
        /// </summary>
        public static bool operator ==(Tuple<T1, T2, T3> a, Tuple<T1, T2, T3> b) {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b)) {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null)) {
                return false;
            }

            // Return true if the fields match:

            if (a.Item1 == null && b.Item1 != null) {
                return false;
            }

            if (a.Item2 == null && b.Item2 != null) {
                return false;
            }

            if (a.Item3 == null && b.Item3 != null) {
                return false;
            }

            return object.Equals(a.Item1, b.Item1) && object.Equals(a.Item2, b.Item2) &&
                   object.Equals(a.Item3, b.Item3);
        }

        public static bool operator !=(Tuple<T1, T2, T3> a, Tuple<T1, T2, T3> b) {
            return !(a == b);
        }

        #endregion

        #region Unpacker

        /// <summary>
        /// Passes the three items to the delegate in order.
        /// </summary>
        public void Unpack(Action<T1, T2, T3> unpackerDelegate) {
            unpackerDelegate(Item1, Item2, Item3);
        }

        #endregion
    }
}
