/*
 * Draws a full-screen black overlay through OnGUI at opacity alpha and animates it with one
 * coroutine. Each Start method picks a fade type, sets the start alpha when no fade is active,
 * calls Prepare and runs Loop. Loop steps alpha every frame until it crosses a threshold, then
 * calls the completion callback and loads any scene named through LoadSceneInEnd. The newChapter
 * type fades to clear and then back to black, with a callback between the two.
 */
namespace SolvoTix
{
	using System;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using System.Collections;

	[CSingleton( true )]
	public class CSceneFadeOutSingleton : CSingleton<CSceneFadeOutSingleton>
	{
		public enum EFadeType
		{
			startScene = 0,
			endScene = 1,
			newChapter = 2
		}
		public const float C_DEFAULT_FADE_SPEED = 0.4f;
		private Texture2D fadeTexture;
		private bool finalSceneCompleted;
		private string sceneName;
		public EFadeType fadeType;
		private int chapterProcess;

		public bool active;
		public float fadeSpeed = C_DEFAULT_FADE_SPEED;


		private float alpha = 1.0f;

		private void OnGUI()
		{
			// Alpha is the overlay's opacity: 0 draws nothing, 1 is fully black.
			if (alpha == 0.0f)
				return;

			// Lerp from clear scales the whole GUI color by alpha; with a white GUI.color and
			// alpha 0.5, the black texture is drawn at half opacity.
			GUI.color = Color.Lerp( Color.clear, GUI.color, alpha );
			GUI.depth = -100;
			if (fadeTexture == null)
			{
				CDebug.LogWarning( "Not defined texture !! - nemuzeme pouzit fadeout/in" );
				return;
			}
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), fadeTexture );
		}

        protected override void Init()
        {
            // Until this has run, OnGUI logs a warning instead of drawing.
            fadeTexture = CreateTexture2D();
        }

		private void FadeToClear( float pValue )
		{
			alpha -= pValue;
			alpha = Mathf.Clamp01( alpha );

		}

		private void FadeToBlack( float pValue )
		{
			// Subtracting the negated step raises alpha toward black.
			alpha -= -pValue;
			alpha = Mathf.Clamp01( alpha );
		}

		private Texture2D CreateTexture2D()
		{
			Texture2D pixel = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
			pixel.SetPixel( 0, 0, Color.black );
			pixel.Apply();
			return pixel;
		}

		private IEnumerator Loop( float pFadeSpeed, Action pAction, Action pActionChapterOne = null, bool pUseTimesSale = false)
		{ 
			CTimer timer = null;
			if(!pUseTimesSale) timer = CSingleton<CTimer>.Instance;

			// Loop exits without calling back once active is false; the shown code clears it only
			// in Reset, so active stays true after a fade completes.
			while(active)
			{
				// The step is delta divided by fade speed, e.g. 0.02 s / 0.4 = 0.05 per frame, on
				// either clock.
				float time = (pUseTimesSale ? Time.deltaTime : timer.deltaTime) / pFadeSpeed;

				switch(fadeType)
				{
					case EFadeType.startScene:
					{
						FadeToClear( time );

						// Snapping at 0.05 ends the fade without waiting for an exact zero; at
						// 0.05 per frame from 1, that takes about 19 frames.
						if(alpha <= 0.05f)
						{
							alpha = 0f;
							finalSceneCompleted = true;
						}
						break;
					}
					case EFadeType.endScene:
					{
						
						FadeToBlack( time );
						

						if(alpha >= 0.95f)
						{
							alpha = 1f;
							finalSceneCompleted = true;
						}
						break;
					}
					case EFadeType.newChapter:
					{
						// Phase 0 fades to clear and runs pActionChapterOne; phase 1 fades back to
						// black, completes, and resets the phase for the next chapter fade.
						if(chapterProcess == 0)
						{
							FadeToClear( time );

							if(alpha <= 0.05f)
							{
								alpha = 0f;
								chapterProcess = 1;
								if(pActionChapterOne != null) pActionChapterOne();
							}

							
						}
					
						else if(chapterProcess == 1)
						{
							FadeToBlack( time );

							if(alpha >= 0.95f)
							{
								alpha = 1f;
								finalSceneCompleted = true;
								chapterProcess = 0;
							}
						}
						break;
					}				
						
						
				}

				if(finalSceneCompleted)
				{
					if(pAction != null)
						pAction();
					// The name is cleared after loading, so one LoadSceneInEnd call loads its
					// scene once, when the next fade of any type completes.
					if(sceneName != null)
					{
						SceneManager.LoadScene( sceneName );
						sceneName = null;
					}
					yield break;
				}
				else
					yield return null;
			}
			
		}

		private void Prepare()
		{
			// A new fade replaces a running one, so only one loop steps alpha and calls back.
			StopAllCoroutines();
			finalSceneCompleted = false;
			active = true;
		}

		public void StartScenePlay(Action pFadeCompletedAction = null)
		{
			StartScenePlay(fadeSpeed, pFadeCompletedAction);
		}
		public void StartScenePlay( float pFadeSpeed, Action pFadeCompletedAction = null )
		{
			// While active is still set, a new fade continues from the current opacity instead of
			// jumping to its start value.
			if(!this.active)
				this.alpha = 1f;
			this.fadeType = EFadeType.startScene;
			Prepare();
			StartCoroutine(Loop(pFadeSpeed, pFadeCompletedAction));
		}
		public void StartScenePlay( float pFadeSpeed, bool pUseTimeScale, Action pFadeCompletedAction = null )
		{
			if(!this.active)
				this.alpha = 1f;
			this.fadeType = EFadeType.startScene;
			Prepare();
			StartCoroutine(Loop(pFadeSpeed, pFadeCompletedAction, pUseTimesSale: pUseTimeScale));
		}


		public void StartSceneEnd(Action pFadeCompletedAction = null)
		{
			StartSceneEnd(fadeSpeed, pFadeCompletedAction);
		}
		public void StartSceneEnd( float pFadeSpeed, Action pFadeCompletedAction = null )
		{
			if(!this.active)
				this.alpha = 0f;
			this.fadeType = EFadeType.endScene;
			Prepare();
			StartCoroutine(Loop(pFadeSpeed, pFadeCompletedAction));
		}


		public void StartSceneNewChapter(Action pFadeCompletedAction = null, Action pActionChapterOne = null)
		{
			StartSceneNewChapter(fadeSpeed, pFadeCompletedAction, pActionChapterOne);
		}

		public void StartSceneNewChapter(float pFadeSpeed, Action pFadeCompletedAction = null, Action pActionChapterOne = null)
		{
			if(!this.active)
				this.alpha = 1f;
			this.fadeType = EFadeType.newChapter;
			this.chapterProcess = 0;
			Prepare();
			StartCoroutine(Loop(pFadeSpeed, pFadeCompletedAction, pActionChapterOne));
		}
			
		public bool IsCompleted()
		{
			if(finalSceneCompleted)
				return true;
			
			return false;
		}

		public void LoadSceneInEnd( string pSceneName )
		{
			sceneName = pSceneName;
		}
		
		/// <summary>
		/// Leaves the overlay fully black and makes a running Loop exit at its next frame check.
		/// </summary>
		public void Reset()
		{
			active = false;
			finalSceneCompleted = false;
			sceneName = null;
			alpha = 1f;
			chapterProcess = 0;
		}



	}
}
