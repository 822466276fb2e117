/*
 * Ties an employee entity to its data record, its selection state and its current workplace
 * assignment. A static CurrentSelected holds the selected provider. Setting Selected resets the
 * previous selection's render state, shows or hides a pin that depends on gender, publishes
 * selection messages and notifies the entity's IEmployeeSelectedHandler modules. Assign or
 * SetStartAssignment store the assignment module and register the employee with it. Unassign works
 * out the elapsed work time, feeds it to inventory and experience, deregisters the employee and
 * clears its workplace fields. Building moves, dropped items and pin taps are also handled here,
 * mostly through the injected message bus.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
    using System;
    using System.Linq;
    using Core.Game;
    using Core.Game.Entities;
    using Core.Game.Entities.Modules;
    using Core.Messages;
    using Core.Service;
    using Core.Utils;
    using Helper;
    using Modules.Agents;
    using Modules.Agents.Behaviours;
    using Modules.Agents.Jobs;
    using Modules.Employees.Inventory;
    using Modules.Employees.Messages;
    using Modules.Employees.Skills;
    using Modules.Employees.WorkingOptions;
    using Modules.Experience;
    using Modules.Items.Equipment;
    using Modules.Items.Products;
    using Modules.Notifications;
    using Modules.Notifications.Messages;
    using Modules.Paths;
    using static Modules.Paths.PathNetwork;
    using Modules.Pins;
    using Payment;
    using Services;
    using UnityEngine;
    using ValueObjects.ExtensionData;
    using Park;
    using Park.EntityModules;
    using UnassignEmployeeMessage = GalsaNia.Assets.Quatatia.Modules.Employees.Messages.UnassignEmployeeMessage;


    /// <summary>
    /// One object answers clicks, hold-downs, drops, pin actions and template-name queries for the
    /// employee entity.
    /// </summary>
    public class EmployeeDataProvider : IGameEntityModule, IEntityClickedModule, ITemplateNameProviderModule, IGameEntityDataProvider, IDisposable,
        IPinActionHandler, IEntityDropHandler, IEntityHoldDownModule
    {
        /// <summary>
        /// OnEntityMoved is subscribed to every EntityMovedMessage on the bus, so it runs for moves
        /// of any entity, not only this employee's.
        /// </summary>
        public EmployeeDataProvider(GameEntity owner, IMessageBus messageBus, IEmployee employee, IEquipmentManager equipmentManager)
        {
            Owner = owner;
            _messageBus = messageBus;
            _employee = employee;
            _equipmentManager = equipmentManager;
            _messageBus.Subscribe<EntityMovedMessage>(OnEntityMoved);
        }

        public GatheringPlaceModule CurrentGatheringPlace { get; set; }

        /// <summary>
        /// Only this class sets the backing field, through Assign, SetStartAssignment and Unassign.
        /// </summary>
        public WorkingPlaceAssignmentModule CurrentAssignment { 
            get
            {
                return _currentAssignment;
            } 
            private set {
                _currentAssignment = value;
            }
        }

        public bool WalkingToAssignment { get; set; }

        /// <summary>
        /// Sends an idle employee away when a building is moved onto its cell. It returns early if
        /// there is no owner, if the moved entity has no BuildingDataProvider, or if the employee
        /// holds an assignment.
        /// </summary>
        void OnEntityMoved(EntityMovedMessage entityMovedMessage)
        {
            if(Owner == null)
            {
                return;
            }

            BuildingDataProvider usedStone = entityMovedMessage.Entity.GetModule<BuildingDataProvider>();

            if(usedStone == null)
            {
                return;
            }

            if(IsAssigned || IsWorking)
            {
                return;
            }

            if (usedStone.Owner.Spatial.Occupies(Owner.Spatial.Cell))
            {
                Logger.Log("Stonie is overbuild! Start moving to another point...");
                var behaviour = Owner.GetModule<AgentModule>().GetBehaviour<EmployeeBehaviour>();
                
                // The new destination is the bottom-right cell among the border cells of the moved
                // building's occupied cells.
                Cell newTargetCell = usedStone.Owner.Spatial.OccupiedCells.GetBorderCells().GetBottomRightCell();

                behaviour.MoveTo(Owner.Spatial.Cell, newTargetCell, PathGroups.UnassignedDudes, null, null);
            }
        }

        bool _selected;
        public bool Selected { 
            get { return _selected; } 
            set {
                // When a different instance is CurrentSelected, a deselection message is published
                // and the previous owner's render state is reset. This happens before the equality
                // check, so it runs even when the value does not change.
                if(CurrentSelected != null && CurrentSelected != this)
                {
                    _messageBus.Publish(new EmployeeDeselectedMessage(this));

                    if(CurrentSelected.Owner != null)
                    {
                        AgentRenderComponent.OnEmployeeDeselected(CurrentSelected.Owner);
                    }
                }
                
                if(value == _selected)
                {
                    return;
                }

                _selected = value;

                // The pin is picked by Data.Gender. Any other gender shows no pin but still
                // publishes the message, notifies handlers and becomes CurrentSelected.
                if(_selected)
                {
                    if(Data.Gender == Gender.Male)
                    {
                        // ShowOnScreen is forced to false before showing. CommitPinAction focuses
                        // the camera on pins that are shown off screen but not on screen.
                        _selectedEmpoyeeMalePinConfig.ShowOnScreen = false;
                        if(Owner != null)
                        {
                            Owner.GetModule<PinModule>().ShowPin(_selectedEmpoyeeMalePinConfig);
                        }
                        
                    } else if (Data.Gender == Gender.Female)
                    {
                        _selectedEmpoyeeFemalePinConfig.ShowOnScreen = false;
                        if(Owner != null)
                        {
                            Owner.GetModule<PinModule>().ShowPin(_selectedEmpoyeeFemalePinConfig);
                        }
                    }

                    _messageBus.Publish(new EmployeeSelectedMessage(this, true));
                    // ToList copies the handler sequence before each EmployeeSelected call runs.
                    Owner.GetModules<IEmployeeSelectedHandler>().ToList().ForEach(handler =>
                    {
                        handler.EmployeeSelected(this);
                    });

                    AgentRenderComponent.OnEmployeeSelected(Owner);

                    // This is set last, so the check at the top of the setter still saw the
                    // previous selection.
                    CurrentSelected = this;
                }
                else
                {
                    // Deselection mirrors selection: it hides the same gender pin, publishes,
                    // notifies handlers and resets the render state. Afterwards CurrentSelected is
                    // cleared without checking which instance it held.
                    if(Data.Gender == Gender.Male)
                    {
                        if(Owner != null)
                        {
                            Owner.GetModule<PinModule>().HidePin(_selectedEmpoyeeMalePinConfig);
                        }
                        
                    } else if (Data.Gender == Gender.Female)
                    {
                        if(Owner != null)
                        {
                            Owner.GetModule<PinModule>().HidePin(_selectedEmpoyeeFemalePinConfig);
                        }
                    }

                    _messageBus.Publish(new EmployeeDeselectedMessage(this));
                    if(Owner != null)
                    {
                        Owner.GetModules<IEmployeeSelectedHandler>().ToList().ForEach(handler =>
                        {
                            handler.EmployeeDeselected(this);
                        });

                        AgentRenderComponent.OnEmployeeDeselected(Owner);
                    }
                    
                    CurrentSelected = null;
                }
            }
        }

        public GameEntity Owner { get { return _owner; } set { _owner = value; }}
        
        /// <summary>
        /// A single static reference shared by all instances, so it records at most one selected
        /// provider.
        /// </summary>
        public static EmployeeDataProvider CurrentSelected { get; private set; }

        /// <summary>
        /// Both selection pin configs are identical except for IconName. The initializer runs after
        /// the constructor, so PinBaseType ends up as Bubble, not the Info passed in.
        /// </summary>
        private readonly PinConfig _selectedEmpoyeeMalePinConfig = new PinConfig("employee_selected", PinBaseType.Info, float.PositiveInfinity)
        {
            Depth                       = 1,
            IconName                    = "mann",
            ShowOnScreen                = false,
            ShowOffSceen                = true,
            PinBaseType                 = PinBaseType.Bubble,
            RemoveOnClick               = false
        };
        
        private readonly PinConfig _selectedEmpoyeeFemalePinConfig = new PinConfig("employee_selected", PinBaseType.Info, float.PositiveInfinity)
        {
            Depth                       = 1,
            IconName                    = "frau",
            ShowOnScreen                = false,
            ShowOffSceen                = true,
            PinBaseType                 = PinBaseType.Bubble,
            RemoveOnClick               = false
        };

        private GameEntity _owner;
        private IMessageBus _messageBus;
        private IEmployee _employee;
        private WorkingPlaceAssignmentModule _currentAssignment;
        private IEquipmentManager _equipmentManager;

        public IEmployee Data { get { return _employee; } }

        /// <summary>
        /// Returns the assignment's WorkerActivity, or an empty string when unassigned.
        /// </summary>
        public string GetCurrentPlace()
        {   
            if(_currentAssignment != null)
            {
                return _currentAssignment.WorkerActivity;
            }

            return string.Empty;
        }

        /// <summary>
        /// In the player's own park, a click on an assigned employee is forwarded to every
        /// IEntityClickedModule on the workplace entity and selection stays unchanged. An
        /// unassigned employee toggles Selected instead. The method returns true only for the own
        /// park, which marks the click as handled.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (ownPark)
            {
                if(_currentAssignment != null)
                {  
                    _currentAssignment.Owner.GetModules<IEntityClickedModule>().ToList().ForEach(entity =>
                    {
                        entity.EntityClicked(ownPark);
                    });
                }
                else
                {
                    Selected = !Selected;
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Reports the hold-down as handled without any other effect.
        /// </summary>
        public bool EntityHeldDown()
        {
            return true;
        }
        /// <summary>
        /// True exactly when an assignment module is held.
        /// </summary>
        public bool IsAssigned
        {
            get { return _currentAssignment != null; }
        }

        public bool IsWorking
        {
            get { return _currentAssignment != null; }
        }

        /// <summary>
        /// Unlike Assign, this registers with false and moves the entity onto the working cell. It
        /// leaves WorkingPlaceId, workingPlaceType, AssignedTime and SelectedOption untouched, so
        /// CalcWorkTime keeps counting from the stored AssignedTime. An existing assignment only
        /// logs an error and is then overwritten.
        /// </summary>
        public void SetStartAssignment(WorkingPlaceAssignmentModule assignment)
        {
            if (_currentAssignment != null)
            {
                Logger.Log("[EmployeeDataProvider] RefreshAssignment was called, but employee is already assigned!", LogLevel.Error);
            }

            _currentAssignment = assignment;
            Owner.GetModule<SkillModule>().EmployeeAssigned(assignment.WorkingPlace);
            _currentAssignment.RegisterEmployee(this, false);

            // GetWorkingCell is given the current cell, and the spatial position is set directly
            // rather than walked.
            Owner.Spatial.MoveTo(_currentAssignment.GetWorkingCell(Owner.Spatial.Cell));

            _employee.AssignedWorkingPlace = CurrentAssignment.WorkingPlace;

            CurrentAssignment.WorkingPlace.PlayStateEffect();
        }

        /// <summary>
        /// Records a fresh assignment: it registers with true, stores the workplace id and type,
        /// and clears SelectedOption. It stamps AssignedTime with the current epoch time, which
        /// CalcWorkTime uses as the start of work. No existing assignment is checked for.
        /// </summary>
        public void Assign(WorkingPlaceAssignmentModule assignment)
        {
            _currentAssignment = assignment;
            Owner.GetModule<SkillModule>().EmployeeAssigned(assignment.WorkingPlace);

            _currentAssignment.RegisterEmployee(this, true);

            _employee.WorkingPlaceId = assignment.WorkingPlaceId;
            _employee.workingPlaceType = assignment.WorkingPlaceType;

            SelectedOption = null;

            _employee.AssignedTime = EpochTime.NOW();
            _employee.AssignedWorkingPlace = CurrentAssignment.WorkingPlace;
        }

        /// <summary>
        /// Returns the work time from CalcWorkTime, or 0 when nothing is assigned. The time is
        /// computed first, because CalcWorkTime reads the completion time through
        /// _currentAssignment, which is cleared further down.
        /// </summary>
        public float Unassign()
        {
            if (_currentAssignment != null)
            {
                float exp = CalcWorkTime();
                
                // The inventory update runs whether or not the workplace has finished.
                if(Owner.HasModule<EmployeeInventoryModule>())
                {
                    Owner.GetModule<EmployeeInventoryModule>().UpdateInventoryForWorkTime(_currentAssignment.WorkingPlace, exp);
                }

                // Experience is considered only once the workplace's completion time has passed.
                // While it is still running, the employee leaves with an inventory update but no
                // experience and no job cancel.
                if (_currentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() <= 0 && Owner.HasModule<ExperienceModule>())
                {
                    float newExp = _currentAssignment.WorkingPlace.GetExperienceGain(exp);
                    
                    // Gaining needs a living place, a positive gain from the workplace and
                    // CanGain. If any of these fails, the current agent job is cancelled instead.
                    if(Data.LivingPlaceId != null && newExp > 0 && Owner.GetModule<ExperienceModule>().CanGain())
                    {
                        Owner.GetModule<ExperienceModule>().Gain(newExp);
                    }
                    else
                    {
                        //animation gets intterupted when exp cannot be gain, so the job needs to be canceled too
                        Owner.GetModule<AgentModule>().CancelCurrentJob();
                    }
                }

                // The effect reset, deregistration and skill update all read _currentAssignment,
                // so they must come before it is set to null.
                _currentAssignment.WorkingPlace.ResetStateEffect();

                _currentAssignment.DeregisterEmployee(this);
                Owner.GetModule<SkillModule>().EmployeeUnassigned(_currentAssignment.WorkingPlace);
                _currentAssignment = null;

                _employee.WorkingPlaceId = null;
                _employee.workingPlaceType = WorkingPlaceType.NONE;
                _employee.AssignedWorkingPlace= null;

                // Published last, after the employee record no longer points at any workplace.
                _messageBus.Publish(new UnassignEmployeeMessage(this, _employee));

                return exp;
            }

            return 0;
        }

        /// <summary>
        /// Measures from AssignedTime to the workplace completion time, capped at now. Example:
        /// assigned at 1000 with completion at 1600. At now = 1300 the completion time is still
        /// ahead, so the result is 1300 - 1000 = 300. Once completion has passed, the result is
        /// 1600 - 1000 = 600. A non-null AssignedTime requires _currentAssignment to be set.
        /// </summary>
        public float CalcWorkTime()
        {
            if (_employee.AssignedTime == null)
            {
                return 0;
            }

            EpochTime end = _currentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime;

            if (end.GetRemainingSeconds() > 0)
            {
                end = EpochTime.NOW();
            }

            EpochTime start = _employee.AssignedTime;

            return (float)(end - start);
        }

        /// <summary>
        /// Interrupts the current agent job with a "happy" SpecialAnimationJob that is given
        /// Camera.main.
        /// </summary>
        public void PlayHappy()
        {
            Owner.GetModule<AgentModule>().InterruptedCurrentJob(new SpecialAnimationJob("happy", false, Camera.main));
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        /// <summary>
        /// Does nothing when unassigned.
        /// </summary>
        public void PlayCurrentAssignmentWorkingEffect()
        {
            if(_currentAssignment != null)
            {
                _currentAssignment.PlayWorkingEffect();
            }
        }

        /// <summary>
        /// First cancels the job and sets the controller activity to "default". Then it places the
        /// rendered prefab directly and updates the spatial cell. Cell X maps to world x and cell Y
        /// to negative world z, so cell (4, 7) lands at (4, 0, -7).
        /// </summary>
        public void Teleport(Cell teleportTarget)
        {
            Owner.GetModule<AgentModule>().CancelCurrentJob();
            Owner.GetModule<AgentModule>().Controller.SetActivity("default", null);

            (Owner.Renderer as MeshRenderModule).PrefabInstance.transform.position = new Vector3(teleportTarget.X, 0, -teleportTarget.Y);

            Owner.Spatial.MoveTo(teleportTarget.X, teleportTarget.Y, 0);
        }

        public string Id { get { return _employee.Id; } }

        public IEmployee Employee { get { return _employee; } }

        /// <summary>
        /// Accepts only user products that carry IEquipment extension data and silently ignores
        /// anything else.
        /// </summary>
        public void HandleDrop(object draggedObject)
        {
            IUserProduct item = draggedObject as IUserProduct;

            if (item == null)
            {
                return;
            }

            if (!item.HasExtensionData<IEquipment>())
            {
                return;
            }

            // Slot choice: a slot holding equipment of the same product template with durability 0
            // or less is preferred. Failing that, the first unlocked empty slot whose category
            // list is empty or shares a category with the product is used.
            IEmployeeInventorySlot slot = Data.Inventory.Slots.FirstOrDefault(s => s.Equipment != null && s.Equipment.Durability <= 0 && s.Equipment.Template.ProductTemplate.Id == item.ProductTemplate.Id);
            if (slot == null) 
                slot = Data.Inventory.Slots.FirstOrDefault(s => !s.Locked && s.Equipment == null && (s.Categories.Count() == 0 || s.Categories.ContainsAny(item.ProductTemplate.Categories)));
            if (slot != null)
            {
                Selected = true;
                _equipmentManager.AssignEquipmentToSlot(slot, item.GetExtensionData<IEquipment>(), Data);
            }
            else
            {
                // With no usable slot, a locked slot without categories leads to a purchase offer.
                // Otherwise only the inventory-full message is shown.
                var lockedSlot = Data.Inventory.Slots.FirstOrDefault(s => s.Categories.Count() == 0 && s.Locked);
                if(lockedSlot != null)
                {
                    IPaymentManager pm = ServiceLocator.Instance.GetService<IPaymentManager>();
                    IEmployeeInventorySlot inventorySlot = Data.Inventory.Slots.FirstOrDefault(s => s.Categories.Count() == 0 && s.Locked);
                    // The buy-option key comes from the count of locked slots. With 2 locked slots
                    // it is 3 - (2 - 1) = 2, giving unlock_inventory_slot_2. With 1 locked slot it
                    // is unlock_inventory_slot_3.
                    int unlockedInvSlots = 3 - (Data.Inventory.Slots.Count(s => s.Locked) - 1);
                    IPrice price = pm.GetBuyOption(string.Format("unlock_inventory_slot_{0}", unlockedInvSlots));

                    NotificationButton[] buttons = new[]
                    {
                        new NotificationButton(Loca.Get("alert_button_buy_inventory_slot"),
                            handler: notification =>
                            {
                                // Built only when the buy button is pressed, using the slot and
                                // price resolved at drop time. pm.ExecuteRequest is passed as the
                                // confirmation popup's callback.
                                BuyInventorySlotRequest request = new BuyInventorySlotRequest(inventorySlot, Data.Inventory, price);

                                request.ShowConfirmationPopup(Loca.Get("buy_inventory_slot_popup_title"), Loca.Get("buy_inventory_slot_popup_content"), __ => pm.ExecuteRequest(request), "berateradon");
                            }),
                        new NotificationButton(Loca.Get("alert_button_ok"))
                    };

                    _messageBus.Publish(new ShowTextMessage(this, Loca.Get("inventory_slot_full_popup_content"), Loca.Get("inventory_slot_full_popup_title"), buttons: buttons));
                }
                else
                {
                    _messageBus.Publish(new ShowTextMessage(this, Loca.Get("inventory_slot_full_popup_content"), Loca.Get("inventory_slot_full_popup_title")));
                }
            }
        }

        /// <summary>
        /// Both template members return the employees constant from GameEntityTypeStone.
        /// </summary>
        string ITemplateNameProviderModule.TemplateName
        {
            get { return GameEntityTypeStone.EMPLOYEES; }
        }

        GameEntityType ITemplateNameProviderModule.GameEntityType
        {
            get { return GameEntityTypeStone.EMPLOYEES; }
        }

        public void CommitEntityCreation()
        {
        }

        public void CommitEntityRemoval()
        {
        }

        public void CommitUpdate()
        {
        }

        public Type ContextMenu
        {
            get { return null; }
        }

        [NonSerialized]
        private bool _disposed;

        ~EmployeeDataProvider()
        {
            Dispose(false);
        }

        /// <summary>Disposes of the object.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only marks the instance disposed; later calls return early.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }


        /// <summary>
        /// A pin shown off screen but not on screen sends a FocusMessage on the employee's cell
        /// through the service-located bus. The selection pins always have this combination.
        /// </summary>
        public void CommitPinAction(PinConfig pinConfig)
        {
            if (pinConfig.ShowOffSceen && !pinConfig.ShowOnScreen)
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Owner.Spatial.Cell, this, true));
            }
            
            // A missing-tool pin opens a popup listing the workplace template's activity types,
            // but only while a workplace is assigned.
            if (pinConfig.PinType == WorkingPlaceAssignmentModule.PIN_TOOL_MISSING)
            {
                // The assignment module is taken from _currentAssignment, which belongs to the
                // workplace.
                WorkingPlaceAssignmentModule wpam = _currentAssignment;

                if(wpam != null && wpam.WorkingPlace != null)
                {

                    NotificationConfig config = new NotificationConfig(
                        notificationType: typeof( MissingToolNotification ),
                        data: new MissingToolNotificationData()
                        {
                            ActivityTypes = wpam.WorkingPlace.WorkingPlaceTemplate.ActivityTypes
                        },
                        buttons: new NotificationButton[] { new NotificationButton(Loca.Get( "alert_button_ok" )) }
                    );
                
                    _messageBus.Publish(new ShowPopupMessage(this, config));
                }
            }

            // Checked independently of the branches above: any pin whose type equals the selection
            // pin's type also publishes a FocusMessage on the injected bus.
            if (pinConfig.PinType == _selectedEmpoyeeMalePinConfig.PinType)
            {
                _messageBus.Publish(new FocusMessage(Owner.Spatial.Cell, this, true));
            }
        }

        /// <summary>
        /// Cleared by Assign.
        /// </summary>
        public IWorkingOption SelectedOption { get; set; }
    }
}
