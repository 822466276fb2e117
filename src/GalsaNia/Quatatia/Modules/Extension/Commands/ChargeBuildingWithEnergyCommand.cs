/*
 * Command that marks an extension's owning building as charged. ExecuteCommand sets the charged
 * flag on the owner's BuildingDataProvider data, then starts a coroutine that publishes a particle
 * effect at the building's prefab position. AddTransferData adds the building instance id as
 * building_instance_id to the command's data, and the command is named chargeBuildingWithEnergy.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Extension.Commands
{
    public class ChargeBuildingWithEnergyCommand : AbstractCommand
    {
        private ExtensionBuildingDataProvider _building;

        public ChargeBuildingWithEnergyCommand(ExtensionBuildingDataProvider building)
        {
            _building = building;
        }

        protected override void ExecuteCommand()
        {
            _building.Owner.GetModule<BuildingDataProvider>().Data.charged = true;
            _coroutineStarter.StartCoroutine(PlayEffect());
        }

        protected virtual IEnumerator PlayEffect()
        {
            GameObject building = (_building.Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject;
            Vector3 pos = new Vector3(0,0,0);
            // Falls back to the world origin when no prefab GameObject is found.
            if (building != null)
            {
                pos = building.transform.position;
            }

            ParticleVisualEffect effect = new ParticleVisualEffect(
                pos, 
                Vector3.zero, 
                "ManaStrikeEffect",
                null
            );
            
            _messageBus.Publish(new EffectMessage(this, effect));
            
            // The coroutine ends right after publishing; nothing here waits for the effect to
            // finish.
            yield break;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("building_instance_id", _building.Owner.GetModule<BuildingDataProvider>().Data.id);
        }

        public override string CommandName
        {
            get
            {
                return "chargeBuildingWithEnergy";
            }
        }
    }
}
