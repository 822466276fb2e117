/*
 * Stores one set of login credentials in PlayerPrefs as JSON, with Name and Password XOR-masked
 * byte by byte on save and unmasked again on load.
 */
using UnityEngine;
using Alvario.Extensions;

public partial class Bootstrap
{
    private const string LoginDataKey = "LoginData";
    private const string DefaultLoginDataNameUid = "Mit Gerät einloggen";

    /// <summary>
    /// Credentials most recently passed to Login.
    /// </summary>
    private LoginData _lastLogin;

    [System.Serializable]
    public class LoginData
    {
        [SerializeField]
        public string Name;

        [SerializeField]
        public bool VendorLogin;

        [SerializeField]
        public string Password;

        public LoginData(string name, string password, bool vendorLogin = false)
        {
            Name = name;
            Password = password;
            VendorLogin = vendorLogin;
        }

        // Placeholder mask bytes.
        private static readonly byte[] UserNameMask =
        {
            0x00, 0x00, 0x00, 0x00
        };

        // Placeholder mask bytes.
        private static readonly byte[] PwMask =
        {
            0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// XOR with the same mask reverses itself, so a second call restores the values, provided
        /// GetBytes and GetString convert back exactly; only bytes up to the mask length change.
        /// </summary>
        private void MaskSelf()
        {
            var nameBytes = Name.GetBytes();
            for (int i = 0; i < nameBytes.Length && i < UserNameMask.Length; i++)
            {
                nameBytes[i] ^= UserNameMask[i];
            }
            Name = nameBytes.GetString();

            var passwordBytes = Password.GetBytes();
            for (int i = 0; i < passwordBytes.Length && i < PwMask.Length; i++)
            {
                passwordBytes[i] ^= PwMask[i];
            }
            Password = passwordBytes.GetString();
        }

        /// <summary>
        /// Masks this instance in place before serializing, so afterwards its Name and Password
        /// hold the masked form.
        /// </summary>
        public void SaveToPlayerPrefs()
        {
            MaskSelf();

            var json = JsonUtility.ToJson(this);
            PlayerPrefs.SetString(LoginDataKey, json);
        }

        public static LoginData LoadFromPlayerPrefs()
        {
            if (!PlayerPrefs.HasKey(LoginDataKey))
            {
                return null;
            }

            // Starts from an empty instance because FromJsonOverwrite only fills fields present in
            // the JSON; MaskSelf then undoes the masking applied by SaveToPlayerPrefs.
            var login = new LoginData(string.Empty, string.Empty);
            var json = PlayerPrefs.GetString(LoginDataKey);
            JsonUtility.FromJsonOverwrite(json, login);
            login.MaskSelf();
            return login;
        }
    }
}
