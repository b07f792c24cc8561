using System;

namespace SolvoTix
{
	// Resources path of the asset that CScriptableSingleton loads.
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class CAssetPathAttribute : Attribute
	{
		public readonly string Path;

		public CAssetPathAttribute(string pPath)
		{
			Path = pPath;
		}
	}
}
