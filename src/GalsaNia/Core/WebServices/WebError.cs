namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// An error answered by the server, or a transport failure (code 0).
    /// </summary>
    public class WebError
    {
        public int code;

        public string message;

        public override string ToString()
        {
            return "WebError " + code + ": " + message;
        }
    }
}
