/*
 * One tile of the deco list. Count 0 marks an empty slot; otherwise the fields sum up all copies
 * of DecorationId, as built by CreateDecoViewData.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Decoration;

namespace Quatatia.Modules.Container.ui
{
    public class ChamberDecoViewData
    {
        public string DecorationId;
        public int Count;
        public bool Collectable;
        public VODecorationTemplate DecorationTemplate;
        public EpochTime NextChargeTime;
        public int TimesUsed;
        public int CollectableCount;
    }
}
