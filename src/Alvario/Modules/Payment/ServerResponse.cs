/*
 * Shape of the payment server's JSON reply, filled by JsonUtility, which matches these public
 * field names exactly.
 */
using System;

namespace Alvario.Modules.Payment
{
    [Serializable]
    public class ServerResponse
    {
        [UnityEngine.SerializeField]
        public String Message;

        [UnityEngine.SerializeField]
        public String ErrorCode;

        [UnityEngine.SerializeField]
        public String Result;
    }
}
