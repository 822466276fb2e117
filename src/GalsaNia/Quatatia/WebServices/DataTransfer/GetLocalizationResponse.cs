namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// One localization key and its text, answered by util.getLocalization.
    /// </summary>
    public class GetLocalizationResponse
    {
        public string hash;

        public string value;
    }
}
