/*
 * Shows translated text for a key. The base component takes text from the CTranslation singleton
 * and hands it to the subclass's SetText on Start, on each enable and on every language-change
 * event raised while enabled. CTextTranslation writes that text into a UI Text on the same
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix
{
    public abstract class CTextMeshTranslationBase : MonoBehaviour
    {
        [Space(10)]
        public string key;

        private CTranslation translation;

        protected CTranslation.ShowModifier showModifier;

        protected abstract void SetText(string text);

        /// <summary>
        /// Awake runs before OnEnable, so the singleton is cached before OnEnable subscribes to it.
        /// </summary>
        protected virtual void Awake() {
            translation = CSingleton<CTranslation>.Instance;
        }

        protected virtual void Start() {
            OnLanguageChanged(translation);
        }

        protected virtual void OnEnable() {
            translation.OnLanguageChanged += OnLanguageChanged;
            OnLanguageChanged(translation);
        }

        protected virtual void OnDisable() {
            translation.OnLanguageChanged -= OnLanguageChanged;
        }

        protected virtual void OnDestroy() {
            translation = null;
        }

        /// <summary>
        /// The modifier is reset first, so a missing key leaves none/0. A null text skips SetText
        /// and keeps whatever text was shown before.
        /// </summary>
        protected virtual void OnLanguageChanged(CTranslation trans) {
            showModifier.modifier = CTranslation.TextShowModifier.none;
            showModifier.value = 0;
            var txt = trans.GetText(key);
            if (txt == null) {
                return;
            }
            trans.GetTextShowModifier(key, out showModifier);
            SetText(txt);
        }
    }

    public class CTextTranslation : CTextMeshTranslationBase
    {
        private Text _textComponent;
        /// <summary>
        /// Looked up once and cached; the lookup is repeated only while the cached value is null.
        /// </summary>
        protected Text textComponent {
            get {
                if (_textComponent == null) {
                    _textComponent = GetComponent<Text>();
                }
                return _textComponent;
            }
        }

        protected override void SetText(string text) {
            if (text == null) {
                return;
            }
            textComponent.text = text;
        }
    }
}
