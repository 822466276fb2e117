/*
 * Draws a cave painting as a 3×3 grid of pooled part views and rebuilds it when its data is set or
 * when a part-added message for this painting arrives. Refresh tints the decorations, returns the
 * old part views to the pool and creates nine new ones in row-major order. It numbers the parts
 * not yet added and hides borders around and between added parts. The boost text stays dimmed
 * until the added parts reach the template's part count.
 */
namespace Quatatia.Modules.CavePaintings.UI {
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Quatatia.Modules.CavePaintings.Messages;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Modules.Rewards;
    using GalsaNia.Quatatia.Resource;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class PaintingViewModel: ViewModelBehavior {

        public GameObject PaintingPartPrefab;
        public Text TxtTitle;
        public Transform PartsRoot;
        public Text TxtBoost;
        public float BoostTextAlphaInactive;
        public List<Image> ImgDecos;

        public List<PaintingPartViewModel> Parts { get; private set; }

        private IGameObjectPool _objectPool;
        private Paintings.VOPainting _data;

        protected override void Init() {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<ShowPartAddedEffectMessage>(OnShowPartAddedEffect));
        }

        public Paintings.VOPainting Data {
            get {
                return _data;
            }
            set {
                _data = value;
                Refresh();
            }
        }

        private void Refresh() {
            // Null data leaves the previous grid in place rather than clearing it.
            if(Data == null) {
                return;
            }

            if(Parts == null) {
                Parts = new List<PaintingPartViewModel>();
            } else {
                Parts.Clear();
            }

            var paintingsMgr = _serviceLocator.GetService<IPaintingsManager>();
            var template = paintingsMgr.GetPaintingTemplate(Data.Id);
            var color = paintingsMgr.GetThemeColor(template.Theme);

            foreach(var decoImage in ImgDecos) {
                decoImage.color = color;
            }

            // InstantiatePartPrefab, called below, relies on this field being set here.
            _objectPool = _serviceLocator.GetService<IGameObjectPool>();

            var count = PartsRoot.childCount;
            // Children are walked backward so that the indices not yet visited stay valid if
            // returning a child detaches it from PartsRoot. Children without a
            // PaintingPartViewModel are left in place.
            for(int childIndex = count - 1; childIndex >= 0; childIndex--) {
                var paintingPartViewModel = PartsRoot.GetChild(childIndex).gameObject.GetComponent<PaintingPartViewModel>();
                if(paintingPartViewModel == null) {
                    continue;
                }

                paintingPartViewModel.Data = null;
                _objectPool.ReturnPrefabInstanceToPool(PartsRoot.GetChild(childIndex).gameObject);
            }

            TxtTitle.text = Loca.Get(template.Id);
            var boostReward = template.Rewards.FirstOrDefault(r => r.Type == RewardType.Boost);

            if(boostReward != null) {
                TxtBoost.text = boostReward.DescriptionTranslation;
                // The boost text starts dimmed and turns fully opaque only if the loop below
                // counts enough added parts.
                var c = TxtBoost.color;
                c.a = BoostTextAlphaInactive;
                TxtBoost.color = c;
            }

            int foundColoredParts = 0;
            // A cell's index in Parts is 3 * partY + partX. Border indices are 0 top, 1 right, 2
            // bottom and 3 left, and an added cell hides those on the painting's outer edge.
            for(int partY = 0; partY < 3; partY++) {
                for(int partX = 0; partX < 3; partX++) {
                    var part = InstantiatePartPrefab();
                    Parts.Add(part);
                    var data = Data.PartsData.FirstOrDefault(p => p.X == partX && p.Y == partY);
                    if(data != null && data.AlreadyAdded) {
                        foundColoredParts++;
                        part.Data = data;
                        if(partY == 0) {
                            part.DeactivateBorder(0);
                        }

                        if(partX == 2) {
                            part.DeactivateBorder(1);
                        }

                        if(partY == 2) {
                            part.DeactivateBorder(2);
                        }

                        if(partX == 0) {
                            part.DeactivateBorder(3);
                        }
                    } else {
                        // Parts are numbered from 1 across all paintings, nine per painting. For
                        // example, painting index 2 with x 1 and y 2 gives 18 + 6 + 1 + 1 = 26.
                        // Data is still set here, either to null or to a part not yet added.
                        part.PartNumber = template.PaintingIndex * 9 + partY * 3 + partX + 1;
                        part.Data = data;
                    }
                }
            }

            // This pass runs only after all nine cells exist, because an added cell changes the
            // borders of neighbours that come later in the order.
            for(int i = 0; i < 3; i++) {
                for(int j = 0; j < 3; j++) {
                    var painting = Parts.ElementAt(3 * i + j);
                    // Cells without part data are skipped.
                    if(painting != null && painting.Data != null && painting.Data.AlreadyAdded) {
                        SetNeighbourBorders(j, i);
                    }
                }
            }

            if(boostReward != null) {
                if(foundColoredParts >= template.Parts.Count) {
                    var c = TxtBoost.color;
                    c.a = 1.0f;
                    TxtBoost.color = c;
                }
            }
        }

        /// <summary>
        /// Hides the border each neighbour of cell (x, y) has facing it: the cell above loses its
        /// bottom, the right one its left, the one below its top and the left one its right.
        /// ElementAtOrDefault returns null below index 0 or past 8, which covers the top and bottom
        /// rows; at y 0, for example, the index asked for is x − 3.
        /// </summary>
        private void SetNeighbourBorders(int x, int y) {
            var painting = Parts.ElementAtOrDefault(3 * (y - 1) + x);
            if(painting != null) {
                painting.DeactivateBorder(2);
            }

            painting = x < 2 ? Parts.ElementAtOrDefault(3 * y + x + 1) : null;
            if(painting != null) {
                painting.DeactivateBorder(3);
            }

            painting = Parts.ElementAtOrDefault(3 * (y + 1) + x);
            if(painting != null) {
                painting.DeactivateBorder(0);
            }

            // At x == 0 the index 3 * y - 1 would land on the previous row's last cell, and
            // 3 * y + x + 1 at x == 2 on the next row, so both are skipped at the edges.
            painting = x > 0 ? Parts.ElementAtOrDefault(3 * y + x - 1) : null;
            if(painting != null) {
                painting.DeactivateBorder(1);
            }
        }

        private void OnShowPartAddedEffect(ShowPartAddedEffectMessage msg) {
            if(Data == null || !Data.Id.Equals(msg.PaintingId)) {
                return;
            }

            // Refresh runs first so the new part is drawn as added. After 0.4 seconds the part is
            // looked up by PartId in whatever Parts holds at that time.
            Refresh();

            Bootstrap.Instance.WaitForSeconds(() => {
                var part = Parts.FirstOrDefault(p => p.Data != null && p.Data.PartId.Equals(msg.PartId));
                if(part != null) {
                    part.ShowPartAddedEffect();
                }
            }, 0.4f);
        }

        private PaintingPartViewModel InstantiatePartPrefab() {
            var partObject = _objectPool.GetPrefabInstance(PaintingPartPrefab);
            partObject.transform.SetParent(PartsRoot, false);
            // Transform and borders are reset because a pooled instance can keep values from
            // earlier use, including borders hidden by a previous Refresh.
            partObject.transform.localScale = Vector3.one;
            partObject.transform.localRotation = Quaternion.identity;
            // Parts does not yet contain this part, so the first part lands at sibling index 1 and
            // the fifth at 5, which keeps the child at index 0 in front of all parts.
            partObject.transform.SetSiblingIndex(1 + Parts.Count());
            var part = partObject.GetComponent<PaintingPartViewModel>();
            if(part.GOActive != null) {
                part.GOActive.transform.localScale = Vector3.one;
                part.GOActive.transform.localRotation = Quaternion.identity;
            }

            part.ImgBorders.ForEach(b => b.gameObject.SetActive(true));
            return part;
        }
    }
}
