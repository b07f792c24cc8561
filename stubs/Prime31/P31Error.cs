// Stand-in for Prime31's error object handed to failure events.
namespace Prime31
{
	public class P31Error
	{
		public string message;
	}
}
