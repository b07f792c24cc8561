/*
 * First-person mouse look. Each Update reads input from the subclass and turns root about its
 * vertical axis by horizontal mouse movement plus sideways recoil. It pitches the camera by
 * vertical movement minus upward recoil, clamped to ±90 degrees. RecoilImpulse adds random kick to
 * a target that decays back to zero while the applied recoil follows it. Pitch accumulates in
 * cameraTargetRotation, seeded from the camera's local rotation in Start.
 */
namespace SolvoTix
{
    using System;
    using UnityEngine;

    public abstract class CMouseLookBase : CExtendedMonoBehaviour
    {
        protected struct SInputData
        {
            public bool LockCursor;
            public bool MouseInvert;
            public float MouseX;
            public float MouseY;
            public float Sensitivity;
            public bool FocusKey;
        }

        private const float C_SENSITIVITY_MODIFICATOR = 4;
        [SerializeField]
        private float recoilModificatorX = 10.0f;

        [SerializeField]
        private float recoilModificatorY = 10.0f;

        private const float minimumX = -90F;
        private const float maximumX = 90F;
        private Quaternion cameraTargetRotation;
        private Vector2 targetRecoil;
        private Vector3 recoil;

        public void Start()
        {
            this.cameraTargetRotation = this.GetCameraTransform().localRotation;
        }

        protected abstract Transform GetCameraTransform();
        protected abstract SInputData GetInput();
        protected abstract void LockCursor();

        protected virtual void Update()
        {
            var data = this.GetInput();
            if (data.FocusKey && !data.LockCursor)
            {
                this.LockCursor();
            }

            // data was read before LockCursor ran, so the frame the cursor gets locked still
            // returns here; looking starts on the next frame.
            if (!data.LockCursor)
            {
                return;
            }

            Quaternion characterTargetRot = root.rotation;


            this.UpdateRecoil();
            // With MouseX 0.5, Sensitivity 2 and a weapon modifier of 1, yaw is 0.5 * 2 * 4 = 4
            // degrees.
            float mouseX = data.MouseX*data.Sensitivity* C_SENSITIVITY_MODIFICATOR * this.GetWeaponModificator();
            float mouseY = data.MouseY*data.Sensitivity* C_SENSITIVITY_MODIFICATOR * this.GetWeaponModificator();

            characterTargetRot *= Quaternion.Euler(0f, mouseX+this.recoil.y, 0f);
            // Positive x rotation tilts down in Unity, so mouseY is negated unless MouseInvert is
            // set, making upward mouse movement look up.
            cameraTargetRotation *= Quaternion.Euler((!data.MouseInvert) ? -mouseY : mouseY, 0f, 0f);
            cameraTargetRotation *= Quaternion.Euler(new Vector3(-this.recoil.x, 0, 0));

            cameraTargetRotation = ClampRotationAroundXAxis(cameraTargetRotation);

            root.localRotation = characterTargetRot;

            Vector3 rotation = cameraTargetRotation.eulerAngles;
            rotation.z = rotation.z +this.GetCameraTransform().eulerAngles.z;
            this.GetCameraTransform().localEulerAngles = rotation;
        }

        public  void RecoilImpulse(float pForce)
        {
            float force = pForce*this.recoilModificatorX;
            // Upward kick falls between force and 2.4 times force: pForce 0.1 with a modificator
            // of 10 gives 1 to 2.4. The sideways kick is within ±force.
            this.targetRecoil.x += UnityEngine.Random.Range(force, force + force* 1.4f);

            force = pForce*this.recoilModificatorY;
            this.targetRecoil.y += UnityEngine.Random.Range(-force, force);
        }

        protected virtual float GetWeaponModificator()
        {
            return 1;
        }

        private void UpdateRecoil()
        {
            this.targetRecoil = Vector2.Lerp(this.targetRecoil, CVector3.zero, Time.deltaTime * 15);
            // Both values move at 15 * deltaTime per frame, so an impulse ramps recoil up and then
            // lets it fall back toward zero.
            this.recoil = Vector2.Lerp(this.recoil, targetRecoil, Time.deltaTime * 15);
        }

        private Quaternion ClampRotationAroundXAxis(Quaternion pRotation)
        {
            // Scaling so that w is 1 makes x equal tan(angle/2) for a pure pitch. For example, a
            // 120 degree pitch gives x = tan 60 ≈ 1.73; clamped to 90 degrees, it becomes tan 45 =
            // 1.
            pRotation.x /= pRotation.w;
            pRotation.y /= pRotation.w;
            pRotation.z /= pRotation.w;
            pRotation.w = 1.0f;

            float angleX = 2.0f * Mathf.Rad2Deg * Mathf.Atan(pRotation.x);

            angleX = Mathf.Clamp(angleX, minimumX, maximumX);

            pRotation.x = Mathf.Tan(0.5f*Mathf.Deg2Rad*angleX);

            return pRotation;
        }
    }

}
