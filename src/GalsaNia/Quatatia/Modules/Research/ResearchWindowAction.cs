/*
 * Carries the arguments for opening the research window: the building's data provider, which
 * ResearchWindowState to show, and an optional research id. All three are set once in the
 * constructor and are read-only from outside.
 */
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Praying;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Converters;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Research {
    public class ResearchWindowAction : BaseWindowAction {

        public BuildingDataProvider BuildingData {
            get;
            private set;
        }

        public ResearchWindowState WindowState {
            get;
            private set;
        }

        public string ResearchId {
            get;
            private set;
        }

        /// <summary>
        /// Without further arguments, the window opens in the Research state and ResearchId stays
        /// null.
        /// </summary>
        public ResearchWindowAction(
            BuildingDataProvider buildingData,
            ResearchWindowState windowState = ResearchWindowState.Research,
            string researchId = null
        ) {    
            BuildingData = buildingData;
            WindowState = windowState;
            ResearchId = researchId;
        }
    }
}
