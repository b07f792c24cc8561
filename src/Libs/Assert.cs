namespace Libs
{
	// The game's name for SolvoTix.CAssert: the same checks.
	public class Assert : SolvoTix.CAssert
	{
	}
}
