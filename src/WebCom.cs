/*
 * Sends one HTTP request from a coroutine started with StartCoroutine, as TurnMan does. Entries in
 * data are POSTed as form fields; with no data it sends a GET. The callback receives the response
 * body, or null on any error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public static class WebCom
{

    public static IEnumerator GetData(string address, Action<String> resultCallback, Dictionary<string, string> data = null)
    {
        WWWForm form = new WWWForm();
        UnityWebRequest webRequest = null;
        if (data != null && data.Count > 0)
        {
            foreach (var item in data)
                form.AddField(item.Key, item.Value);
            webRequest = UnityWebRequest.Post(address, form);
        }
        else
        {
            webRequest = UnityWebRequest.Get(address);
        }

        // Turns off chunked transfer so the request is sent with a fixed length.
        webRequest.chunkedTransfer = false;
        yield return webRequest.SendWebRequest();
        if (!string.IsNullOrEmpty(webRequest.error))
        {
            Debug.Log("CONN ERR:" + webRequest.error);
            // Callers tell a failure apart by the null argument.
            if (resultCallback != null)
                resultCallback(null);
        }
        else
            if (resultCallback != null)
        {
            // The caller's dictionary is emptied only after a successful response.
            if (data != null)
                data.Clear();
            resultCallback(webRequest.downloadHandler.text);
        }
        // Runs on both the error and the success path.
        webRequest.Dispose();
    }
}
