/*
 * A simple message dialog: InitAsInfo shows only the close button, and InitAsConfirm shows OK and
 * No, each storing the callbacks to run. A button click records the chosen callback and asks the
 * manager to close this menu. The overridden Close then runs that choice, or the close callback
 * when the dialog was closed some other way.
 */
namespace SolvoTix
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;

	/// <summary>
	/// Tato trida je pouzita na zobrazeni dialogu hraci. Je to zjednoduseny Message box.
	/// </summary>
	public abstract class CMenuConfirmDialog : CMenuBase
	{
		#region Serializable fields

		[SerializeField]
		private GameObject okButton;
		[SerializeField]
		private GameObject noButton;
		[SerializeField]
		private GameObject closeButton;
		[SerializeField]
		private Text content;

		#endregion

		private Action onClose;
		private Action onOk;
		/// <summary>
		/// Set by a button just before closing; null means the close came from elsewhere, such as
		/// OnEscape.
		/// </summary>
		private Action selectedAction;
		private bool isInited;

        /// <summary>
        /// Metoda pro informační okno
        /// </summary>      
        public void InitAsInfo(string pText, Action pOnClose = null )
        {
            Init();
            CUtils.SetActive(okButton, false);
            CUtils.SetActive(noButton, false);
            if (closeButton)
                CUtils.SetActive(closeButton, true);
			content.text = pText;
			onClose = pOnClose;
        }

        /// <summary>
        /// Metoda pro potvrzovací okno
        /// </summary>
        public void InitAsConfirm(string pText, Action pOnOk, Action pOnNo)
        {
            Init();
            CUtils.SetActive(okButton, true);
            CUtils.SetActive(noButton, true);
            if (closeButton)
                CUtils.SetActive(closeButton, false);
            content.text = pText;
			onOk = pOnOk;
			// The No answer shares the close slot, so No and any close other than OK run pOnNo.
			onClose = pOnNo;			
		}

        /// <summary>
        /// Veřejná metoda Close s provolanou žádanou metodou v podtřídě
        /// </summary>
        public override IEnumerator Close( bool pCloseInterupted, bool pPlayAnim )
        {
            // This override has no yield, so its body runs as soon as DisableMenu calls it to
            // build the enumerator, before the close animation; the callback fires once and the
            // choice is cleared.
            if (selectedAction == null)
            {
                if (onClose != null)
                    onClose();
            }
            else selectedAction();                                    
            selectedAction = null;
            return base.Close(pCloseInterupted, pPlayAnim);
        }

        public void button_Ok()
        {
            selectedAction = onOk;
            CloseThisMenu();
        }

        public void button_Close()
        {
            selectedAction = onClose;
            CloseThisMenu();
        }

        private void Init()
        {
            // Listeners are added only once, so calling InitAsInfo or InitAsConfirm again does not
            // make one click fire twice.
            if (isInited)  
                return;
            isInited = true;
            if (okButton != null)
                okButton.GetComponent<Button>().onClick.AddListener(button_Ok);
            if (noButton != null)
                noButton.GetComponent<Button>().onClick.AddListener(button_Close);
            if (closeButton != null)
                closeButton.GetComponent<Button>().onClick.AddListener(button_Close);
        }
    }
}
