/*
 * Serializable install records stored as JSON in PlayerPrefs; the wrapper lets JsonUtility store
 * the array, which starts empty rather than null.
 */
using System;

namespace Alvario.Modules.CrossPromotion2
{
    [Serializable]
    public class CrossPromotionInstalls
    {
        public CrossPromotionInstallData[] CrossPromotionInstallData = new CrossPromotionInstallData[0];
    }

    [Serializable]
    public class CrossPromotionInstallData
    {
        public int GameId;
        public string PackageName;
        public string Hash;
    }
}
