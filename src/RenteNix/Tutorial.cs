/*
 * Runs the tutorial steps for one screen mode. On Start it asks gm.tutorial for the scene objects
 * tagged with each tutorial id of that mode and collects them into homeItems or gameItems.
 * CheckShowTutorial then takes the first eligible TutInfo, finds its target object and places the
 * shade, arrow, spotlight and queen text around it. While a step is shown, the UI camera raycasts
 * only against the "tutorial" layer and the target is moved onto that layer. Clicking the target,
 * or any touch when the step has clickEnd, calls HideTutorial, and on destroy the active step is
 * stored as done under "tut_" plus its id.
 */
using System.Collections.Generic;
using UnityEngine;

using Libs;
using SolvoTix;

namespace RenteNix
{
    public partial class Tutorial : MonoBehaviourGM
    {
        [SpaceAttribute(10)]
        public TutorialMode mode = TutorialMode.game;

        [SpaceAttribute(10)]
        public AlphaHelper arrow;
        public AlphaHelper queen;
        public AlphaHelper shade;
        public tk2dTextMesh tutText;
        public GameObject spotlight;

        [Header("Home")]
        public List<GameObject> homeItems = new List<GameObject>();

        [Header("Game")]
        public List<GameObject> gameItems = new List<GameObject>();

        private bool tutorialActive;
        private string activeID;
        private TutInfo activeTutInfo;
        /// <summary>
        /// Layer the target had before it was moved to the tutorial layer; stays -1 until a step is
        /// shown.
        /// </summary>
        private int objLayer = -1;
        private GameObject tutObject;
        private bool clickEnd;
        private tk2dUICamera uiCamera;
        /// <summary>
        /// Group of the shown step, exposed through ActualGroup; stays -1 until a step is shown.
        /// </summary>
        private int actualGroup = -1;
        /// <summary>
        /// Alpha the shade fades to when a step is first shown.
        /// </summary>
        private float shadeAlpha = 0.7f;
        private Windows windows;
        private int windowLayer = -1;
        /// <summary>
        /// Bobbing effect on the arrow, destroyed and replaced whenever another step is shown.
        /// </summary>
        private Highlight arrowHighlight;
        private bool waitForTutorial = true;
        #region GET

        public bool IsActive {
            get {
                return tutorialActive;
            }
        }

        public int ActualGroup {
            get { return actualGroup; }
        }

        public GameObject TutObject {
            get { return tutObject; }
        }

        #endregion

        #region UNITY
        
        /// <summary>
        /// Checks the required references, takes Windows from the object tagged "windows", and
        /// builds the spotlight mesh as a centred 200-vertex polygon of 400 by 350 units facing Z,
        /// which stays hidden until a step is shown.
        /// </summary>
        private void Awake() {
            
            Assert.IsAssigned(arrow);
            Assert.IsAssigned(shade);
            Assert.IsAssigned(spotlight);

            GameObject wndGO = GameObject.FindGameObjectWithTag("windows");
            if(wndGO) {
                windows = wndGO.GetComponent<Windows>();
                wndGO = null;
            }
            Assert.IsAssigned(windows);
            // Its raycast mask is narrowed to the tutorial layer in ShowTutorial.
            uiCamera = Camera.main.GetComponent<tk2dUICamera>();


            PlaneDescription pd = new PlaneDescription();
            pd.NormalAxis = PlaneDescription.AxisEnum.Z;
            pd.PolygonVertices = 200;
            pd.Center = true;
            pd.Size = new Vector2(400.0f, 350.0f);

            PlaneUtil.Generate(pd, spotlight);
            pd = null;
            spotlight.Deactivate();

            windowLayer = LayerMask.NameToLayer("window");
        }

        private void Start() {
            // Each object found by a tutorial id tag is passed to OnGetGameObject.
            gm.tutorial.FindGameObjects(mode, OnGetGameObject);
        }

        private void OnEnable() {
            gm.FontObserver.RegisterText(tutText);
        }

        /// <summary>
        /// Adds the found object to the list for the current mode; only gameItems is searched
        /// later, since home mode looks targets up by tag directly.
        /// </summary>
        private void OnGetGameObject(GameObject go) {
            switch(mode) {
                case TutorialMode.game:
                    gameItems.Add(go);
                    break;
                case TutorialMode.home:
                    homeItems.Add(go);
                    break;
            }
        }
        
        private void Update() {
            // Nothing to do unless a step is on screen.
            if(!tutorialActive) {
                return;
            }

            // For clickEnd steps any touch anywhere closes the step, not only a tap on the target.
            if(clickEnd) {
                //Accept touch for any tutorial
                if(Input.touchCount > 0) {
                    HideTutorial();
                }
            }
        }

        /// <summary>
        /// Sends the event only when the active step defines a firstPass value.
        /// </summary>
        private void GoogleAnalyticsFirstPassEvent() {
            if(!string.IsNullOrEmpty(activeTutInfo.firstPass)) {
                Utils.GoogleAnalyticFirstPassEvent(activeTutInfo.firstPass);
            }
        }

        #endregion

        #region PUBLIC
        /// <summary>
        /// Only reports whether a step could be shown now; it shows nothing.
        /// </summary>
        public bool WannaShowTutorial() {
            return null != WannaShowTutorial(mode);
        }
        #endregion

        #region PRIVATE

        /// <summary>
        /// A step with a window is returned only while that exact window is open and active. Any
        /// other case with a window open returns null. With no window open, a step without a window
        /// is returned. For example, a step for "shop" while "shop" is open and active is returned,
        /// but a windowless step while any window is open is not.
        /// </summary>
        private TutInfo WannaShowTutorial(TutorialMode mode, bool checkActive = true) {
            if(checkActive && tutorialActive)
            {
                return null;
            }

            TutInfo tutInfo = gm.tutorial.CheckShowTutorial(mode, windows);
            if(tutInfo == null)
            {
                return null;
            }

            if(!string.IsNullOrEmpty(tutInfo.window))
            {
                if(!windows.WindowOpened())
                {
                    tutInfo = null;
                    return null;
                }

                if(windows.OpenedWindowName() == tutInfo.window && windows.WindowOpenedAndActive())
                {
                    return tutInfo;
                }
            }

            if(windows.WindowOpened())
            {
                tutInfo = null;
                return null;
            }

            return tutInfo;
        }

        /*
        * Return true if finds a show option.
        */
        public bool CheckShowTutorial() {
            // Shows the step with the fresh layout (nextMode false); false when nothing is
            // eligible or its target is not found.
            return CheckShowTutorial(this.mode);
        }

        /*
        * Return true if finds a show option.
        */
        private bool CheckShowTutorial(TutorialMode mode) {
            TutInfo tutInfo = WannaShowTutorial(mode);
            if(tutInfo == null)
            {
                return false;
            }
                        
            return ShowTutorial(tutInfo, false);
        }

        /// <summary>
        /// In game mode, takes the first gameItems entry tagged with the step id, but a set
        /// clickObject replaces it with the scene object carrying that tag. Home mode searches the
        /// scene by the id tag. Returns null when nothing matches.
        /// </summary>
        private GameObject GetTutorialObject(TutInfo ti) {
            GameObject go = null;

            switch(mode) {
                case TutorialMode.game:
                    foreach(GameObject gameObject in gameItems) {
                        if(gameObject.tag == ti.id) {
                            go = gameObject;
                            break;
                        }
                    }
    
                    if(!string.IsNullOrEmpty(ti.clickObject)) {
                        go = GameObject.FindGameObjectWithTag(ti.clickObject);
                    }

                    break;

                case TutorialMode.home:
                    go = GameObject.FindWithTag (ti.id);
                    break;
            }

            return go;
        }

        /// <summary>
        /// dir 1 flips the arrow vertically, -2 turns it -90 degrees about Z, and any other value
        /// keeps the default pose. Rotation and scale are both reset each call so the previous
        /// step's pose does not carry over.
        /// </summary>
        private void InitArrow(int dir) {
            Vector3 scale = Vector3.one;
            Quaternion q = Quaternion.identity;

            switch(dir) {
                case 1:
                    scale = new Vector3(1.0f, -1.0f, 1.0f);
                    break;
                case -2:
                    q = Quaternion.Euler(0.0f, 0.0f, -90.0f);
                    break;
            }

            arrow.transform.rotation = q;
            arrow.transform.localScale = scale;
        }

        private bool ShowTutorial(TutInfo ti, bool nextMode) {
            // Cleared before the lookup, so a step whose target is missing leaves no
            // touch-to-close behaviour.
            clickEnd = false;

            GameObject tgo = GetTutorialObject(ti);

            if(tgo == null) {
                return false;
            }
            this.tutObject = null;

            this.clickEnd = ti.clickEnd;

            Highlight hl = null;
            // A clickable target hides the tutorial on click. With highlight on, a Highlight at
            // 0.8 goes on its own sprite or, failing that, its first child sprite.
            tk2dUIItem btn = tgo.GetComponent<tk2dUIItem>();
            if(btn) {
                btn.OnClick += HideTutorial;
                if(ti.wannaHighlight) {
                    tk2dSprite sp = null;
                    sp = tgo.Get2dSprite();

                    if(sp == null) {
                        sp = tgo.GetComponentInChildren<tk2dSprite>();
                    }

                    if(sp != null) {
                        hl = sp.gameObject.AddComponent<Highlight>();
                        hl.value = 0.8f;
                    }
                }

                    if(hl != null) {
                        hl.StartEffect(HighlightMode.lightUp);
                        
                        // Declared before assignment so the delegate can unsubscribe itself, which
                        // makes it run on the first click only.
                        System.Action stopHighlight = null;
                        stopHighlight = delegate() {
                            btn.OnClick -= stopHighlight;
                            if(hl != null) {
                                hl.StopEffect();
                                GameObject.Destroy(hl);
                            }
                        };
                        btn.OnClick += stopHighlight;
                    }
            }

            // The camera mask becomes the single tutorial layer bit; the target is moved onto that
            // layer later, when its fade or move finishes.
            objLayer = tgo.layer;
            int tutLayer = LayerMask.NameToLayer("tutorial");
            uiCamera.AssignRaycastLayerMask(1 << tutLayer);

            actualGroup = ti.group;
            tutObject = tgo;
            activeID = ti.id;
            activeTutInfo = ti;

            // The arrow sits at the target offset by xDiff and yDiff with z -6, while the
            // spotlight stays on the unoffset target. For example, a target at (100, 50) with
            // yDiff 80 puts the arrow at (100, 130, -6).
            Vector3 pos = tgo.transform.position;
            Vector3 spotlightPos = pos;
            pos.x += ti.xDiff;
            pos.y += ti.yDiff;
            pos.z = -6.0f;

            // Removed so effects from the previous step do not stack on the arrow.
            if(arrowHighlight){
                GameObject.Destroy(arrowHighlight);
                arrowHighlight = null;
            }

            // Moving from one step to the next, the arrow, spotlight and queen glide over 0.6
            // seconds. The arrow is turned, bobs again and the target joins the tutorial layer
            // only when the arrow arrives.
            if(nextMode){
                float speed = 0.6f;
                LeanTween.move(arrow.gameObject, pos, speed)
                .setEase(LeanTweenType.easeInOutQuad)
                .setOnComplete(()=> {
                    InitArrow(ti.dir);
                    StartArrowHighlight();
                    tgo.layer = tutLayer;
                });
    
                if(!string.IsNullOrEmpty(ti.text)) {
                    tutText.text = CSingleton<CTranslation>.Instance.GetText("Tutorial." + ti.id);
                }

                // A queen already visible slides to the new height; a hidden one is placed there
                // and faded in.
                if(queen.gameObject.activeSelf){
                    LeanTween.moveLocalY(queen.gameObject, ti.qyDiff, speed).setEase(LeanTweenType.easeInOutQuad);
                }else{
                    queen.gameObject.SetLocalPositionY(ti.qyDiff);
                    queen.Show(null, 0.6f);
                }
            
                // The spotlight keeps its own depth and moves only in x and y.
                spotlightPos.z = spotlight.transform.position.z;
                LeanTween.move(spotlight, spotlightPos, speed).setEase(LeanTweenType.easeInOutQuad);

            }else{
                // On a fresh show the shade fades to shadeAlpha, and the target joins the tutorial
                // layer when that fade completes. The arrow is turned and placed at once and
                // starts bobbing after its own fade-in.
                shade.Show(shadeAlpha,
                    () => {
                        tgo.layer = tutLayer;
                    },
                0.6f);

                InitArrow(ti.dir);
                
                arrow.transform.position = pos;
                arrow.Show(StartArrowHighlight, 0.6f);

                spotlight.transform.position = spotlightPos;
                spotlight.SetLocalPositionZ(0.0f);
                spotlight.Activate();

                queen.gameObject.SetLocalPositionY(ti.qyDiff);
                
                // The queen appears only for steps with text. The text is looked up as "Tutorial."
                // plus the id, not taken from the text attribute itself.
                if(!string.IsNullOrEmpty(ti.text)) {
                    tutText.text = CSingleton<CTranslation>.Instance.GetText("Tutorial." + ti.id);
                    queen.Show(null, 0.6f);
                }
            }

            // Set last, once the step is fully laid out; Update and WannaShowTutorial read it.
            tutorialActive = true;

            return true;
        }

        private void OnDisable() {
            // Skips unregistering when the GameManager singleton is already gone.
            if(!CSingleton<GameManager>.IsNull) {
                gm.FontObserver.UnregisterText(tutText);
            }
        }

        public override void OnDestroy() {
            base.OnDestroy();

            // Writes the same "tut_" key TutInfo.IsDone reads, so a step still active at destroy
            // will not show again.
            if(!string.IsNullOrEmpty(activeID)) {
                Storage.SetBool("tut_" + activeID, true);
            }

            uiCamera = null;
            activeTutInfo = null;
        }


        /// <summary>
        /// Runs when the arrow finishes fading in or moving. A sideways arrow (dir -2) bobs left
        /// and right; every other dir, or no active step, bobs up and down.
        /// </summary>
        private void StartArrowHighlight() {
            arrowHighlight = arrow.gameObject.AddComponent<Highlight>();
            arrowHighlight.value = 40.0f;

            if(activeTutInfo != null) {
                switch(activeTutInfo.dir) {
                    case -2:
                        arrowHighlight.StartEffect(HighlightMode.leftRight);
                    break;

                    default:
                        arrowHighlight.StartEffect(HighlightMode.upDown);
                    break;
                }
            } else {
                arrowHighlight.StartEffect(HighlightMode.upDown);
            }
        }

        #endregion
    }
}
