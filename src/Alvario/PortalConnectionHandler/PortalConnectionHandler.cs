/*
 * Talks to a web portal for account login and registration, and stores the chosen login locally.
 * Login and Register each POST a form with an action field and the app key from
 * PortalConnectionData. They then run SendCoroutine on Bootstrap's instance, because this class is
 * not a MonoBehaviour. Both replies are parsed the same way: a token pair means success through
 * OnLoginComplete, and anything else becomes a PortalErrorCode through OnError. PortalLoginData
 * keeps the name and password XOR-masked in PlayerPrefs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Alvario.Extensions;
using Alvario.Scripts.UI;

namespace Alvario.PortalConnectionHandler
{
    public class PortalConnectionHandler
    {
        public Action<PortalLoginResponse> OnLoginComplete;
        public Action<PortalErrorCode> OnError;

        private PortalConnectionData _connectionData;

        /// <summary>
        /// Must be called before Login or Register, since both read the endpoint and the key from
        /// this object.
        /// </summary>
        public void SetConnectionData(PortalConnectionData connectionData)
        {
            _connectionData = connectionData;
        }

        public void Login(string username, string password)
        {
            Debug.Log("portal communication starts: " + username);
            WWWForm form = new WWWForm();
            form.AddField("action", "login");
            form.AddField("username", username);
            form.AddField("password", password);
            form.AddField("key", _connectionData.AppKey);


            UnityWebRequest webRequest = UnityWebRequest.Post(_connectionData.BaseEndpoint, form);
            // The handler has no coroutine host of its own, so the shared Bootstrap instance runs
            // the request.
            Bootstrap.Instance.StartCoroutine(SendCoroutine(webRequest));
        }

        /// <summary>
        /// Registration also sends an email, but its reply is handled exactly like a login reply.
        /// </summary>
        public void Register(string username, string password, string email)
        {
            Debug.Log("portal register starts: " + username);
            WWWForm form = new WWWForm();
            form.AddField("action", "register");
            form.AddField("username", username);
            form.AddField("password", password);
            form.AddField("email", email);
            form.AddField("key", _connectionData.AppKey);

            UnityWebRequest webRequest = UnityWebRequest.Post(_connectionData.BaseEndpoint, form);
            Bootstrap.Instance.StartCoroutine(SendCoroutine(webRequest));
        }

        /// <summary>
        /// Both callbacks are invoked without null checks, so they must be assigned before a
        /// request is sent.
        /// </summary>
        private IEnumerator SendCoroutine(UnityWebRequest request)
        {
            yield return request.Send();
            // Any transport or HTTP error is reported as FailedUnknown, with no detail from the
            // body.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
                OnError(PortalErrorCode.FailedUnknown);
            }
            else
            {
                var reference = JsonConvert.DeserializeObject<PortalLoginResponse>(Encoding.UTF8.GetString(request.downloadHandler.data));
                Debug.Log("portal response received");

                // Success requires both token and token_secret to be non-empty; otherwise the same
                // body is parsed again as an error object.
                if (reference != null && !string.IsNullOrEmpty(reference.AccessToken) && !string.IsNullOrEmpty(reference.Secret))
                {
                    OnLoginComplete(reference);
                }
                else
                {
                    //Login has failed or authentication failed, generic error code
                    var error = JsonConvert.DeserializeObject<PortalLoginError>(Encoding.UTF8.GetString(request.downloadHandler.data));
                    // A code of 0, which is also the enum default when the code field is missing,
                    // falls back to FailedUnknown.
                    if (error.ErrorCode != 0)
                    {
                        OnError(error.ErrorCode);
                    }
                    else
                    {
                        OnError(PortalErrorCode.FailedUnknown);
                    }
                }
            }
        }
    }

    public class PortalConnectionData
    {
        public string BaseEndpoint { get; set; }
        public string AppKey { get; set; }

        /// <summary>
        /// Factory for the built-in endpoint and app key.
        /// </summary>
        public static PortalConnectionData GetDefault()
        {
            return new PortalConnectionData()
            {
                BaseEndpoint = "https://portal.example/api/mobile/deprecated",
                AppKey = "<APP_KEY>"
            };
        }




    }

    /// <summary>
    /// Success payload; SendCoroutine treats the reply as a login only when both properties are
    /// non-empty.
    /// </summary>
    [Serializable]
    public class PortalLoginResponse
    {
        public PortalLoginResponse() { }

        [JsonProperty("token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_secret")]
        public string Secret { get; set; }
    }

    [Serializable]
    public class PortalLoginError
    {
        public PortalLoginError() { }
        
        [JsonProperty("code")]
        public PortalErrorCode ErrorCode { get; set; }

    }

    /// <summary>
    /// Portal credentials stored in PlayerPrefs as JSON, with both fields XOR-masked.
    /// </summary>
    [Serializable]
    public class PortalLoginData
    {
        const string PlayerPrefsKey = "PortalLoginData";
        /// <summary>
        /// XORed byte by byte with the name's bytes; bytes beyond the mask's length stay unchanged.
        /// </summary>
        private static readonly byte[] UserNameMask = new byte[]
        {
            /* <USERNAME_MASK> */
        };
        private static readonly byte[] PwMask = new byte[]
        {
            /* <PASSWORD_MASK> */
        };

        [SerializeField]
        public string Name;

        [SerializeField]
        public string Password;

        public PortalLoginData(string name, string password)
        {
            Name = name;
            Password = password;
        }



        /// <summary>
        /// XOR with the same mask undoes itself, so this one method masks before saving and unmasks
        /// after loading. It changes the fields in place.
        /// </summary>
        void MaskSelf()
        {
            byte[] nameBytes = Name.GetBytes();
            for (int i = 0; i < nameBytes.Length && i < UserNameMask.Length; i++)
            {
                nameBytes[i] = (byte)(nameBytes[i] ^ UserNameMask[i]);
            }
            Name = nameBytes.GetString();

            byte[] pwBytes = Password.GetBytes();
            for (int i = 0; i < pwBytes.Length && i < PwMask.Length; i++)
            {
                pwBytes[i] = (byte)(pwBytes[i] ^ PwMask[i]);
            }
            Password = pwBytes.GetString();
        }

        /// <summary>
        /// The console receives the plain values first; masking then changes this instance, so
        /// after saving its Name and Password hold masked text.
        /// </summary>
        public void SaveToPlayerPrefs()
        {
            DeveloperConsole.CustomUsername = Name;
            DeveloperConsole.CustomPassword = Password;
            DeveloperConsole.UsePortalLogin = true;
            DeveloperConsole.UseDeviceLogin = false;
            MaskSelf();
            string json = JsonUtility.ToJson(this);
            PlayerPrefs.SetString(PlayerPrefsKey, json);
        }

        /// <summary>
        /// Returns null when nothing is stored; otherwise it overwrites an empty instance from the
        /// JSON and unmasks it.
        /// </summary>
        public static PortalLoginData LoadFromPlayerPrefs()
        {
            if (!PlayerPrefs.HasKey(PlayerPrefsKey))
            {
                return null;
            }

            var login = new PortalLoginData(String.Empty, String.Empty);
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(PlayerPrefsKey), login);
            login.MaskSelf();
            return login;
        }

        public static bool Exists()
        {
            return PlayerPrefs.HasKey(PlayerPrefsKey);
        }

        public static void Remove()
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey);
        }
    }
}
