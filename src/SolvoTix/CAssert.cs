/*
 * Logs an error with the current stack trace when a required reference is missing, and offers a
 * null test that also catches destroyed Unity objects.
 */
using System;
using System.Linq;


using UnityEngine;


namespace SolvoTix
{
	public class CAssert
	{
		public static void IsAssigned(UnityEngine.Object _obj)
		{
            IsAssigned(_obj, null);
		}

		/// <summary>
		/// The transform is passed as the log context, so the console entry links to that object.
		/// </summary>
		public static void IsAssigned(UnityEngine.Object _obj, Transform _transform)
		{
			if( _obj == null)
			{
				string stackTrace = StackTrace();
                Debug.LogError(stackTrace,_transform);
			}
		}

		/// <summary>
		/// Only the array reference is checked; null elements pass.
		/// </summary>
		public static void IsAssigned(UnityEngine.Object[] _obj)
		{
			if( _obj == null)
			{
				string stackTrace = StackTrace();
				Debug.LogError(stackTrace);
			}
		}

        public static void AutoCheck<T>(T pClass, EObjectsToCheck pControlSettings = EObjectsToCheck.All,EPublicFieldsSettings pPublicFieldsSettings = EPublicFieldsSettings.All) where T : Component
        {
        }

        public static bool IsNull ( object pObject)
        {
            if ( pObject == null )
                return true;

            // Unity's overloaded == reports a destroyed object as null, which the plain reference
            // test above does not catch.
            if ( pObject is UnityEngine.Object &&  (pObject as UnityEngine.Object) == null )
                return true;

            return false;
        }

		private static string StackTrace()
		{
			return "Null reference in " + StackTraceUtility.ExtractStackTrace();
		}
	}
}
