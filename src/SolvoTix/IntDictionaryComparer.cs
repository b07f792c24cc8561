using System.Collections.Generic;

namespace SolvoTix
{
	// Int key comparer for dictionaries; avoids boxing the keys on AOT platforms.
	public class IntDictionaryComparer : IEqualityComparer<int>
	{
		public bool Equals(int x, int y)
		{
			return x == y;
		}

		public int GetHashCode(int obj)
		{
			return obj;
		}
	}
}
