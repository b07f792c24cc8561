namespace SolvoTix
{
	// Which public fields CAssert.AutoCheck inspects.
	public enum EPublicFieldsSettings
	{
		All,
	}
}
