/*
 * Records a crosshair element's RectTransform and starting local position in Init, the baseline
 * that CCrosshairBase offsets from.
 */
namespace SolvoTix
{

    using UnityEngine;

    public class CCrosshairPart : CExtendedMonoBehaviour
    {
        public RectTransform rect { get; private set; }

        public Vector3 defaultPosition { get; private set; }

        public void Init()
        {
            this.rect = this.rectTrans;
            this.defaultPosition = this.rectTrans.localPosition;
        }
    }
}
