using System.Collections;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using UnityEngine.Networking;
using Logger = GalsaNia.Core.Utils.Logger;

    public class WWWResourceLoader : MonoBehaviour, IResourceLoader, IConfigurable
    {
        // Base URL of the content server, without a trailing slash.
        public static string CdnUrl;

        public void Configure(IConfig config)
        {
            CdnUrl = config.GetValue("cdn/baseurl");
        }

        public void LoadResource(ResourceDefinition def)
        {
            StartCoroutine(Download(def));
        }

        // A location is relative to the CDN root. The handler gets what the resource's type is read as: a
        // sound is one clip, a manifest the downloaded bytes, and anything else (prefabs, animations,
        // textures) is an asset bundle, of which the handler gets all assets.
        private IEnumerator Download(ResourceDefinition def)
        {
            var url = CdnUrl + "/" + def.location.TrimStart('/');
            UnityWebRequest request;
            if (def.type == "sound")
            {
                request = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS);
            }
            else if (def.type == "manifest")
            {
                request = UnityWebRequest.Get(url);
            }
            else
            {
                request = UnityWebRequestAssetBundle.GetAssetBundle(url);
            }
            yield return request.Send();

            if (request.isNetworkError || request.isHttpError)
            {
                Logger.Log("Resource " + def.name + " could not be downloaded: " + request.error, LogLevel.Error);
                def.state = ResourceState.Failed;
                yield break;
            }

            object data;
            if (def.type == "sound")
            {
                data = DownloadHandlerAudioClip.GetContent(request);
            }
            else if (def.type == "manifest")
            {
                data = request.downloadHandler.data;
            }
            else
            {
                data = DownloadHandlerAssetBundle.GetContent(request).LoadAllAssets();
            }

            yield return def.typeHandler.Handle(def, data);
            def.state = ResourceState.Loaded;
        }
    }
