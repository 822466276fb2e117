/*
 * Sends a raw byte body as an HTTP POST through UnityWebRequest and exposes the response text,
 * headers or error as properties. Send starts the Call coroutine on Bootstrap's instance and
 * returns a coroutine built from Wait, which yields each frame until Call sets isDone. Gzip,
 * headers and cookies must be set before Send, because Call copies RequestHeaders onto the request
 * as soon as it is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Unity.IO.Compression;

public class WebRequest {
    private readonly byte[] bytes;
    private readonly string url;
    private bool isDone;

    public WebRequest(string url, byte[] bytes) {
        RequestHeaders = new Dictionary<string, string>();
        this.url = url;
        this.bytes = bytes;
    }

    public bool Gzip { private get; set; }
    public string Error { get; private set; }
    public Dictionary<string, string> RequestHeaders { get; private set; }
    public Dictionary<string, string> ResponseHeaders { get; private set; }
    public string Result { get; private set; }

    public Coroutine Send() {
        // Dictionary.Add throws if the key already exists, so calling Send twice with Gzip set
        // fails here.
        if(Gzip)
            RequestHeaders.Add("Accept-Encoding", "gzip");

        Bootstrap.Instance.StartCoroutine(Call());
        return Bootstrap.Instance.GetNewCoroutine(Wait());
    }

    private static string UnZip(byte[] byteArray) {
       
        using(var compressedStream = new MemoryStream(byteArray)) {
            using(var zipStream = new GZipStream(compressedStream, CompressionMode.Decompress)) {
                using(var resultStream = new StreamReader(zipStream)) {
                    return resultStream.ReadToEnd();
                }
            }
        }
    }

    public void BuildCookie(Dictionary<string, string> cookie) {
        string cookieStr = string.Empty;

        if(cookie != null) {
            foreach(KeyValuePair<string, string> keyValue in cookie) {
                // For the pairs a=1 and b=2, this builds "a=1; b=2; ", including the trailing
                // separator.
                cookieStr += keyValue.Key + "=" + keyValue.Value + "; ";
            }
        }
        if(!string.IsNullOrEmpty(cookieStr))
            RequestHeaders.Add("Cookie", cookieStr);
    }

    private IEnumerator Call() {
        var www = new UnityWebRequest(url, "POST");
        www.uploadHandler = new UploadHandlerRaw(bytes);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.useHttpContinue = false;

        foreach(KeyValuePair<string, string> keyValue in RequestHeaders) {
            www.SetRequestHeader(keyValue.Key, keyValue.Value);
        }

        yield return www.Send();

        if(string.IsNullOrEmpty(www.error)) {
            try {
                // When Gzip is set, the raw bytes are decompressed by UnZip; otherwise the buffer
                // is decoded as text.
                Result = Gzip ? UnZip(www.downloadHandler.data) : www.downloadHandler.text;
            }
            catch(Exception) {
                // try with text result (maybe util forgot setting Gzip = true)
                Result = www.downloadHandler.text;
            }
            
            Error = null;
            ResponseHeaders = www.GetResponseHeaders();
        } else {
            Result = null;
            Error = www.error;
        }
        // This is set last, after Result, Error and ResponseHeaders, so Wait ends only once those
        // values are final.
        isDone = true;
    }

    private IEnumerator Wait() {
        while(!isDone)
            yield return null;
    }
}
