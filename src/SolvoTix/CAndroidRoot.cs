/*
 * Each static method looks up the same Android Java class by name and returns the bool from one of
 * its parameterless static methods, named a to e; nothing is cached between calls.
 */
using UnityEngine;

namespace SolvoTix
{
    public class CAndroidRoot
    {
        public CAndroidRoot () {}

        public static bool IsDeviceRooted()
        {
            // IsDeviceRooted, which calls e, is the method CHacker relies on.
            var integrity = new AndroidJavaClass("com.galdalin.c.d");
            return integrity.CallStatic<bool>("e");
        }

        public static bool CheckRootMethod1()
        {
            var integrity = new AndroidJavaClass("com.galdalin.c.d");
            return integrity.CallStatic<bool>("a");
        }

        public static bool CheckRootMethod2()
        {
            var integrity = new AndroidJavaClass("com.galdalin.c.d");
            return integrity.CallStatic<bool>("b");
        }

        public static bool CheckRootMethod3()
        {
            var integrity = new AndroidJavaClass("com.galdalin.c.d");
            return integrity.CallStatic<bool>("c");
        }

        public static bool CheckRootMethod4()
        {
            var integrity = new AndroidJavaClass("com.galdalin.c.d");
            return integrity.CallStatic<bool>("d");
        }
    }
}
