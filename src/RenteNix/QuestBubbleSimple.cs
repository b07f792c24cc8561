/*
 * Shows how many new quests the player has received, in a pop-up whose text group is shifted so
 * its two lines stay centred whatever their translated length. Like the single-quest bubble, it
 * restores the transform saved in Awake on every enable. When OK is pressed, it flies and shrinks
 * toward the quest button before deactivating.
 */
using UnityEngine;
using SolvoTix;

/// <summary>
/// prikaz dobivenog quest-a
/// </summary>

namespace RenteNix
{
    public class QuestBubbleSimple : Window
    {
        [Space(10f)]
        public tk2dUIItem okButton;
        public tk2dTextMesh numText;
        public GameObject questButton;

        public tk2dTextMesh youHave;
        public tk2dTextMesh newQuests;
        public GameObject textGroup;

        //default window settings, for animate 
        private Vector3 defaultPosition;
        private Quaternion defaultRotation;
        private Vector3 defaultScale;
        /// <summary>
        /// Nullable so that the first Init can tell the group's layout position has not been saved
        /// yet.
        /// </summary>
        private Vector3? textGroupPosition;

        public override void Awake()
        {
            base.Awake();
            defaultPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            defaultRotation = transform.rotation;
            defaultScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Registered on enable and unregistered on disable, so the two texts are registered
            // with the font observer only while the window is active.
            gm.FontObserver.RegisterText(youHave);
            gm.FontObserver.RegisterText(newQuests);

            transform.position = defaultPosition;
            transform.rotation = defaultRotation;
            transform.localScale = defaultScale;
            okButton.enabled = true;

            okButton.OnClick += HideWindow;
        }

        public override void OnDisable()
        {
            // Both texts are unregistered only while the GameManager singleton still exists.
            if (!CSingleton<GameManager>.IsNull)
            {
                gm.FontObserver.UnregisterText(youHave);
                gm.FontObserver.UnregisterText(newQuests);
            }
            base.OnDisable();
            okButton.OnClick -= HideWindow;
        }

        public void Init(int num)
        {
            numText.text = Utils.GetNumber(num);

            float lengthChange = 0;
            // Widths are measured from the translated strings for the current language, not from
            // the meshes' current text.
            Bounds bounds = newQuests.GetEstimatedMeshBoundsForString(CTranslation.Instance.GetText("InGameQuests.NewQuests"));
            float l1 = bounds.size.x;
            float l2 = youHave.GetEstimatedMeshBoundsForString(CTranslation.Instance.GetText("InGameQuests.YouHave")).size.x;
            lengthChange = l1 - l2;

            Vector3 desiredPosition = new Vector3();
            // The shift is taken from the layout position, kept at the first Init, so every Init
            // centres the same way.
            if (textGroupPosition == null)
                textGroupPosition = textGroup.transform.localPosition;
            // The group moves left by half of how much wider the new-quests line is than the
            // you-have line. Widths of 200 and 120 give a change of 80, so the group sits 40 left
            // of its saved x; a narrower new-quests line moves it right instead.
            desiredPosition.x = textGroupPosition.Value.x - (lengthChange/2);
            desiredPosition.y = textGroup.transform.localPosition.y;
            desiredPosition.z = textGroup.transform.localPosition.z;
            textGroup.transform.localPosition = desiredPosition;
        }

        public override void HideWindow()
        {
            // The base movement is turned off so the tweens below animate the hide; OnWindowHidden
            // turns it back on after the scale tween completes and the object is deactivated.
            useBaseMovement = false;
            base.HideWindow();
            okButton.enabled = false;
            tk2dCameraAnchor cameraAnchor = this.gameObject.GetComponent<tk2dCameraAnchor>();
            // The camera anchor is destroyed before tweening and is not added back by this class.
            Destroy(cameraAnchor);

            // The move tweens take 0.6 seconds, the same as the scale tween, so the window reaches
            // the quest button just as it reaches a tenth of its size.
            LeanTween.moveX(this.gameObject, questButton.transform.position.x, 0.6f)
                .setEase(LeanTweenType.easeOutQuad);
            LeanTween.moveY(this.gameObject, questButton.transform.position.y, 0.6f)
                .setEase(LeanTweenType.easeOutQuad);
            LeanTween.scale(this.gameObject, new Vector3(0.1f, 0.1f, 1f), 0.6f)
                .setEase(LeanTweenType.easeOutQuad)
                .setOnComplete(() =>
            {
                this.gameObject.Deactivate();
                OnWindowHidden();
            });
        }

        public override void OnWindowHidden()
        {
            base.OnWindowHidden();
            useBaseMovement = true;
        }
    }

}
