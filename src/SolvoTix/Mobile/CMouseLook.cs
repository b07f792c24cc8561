/*
 * Turns the touch delta from CTouchController into camera pitch and character yaw, optionally
 * smoothed against the previous frame and clamped to angle limits, and manages cursor locking.
 * Init must run first to bind the transforms and touch controller; LookRotation then runs once per
 * frame and ends by remembering that frame's rotation for smoothing.
 */
using UnityEngine;
using System;

namespace SolvoTix.Mobile
{
	[Serializable]
	public class CMouseLook
	{
		[SerializeField]
		private bool clampHorizontalRotation = false;
		[SerializeField, Tooltip("Potřebná pro clampHorizontalRotation. Reference na objekt, který při pohybu kamery rotuje okolo osy Y.")]
		private GameObject playerController = null;

		public float XSensitivity = 50f;
		public float YSensitivity = 50f;
		[SerializeField]
		private bool clampVerticalRotation = true;
		
		[SerializeField, Tooltip("[DOWN]: Minimalni natoceni okolo osy X (x < -180 = neomezene)")]
		public float MinimumX = -90F;
		[SerializeField, Tooltip("[UP]: Maximalni natoceni okolo osy X (x > 180 = neomezene)")]
		public float MaximumX = 90F;

		[SerializeField, Tooltip("[LEFT]: Minimalni natoceni okolo osy Y (y < -180 = neomezene)")]
		public float MinimumY = -90F;
		[SerializeField, Tooltip("[RIGHT]: Maximalni natoceni okolo osy Y (y > 180 = neomezene)")]
		public float MaximumY = 90F;

		[Range(0f, 0.5f)]
		[SerializeField]
		private float smoothFactor = 0f;

		public bool lockCursor = true;
		[SerializeField]
		public KeyCode keyToUnlockCursor = KeyCode.LeftControl;
		public bool simulateTouch = false;

		private bool m_cursorIsLocked = true;
		private Resolution m_ScreenResolution;
		private Transform character;
		private Transform camera;

		private Vector2 camRotation;
		private Vector2 lastCamRotation;
		public bool rotationEnabled = true;
		private CTouchController touchController;

		public void Init(Transform pCharacter, Transform pCamera, CTouchController pTouchController = null, CPainHudBase pPainHud = null)
		{
			character = pCharacter;
			camera = pCamera;
			rotationEnabled = true;
			touchController = pTouchController;
			m_ScreenResolution = Screen.currentResolution;
			// Integer division by 100 makes sensitivity per hundredth of the screen: 1920 becomes
			// 19, so XSensitivity 50 scales each delta unit by about 2.63.
			m_ScreenResolution.width = m_ScreenResolution.width / 100; //Protoze pouzivame deltu a ne absolutni pozici dotyku 
			m_ScreenResolution.height = m_ScreenResolution.height / 100;
		}

		public void LookRotation()
		{
			// When simulating touch, nothing turns unless the left button is held, and the cursor
			// lock is not updated.
			if (simulateTouch && !Input.GetMouseButton(0))
			{
				UpdateSmooth();
				return;
			}

			if (rotationEnabled)
			{
				// CTouchController stores its delta with axes swapped, x from vertical and y from
				// horizontal finger motion, so x drives pitch and y drives yaw.
				camRotation = touchController.lastTouchDelta;

				camRotation.y *= XSensitivity / m_ScreenResolution.width;
				camRotation.x *= YSensitivity / m_ScreenResolution.height;

				if (smoothFactor > 0f)
				{
					// Blends this frame toward the last one: with smoothFactor 0.5, a delta of 4
					// after 2 becomes 3.
					camRotation.x = Mathf.LerpUnclamped(camRotation.x, lastCamRotation.x, smoothFactor);
					camRotation.y = Mathf.LerpUnclamped(camRotation.y, lastCamRotation.y, smoothFactor);
				}

				camera.Rotate(-camRotation.x, 0, 0);
				character.Rotate(0, camRotation.y, 0);
				
				if (clampVerticalRotation)
				{
					camera.localRotation = ClampRotationAroundXAxis(camera.localRotation);
				}

				if (clampHorizontalRotation && playerController != null)
				{
					playerController.transform.localRotation = ClampRotationAroundYAxis(playerController.transform.localRotation);
				}
			}
			UpdateCursorLock();
			UpdateSmooth();
		}

		private void UpdateSmooth()
		{
			if (smoothFactor > 0f)
			{
				lastCamRotation = camRotation;
			}
		}

		public void SetCursorLock(bool value)
		{
			lockCursor = value;
			if (!lockCursor)
			{
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
		}

		private void UpdateCursorLock()
		{
			if (lockCursor)
			{
				InternalLockUpdate();
			}
		}

		private void InternalLockUpdate()
		{
			// The unlock key frees the cursor and stops rotation; releasing the left button locks
			// it and resumes rotation, from the next frame.
			if(Input.GetKeyDown(keyToUnlockCursor))
			{
				m_cursorIsLocked = false;
				rotationEnabled = false;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				m_cursorIsLocked = true;
				rotationEnabled = true;
			}

			if (m_cursorIsLocked)
			{
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			}
			else if (!m_cursorIsLocked)
			{
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
		}

		private Quaternion ClampRotationAroundXAxis(Quaternion q)
		{
			// Dividing by w leaves x as the tangent of half the pitch for a rotation about X, so
			// 2·atan gives an angle within -180 to 180, and limits beyond that never bind.
			q.x /= q.w;
			q.y /= q.w;
			q.z /= q.w;
			q.w = 1.0f;

			float angleX = 2.0f * Mathf.Rad2Deg * Mathf.Atan(q.x);

			angleX = Mathf.Clamp(angleX, MinimumX, MaximumX);

			// Example: 120 degrees gives x/w 1.732; clamped to 90 it is written back as tan 45 =
			// 1.
			q.x = Mathf.Tan(0.5f * Mathf.Deg2Rad * angleX);

			return q;
		}

		private Quaternion ClampRotationAroundYAxis(Quaternion q)
		{
			q.x /= q.w;
			q.y /= q.w;
			q.z /= q.w;
			q.w = 1.0f;

			float angleY = 2.0f * Mathf.Rad2Deg * Mathf.Atan(q.y);

			angleY = Mathf.Clamp(angleY, MinimumY, MaximumY);

			q.y = Mathf.Tan(0.5f * Mathf.Deg2Rad * angleY);

			return q;
		}
	}
}
