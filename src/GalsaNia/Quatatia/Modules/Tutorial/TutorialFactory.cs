/*
 * Builds tutorial objects from configuration nodes read through IGraphSerializer. Load stores the
 * tutorial definition nodes and merges named pointer presets into a table. CreateTutorials later
 * turns the stored nodes into Tutorial objects, each with numbered steps, conditions, buttons,
 * pointers and actions. Step building recurses for composite steps, and every condition is created
 * per type with the shared message bus. Load must have run for both the tutorials and the presets
 * before CreateTutorials, because pointers look up their preset while steps are being built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Alvario.Stonies.Modules.Hints;
using Alvario.Stonies.Modules.Tutorial;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialFactory : IGraphLoader
    {
        /// <summary>
        /// Screen placement for a tutorial pointer, stored by id and copied into a pointer whose
        /// preset attribute names that id.
        /// </summary>
        private class PointerPreset
        {
            public string Id { get; set; }

            public Vector2 AnchorMin { get; set; }

            public Vector2 AnchorMax { get; set; }

            public Vector2 Offset { get; set; }

            public float Rotation { get; set; }
        }

        #region Fields

        /// <summary>
        /// Tutorial definition nodes in configuration order; filled by the first Load call that
        /// contributes any, and read again on every CreateTutorials call.
        /// </summary>
        private List<IGraphSerializer> _tutorialsData;
        private IMessageBus _bus;
        /// <summary>
        /// Presets by id; the first definition of an id is kept and later ones with the same id are
        /// ignored.
        /// </summary>
        private Dictionary<string, PointerPreset> _pointerPresets; 

        #endregion

        /// <summary>
        /// Starts with no tutorials and no presets; the bus is handed to step actions, composite
        /// conditions and every condition created here.
        /// </summary>
        public TutorialFactory(IMessageBus bus)
        {
            _bus = bus;
            _pointerPresets = new Dictionary<string, PointerPreset>();
            _tutorialsData = new List<IGraphSerializer>();
        }

        /// <summary>
        /// Accepts any configuration element and keeps only the kinds it knows. A single tutorial
        /// or a tutorials list is stored only while nothing is stored yet, so once any tutorial is
        /// stored, later tutorial elements are ignored. A tutorials element without tutorial
        /// children leaves the list empty, and a later one can still fill it. A tutorialPresets
        /// element is merged into the preset table on every call.
        /// </summary>
        public void Load(IGraphSerializer element)
        {
            if (_tutorialsData.Count <= 0)
            {
                if (element.Name == "tutorial")
                {
                    _tutorialsData.Add(element);
                }

                if (element.Name == "tutorials")
                {
                    foreach (var tutorial in element.GetChildNodes("tutorial"))
                    {
                        _tutorialsData.Add(tutorial);
                    }
                }
            }

            if (element.Name == "tutorialPresets")
            {
                // Expects a pointerPresets child that holds the pointerPreset nodes.
                var presets = element.GetChildNode("pointerPresets").GetChildNodes("pointerPreset");

                foreach (var preset in presets)
                {
                    string presetId = preset.GetAttribute("id", string.Empty);

                    // A repeated id, whether in this element or from an earlier call, keeps the
                    // first definition.
                    if (_pointerPresets.ContainsKey(presetId))
                    {
                        continue;
                    }

                    var anchorMinNode = preset.GetChildNode("anchorMin");
                    // float.Parse uses the invariant culture and throws on a missing attribute,
                    // since the empty-string default is not a number; every preset needs
                    // anchorMin, anchorMax, offset and rotation.
                    var anchorMin = new Vector2(float.Parse(anchorMinNode.GetAttribute("x", string.Empty), CultureInfo.InvariantCulture),
                                                    float.Parse(anchorMinNode.GetAttribute("y", string.Empty), CultureInfo.InvariantCulture));

                    var anchorMaxNode = preset.GetChildNode("anchorMax");
                    var anchorMax = new Vector2(float.Parse(anchorMaxNode.GetAttribute("x", string.Empty), CultureInfo.InvariantCulture),
                                                    float.Parse(anchorMaxNode.GetAttribute("y", string.Empty), CultureInfo.InvariantCulture));

                    var offsetNode = preset.GetChildNode("offset");
                    var offset = new Vector2(float.Parse(offsetNode.GetAttribute("x", string.Empty), CultureInfo.InvariantCulture),
                                                    float.Parse(offsetNode.GetAttribute("y", string.Empty), CultureInfo.InvariantCulture));

                    float rotation = float.Parse(preset.GetChildNode("rotation").GetAttribute("value", string.Empty), CultureInfo.InvariantCulture);

                    _pointerPresets.Add(presetId, new PointerPreset { Id = presetId, AnchorMin = anchorMin, AnchorMax = anchorMax, Offset = offset, Rotation = rotation });

                }
            }
        }

        /// <summary>
        /// Builds a fresh set of tutorials from the stored nodes on each call, in definition order.
        /// A null list builds all of them. Otherwise only nodes whose type attribute is in the list
        /// are built, compared exactly. For example, definitions A, B, C with the list [C, A] yield
        /// A then C, and an empty list yields none.
        /// </summary>
        public IEnumerable<ITutorial> CreateTutorials(List<string> tutorialsToDo, ITutorialManager manager)
        {
            var tutorials = new List<ITutorial>();

            foreach (var tutorialNode in _tutorialsData)
            {
                if (tutorialsToDo == null || tutorialsToDo.Contains(tutorialNode.GetAttribute("type", string.Empty)))
                {
                    tutorials.Add(CreateTutorial(tutorialNode, manager));
                }
            }

            return tutorials;
        }

        /// <summary>
        /// The tutorial is named by its type attribute. Fulfilled actions are set only when a
        /// tutorialfullfilled child exists. Each action's name becomes a FulfilledActionType, and
        /// its param children are kept unparsed for the executer.
        /// </summary>
        private ITutorial CreateTutorial(IGraphSerializer tutorialNode, ITutorialManager manager)
        {
            var tutorialName = tutorialNode.GetAttribute("type", string.Empty);

            var tutorial = new Tutorial(tutorialName, false);

            var fulfilledNode = tutorialNode.GetChildNode("tutorialfullfilled");

            if (fulfilledNode != null)
            {
                var fulfilledActions = new List<TutorialFulfilledAction>();
                var nodes = fulfilledNode.GetChildNodes("action");

                foreach (var actionNode in nodes)
                {
                    fulfilledActions.Add(new TutorialFulfilledAction(EnumConverter<FulfilledActionType>.Convert(actionNode.GetAttribute("name", string.Empty), true), actionNode.GetChildNodes("param")));
                }

                tutorial.SetFulfilledActions(fulfilledActions);
            }

            var steps = tutorialNode.GetChildNodes("tutorialstep");
            var tutorialSteps = CreateTutorialSteps(manager, tutorialName, steps);

            tutorial.SetTutorialSteps(tutorialSteps);

            return tutorial;
        }

        /// <summary>
        /// Numbers steps from 1 in document order, separately at each nesting level. A composite
        /// step takes the next number, and its child tutorialstep nodes are built by a recursive
        /// call that starts again at 1. For steps A, composite(B, C), D the numbers are A=1,
        /// composite=2, B=1, C=2, D=3. Composite steps take nothing else from their own node, and
        /// the manager argument is only passed on to the recursive call.
        /// </summary>
        private IEnumerable<TutorialStep> CreateTutorialSteps(ITutorialManager manager, string tutorialType, IEnumerable<IGraphSerializer> tutorialStepNodes)
        {
            var steps = new List<TutorialStep>();

            int step = 1;

            foreach (var tutorialStepNode in tutorialStepNodes)
            {
                if (tutorialStepNode.GetAttribute("type", string.Empty) == "composite")
                {
                    var compositeStep = new CompositeTutorialStep(step);

                    var compStepNode = tutorialStepNode.GetChildNodes("tutorialstep");
                    compositeStep.SetTutorialSteps(CreateTutorialSteps(manager, tutorialType, compStepNode));

                    steps.Add(compositeStep);
                }
                else
                {
                    var stepId = tutorialStepNode.GetChildNode("stepID").Text;
                    

                    steps.Add(CreateTutorialStepFromData(tutorialStepNode, step, false));
                }

                step++;
            }

            return steps;
        }

        /// <summary>
        /// Builds a plain step from its node. Headline and text are localization keys derived from
        /// the stepID text: an id of intro gives tutorial_step_intro_headline and
        /// tutorial_step_intro_text. The callers in this class pass fulfilled as false and no
        /// condition progress.
        /// </summary>
        private TutorialStep CreateTutorialStepFromData(IGraphSerializer stepData, int step, bool fulfilled, IEnumerable<ConditionProgress> conditionsProgress = null)
        {
            var stepId = stepData.GetChildNode("stepID").Text;

            var tutorialStep = new TutorialStep(stepId, step, "tutorial_step_" + stepId + "_headline", "tutorial_step_" + stepId + "_text", fulfilled);

            // Null when the node has no condition child, or when none of its types has a matching
            // condition class.
            tutorialStep.Condition = CreateCondition(stepData, conditionsProgress);

            // Without a forcePosition child, placement is left free. When present, exactly top
            // (case-sensitive) selects Top, and any other value, including a missing attribute,
            // selects Bottom.
            var forcePositionNode = stepData.GetChildNode("forcePosition");
            if (forcePositionNode != null)
            {
                if (string.Equals(forcePositionNode.GetAttribute("position", string.Empty), "top"))
                {
                    tutorialStep.ForcePosition = HintManager.RenderTypes.Top;
                }
                else
                {
                    tutorialStep.ForcePosition = HintManager.RenderTypes.Bottom;
                }
            }
            else
            {
                tutorialStep.ForcePosition = HintManager.RenderTypes.Arbitrarily;
            }

            // Each dragAndDropPointer child needs from, to and icon children; see
            // LoadDragAndDropPointer.
            var dragAndDropNodes = stepData.GetChildNodes("dragAndDropPointer");

            var dragAndDropPointers = new List<DragAndDropPointerConfig>();

            foreach (var dragAndDropNode in dragAndDropNodes)
            {
                dragAndDropPointers.Add(LoadDragAndDropPointer(dragAndDropNode));
            }

            tutorialStep.SetDragAndDropPointers(dragAndDropPointers);

            var buttonNodes = stepData.GetChildNodes("activebutton");
            var buttons = new List<TutorialActiveButton>();

            foreach (var button in buttonNodes)
            {
                // The pointer is optional; a button without one gets a null pointer config.
                var pointerNode = button.GetChildNode("pointer");

                PointerConfig pointer = null;
                
                if (pointerNode != null)
                {
                    pointer = LoadPointer(pointerNode);
                }

                // animate defaults to false. bool.Parse accepts true or false in any letter case
                // and throws on any other text.
                var tutorialButton = new TutorialActiveButton(button.GetAttribute("id", string.Empty), button.GetAttribute("subId", string.Empty), pointer,
                                                                bool.Parse(button.GetAttribute("animate", "false")));

                buttons.Add(tutorialButton);
            }

            tutorialStep.SetTutorialButtons(buttons);

            // Inactive buttons are kept as bare ids.
            var inactivebuttonsNode = stepData.GetChildNodes("inactivebutton");
            var inactiveButtons = new List<string>();

            foreach (var button in inactivebuttonsNode)
            {
                inactiveButtons.Add(button.GetAttribute("id", string.Empty));
            }

            tutorialStep.SetInactiveTutorialButtons(inactiveButtons);

            var actionNodes = stepData.GetChildNodes("action");
            var actions = new List<TutorialStepAction>();

            foreach (var action in actionNodes)
            {
                // Each action receives the factory's bus. Its name is parsed case-insensitively
                // and an unknown name throws; its param nodes are stored unparsed.
                var stepAction = new TutorialStepAction(_bus);
                stepAction.Name = (TutorialStepActionType)Enum.Parse(typeof(TutorialStepActionType), action.GetAttribute("name", string.Empty), true);
                stepAction.Params = action.GetChildNodes("param");

                actions.Add(stepAction);
            }

            tutorialStep.Actions = actions;

            // A missing textShowsMenuButtons child means false; when present, its text must be
            // true or false for bool.Parse.
            tutorialStep.TextShowsMenuButtons = stepData.GetChildNode("textShowsMenuButtons") != null ? bool.Parse(stepData.GetChildNode("textShowsMenuButtons").Text) : false;

            return tutorialStep;
        }

        /// <summary>
        /// Copies the id, subId and type attributes of the from and to children into drag targets,
        /// with empty strings for missing attributes. The from, to and icon children are all
        /// expected to be present.
        /// </summary>
        private DragAndDropPointerConfig LoadDragAndDropPointer(IGraphSerializer pointerXml)
        {
            var fromXml = pointerXml.GetChildNode("from");
            var toXml = pointerXml.GetChildNode("to");

            var from = new DragAndDropPointerConfig.Target
            {
                Id = fromXml.GetAttribute("id", string.Empty),
                SubId = fromXml.GetAttribute("subId", string.Empty),
                Type = fromXml.GetAttribute("type", string.Empty)
            };

            var to = new DragAndDropPointerConfig.Target
            {
                Id = toXml.GetAttribute("id", string.Empty),
                SubId = toXml.GetAttribute("subId", string.Empty),
                Type = toXml.GetAttribute("type", string.Empty)
            };

            return new DragAndDropPointerConfig { From = from, To = to, Icon = pointerXml.GetChildNode("icon").GetAttribute("name", string.Empty) };
        }

        /// <summary>
        /// Resolves a pointer's placement from the preset table filled by Load. A known preset id
        /// copies its anchors, offset and rotation. An empty or missing preset attribute gives all
        /// zeros silently. An unknown non-empty id logs a warning and also gives zeros.
        /// </summary>
        private PointerConfig LoadPointer(IGraphSerializer pointerXml)
        {
            string presetId = pointerXml.GetAttribute("preset", string.Empty);

            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.zero;
            Vector2 offset = Vector2.zero;
            float rotation = 0;

            if (_pointerPresets.ContainsKey(presetId))
            {
                var preset = _pointerPresets[presetId];

                anchorMin = preset.AnchorMin;
                anchorMax = preset.AnchorMax;
                offset = preset.Offset;
                rotation = preset.Rotation;
            }
            else if (presetId != string.Empty)
            {
                Logger.Log("[Tutorial]Preset not found! Tried to load pointer presetId '" + presetId + "'", LogLevel.Warning);
            }

            return new PointerConfig(anchorMin, anchorMax, offset, rotation);
        }

        /// <summary>
        /// Combines a step's condition children into one condition. Each type text is parsed
        /// case-insensitively, and an unknown name throws. A type without a case in
        /// GetConditionForType yields null and is skipped. Two or more conditions are wrapped in a
        /// CompositeCondition with id 0, in document order; exactly one is returned as is; none
        /// gives null.
        /// </summary>
        private ICondition CreateCondition(IGraphSerializer stepData, IEnumerable<ConditionProgress> conditionsProgress)
        {
            List<ICondition> conditions = new List<ICondition>();

            var conditionTags = stepData.GetChildNodes("condition");

            foreach (var conditionTag in conditionTags)
            {
                TutorialConditionType conditionType = (TutorialConditionType)Enum.Parse(typeof(TutorialConditionType), conditionTag.GetChildNode("type").Text, true);
			
                var condition = GetConditionForType(conditionType, conditionTag);

                if (condition != null)
                {

                    if (conditionsProgress != null)
                    {
                        // if this condition was already partially fulfilled in a previous user session, set its progress
                        var prevConditionProgress = conditionsProgress.FirstOrDefault(each => each.Id == condition.Id);
                        if (prevConditionProgress != null)
                        {
                            // Only the first saved entry with a matching Id is used; a condition
                            // without saved progress keeps its initial progress.
                            condition.Progress = prevConditionProgress.Progress;
                        }
                    }

                    conditions.Add(condition);
                }
            }

            if (conditions.Count > 1)
            {
                return new CompositeCondition(0, _bus, conditions);
            }
            if (conditions.Count == 1)
            {
                return conditions[0];
            }

            return null;
        }

        /// <summary>
        /// Creates one condition from its node. The id child must hold an integer, parsed in the
        /// current culture, or int.Parse throws. optional and cancel_other default to false, and
        /// bool.TryParse also leaves false when their text is not true or false. A type without a
        /// case logs a warning and returns null before any flag or param is applied.
        /// </summary>
        private ICondition GetConditionForType(TutorialConditionType type, IGraphSerializer conditionData)
        {
            TutorialCondition condition = null;

            int id = int.Parse(conditionData.GetChildNode("id").Text);

            bool isOptional = false;
            bool doesCancelOtherConditions = false;

            IGraphSerializer optionalTag = conditionData.GetChildNode("optional");

            if (optionalTag != null)
            {
                bool.TryParse(conditionData.GetChildNode("optional").Text, out isOptional);
            }

            IGraphSerializer cancelOtherTag = conditionData.GetChildNode("cancel_other");

            if (cancelOtherTag != null)
            {
                bool.TryParse(conditionData.GetChildNode("cancel_other").Text, out doesCancelOtherConditions);
            }

            // Each supported type maps to its own condition class, and every one is built with the
            // factory's bus.
            switch (type)
            {
                case TutorialConditionType.PinClicked:
                    condition = new PinClickedCondition(id, _bus);
                    break;

                case TutorialConditionType.PopupClosed:
                    condition = new PopupClosedCondition(id, _bus);
                    break;
				
				
                case TutorialConditionType.PopupOpened:
                    condition = new PopupOpenedCondition(id, _bus);
                    break;

                case TutorialConditionType.TutorialButtonClicked:
                    condition = new TutorialButtonClickedCondition(id, _bus);
                    break;

                case TutorialConditionType.WindowClosed:
                    condition = new WindowClosedCondition(id, _bus);
                    break;

                case TutorialConditionType.WindowOpened:
                    condition = new WindowOpenedCondition(id, _bus);
                    break;

                case TutorialConditionType.StoryTaskActive:
                    condition = new StoryTaskActiveCondition(id, _bus);
                    break;

                case TutorialConditionType.StoryTaskDone:
                    condition = new StoryTaskDoneCondition(id, _bus);
                    break;

                case TutorialConditionType.CollectProduct:
                    condition = new CollectProductCondition(id, _bus);
                    break;

                case TutorialConditionType.HaveProduct:
                    condition = new HaveProductCondition(id, _bus);
                    break;

                case TutorialConditionType.OpenWarehouse:
                    condition = new OpenWarehouseCondition(id, _bus);
                    break;

                case TutorialConditionType.ConvertFood:
                    condition = new ConvertFoodCondition(id, _bus);
                    break;

                case TutorialConditionType.TutorialFinished:
                    condition = new TutorialFinishedCondition(id, _bus);
                    break;
                case TutorialConditionType.SelectEmployee:
                    condition = new SelectEmployeeCondition(id, _bus);
                    break;

                case TutorialConditionType.AssignEmployee:
                    condition = new AssignEmployeeCondition(id, _bus);
                    break;

                case TutorialConditionType.EntityInPark:
                    condition = new GameEntityInParkCondition(id, _bus, 1);
                    break;

                case TutorialConditionType.Equip:
                    condition = new EquipCondition(id, _bus);
                    break;

                case TutorialConditionType.PinVisible:
                    condition = new PinVisibleCondition(id, _bus);
                    break;

                case TutorialConditionType.NotEnoughEnergy:
                    condition = new NotEnoughEnergyCondition(id, _bus);
                    break;

                case TutorialConditionType.BuyInventorySlot:
                    condition = new BuyInventorySlotCondition(id, _bus);
                    break;

                case TutorialConditionType.SelectFamily:
                    condition = new FamilySelectedCondition(id, _bus);
                    break;

                case TutorialConditionType.StartFamily:
                    condition = new FamilyStartedCondition(id, _bus);
                    break;

                case TutorialConditionType.AssignToLivingPlace:
                    condition = new AssignEmployeeToLivingplaceCondition(id, _bus);
                    break;

                case TutorialConditionType.OpenInventory:
                    condition = new OpenInventoryCondition(id, _bus);
                    break;

                case TutorialConditionType.CollectDecoReward:
                    condition = new CollectDecoRewardCondition(id, _bus);
                    break;

                case TutorialConditionType.ChargeExtensionBuilding:
                    condition = new ChargeExtensionBuildingCondition(id, _bus);
                    break;

                case TutorialConditionType.WorkingOptionsVisible:
                    condition = new WorkingOptionsVisibleCondition(id, _bus);
                    break;

                case TutorialConditionType.HaveUnassignedEmployee:
                    condition = new HaveUnassignedEmployeeCondition(id, _bus);
                    break;

                case TutorialConditionType.HaveFood:
                    condition = new HaveFoodCondition(id, _bus);
                    break;

                case TutorialConditionType.AddSeed:
                    condition = new AddSeedCondition(id, _bus);
                    break;

                case TutorialConditionType.EntityClicked:
                    condition = new EntityClickedCondition(id, _bus);
                    break;
                
                case TutorialConditionType.EnergyMode:
                    condition = new EnergyModeCondition(id, _bus);
                    break;
                
                case TutorialConditionType.UsedEnergy:
                    condition = new UseEnergyCondition(id, _bus);
                    break;

                default:
                    Logger.Log(string.Format("[Tutorial]No condition class found for type '{0}'", type), LogLevel.Warning);
                    return null;
            }

            // Flags and params reach only conditions that the switch created.
            condition.Optional = isOptional;
            condition.CancelOtherConditions = doesCancelOtherConditions;

            var param = conditionData.GetChildNodes("param");

            // Each param child is handed to the condition unparsed, in document order.
            foreach (var p in param)
            {
                condition.InitParam(p);
            }

            return condition;
        }
    }
}
