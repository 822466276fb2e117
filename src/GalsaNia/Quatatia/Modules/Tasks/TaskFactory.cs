/*
 * Creates ITask objects from a task type string and a string parameter dictionary. The constructor
 * fills a table of statistic-backed types and registers creation handlers for "build", "upgrade"
 * and "birthBaby". CreateTask prefers a registered handler. Otherwise it falls back to the stat
 * table and builds a CountingTask whose progress and StatisticChangedTrigger both use the stat's
 * field name. After creation, the params are attached and active tasks are initialized. Build and
 * upgrade tasks carry actions that lead the player to the relevant object or window.
 */
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Tasks;
using System.Linq;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskFactory : ITaskFactory
    {
        private IMessageBus _bus;

        /// <summary>
        /// Fallback types keyed by TaskType, each mapping to the statistic field that counts its
        /// progress.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;
        private IStatistics _statistic;

        /// <summary>
        /// Handlers keyed by task type. A registered handler takes precedence over _taskStats in
        /// CreateTask.
        /// </summary>
        private Dictionary<string, CreateTaskHandler> _handlers;

        public TaskFactory(IMessageBus bus, IStatistics statistics)
        {
            _bus = bus;
            _statistic = statistics;
            InitTaskStats();
            InitTaskHandler();
        }

        public void AddTaskCreationHandler(string taskType, CreateTaskHandler handler)
        {
            if (_handlers == null)
            {
                _handlers = new Dictionary<string, CreateTaskHandler>();
            }
            // Dictionary.Add throws ArgumentException for a type that is already registered, so
            // each type can be registered only once.
            _handlers.Add(taskType, handler);
        }

        private void InitTaskStats()
        {
            // ToDictionary keys by TaskType and throws if two entries share a type.
            _taskStats = (new ITaskStat[] { new TaskStat("expand", "zoo_extensions"),
                new TaskStat("playedinrow", "played_in_row"),
                new TaskStat("accel", "buildings_accelerated"),
                new TaskStat("expandenclosures", "enclosure_extensions")}).ToDictionary(each => each.TaskType);
        }

        private void InitTaskHandler()
        {
            AddTaskCreationHandler("build", ((taskParams, startCount, active) => 
                {
                    // This defaults to true when the key is absent. bool.Parse accepts only "true"
                    // or "false" (case-insensitive) and throws otherwise.
                    var checkRequirementStatus = taskParams.ContainsKey("progress_dependent") ? bool.Parse(taskParams["progress_dependent"]) : true;
                    // Progress and trigger both watch the statistic "<object_id>_built". For
                    // object_id "x", that is "x_built".
                    ITask task = new CountingTask(float.Parse(taskParams["amount"]),
                                startCount, active, new StatisticTaskProgress(_statistic, taskParams["object_id"] + "_built", checkRequirementStatus));
                    
                    task.AddTrigger(new StatisticChangedTrigger(_bus, taskParams["object_id"] + "_built"));
                    task.IconProvider = new BuildTaskIconProvider(taskParams["object_id"]);
                    task.Action = BuildTaskAction;
                    return task;
                }));

            AddTaskCreationHandler("upgrade", ((taskParams, startCount, active) =>
                {
                    ITask task = new CountingTask(float.Parse(taskParams["amount"]),
                                startCount, active, new StatisticTaskProgress(_statistic, taskParams["upgrade_id"] + "_upgraded", false));
                    task.AddTrigger(new StatisticChangedTrigger(_bus, taskParams["upgrade_id"] + "_upgraded"));
                    task.IconProvider = new Modules.Tasks.TaskIconProvider.TaskIconImageProvider("icon_arrow");
                    task.Action = UpgradeAction;
                    return task;
                }));

            // This handler sets no Action, unlike build and upgrade.
            AddTaskCreationHandler("birthBaby", ((taskParams, startCount, active) =>
                {
                    ITask task = new CountingTask(float.Parse(taskParams["amount"]),
                                startCount, active, new StatisticTaskProgress(_statistic, "babies_born", true));
                    task.AddTrigger(new StatisticChangedTrigger(_bus, "babies_born"));
                    task.IconProvider = new Modules.Tasks.TaskIconProvider.TaskIconImageProvider("icon_spell_love_i");
                    return task;
                }));
        }

        /// <summary>
        /// Maps the task's object id to a plan id and looks for an existing construction working on
        /// that plan. If one exists, it publishes a tweened focus on its center cell and shows its
        /// in-game info. Otherwise, it opens the construction window for that plan.
        /// </summary>
        private void BuildTaskAction(ITask iTask)
        {
            var objId = iTask.TaskParams["object_id"];
            var planId = ServiceLocator.Instance.GetService<IFactoryManager>().GetPlanIdForTemplateId(objId);

            var constructions = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager
                .GetEntitiesOfType(GameEntityTypeStone.CONSTRUCTIONS);
            // Only the first matching construction is used.
            var existingConstructionEntity = constructions.FirstOrDefault(con => con.GetModule<ConstructionDataProvider>().WorkingPlaceName == planId);

            if (existingConstructionEntity != null)
            {
                _bus.Publish(new FocusMessage(existingConstructionEntity.Spatial.CenterCell, sender: this, tween: true));
                existingConstructionEntity.GetModule<ConstructionDataProvider>().ShowIngameInfo();
            }
            else
            {
                var constructionWindowAction = new ConstructionWindowAction(planId, ConstructionCategory.Building);
                Navigate navi = new Navigate(this, typeof(ConstructionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, constructionWindowAction);
                ITaskAction action = new NavigateTaskAction(navi, _bus);
                action.Do();
            }
        }

        private void UpgradeAction(ITask iTask)
        {
            var objId = iTask.TaskParams["upgrade_id"];
            UpgradeTaskAction action = new UpgradeTaskAction(objId, _bus);
            action.Do();
        }

        /// <summary>
        /// Duplicate types are ignored silently, so the first registration for a type wins.
        /// </summary>
        public void AddTaskStat(ITaskStat stat)
        {
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }

        /// <summary>
        /// Builds an inactive task only to borrow its icon provider. Because active is false,
        /// CreateTask does not initialize it. The returned FinishedTask gets its amount from
        /// taskParams["amount"].
        /// </summary>
        public ITask CreateFinishedTask(string taskType, Dictionary<string, string> taskParams)
        {
            ITask tmpTask = CreateTask(taskType, taskParams, 0, false);
            ITask task = new FinishedTask(float.Parse(taskParams["amount"]));
            task.IconProvider = tmpTask.IconProvider;
            tmpTask = null;
            return task;
        }

        public ITask CreateTask(string taskType, Dictionary<string, string> taskParams, float startCount, bool active)
        {
            ITask task = null;

            // The handler lookup comes first. For a type with no handler, the _taskStats indexer
            // throws KeyNotFoundException if the type is unknown.
            if (_handlers.ContainsKey(taskType))
            {
                task = _handlers[taskType](taskParams, startCount, active);
            }
            else
            {
                var stat = _taskStats[taskType];
                task = new CountingTask(float.Parse(taskParams["amount"]),
                                startCount, active, new StatisticTaskProgress(_statistic, stat.StatField, true));
                task.AddTrigger(new StatisticChangedTrigger(_bus, stat.StatField));
            }

            // A registered handler may return null, in which case null is returned unchanged.
            if (task != null)
            {
                task.TaskParams = taskParams;

                // Only active tasks are initialized. Inactive ones get their params but nothing
                // more.
                if (task.IsActive)
                {
                    task.Initialize();
                }
            }

            return task;
        }
    }
}
