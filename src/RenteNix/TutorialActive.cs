namespace RenteNix
{
	// Only what the map's level progress asks of the tutorial (whether a step is on); the tutorial
	// itself (Tutorial.cs) comes into the build with its issue and replaces this.
	public class Tutorial : MonoBehaviourGM
	{
		public bool IsActive { get; set; }
	}
}
