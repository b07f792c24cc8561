using System.Reflection;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SolvoTix {
    [DebuggerStepThrough()]
    public static class CDebugExtension {
        private static BindingFlags fieldFlags = BindingFlags.Instance
            | BindingFlags.Public
            | BindingFlags.NonPublic;

        [Conditional("UNITY_ASSERTIONS")]
        public static void IsAssigned(this MonoBehaviour pChild, object pObject, bool pReflectedType = false) {
#if UNITY_ASSERTIONS
            Debug.Assert(pObject != null, $"Parameter is null {pChild.name} {pChild}");

            if (pReflectedType && pObject != null) {
                var type = pObject.GetType();
                var allFields = type.GetFields(fieldFlags);
                for (int i = 0; i < allFields.Length; i++) {
                    var field = allFields[i].GetValue(pObject);
                    Debug.Assert(field != null, $"{pChild.name} {pChild} expects field:"
                    + $" {allFields[i].Name} of type: {allFields[i].FieldType}");
                }
            }
#endif
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void IsAssignedAll(this MonoBehaviour pObject) {
#if UNITY_ASSERTIONS
            var allFields = pObject.GetType().GetFields(fieldFlags);
            for (int i = 0; i < allFields.Length; i++) {
                var field = allFields[i].GetValue(pObject);
                Debug.Assert(field != null, $"{pObject.name} {pObject} expects field:"
                + $" {allFields[i].Name} of type: {allFields[i].FieldType}");
            }
#endif
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void IsAssignedAll(this MonoBehaviour pObject, object pTarget) {
#if UNITY_ASSERTIONS
            var type = pTarget.GetType();
            var allFields = type.GetFields(fieldFlags);
            for (int i = 0; i < allFields.Length; i++) {
                var field = allFields[i].GetValue(pTarget);
                Debug.Assert(field != null, $"{pObject.name} {pObject} expects field:"
                + $" {allFields[i].Name} of type: {allFields[i].FieldType}");
            }
#endif
        }
    }
}
