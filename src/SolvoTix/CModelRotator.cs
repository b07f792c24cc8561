using UnityEngine;
using UnityEngine.EventSystems;

namespace SolvoTix
{
    /// <summary>
    /// Componenta pro mobilní rotaci 3D modelu.
    /// </summary>
    public class CModelRotator : CExtendedMonoBehaviour
    {
        #region inspector fields

        /// <summary>
        /// Ovládací osy.
        /// </summary>
        protected enum EAxis
        {
            X,
            Y,
            Z,
            None
        }

        /// <summary>
        /// Ovládací osy.
        /// </summary>
        protected enum EControlAxis
        {
            X,
            Y,
            None
        }

        /// <summary>
        /// Reference na objekt modelu hrace, ktery bude rotovan
        /// </summary>
        [Header("Settings")]
        [SerializeField]
        [Tooltip("Reference na objekt modelu hrace, ktery bude rotovan")]
        public GameObject objectToRotate;

        /// <summary>
        /// nepovinné. Eventtrigger z jiného GameObjectu
        /// </summary>
        [SerializeField]
        [Tooltip("Nepovinné. Eventtrigger z jiného GameObjectu")]
        protected EventTrigger eventTrigger;

        /// <summary>
        /// Na jake ose se bude rotovat model
        /// </summary>
        [Header("Set axis 1")]
        [SerializeField]
        [Tooltip("Na jake ose se bude rotovat model")]
        protected EAxis axisToRotate1 = EAxis.Y;

        /// <summary>
        /// Maximalni rychlost rotace.
        /// </summary>
        [SerializeField]
        [Tooltip("Maximalni rychlost rotace.")]
        protected float axis1MaxRotationSpeed = 30.0f;

        /// <summary>
        /// Na jake ose se bude rotovat model
        /// </summary>
        [Header("Set axis 2")]
        [SerializeField]
        [Tooltip("Na jake ose se bude rotovat model")]
        protected EAxis axisToRotate2 = EAxis.None;

        /// <summary>
        /// Maximalni rychlost rotace.
        /// </summary>
        [SerializeField]
        [Tooltip("Maximalni rychlost rotace.")]
        protected float axis2MaxRotationSpeed = 30.0f;

        /// <summary>
        /// Rotovani bude obsahovat dojezd
        /// </summary>
        [Tooltip("Rotovani bude obsahovat dojezd")]
        [SerializeField]
        protected bool smoothMoving;

        /// <summary>
        /// Senzitivita pohybu modelu pomoci mysi
        /// </summary>
        [SerializeField]
        [Tooltip("Senzitivita pohybu modelu pomoci mysi")]
        protected float mouseSensitivity = 1.0f;

        /// <summary>
        /// Senzitivita pohybu modelu pomoci dotyku
        /// </summary>
        [SerializeField]
        [Tooltip("Senzitivita pohybu modelu pomoci dotyku")]
        protected float touchSensitivity = 0.1f;

        /// <summary>
        /// Jak rychle se bude snizovat rychlost dojezdu rotace
        /// </summary>
        [SerializeField]
        [Tooltip("Jak rychle se bude snizovat rychlost dojezdu rotace")]
        protected float smoothness = 0.2f;

        /// <summary>
        /// Pokud je nastaveno na více než 0 bude zahájena autorotace
        /// </summary>
        [SerializeField]
        [Tooltip("Pokud je nastaveno na více než 0 bude zahájena autorotace")]
        protected float axis1Autorotate;

        /// <summary>
        /// Jaka osa se pouzije pro ovladani rotace
        /// </summary>
        [SerializeField]
        [Tooltip("Jaka osa se pouzije pro ovladani rotace")]
        protected EControlAxis controlAxis1;

        /// <summary>
        /// Pokud není nastaveno na 0 bude zahájena autorotace
        /// </summary>
        [SerializeField]
        [Tooltip("Pokud není nastaveno na 0 bude zahájena autorotace")]
        protected float axis2Autorotate;

        /// <summary>
        /// Jaka osa se pouzije pro ovladani rotace
        /// </summary>
        [SerializeField]
        [Tooltip("Jaka osa se pouzije pro ovladani rotace")]
        protected EControlAxis controlAxis2 = EControlAxis.None;

        #endregion inspector fields

        #region protected fields

        protected bool isDragging;
        protected SAxisMoveInfo axis1;
        protected SAxisMoveInfo axis2;
        protected Vector3 rotateVec;
        protected Vector2 lastPosNew;
        protected Vector2 actualPosNew;

        protected bool HasAnyAxisValue
        {
            get { return axis1.Value != 0f || axis2.Value != 0f; }
        }

        protected bool IsAnyAxisAutoRotating
        {
            get { return axis1.IsAutoRotate || axis2.IsAutoRotate; }
        }

        #endregion protected fields

        #region public consts

        /// <summary>
        /// A mutable struct held in fields. Its members are changed in place through the field, not
        /// through a copy.
        /// </summary>
        public struct SAxisMoveInfo
        {
            public bool MoveDirection;
            public bool IsAutoRotate;
            public float Value;

            public SAxisMoveInfo(bool pMoveDirection = false, bool pIsAutoRotate = false, float pValue = 0.0f)
            {
                IsAutoRotate = pIsAutoRotate;
                Value = pValue;
                MoveDirection = pMoveDirection;
            }

            /// <summary>
            /// A zero Value leaves MoveDirection unchanged, so the last nonzero sign still decides
            /// which way ReduceMovement decays. True means positive.
            /// </summary>
            public void ComputeDirection()
            {
                if (Value > 0.0f)
                {
                    MoveDirection = true;
                }
                else if (Value < 0.0f)
                {
                    MoveDirection = false;
                }
            }
        }

        #endregion public consts

        #region mono methods

        /// <summary>
        /// <para>Awake is called when the script instance is being loaded.</para>
        /// <para>Awake мы используем для вычисления внутренних параметров и создания связей между скриптами.</para>
        /// </summary>
        protected void Awake()
        {
            lastPosNew = Vector2.zero;
            actualPosNew = Vector2.zero;
            isDragging = false;
            axis1 = new SAxisMoveInfo();
            axis2 = new SAxisMoveInfo();

            // Speeds within 0.001 of zero count as no autorotation.
            if (Mathf.Abs(axis1Autorotate) > 0.001)
            {
                StartAutoRotateAxis1(axis1Autorotate);
            }

            if (Mathf.Abs(axis2Autorotate) > 0.001)
            {
                StartAutoRotateAxis2(axis2Autorotate);
            }
        }

        /// <summary>
        /// <para>Start is called on the frame when a script is enabled just before any of the Update methods are called the first time.</para>
        /// <para>Start мы используем для настройки ссылок с внутренними полями.</para>
        /// </summary>
        protected virtual void Start()
        {
            if (eventTrigger == null && GetComponent<EventTrigger>() == null)
            {
                Debug.LogError("CModelRotator potřebuje mít EventTrigger na stejném objectu nebo jeho referenci v eventTrigger proměnné");
            }

            // An explicit eventTrigger reference takes precedence over one on this object.
            var parentEventTrigger = eventTrigger == null ? GetComponent<EventTrigger>() : eventTrigger;

            var tmpTriggerDown = new EventTrigger.Entry();
            tmpTriggerDown.eventID = EventTriggerType.PointerDown;
            tmpTriggerDown.callback.AddListener(OnPointerDown);
            // Entries are appended to the trigger's existing list, so handlers set in the
            // inspector stay.
            parentEventTrigger.triggers.Add(tmpTriggerDown);

            var tmpDragTrigger = new EventTrigger.Entry();
            tmpDragTrigger.eventID = EventTriggerType.Drag;
            tmpDragTrigger.callback.AddListener(OnDrag);
            parentEventTrigger.triggers.Add(tmpDragTrigger);

            var tmpDragEndTrigger = new EventTrigger.Entry();
            tmpDragEndTrigger.eventID = EventTriggerType.EndDrag;
            tmpDragEndTrigger.callback.AddListener(OnDragEnd);
            parentEventTrigger.triggers.Add(tmpDragEndTrigger);
        }

        /// <summary>
        /// Update is called every frame, if the MonoBehaviour is enabled.
        /// <para>Update is called once per frame. Это основная функция для  update логики фрейма.</para>
        /// </summary>
        protected virtual void Update()
        {
            if (isDragging)
            {
                // Worked example: press at x=100, then a drag event at x=150 with touchSensitivity
                // 0.1 gives -(100-150)*0.1 = 5, which is applied as 5 degrees on each fixed
                // step.
                switch (controlAxis1)
                {
                    case EControlAxis.X:
                        axis1.Value = GetAxisXDelta();
                        break;
                    case EControlAxis.Y:
                        axis1.Value = GetAxisYDelta();
                        break;
                }

                // With EControlAxis.None this axis is not written during a drag, so it keeps the
                // zero set on press.
                switch (controlAxis2)
                {
                    case EControlAxis.X:
                        axis2.Value = GetAxisXDelta();
                        break;
                    case EControlAxis.Y:
                        axis2.Value = GetAxisYDelta();
                        break;
                }

                axis1.ComputeDirection();
                axis2.ComputeDirection();

                // After this, lastPosNew equals actualPosNew. A frame without a new drag event
                // therefore gives a delta of zero, and the model stops turning under a held
                // finger.
                lastPosNew = actualPosNew;
            }
        }

        /// <summary>
        /// FixedUpdate is called every fixed framerate frame, if the MonoBehaviour is enabled.
        /// <para>FixedUpdate  is called every frame for the physics calculations. Update лучше использовать для вызова физически функций</para>
        /// </summary>
        protected virtual void FixedUpdate()
        {
            // Without a drag, smoothMoving turns the model below, so it is turned once per step.
            if (isDragging || (!smoothMoving && (axis1.IsAutoRotate || axis2.IsAutoRotate)))
            {
                RotateModel();
            }
            // Coasting uses the speed from before this step's decay.
            if (smoothMoving && (!isDragging))
            {
                RotateModel();
                ReduceMovement();
            }
        }

        public void OnPointerDown(BaseEventData pData)
        {
            // Zeroes both speeds, an auto-rotating one included, while IsAutoRotate stays set.
            StopMovement();

            var actualData = pData as PointerEventData;
            if (actualData != null)
            {
                // Both positions start at the pointer (touch or mouse), so the first delta is zero.
                lastPosNew = actualData.position;
                actualPosNew = actualData.position;
                isDragging = true;
            }
            else
            {
                CDebug.LogError("Nastala chyba pri typovani data v OnBeginDrag!");
            }
        }

        public void OnDrag(BaseEventData pData)
        {
            var actualData = pData as PointerEventData;
            if (actualData != null)
            {
                actualPosNew = actualData.position;
            }
            else
            {
                CDebug.LogError("Nastala chyba pri typovani data v OnDrag!");
            }
        }

        public void OnDragEnd(BaseEventData pData)
        {
            var actualData = pData as PointerEventData;
            if (actualData != null)
            {
                lastPosNew = actualData.position;
                actualPosNew = actualData.position;
                isDragging = false;

                // Without coasting an autorotating axis goes back to its own speed at once.
                if (!smoothMoving)
                {
                    axis1.Value = axis1.IsAutoRotate ? axis1Autorotate : 0f;
                    axis2.Value = axis2.IsAutoRotate ? axis2Autorotate : 0f;
                }

                // Records the final sign of each axis, so ReduceMovement decays in the direction
                // the drag ended.
                axis1.ComputeDirection();
                axis2.ComputeDirection();
            }
            else
            {
                CDebug.LogError("Nastala chyba pri typovani data v OnDragEnd!");
            }
        }

        #endregion mono methods

        #region public methods

        public void StartAutoRotateAxis1(float pValue)
        {
            axis1.IsAutoRotate = true;
            // The stored speed is also the floor ReduceMovement decays toward, and its sign is
            // used for both directions.
            axis1Autorotate = pValue;
            axis1.Value = pValue;
            axis1.ComputeDirection();
        }

        public void StartAutoRotateAxis2(float pValue)
        {
            axis2.IsAutoRotate = true;
            axis2Autorotate = pValue;
            axis2.Value = pValue;
            axis2.ComputeDirection();
        }

        public void EndAutoRotate1()
        {
            axis1.IsAutoRotate = false;
            // Restores Value and direction from the stored speed. With smoothMoving on,
            // ReduceMovement then holds the value at that floor, so the model keeps turning at it.
            axis1.Value = axis1Autorotate;
            axis1.ComputeDirection();
        }

        public void EndAutoRotate2()
        {
            axis2.IsAutoRotate = false;
            axis2.Value = axis2Autorotate;
            axis2.ComputeDirection();
        }

        #endregion public methods

        #region logic methods

        /// <summary>
        /// Vypocitej rozdil pozice
        /// </summary>
        protected float GetAxisXDelta()
        {
            // v nekterych prohlizecich je potreba otocit znamenko v vypoctu axis X
            // v jinych zase znamnko Y a v jinych znamenko obou dvou os.
            // jde o to, ze jsou rozdilne zobrazeni 2D mapy s polohou mysi
            // rotace loze v krajnich bodech specifikaci se meni. (x<0,y<0 .. x>0,y>0)
            return -(lastPosNew.x - actualPosNew.x) * touchSensitivity;
        }

        /// <summary>
        /// Vypocitej rozdil pozice
        /// </summary>
        protected float GetAxisYDelta()
        {
            // v nekterych prohlizecich je potreba otocit znamenko v vypoctu axis X
            // v jinych zase znamnko Y a v jinych znamenko obou dvou os.
            // jde o to, ze jsou rozdilne zobrazeni 2D mapy s polohou mysi
            // rotace loze v krajnich bodech specifikaci se meni. (x<0,y<0 .. x>0,y>0)
            return -(lastPosNew.y - actualPosNew.y) * touchSensitivity;
        }

        /// <summary>
        /// Transform.Rotate with a Euler vector turns in local space, in degrees. Value is not
        /// scaled by time, so it is degrees per call.
        /// </summary>
        protected void RotateModel()
        {
            // reset rotovaciho vektoru
            rotateVec = Vector3.zero;
            // Each axis gets its own Rotate call, so axis 2 turns about the frame already turned
            // by axis 1. EAxis.None skips the axis.
            switch (axisToRotate1)
            {
                case EAxis.X:
                    rotateVec.x = axis1.Value;
                    objectToRotate.transform.Rotate(rotateVec);
                    break;
                case EAxis.Y:
                    rotateVec.y = axis1.Value;
                    objectToRotate.transform.Rotate(rotateVec);
                    break;
                case EAxis.Z:
                    rotateVec.z = axis1.Value;
                    objectToRotate.transform.Rotate(rotateVec);
                    break;
            }

            // Cleared again so the axis 1 component is not repeated in the axis 2 rotation.
            rotateVec = Vector3.zero;
            switch (axisToRotate2)
            {
                case EAxis.X:
                    rotateVec.x = axis2.Value;
                    objectToRotate.transform.Rotate(rotateVec);
                    break;
                case EAxis.Y:
                    rotateVec.y = axis2.Value;
                    objectToRotate.transform.Rotate(rotateVec);
                    break;
                case EAxis.Z:
                    rotateVec.z = axis2.Value;
                    objectToRotate.transform.Rotate(rotateVec);
                    break;
            }
        }

        protected void ReduceMovement()
        {
            // Lowers the speed by smoothness on each fixed step, with the autorotate speed as the
            // floor. Example: Value 3, smoothness 0.2 and axis1Autorotate 0 reach 0 after 15 steps
            // and stay there.
            if (axis1.MoveDirection)
            {
                axis1.Value -= smoothness;
                if (axis1.Value < axis1Autorotate)
                {
                    axis1.Value = axis1Autorotate;
                }
            }
            else
            {
                // For a negative direction the floor is mirrored. With axis1Autorotate 1 the value
                // rises toward -1 and stays there, so coasting ends in autorotation the opposite
                // way; a negative autorotate speed keeps its own sign.
                axis1.Value += smoothness;
                if (axis1.Value > -Mathf.Abs(axis1Autorotate))
                {
                    axis1.Value = -Mathf.Abs(axis1Autorotate);
                }
            }

            if (axis2.MoveDirection)
            {
                axis2.Value -= smoothness;
                if (axis2.Value < axis2Autorotate)
                {
                    axis2.Value = axis2Autorotate;
                }
            }
            else
            {
                axis2.Value += smoothness;
                if (axis2.Value > -Mathf.Abs(axis2Autorotate))
                {
                    axis2.Value = -Mathf.Abs(axis2Autorotate);
                }
            }

            // The max speed cap is applied only here, after the decay. It limits coasting but not
            // the value set during a drag.
            axis1.Value = axis1.MoveDirection ? Mathf.Min(axis1.Value, axis1MaxRotationSpeed) : Mathf.Max(axis1.Value, -axis1MaxRotationSpeed);
            axis2.Value = axis2.MoveDirection ? Mathf.Min(axis2.Value, axis2MaxRotationSpeed) : Mathf.Max(axis2.Value, -axis2MaxRotationSpeed);
        }

        protected void StopMovement()
        {
            axis1.Value = 0.0f;
            axis2.Value = 0.0f;
        }

        #endregion logic methods
    }
}
