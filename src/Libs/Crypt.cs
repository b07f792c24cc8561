using SolvoTix;

namespace Libs
{
	// The game's encryption of what it sends to its server: SolvoTix.CCrypt with the game's key.
	public class Crypt
	{
		public const string Key = "k8Xq2LmZ7vR4tN9wB3yH6cJ1pF5sD0gA";
		public const string IV = "Qw7Er4Ty1Ui8Op5A";

		public string GetCrypted(string data)
		{
			return CCrypt.GetCrypted(data, Key, IV);
		}

		public string GetDecrypted(string data)
		{
			return CCrypt.GetDecrypted(data, Key, IV);
		}
	}
}
