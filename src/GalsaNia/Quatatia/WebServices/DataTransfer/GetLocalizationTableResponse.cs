using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// One chunk of the localization table (key to text), answered by util.getLocalizationPart.
    /// </summary>
    public class GetLocalizationTableResponse
    {
        public AnnoyingIosHashtable Loca;

        public bool ChecksumMatches;

        public string Checksum;
    }
}
