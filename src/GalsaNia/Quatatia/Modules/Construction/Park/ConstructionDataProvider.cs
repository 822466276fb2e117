/*
 * Runs one construction site as a working place. It tracks how much of each plan resource has been
 * delivered and processed, turns that into a work duration for assigned workers, and tells
 * employees whether there is a job. Each simulation update shows or hides the missing-worker and
 * finish pins. Triggering the finish pin hides the info panel and reports the site to the
 * construction manager as finished. The constructor fetches its services from the service locator,
 * so they must be registered before a provider is built, and a static counter tracks instances
 * from construction until disposal or finalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Construction.Commands;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace GalsaNia.Quatatia.Modules.Construction.Park
{
    public class ConstructionDataProvider : WorkingPlace<VOConstructionPlan, VOConstruction>,
            IPinActionHandler, ISimulationListener, IJobProvider, IDisposable, IEntityClickedModule
    {
        /// <summary>
        /// Shown once all resources are processed and the completion time has passed, with pins
        /// also spawned for assigned employees; CommitPinAction recognises the finish action by
        /// this config's pin type.
        /// </summary>
        private readonly PinConfig _finishPinConfig = new PinConfig("finish_construction", PinBaseType.Info, float.PositiveInfinity)
            { Depth = 2, SpawnPinsForAssignedEmployees = true, IconName = "icon_finish" };

        /// <summary>
        /// Same pin type as the finish pin, but drawn as an off-screen-only bubble, and only when
        /// no employee is assigned.
        /// </summary>
        private readonly PinConfig _finishPinConfigBubble = new PinConfig("finish_construction", PinBaseType.Info, float.PositiveInfinity)
            { Depth = 2, SpawnPinsForAssignedEmployees = false, IconName = "icon_finish", PinBaseType = PinBaseType.Bubble, ShowOffSceen = true, ShowOnScreen = false };

        /// <summary>
        /// Raised in the constructor and lowered at most once per instance by Dispose, so it counts
        /// providers that have not been disposed or finalized yet.
        /// </summary>
        public static int InstanceCount;

        private IConstructionManager _constructionManager;
        private IMessageBus _messageBus;
        [NonSerialized]
        private bool _disposed;
        private IProductManager _productManager;
        /// <summary>
        /// Consumed by the first UpdateSimulation, which publishes the info message with a false
        /// flag and then clears it.
        /// </summary>
        private bool _initIngameInfo = false; //special case because ingame info cannot be show at start

        public ConstructionDataProvider(GameEntity owner, VOConstructionPlan template, VOConstruction construction) : base(owner, template, construction, GameEntityTypeStone.CONSTRUCTIONS)
        {
            // Fields inherited from the base class; these values name the construction-specific
            // create and update actions.
            updateAction = "updateConstruction";
            createAction = "createConstruction";

            _constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();

            InstanceCount++;
            _initIngameInfo = true; //show ingame info on entity creation
        }

        /// <summary>
        /// After the base commit, opens the info panel and plays a dust effect at the centre of the
        /// occupied cells.
        /// </summary>
        public override void CommitEntityCreation()
        {
            base.CommitEntityCreation();
            ShowIngameInfo();
            PlayEffect("DustEffect");
        }

        public void ShowIngameInfo() {
            _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(ConstructionIngameInfo), Owner, true));
        }

        ~ConstructionDataProvider()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed guard makes the finalizer and an explicit Dispose together decrement
        /// InstanceCount only once.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if(_disposed)
            {
                return;
            }
            InstanceCount--;
            _disposed = true;
        }

        /// <summary>
        /// True only if the product matches a resource still short of its target, e.g. needed 5,
        /// count 3 gives true, count 5 gives false.
        /// </summary>
        private bool IsResourceNeeded(IUserProduct product)
        {
            IEnumerable<VOConstructionResource> resources =
                    Data.Resources.Where(r => r.count < r.needed);
            foreach(var resource in resources)
            {
                if(resource.product_id == product.ProductId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the shortfall of the first resource with this product, e.g. needed 5, count 2
        /// gives 3, or 0 when the plan has no such product.
        /// </summary>
        private int GetNeededProductAmount(IUserProduct product)
        {
            foreach(var resource in Data.Resources)
            {
                if(resource.product_id == product.ProductId)
                {
                    return resource.needed - resource.count;
                }
            }
            return 0;
        }

        /// <summary>
        /// The plan template and live construction data are exposed through the generic working
        /// place interfaces.
        /// </summary>
        public override IWorkingPlaceTemplate WorkingPlaceTemplate { get { return Template; } }

        public override IWorkingPlaceData WorkingPlaceData { get { return Data; } }

        public override WorkingPlaceType WorkingPlaceType
        {
            get
            {
                return WorkingPlaceType.CONSTRUCTION;
            }
        }

        public override GalsaNia.Quatatia.Modules.Paths.PathNetwork.PathGroups AllowedPathGroups
        {
            get
            {
                // Flag union: workers may path through unassigned-dude, enclosure and
                // enclosure-entrance groups.
                return GalsaNia.Quatatia.Modules.Paths.PathNetwork.PathGroups.UnassignedDudes |
                        GalsaNia.Quatatia.Modules.Paths.PathNetwork.PathGroups.Enclosure |
                        GalsaNia.Quatatia.Modules.Paths.PathNetwork.PathGroups.EnclosureEntrance;
            }
        }

        /// <summary>
        /// Any positive bonus marks every delivered unit as processed, and a zero or negative one
        /// resets processing. This drives both GetWorkDuration and the finish check in
        /// UpdateSimulation.
        /// </summary>
        public override void UpdateWorkTime(float workBonus)
        {
            base.UpdateWorkTime(workBonus);
            if(workBonus > 0)
            {
                SetResourcesProcessed();
            }
            else
            {
                SetResourcesUnprocessed();
            }
        }

        /// <summary>
        /// Only delivered but unprocessed units cost time. Example: ConstructionTime 60 over
        /// template counts 2 and 4 gives 10 per unit; counts 3 and 1 with nothing processed give 4
        /// units, so 40. After SetResourcesProcessed the result is 0.
        /// </summary>
        protected override float GetWorkDuration()
        {
            float timePerResource = GetTimePerResource();
            int count = 0;
            foreach(var r in Data.Resources)
            {
                count += (r.count - r.processed);
            }
            return timePerResource * count;
        }

        public void SetResourcesProcessed()
        {
            foreach(var resource in Data.Resources)
            {
                resource.processed = resource.count;
            }
        }

        public void SetResourcesUnprocessed()
        {
            foreach(var resource in Data.Resources)
            {
                resource.processed = 0;
            }
        }

        /// <summary>
        /// Spreads the plan's total construction time evenly over all template resource units. With
        /// a template total of zero, float division yields infinity, or NaN for a zero time.
        /// </summary>
        public float GetTimePerResource()
        {
            int resCount = 0;
            foreach(var res in Template.Resources)
            {
                resCount += res.Count;
            }
            return Template.ConstructionTime / (float)resCount;
        }

        /// <summary>
        /// Fixed cap of four workers regardless of plan.
        /// </summary>
        public override int MaxWorkers
        {
            get { return 4; }
        }

        /// <summary>
        /// No per-state work here; pin and info updates happen in UpdateSimulation.
        /// </summary>
        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// Plays the effect named by the renderer's current state. It uses the prefab's position
        /// and the size of its first child renderer's bounds, falling back to a zero position and
        /// size.
        /// </summary>
        public override void PlayStateEffect()
        {
            string effectName = ((MeshRenderModule)Owner.Renderer).GetStateInfo(Owner.Renderer.State).Effect;
            if(effectName != null && effectName != string.Empty)
            {
                GameObject prefabInstance = ((MeshRenderModule)Owner.Renderer).PrefabInstance.gameObject;
                Vector3 position = new Vector3(0f, 0f, 0f);
                Vector3 size = new Vector3(0f, 0f, 0f);
                if(prefabInstance != null)
                {
                    position = prefabInstance.transform.position;
                    size = prefabInstance.GetComponentInChildren<Renderer>().bounds.size;
                }
                ParticleVisualEffect pve = new ParticleVisualEffect(position, size, effectName);
                _messageBus.Publish(new EffectMessage(this, pve));
            }
        }

        public void ResetStateEffect()
        {
        }

        /// <summary>
        /// Places a fixed unit-size effect on the footprint. The barycenter's z is negated and
        /// shifted by half a cell, so a barycenter (2, 3) gives position (2.5, -0.5, -3.5).
        /// </summary>
        public void PlayEffect(string effectName)
        {
            Vector3 size = new Vector3(1f, 1f, 1f);
            float x = 0, z = 0;
            Owner.Spatial.OccupiedCells.CalcBarycenter(out x, out z);
            var position = new Vector3(x, 0, -z) + new Vector3(0.5f, -0.5f, -0.5f); //change to number to cell  middle
            ParticleVisualEffect pve = new ParticleVisualEffect(position, size, effectName);
            _messageBus.Publish(new EffectMessage(this, pve));
        }

        /// <summary>
        /// Dispatches on the pin type. Only the no-production branch fills title and content, so
        /// only that pin leads to a text popup.
        /// </summary>
        public void CommitPinAction(PinConfig pinConfig)
        {
            string title = string.Empty, content = string.Empty;
            if(pinConfig.PinType == PinTemplate.NOTIFICATION_WORKER_MISSING.PinType)
            {
                _messageBus.Publish(new MissingWorkerMessage(this));
            }
            else if(pinConfig.PinType == PinTemplate.NOTIFICATION_NO_PRODUCTION_PLANNED.PinType)
            {
                title = Loca.Get("prodcution_not_startet_popup_title");
                content = Loca.Get("prodcution_not_startet_popup_content");
            }
            else if(pinConfig.PinType == _finishPinConfig.PinType)
            {
                // Finishing order: sound, hide the info panel and finish pin, then hand this
                // provider to the construction manager.
                PlaySound("haemmern_sound");
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(ConstructionIngameInfo), Owner, true));
                Owner.GetModule<PinModule>().HidePin(_finishPinConfig);
                _constructionManager.ConstructionFinished(this);
            }
            if(title != string.Empty && content != string.Empty)
            {
                ShowTextMessage showTextMessage = new ShowTextMessage(this, content, title);
                _messageBus.Publish(showTextMessage as ShowPopupMessage);
            }
        }

        /// <summary>
        /// Runs the pin logic only when resource data exists, but always performs the one-time info
        /// display.
        /// </summary>
        public void UpdateSimulation()
        {
            bool needResources = false;
            if(Data.Resources != null)
            {
                if(Data.CompletionTime == null)
                {
                    // True when there is no completion time yet and every resource has been
                    // delivered exactly to its target, i.e. ready but not started.
                    needResources = Data.Resources.All(r => r.count == r.needed);
                }

                var pm = Owner.GetModule<PinModule>();
                // The finish pins need every resource fully processed and an elapsed completion
                // time. This method never hides them, so they stay until the pin action hides the
                // main one.
                if(Data.Resources.All(r => r.processed == r.needed))
                {
                    if(Data.CompletionTime != null && Data.CompletionTime.GetRemainingSeconds() <= 0)
                    {
                        pm.ShowPin(_finishPinConfig);
                        // The bubble is added only when the entity has an assignment module and it
                        // lists no employees.
                        if(Owner.HasModule<WorkingPlaceAssignmentModule>() &&
                                Owner.GetModule<WorkingPlaceAssignmentModule>().CurrentAssignedEmployees.Count() == 0)
                        {
                            pm.ShowPin(_finishPinConfigBubble);
                        }
                    }
                }
                // Shows the missing-worker pin while the site is ready but no worker is walking to
                // it, and hides it otherwise.
                if(needResources && !IsWorkerWalking)
                {
                    pm.ShowPin(PinTemplate.NOTIFICATION_WORKER_MISSING);
                }
                else
                {
                    pm.HidePin(PinTemplate.NOTIFICATION_WORKER_MISSING);
                }
            }
            if(_initIngameInfo)
            {
                _messageBus.Publish(new ShowIngameInfoMessage(this, typeof(ConstructionIngameInfo), Owner, false));
                _initIngameInfo = false;
            }
        }

        /// <summary>
        /// Does nothing without resource data. With confirmation it publishes a popup whose OK
        /// button calls back with false, and that call runs the cancel command directly.
        /// </summary>
        public void CancelOrAbortConstruction(bool showConfirmation = true)
        {
            if(Data.Resources == null)
            {
                return;
            }

            if(showConfirmation)
            {
                string message = Loca.Get("popup_cancel_construction_content"), title = Loca.Get("popup_cancel_construction_title");
                _messageBus.Publish(new ShowTextMessage(this, message, title, string.Empty,
                        new NotificationButton(Loca.Get("alert_button_ok"), _ => CancelOrAbortConstruction(false))) as ShowPopupMessage);
            }
            else
            {
                var confirmation = new CancelConstructionCommand(this);
                confirmation.Execute();
            }
        }

        public override WorkingPlaceResultType ResultType
        {
            get
            {
                return WorkingPlaceResultType.None;
            }
        }

        /// <summary>
        /// Checks run in order: products missing in stock, then any resource below its target, then
        /// an elapsed completion time gives None. Otherwise the job is accepted, e.g. everything
        /// delivered with time left returns Accept.
        /// </summary>
        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            var missingProducts = _constructionManager.GetMissingProducts(Data).Count();
            if(missingProducts > 0)
            {
                return ConstructionHasJobType.ResourcesMissing;
            }
            if(Data.Resources.Any(e => e.count < e.needed))
            {
                return ConstructionHasJobType.NotYetStarted;
            }
            if(Data.CompletionTime != null && Data.CompletionTime.GetRemainingSeconds() <= 0)
            {
                return HasJobResultType.None;
            }
            return HasJobResultType.Accept;
        }

        /// <summary>
        /// Handles only the two construction-specific causes by showing a red scrolling message at
        /// the centre cell. Missing resources also reopen the info panel. Any other cause returns
        /// false so the caller can deal with it.
        /// </summary>
        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            if(cause == ConstructionHasJobType.ResourcesMissing)
            {
                bus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("construction_missing_resources_scrolling_message"), Color.red, Owner.Spatial.CenterCell));
                ShowIngameInfo();
                return true;
            }
            if(cause == ConstructionHasJobType.NotYetStarted)
            {
                bus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("construction_not_started_scrolling_message"), Color.red, Owner.Spatial.CenterCell));
                return true;
            }
            return false;
        }

        public override IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            return new string[] { "build_icon" };
        }

        /// <summary>
        /// Only a click in the player's own park opens the info panel and counts as handled; with
        /// AvoidContextMenuWhenHandled true and no context menu type, no menu follows.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if(ownPark)
            {
                ShowIngameInfo();
                return true;
            }
            return false;
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        public Type ContextMenu
        {
            get
            {
                return null;
            }
        }        
    }
}
