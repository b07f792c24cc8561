/*
 * A menu with an inspector priority that skips the manager's open notice and reports closing
 * through OnPopupClose, without the interrupted flag.
 */
namespace SolvoTix
{
	using UnityEngine;

	public abstract class CMenuPopup : CMenuBase
	{
		#region Serializable fields

		[SerializeField]
		private int priority;

		#endregion

		public int Priority { get { return this.priority; } }

		protected override void OnOpen()
		{
			// ignored, need thin implementation
		}

		protected override void OnClose( bool pCloseInterupted )
		{
			manager.OnPopupClose( this );
		}
	}
}
