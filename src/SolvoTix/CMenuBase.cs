/*
 * Base for UI menus that a manager opens and closes through EnableMenu and DisableMenu. Each call
 * stops any running open or close coroutine, sets the in-between state and starts a new coroutine.
 * That coroutine plays an Animator clip when an override controller is set, then sets the final
 * state and reports to the manager. Visibility is switched either on the GameObject or on the
 * canvas, and the open and close events fire at the same time. Init must run first, since it
 * supplies the manager and sets up the Animator.
 */
namespace SolvoTix
{
	using UnityEngine;
	using System.Collections;

	public abstract class CMenuBase : CExtendedMonoBehaviour
	{
		#region Parameters

		public enum EMenuState { Opened = 0, Closed = 1, Opening = 2, Closing = 3 }

		[SerializeField]
		[Tooltip( "Zda je menu defaultně zapnuté" )]
		private bool enabledByDefault;
		[SerializeField]
		[Tooltip( "Zda se má při vypínání provolat SetActive nebo deaktivovat canvas" )]
		private bool useSetActive = true;
		[SerializeField]
		[Tooltip( "Zda-li se ma menu nastavit jako posledni v canvasu." )]
		private bool setLastSibling = true;
		[SerializeField]
		[Tooltip( "Nepovinné. Animace." )]
		private AnimatorOverrideController overrideController;
		[SerializeField]
		[Tooltip( "Zda je menu možné vypnout pomocí CloseCurrentMenu" )]
		private bool allowCloseCurrentMenu = true;

		#endregion

		#region Animator

		/// <summary>
		/// Play and the end-of-clip check use these hashes, so the override controller's states
		/// must carry these names.
		/// </summary>
		private readonly int openStateHash = Animator.StringToHash( "Open" );
		private readonly int closeStateHash = Animator.StringToHash( "Close" );
		private readonly int emptyStateHash = Animator.StringToHash( "Empty" );
		private Animator animatorComponent;

		#endregion

		#region Private fields

		protected CMenuManager manager;
		/// <summary>
		/// Holds the running Open or Close enumerator, or null once it has finished; DisableMenu
		/// reads a non-null value as a transition that was cut short.
		/// </summary>
		protected System.Collections.IEnumerator currentCoroutine;

		#endregion

		#region Public fields

		public bool isEscapable;

        #endregion

        public event System.Action OnMenuOpen;
        public event System.Action OnBeforeMenuOpen;
        public event System.Action OnMenuClose;

        public bool IsActive { get { return MenuState == EMenuState.Opened || MenuState == EMenuState.Opening; } }

		public EMenuState MenuState { get; protected set; }

		public bool AllowCloseCurrentMenu { get { return allowCloseCurrentMenu; } }

		public abstract int GetMenuId();

		public abstract string GetMenuString();

		/// <summary>
		/// Metoda pro všechna menu - Init 
		/// </summary>
		public virtual CMenuBase Init( CMenuManager pManager )
        {
			// An Animator is fetched or added only when an override controller is set; unscaled
			// time keeps the clips playing while Time.timeScale is zero.
			if (overrideController)
            {
				animatorComponent = GetComponent<Animator>();
				if (!animatorComponent)
					animatorComponent = gameObject.AddComponent<Animator>();
				animatorComponent.runtimeAnimatorController = overrideController;
				animatorComponent.updateMode = AnimatorUpdateMode.UnscaledTime;
			}
			manager = pManager;
			// A menu not enabled by default is hidden at once without firing OnMenuClose, and the
			// caller gets null instead of the menu.
			if (!enabledByDefault)
			{
				this.MenuState = EMenuState.Closed;
				SetMenuActive(false, false);
				return null;
			}
			return this;
		}

        /// <summary>
        /// Metoda pro Esc
        /// </summary>
        public virtual void OnEscape()
        {
            manager.CloseCurrentMenu();
        }

        private void SetCanvasActive( bool pState )
        {
            canvas.enabled = pState;
        }

        public void EnableMenu( bool pPlayAnim = true )
        {
            MenuState = EMenuState.Opening;
			if (setLastSibling)
				trans.SetAsLastSibling();
			// The menu is made visible before StartCoroutine, since Unity cannot start a coroutine
			// on an inactive GameObject; this also fires OnMenuOpen before the animation plays.
			SetMenuActive(true);

			// Stopping the previous coroutine keeps one transition running, so an interrupted
			// close never reaches its SetMenuActive(false) after this open.
			if (currentCoroutine != null)
				StopCoroutine( currentCoroutine );

			currentCoroutine = Open( pPlayAnim );
			StartCoroutine( currentCoroutine );
		}

		public void DisableMenu( bool pPlayAnim = true )
		{
			MenuState = EMenuState.Closing;
			// A running coroutine here is passed on as pCloseInterupted, so closing a menu that is
			// still opening reports true to the manager.
			bool animComplete = (currentCoroutine == null);

			if (!animComplete)
				StopCoroutine( currentCoroutine );

			currentCoroutine = Close( !animComplete, pPlayAnim );
			StartCoroutine( currentCoroutine );
		}

		public virtual IEnumerator Open( bool pPlayAnim )
        {
            // Yielding the nested enumerator makes Unity run it as a sub-coroutine, so the state
            // change below waits for the clip; without animation the open clip jumps to its last
            // frame.
            if (pPlayAnim)            
				yield return TryPlayMechanimAnim( true );			            
            else if (animatorComponent) 
				animatorComponent.Play( this.openStateHash, 0, 1 );
            
            currentCoroutine = null;			
			MenuState = EMenuState.Opened;
			OnOpen();
		}			       

		public virtual IEnumerator Close( bool pCloseInterupted, bool pPlayAnim )
        {
			if (pPlayAnim)            
				yield return TryPlayMechanimAnim( false );            
			else if (animatorComponent)
				animatorComponent.Play( closeStateHash, 0, 1 );

			// The menu is hidden only after the close clip has finished.
			SetMenuActive( false );
			currentCoroutine = null;
			MenuState = EMenuState.Closed;
			OnClose( pCloseInterupted );
		}

        public void TryExecuteOnBeforeOpen()
        {
            if (OnBeforeMenuOpen != null)
                OnBeforeMenuOpen();
        }

		protected virtual void OnClose( bool pCloseInterupted )
		{
			manager.OnMenuClose( this, pCloseInterupted );
		}

		protected virtual void OnOpen()
		{
			manager.OnMenuOpen( this );
		}

		protected void SetMenuActive( bool pState, bool pSendEvents = true )
		{
			if(pSendEvents)
            {
				if (pState)
				{
					if (OnMenuOpen != null)
						OnMenuOpen();
				}
				else
				{
					if (OnMenuClose != null)
						OnMenuClose();
				}
			}			

			// With useSetActive off, only the canvas is toggled, so the GameObject stays active
			// and its coroutines keep running.
			if (!useSetActive)
				SetCanvasActive( pState );
			else 
				this.gObject.SetActive( pState );
		}

        /// <summary>
        /// Metoda pro společná menu - Activate
        /// </summary>
        public virtual bool OnBeforeActivate()
        {
            return true;
        }

        /// <summary>
        /// Metoda pro společná menu - Deactivate
        /// </summary>
        public virtual bool OnBeforeDeactivate()
        {
            return true;
        }

        /// <summary>
        /// True only while a transition is under way, that is in Opening or Closing.
        /// </summary>
        public virtual bool IsLiveMenu()
        {
            if (MenuState != EMenuState.Opened && MenuState != EMenuState.Closed)            
                return true;
            
            return false;
        }

        /// <summary>
        /// Metoda pro volání uzavření kurrent menu v podklasách
        /// </summary>
        protected void CloseThisMenu()
        {
            manager.CloseMenu(GetMenuId(), true);
        }

		protected IEnumerator TryPlayMechanimAnim( bool pOpen )
        {
            // jestli je override controller nastaven, animaci provedeme
            if (overrideController)
            {
                // ziskame aktualni animacni stav
                AnimatorStateInfo info = animatorComponent.GetCurrentAnimatorStateInfo( 0 );

                // prechod na drive animovanou animaci
                float offset = 0;
                // If the Animator is already in the open or close clip, the new clip starts at the
                // mirrored point, so reversing looks continuous: an open at 0.3 of its length
                // starts the close at 0.7.
                if (info.shortNameHash == openStateHash || info.shortNameHash == closeStateHash)                
                    offset = 1 - info.normalizedTime;                
                    
				// spustime animaci
				animatorComponent.Play( (pOpen ? openStateHash : closeStateHash), 0, offset );
				yield return null; // jeden frame abychom zajistili ze animace pobezi - Unity blbost

				// Waits frame by frame until the clip passes its end or the Animator reaches the
				// Empty state; without an override controller the method yields nothing and ends
				// at once.
				while (true)
                {
                    // ziskame aktualni stav animace
                    AnimatorStateInfo actualInfo = animatorComponent.GetCurrentAnimatorStateInfo( 0 );

                    // jakmile time prekroci 1 nebo se nacte empty state, rusime coroutinu
                    if (actualInfo.normalizedTime <= 1f && actualInfo.shortNameHash != emptyStateHash)                                            
                        yield return null;                                         
                    else
                        break;
                }
            }
        }
    }
}
