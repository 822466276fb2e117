/*
 * Holds a message type announcing whether batches are pending, and a persistent player identifier
 * kept in PlayerPrefs under "PlayerId". GetUniqueDeviceIdentifier returns the stored identifier if
 * it is non-empty. Otherwise it builds one from device data, the current time and random numbers,
 * saves it and returns it. Later calls then return that same value until DeleteIdentifier removes
 * it.
 */
using GalsaNia.Core.Messages;
using System;
using System.Text;
using UnityEngine;


namespace Alvario {
  
    public class PendingBatchMessage: MessageBase {
        public bool BatchesPending;

        public PendingBatchMessage(object sender, bool batchesPending): base (sender) {
            this.BatchesPending = batchesPending;
        }
    }

    public static class UniqueIdentifier {
        private const string PlayerPrefsIdentifier = "PlayerId";
        /// <summary>
        /// Reading gives an empty string when nothing is stored, and setting overwrites any stored
        /// value.
        /// </summary>
        public static string Identifier { set { SaveIdentifier(value); } get { return LoadIdentifier(); } }

        public static void DeleteIdentifier() {
            if(!PlayerPrefs.HasKey(PlayerPrefsIdentifier))
                return;
            PlayerPrefs.DeleteKey(PlayerPrefsIdentifier);
        }

        public static string GetUniqueDeviceIdentifier(bool hash, string salt) {
            var id = LoadIdentifier();
            if(!string.IsNullOrEmpty(id))
                return id;

            id = GenerateNewIdentifier(hash, salt);
            SaveIdentifier(id);
            return id;
        }

        private static string GenerateNewIdentifier(bool hash, string salt) {
            var text = SystemInfo.deviceUniqueIdentifier + "|" + SystemInfo.deviceModel + "|" + SystemInfo.operatingSystem + "|" + DateTime.Now +
                       "|" + UnityEngine.Random.Range(1, 99999999) + UnityEngine.Random.Range(1, 99999999) + "|" + salt;
            if(hash) {
                var sha512 = new System.Security.Cryptography.SHA512Managed();
                var hashData = sha512.ComputeHash(Encoding.UTF8.GetBytes(text));
                // SHA-512 yields 64 bytes, which BitConverter writes as upper-case hex pairs
                // joined by dashes; removing the dashes leaves 128 characters.
                text = BitConverter.ToString(hashData).Replace("-", string.Empty);
            }
            return text;
        }

        private static string LoadIdentifier() {
            return PlayerPrefs.HasKey(PlayerPrefsIdentifier) ? PlayerPrefs.GetString(PlayerPrefsIdentifier) : string.Empty;
        }

        private static void SaveIdentifier(string identifier) {
            PlayerPrefs.SetString(PlayerPrefsIdentifier, identifier);
        }
    }
}
