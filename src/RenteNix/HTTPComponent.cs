namespace RenteNix
{
	// Only the part of HTTP (HTTP.cs, issue 9) that the side panel holds; give way to it.
	public class HTTP : MonoBehaviourGM
	{
	}
}
