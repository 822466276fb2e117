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

        // The handler gets the downloaded bytes; a location is relative to the CDN root.
        private IEnumerator Download(ResourceDefinition def)
        {
            var request = UnityWebRequest.Get(CdnUrl + "/" + def.location.TrimStart('/'));
            yield return request.Send();

            if (request.isNetworkError || request.isHttpError)
            {
                Logger.Log("Resource " + def.name + " could not be downloaded: " + request.error, LogLevel.Error);
                def.state = ResourceState.Failed;
                yield break;
            }

            yield return def.typeHandler.Handle(def, request.downloadHandler.data);
            def.state = ResourceState.Loaded;
        }
    }
