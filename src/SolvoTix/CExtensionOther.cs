/*
 * Adds helpers to fetch or add a component and to test an int against a closed range.
 */
using UnityEngine;

namespace SolvoTix {
    public static class CExtensionOther {
        public static T GetOrAddComponent<T>(this Component child) where T : Component {
            T result = child.GetComponent<T>();
            // Unity's bool check on a component is false for a missing or destroyed one, so either
            // case adds a new component.
            if (!result) {
                result = child.gameObject.AddComponent<T>();
            }

            return result;
        }

        public static T GetOrAddComponent<T>(this GameObject pGo) where T : Component {
            T result = pGo.GetComponent<T>();
            if (!result) {
                result = pGo.AddComponent<T>();
            }

            return result;
        }

        /// <summary>
        /// This is not an extension method. It returns true only for a component that is present,
        /// active and enabled. Otherwise it sets pComponent to null, logging an error when pGo is
        /// null.
        /// </summary>
        public static bool TryGetObjectComponent<T>(GameObject pGo, out T pComponent)
        where T : MonoBehaviour {
            if (pGo == null) {
                CDebug.LogError("pGo is null");
                pComponent = null;
                return false;
            }

            var resultComponent = pGo.GetComponent<T>();
            if (resultComponent && resultComponent.isActiveAndEnabled) {
                pComponent = resultComponent;
                return true;
            }

            pComponent = null;
            return false;
        }


        /// <summary>
        /// Inclusively checks, is the value is within given boundaries.
        /// </summary>
        public static bool IsWithin(this int pValue, int pMinimum, int pMaximum) {
            return pValue >= pMinimum && pValue <= pMaximum;
        }
    }
}
