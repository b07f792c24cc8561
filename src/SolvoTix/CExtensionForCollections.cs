/*
 * Picks random elements from arrays, lists, collections and dictionaries with
 * UnityEngine.Random.Range over integers, whose upper bound is exclusive. The overloads with pMin
 * and pMax take an index range. Most of the others check for emptiness, then call a ranged
 * overload over the whole collection or draw an index per dimension themselves. A null argument
 * throws ArgumentNullException, and an empty collection or a range with pMax not above pMin throws
 * a plain Exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace SolvoTix {
    public static class CExtensionForCollections {
        //STATIC VALUE
        public static object RandomValue(this Array pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            switch (pArray.Rank) {
                case 1:
                    return pArray.GetValue(UnityEngine.Random.Range(0, pArray.GetLength(0)));
                case 2:
                    return pArray.GetValue(UnityEngine.Random.Range(0, pArray.GetLength(0)),
                    UnityEngine.Random.Range(0, pArray.GetLength(1)));
                case 3:
                    return pArray.GetValue(UnityEngine.Random.Range(0, pArray.GetLength(0)),
                    UnityEngine.Random.Range(0, pArray.GetLength(1)),
                    UnityEngine.Random.Range(0, pArray.GetLength(2)));
                default:
                    int[] indicies = new int[pArray.Rank];
                    for (int i = 0; i < pArray.Rank; i++) {
                        indicies[i] = UnityEngine.Random.Range(0, pArray.GetLength(i));
                    }

                    return pArray.GetValue(indicies);
            }
        }

        /// <summary>
        /// Uses a single index, so it reads from one-dimensional arrays; pMin is inclusive and pMax
        /// exclusive.
        /// </summary>
        public static object RandomValue(this Array pArray, int pMin, int pMax) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            // For example, pMin 2 and pMax 5 can give index 2, 3 or 4, while pMin 3 and pMax 3
            // throws.
            if (pMax <= pMin) {
                throw new Exception("Max (" + pMax + ") is larger or equal to Min (" + pMin + ")");
            }

            return pArray.GetValue(UnityEngine.Random.Range(pMin, pMax));
        }

        /// <summary>
        /// Delegates to the ranged IList overload over 0 to Count, so every element is equally
        /// likely.
        /// </summary>
        public static T RandomValue<T>(this IList<T> pList) {
            if (pList == null) {
                throw new ArgumentNullException("pList");
            }

            if (pList.Count == 0) {
                throw new Exception("Collection is empty");
            }

            return pList.RandomValue(0, pList.Count);
        }

        public static T RandomValue<T>(this IList<T> pArray, int pMin, int pMax) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pMax <= pMin) {
                throw new Exception("Max (" + pMax + ") is larger or equal to Min (" + pMin + ")");
            }

            return pArray[UnityEngine.Random.Range(pMin, pMax)];
        }

        /// <summary>
        /// ElementAt follows the collection's enumeration order; the dictionary overloads below
        /// reach this method by passing Keys and Values.
        /// </summary>
        public static T RandomValue<T>(this ICollection<T> pArray, int pMin, int pMax) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pMax <= pMin) {
                throw new Exception("Max (" + pMax + ") is larger or equal to Min (" + pMin + ")");
            }

            return pArray.ElementAt(UnityEngine.Random.Range(pMin, pMax));
        }

        public static T RandomValue<T>(this T[] pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pArray.GetLength(0) == 0) {
                throw new Exception("Collection is empty");
            }

            return pArray.RandomValue(0, pArray.Length);
        }

        public static T RandomValue<T>(this T[] pArray, int pMin, int pMax) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pMax <= pMin) {
                throw new Exception("Max (" + pMax + ") is larger or equal to Min (" + pMin + ")");
            }


            return pArray[UnityEngine.Random.Range(pMin, pMax)];
        }

        /// <summary>
        /// Picks a row uniformly and then an element within it, so elements in shorter rows are
        /// likelier. With rows of 1 and 3 items, the lone item comes up half the time and each
        /// other item one time in six.
        /// </summary>
        public static T RandomValue<T>(this T[][] pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pArray.Length == 0) {
                throw new Exception("Collection is empty");
            }

            var row = pArray[UnityEngine.Random.Range(0, pArray.Length)];
            return row[UnityEngine.Random.Range(0, row.Length)];
        }

        public static T RandomValue<T>(this T[,] pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            // The product is zero when any dimension is empty.
            if (pArray.GetLength(0) * pArray.GetLength(1) == 0) {
                throw new Exception("Collection is empty");
            }

            return pArray[UnityEngine.Random.Range(0, pArray.GetLength(0)),
            UnityEngine.Random.Range(0, pArray.GetLength(1))];
        }

        /// <summary>
        /// Chooses plane, row and element in turn, each uniformly, with the same bias toward short
        /// inner arrays as the two-level case.
        /// </summary>
        public static T RandomValue<T>(this T[][][] pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pArray.Length == 0) {
                throw new Exception("Collection is empty");
            }

            var plane = pArray[UnityEngine.Random.Range(0, pArray.Length)];
            var row = plane[UnityEngine.Random.Range(0, plane.Length)];
            return row[UnityEngine.Random.Range(0, row.Length)];
        }

        public static T RandomValue<T>(this T[,,] pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pArray.GetLength(0) * pArray.GetLength(1) * pArray.GetLength(2) == 0) {
                throw new Exception("Collection is empty");
            }

            return pArray[UnityEngine.Random.Range(0, pArray.GetLength(0)),
                   UnityEngine.Random.Range(0, pArray.GetLength(1)),
                   UnityEngine.Random.Range(0, pArray.GetLength(2))];
        }

        /// <summary>
        /// Keys is an ICollection, so the pick goes through the ranged ICollection overload with
        /// ElementAt.
        /// </summary>
        public static TKey RandomKey<TKey, TValue>(this IDictionary<TKey, TValue> pDictionary) {
            if (pDictionary == null) {
                throw new ArgumentNullException("pDictionary");
            }

            if (pDictionary.Count == 0) {
                throw new Exception("Collection is empty");
            }

            return pDictionary.Keys.RandomValue(0, pDictionary.Count);
        }

        public static TValue RandomValue<TKey, TValue>(this IDictionary<TKey, TValue> pDictionary) {
            if (pDictionary == null) {
                throw new ArgumentNullException("pDictionary");
            }

            if (pDictionary.Count == 0) {
                throw new Exception("Collection is empty");
            }

            return pDictionary.Values.RandomValue(0, pDictionary.Count);
        }

        /// <summary>
        /// Resolves to the ranged ValueCollection overload below, which also picks by ElementAt in
        /// enumeration order.
        /// </summary>
        public static TValue RandomValue<TKey, TValue>(this Dictionary<TKey, TValue>.ValueCollection pArray) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pArray.Count == 0) {
                throw new Exception("Collection is empty");
            }

            return pArray.RandomValue(0, pArray.Count);
        }

        public static TValue RandomValue<TKey, TValue>(this Dictionary<TKey, TValue>.ValueCollection pArray, int pMin, int pMax) {
            if (pArray == null) {
                throw new ArgumentNullException("pArray");
            }

            if (pMax <= pMin) {
                throw new Exception("Max (" + pMax + ") is larger or equal to Min (" + pMin + ")");
            }

            return pArray.ElementAt(UnityEngine.Random.Range(pMin, pMax));
        }
    }
}
