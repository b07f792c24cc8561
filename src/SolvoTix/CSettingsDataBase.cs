/*
 * One group of settings with its defaults and an optional Apply; Clone is shallow.
 */
using System;
using UnityEngine;

namespace SolvoTix
{
	[Serializable]
	public abstract class CSettingsDataBase : ICloneable
	{
		public abstract void LoadDefaults();

		public virtual void Apply()
		{
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
