/*
 * Keeps registered tk2d text meshes on fonts of the active language while preserving each text's
 * size. The constructor scans all loaded fonts and takes the sizes of the default-language fonts
 * as the supported sizes. It then subscribes to language changes and applies the current font
 * name. Each check rebuilds the matching font list, loading fonts from Resources when none are
 * loaded, clears the size cache and re-checks every registered text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using SolvoTix;

namespace RenteNix
{
    public class TranslationObserver
    {
        #region Variables

        /// <summary>
        /// Список всех шрифтов
        /// </summary>
        private List<tk2dFontData> allFonts = new List<tk2dFontData>();

        /// <summary>
        /// Список только текущих шрифтов
        /// </summary>
        private List<tk2dFontData> currentFonts = new List<tk2dFontData>();

        /// <summary>
        /// Зарегистрированные тексты
        /// </summary>
        private List<tk2dTextMesh> registeredTexts = new List<tk2dTextMesh>();

        /// <summary>
        /// Список дефолтных шрифтов
        /// </summary>
        private List<tk2dFontData> deffaultFonts = new List<tk2dFontData>();

        /// <summary>
        /// Поддерживаемые размеры шрифтов
        /// </summary>
        private List<float> supportedFontSizes = new List<float>();

        /// <summary>
        /// Ищем соответсвующий размер шрифта
        /// </summary>
        private Dictionary<tk2dFontData, tk2dFontData> fontSizeResults = new Dictionary<tk2dFontData, tk2dFontData>();

        #endregion

        #region Methods

        /// <summary>
        /// Конструктор
        /// </summary>
        public TranslationObserver()
        {
            tk2dFontData[] objects = Resources.FindObjectsOfTypeAll(typeof(tk2dFontData)) as tk2dFontData[];
            if (allFonts == null)
                allFonts = new List<tk2dFontData>();
            allFonts.Clear();
            for (int i = 0; i < objects.Length; i++)
            {
                allFonts.Add(objects[i]);
            }

            if (deffaultFonts == null)
                deffaultFonts = new List<tk2dFontData>();
            deffaultFonts.Clear();
            for (int i = 0; i < allFonts.Count; i++)
            {
                // A font counts as default when its name contains DefaultFontName. Its parsed size
                // joins supportedFontSizes, which drives the Resources.Load fallback, so two
                // default fonts of equal size add that size twice.
                if (allFonts[i].name.Contains(SolvoTix.CSingleton<CTranslation>.Instance.DefaultFontName))
                {
                    deffaultFonts.Add(allFonts[i]);
                    float size = GetSizeFromFontName(allFonts[i]);
                    supportedFontSizes.Add(size);
                }
            }

            if (currentFonts == null)
                currentFonts = new List<tk2dFontData>();
            currentFonts.Clear();
            for (int i = 0; i < allFonts.Count; i++)
            {
                if (allFonts[i].name.Contains(SolvoTix.CSingleton<CTranslation>.Instance.FontName))
                {
                    currentFonts.Add(allFonts[i]);
                }
            }

            // Each language change re-runs the check with the new font name. The call below
            // applies the current name at construction and rebuilds currentFonts again.
            SolvoTix.CSingleton<CTranslation>.Instance.OnLanguageChanged += (trans) =>
            {
                CheckTextsFont(trans.FontName);
            };

            CheckTextsFont(SolvoTix.CSingleton<CTranslation>.Instance.FontName);
        }

        /// <summary>
        /// Проверка текстов
        /// </summary>
        private void CheckTextsFont(string fontName)
        {
            if (currentFonts == null)
                currentFonts = new List<tk2dFontData>();
            currentFonts.Clear();
            // Cached mappings point at the previous language's fonts, so they are dropped before
            // any text is checked.
            fontSizeResults.Clear();
            for (int i = 0; i < allFonts.Count; i++)
            {
                if (allFonts[i].name.Contains(fontName))
                {
                    currentFonts.Add(allFonts[i]);
                }
            }

            // Fallback for when no loaded font matches. For font name Main and size 24, the path
            // is coll_Main24 data. Loaded fonts also join allFonts, so later switches find them by
            // the name scan.
            if (currentFonts.Count == 0)
            {
                for (int i = 0; i < supportedFontSizes.Count; i++)
                {
                    string filter = string.Format("coll_{0}{1} data", fontName, supportedFontSizes[i]);
                    tk2dFontData font = Resources.Load<tk2dFontData>(filter);
                    if (font == null)
                        continue;
                    currentFonts.Add(font);
                    allFonts.Add(font);
                }
            }

            // When this language has no font, registered texts keep their current fonts.
            if (currentFonts.Count == 0)
                return;
            foreach (tk2dTextMesh text in registeredTexts)
            {
                CheckText(text, fontName);
            }
        }

        /// <summary>
        /// Проверка текста
        /// </summary>
        public void CheckText(tk2dTextMesh text, string fontName)
        {
            if (text == null || string.IsNullOrEmpty(fontName))
                return;
            // Each source font is mapped once per language. The result is cached even when it is
            // null, so later texts on the same font skip the search.
            if (!fontSizeResults.ContainsKey(text.font))
            {
                AddNewSizeResult(text.font, fontName);
            }
            // A null mapping leaves the text unchanged. After a switch, text.font is the new font,
            // and its parsed size keys the next mapping.
            if (fontSizeResults[text.font] != null)
                text.font = fontSizeResults[text.font];
        }

        /// <summary>
        /// Вытаскиваем размер шрифта из его имени
        /// </summary>
        private float GetSizeFromFontName(tk2dFontData data)
        {
            // The prefix accepts only letters and underscores, so the group takes the whole digit
            // run: coll_Main24 data yields 24. Names with digits elsewhere fail the match and fall
            // back to lineHeight. A digit run too long for int makes int.Parse throw.
            Regex regex = new Regex(@"^[A-Za-z_]+(?<size>[\d]+)[A-Za-z_\s]*$");
            Match m = regex.Match(data.name);

            float size;
            if (m.Success)
            {
                size = int.Parse(m.Groups["size"].Value);
            }
            else
            {
                size = data.lineHeight;
            }

            return size;
        }

        /// <summary>
        /// Добавляем новый результат в поиск
        /// </summary>
        private void AddNewSizeResult(tk2dFontData data, string fontName)
        {
            float size = GetSizeFromFontName(data);

            // This step needs exact name equality, unlike the Contains test that builds
            // currentFonts.
            string filter = string.Format("coll_{0}{1} data", fontName, size);

            tk2dFontData resultData = null;
            foreach (tk2dFontData d in currentFonts)
            {
                if (filter == d.name)
                {
                    resultData = d;
                    break;
                }
            }

            fontSizeResults[data] = resultData;
        }

        /// <summary>
        /// Регистрируем текст
        /// </summary>
        public void RegisterText(tk2dTextMesh text)
        {
            // The same text can be added twice, while UnregisterText removes only one entry. The
            // current font is applied at once instead of waiting for a language change.
            registeredTexts.Add(text);
            CheckText(text, SolvoTix.CSingleton<CTranslation>.Instance.FontName);
        }

        /// <summary>
        /// Дерегистрируем текст
        /// </summary>
        public void UnregisterText(tk2dTextMesh text)
        {
            registeredTexts.Remove(text);
        }

        #endregion
    }
}
