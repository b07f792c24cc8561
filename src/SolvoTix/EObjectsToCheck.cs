namespace SolvoTix
{
	// Which objects CAssert.AutoCheck inspects.
	public enum EObjectsToCheck
	{
		All,
	}
}
