/*
 * Caches player avatar textures by user ID and downloads the missing ones. IDs prefixed "g_" go
 * through a Google profile lookup, and all other IDs use a Facebook image URL. GetTexture adds a
 * PlayerImageDownloader component for each new ID. The downloader fetches the image, passes it to
 * OnPlayerPicture to fill the cache and to the caller's handler, then destroys itself. A static
 * lock guards the dictionary, and the ended flag stops all work once the singleton is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolvoTix;
using RenteNix;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;
using UnityEngine;

namespace RenteNix
{
    [CSingletonAttribute(false)]
    public class PlayerImages : CSingleton<PlayerImages>
    {
        private bool ended = false;
        private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// The cache is emptied completely, not trimmed, when it reaches 30 entries.
        /// </summary>
        private int numMax = 30;
        protected override void Init()
        {
        }

        /// <summary>
        /// For a cached ID it returns the texture and also runs the handler with it. For a new ID
        /// it returns null, and the texture arrives later through the handler. An ID that was
        /// requested but is still downloading returns null and runs the handler at once with null.
        /// </summary>
        public Texture2D GetTexture(string userID, System.Action<Texture2D> completionHandler, int size = 0)
        {
            if (ended)
            {
                return null;
            }

            if (string.IsNullOrEmpty(userID))
            {
                return null;
            }

            Texture2D retText = null;
            lock (_lock)
            {
                if (textures.Count >= numMax)
                {
                    textures.Clear();
                }

                if (textures.ContainsKey(userID))
                {
                    retText = textures[userID];
                    if (completionHandler != null) completionHandler(retText);
                }
                else
                {
                    // A null placeholder is stored first so that repeated calls for the same ID do
                    // not start a second download.
                    textures.Add(userID, null);
                    var isFbId = !userID.StartsWith("g_");
                    // Only the Facebook URL uses the stripped ID; the Google path receives the
                    // full ID and strips the prefix itself.
                    var uid = isFbId ? userID : userID.Substring(2);
                    // A size of 0 means the default of 50 pixels.
                    var sz = size == 0 ? 50 : size;
                    var idl = gameObject.AddComponent<PlayerImageDownloader>();
                    if (isFbId)
                    {
                        var fbUrl = Utils.GetFacebookImageUrl(uid, "square", sz);
                        StartCoroutine(idl.FetchImageAtUrl(fbUrl, userID, OnPlayerPicture, completionHandler));
                    }
                    else
                    {
                        StartCoroutine(idl.FetchGoogleImage(userID, sz, OnPlayerPicture, completionHandler));
                    }

                    idl = null;
                }
            }

            return retText;
        }

        /// <summary>
        /// Ignores a null texture, and stores a texture only if its ID is still in the cache. A
        /// download that finishes after the cache was cleared is therefore not added back, though
        /// the caller's handler still receives it from the downloader.
        /// </summary>
        private void OnPlayerPicture(string userId, Texture2D tex)
        {
            if (tex == null)
            {
                return;
            }

            if (ended)
            {
                return;
            }

            lock (_lock)
            {
                if (textures.ContainsKey(userId))
                {
                    tex.name = userId;
                    textures[userId] = tex;
                }
            }
        }


        protected override void OnDestroy()
        {
            ended = true;
            lock (_lock)
            {
                textures.Clear();
            }

            base.OnDestroy();
        }

        private static object _lock = new object();
    }

    public class PlayerImageDownloader : MonoBehaviour
    {
        /// <summary>
        /// When userId equals GameManager's FcbId, the stored avatar URL is used with its size
        /// token rewritten, so "=s96" becomes "=s50" for size 50. Otherwise the profile lookup
        /// reply is parsed as JSON. Its image url, with "?sz=N" replaced by the requested size, is
        /// then fetched by a new downloader component.
        /// </summary>
        public IEnumerator FetchGoogleImage(string userId, int size, System.Action<string, Texture2D> completionHandler,
            System.Action<Texture2D> OnGetTexture)
        {
            var uid = userId.Substring(2);
            var url = "https://www.googleapis.com/plus/v1/people/" + uid + "?fields=image&key=YOUR_GOOGLE_API_KEY";
            if (!GameManager.IsNull && GameManager.Instance.FcbId == (ObscuredString)userId)
            {
                url = GameManager.Instance.AvatarURL;
                url = url.Replace("=s96", "=s" + size);
                yield return StartCoroutine(FetchImageAtUrl(url, userId, completionHandler, OnGetTexture));
                Destroy(this);
                yield break;
            }

            var www = new WWW(url);
            yield return www;
            Debug.Log("#### PlayerImageDownloader error: " + www.error);
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("#### PlayerImageDownloader response: " + www.text);
                var dict = (Dictionary<string, object>) Json.Deserialize(www.text);
                if (dict.Count > 0)
                {
                    if (dict["image"] != null)
                    {
                        var imageDict = (Dictionary<string, object>) dict["image"];
                        if (imageDict.Count > 0)
                        {
                            var imageUrl = (string) imageDict["url"];
                            if (!string.IsNullOrEmpty(imageUrl))
                            {
                                imageUrl = Regex.Replace(imageUrl, @"\?sz=\d+", "?sz=" + size);
                                var pidl = gameObject.AddComponent<PlayerImageDownloader>();
                                StartCoroutine(pidl.FetchImageAtUrl(imageUrl, userId, completionHandler, OnGetTexture));
                                pidl = null;
                            }
                        }
                    }
                }
            }

            www.Dispose();
            www = null;
        }

        /// <summary>
        /// On success it passes the texture first to the cache callback and then to the caller's
        /// handler; on error neither is called. The component destroys itself in every case.
        /// </summary>
        public IEnumerator FetchImageAtUrl(string url, string userID, System.Action<string, Texture2D> completionHandler,
            System.Action<Texture2D> OnGetTexture)
        {
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                if (completionHandler != null)
                {
                    completionHandler(userID, www.texture);
                }

                if (OnGetTexture != null)
                {
                    OnGetTexture(www.texture);
                }
            }

            www.Dispose();
            www = null;
            Destroy(this);
        }
    }
}
