/*
 * Shows one prerequisite research name as a row title; assigning ResearchName redraws the row at
 * once.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Research.Scripts {
    public class ResearchPrerequisite : MonoBehaviour {

        public Text Title;

        private string _researchName;

        public string ResearchName
        {
            get { return _researchName; }
            set
            {
                _researchName = value;
                Refresh();
            }
        }

        protected virtual void Refresh() {
            // A null name hides the row, which ResetPrerequisite in ResearchSlotViewModel relies
            // on. An empty string still shows the row.
            if (ResearchName == null) {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);    
            Title.text = ResearchName;
        }
    }
}
