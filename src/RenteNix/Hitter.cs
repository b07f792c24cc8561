/*
 * Posts encrypted data to a URL with BestHTTP as a coroutine and hands the decrypted reply text,
 * or null on any failure, to a callback. Requests can be tracked in a shared list so that
 * AbortRequests can cancel them all at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolvoTix;
using BestHTTP;
using RenteNix;
using UnityEngine;

namespace RenteNix
{
    [CSingletonAttribute(true)]
    public class Hitter : CSingleton<Hitter>
    {
        /// <summary>
        /// Holds only the requests started with addToRequestsList; each one is removed when its
        /// coroutine finishes.
        /// </summary>
        public List<HTTPRequest> requests = new List<HTTPRequest>();

        protected override void Init()
        {
        }

        /// <summary>
        /// The callback receives null both when no response arrived and when the status is not 200.
        /// Only a 200 reply is decrypted with Utils.GetDecrypted.
        /// </summary>
        public IEnumerator Hit(string url, string crData, bool addToRequestsList, Action<string> onHitFinished)
        {
            var request = new HTTPRequest(new Uri(url), HTTPMethods.Post);
            request.AddField("data", crData);
            if (addToRequestsList)
            {
                requests.Add(request);
            }

            request.DisableRetry = false;
            request.Send();
            crData = null;
            // Yields on the request itself, which BestHTTP lets a coroutine wait on until the
            // request completes.
            yield return StartCoroutine(request);
            var response = request.Response;
            if (response == null)
            {
                var exceptionErr = string.Empty;
                if (request.Exception != null)
                {
                    exceptionErr = request.Exception.Message + "\n" + request.Exception.StackTrace;
                }

                DebugUtils.Log("## Hitter Request Failed! No internet connection: " + request.State + "\n" +
                               exceptionErr + "\n");
                if (requests.Contains(request))
                {
                    requests.Remove(request);
                }

                if (onHitFinished != null)
                {
                    onHitFinished(null);
                }

                yield break;
            }

            string dec = null;
            if (response.StatusCode == 200)
            {
                dec = Utils.GetDecrypted(response.DataAsText);
            }
            else
            {
                DebugUtils.Log("## Hitter Request Finished! status: " + response.StatusCode);
            }

            if (requests.Contains(request))
            {
                requests.Remove(request);
            }

            if (onHitFinished != null)
            {
                onHitFinished(dec);
            }

            dec = null;
            response = null;
            request = null;
        }

        /// <summary>
        /// Aborts every tracked request, then passes the list to ClearItems.
        /// </summary>
        public void AbortRequests()
        {
            foreach (var request in requests)
            {
                request.Abort();
            }

            requests.ClearItems();
        }
    }
}
