using System;

namespace SolvoTix
{
	// Marks a CSingleton; persistent singletons survive scene loads (DontDestroyOnLoad).
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class CSingletonAttribute : Attribute
	{
		public readonly bool Persistent;

		public CSingletonAttribute(bool pPersistent)
		{
			Persistent = pPersistent;
		}
	}
}
