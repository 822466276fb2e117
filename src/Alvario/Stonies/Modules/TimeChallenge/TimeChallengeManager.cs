/*
 * Keeps the set of active time challenges. The constructor hooks the template download's
 * completion and subscribes to sim ticks, user data and finished story tasks. InitializeSelf adds
 * the backend-simulation subscription and queues the template request, and OnGetTemplates stores
 * the list and marks this service ready. Challenges are built from their templates by
 * CreateFromData, initialised, added to the active list and announced with
 * AddTimeChallengeMessage, and each sim tick then advances all of them. User data restores
 * challenges the user was already notified of, while backend simulation results add new ones and
 * report the notification to the server.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;

namespace Alvario.Stonies.Modules.TimeChallenge
{
    public class TimeChallengeManager : InitializableService, ITimeChallengeManager
    {
        /// <summary>
        /// Holds every challenge built here; DeInitializeSelf tears each one down and empties the
        /// list.
        /// </summary>
        private readonly List<BaseTimeChallenge> _activeTimeChallenges;
        private readonly TimeChallengeService _service;
        /// <summary>
        /// Null until the template request completes; GetTemplate and IsChallengeActive dereference
        /// it, so calling them earlier throws a NullReferenceException.
        /// </summary>
        private List<VOTimeChallengeTemplate> _templates;
        
        public TimeChallengeManager(IMessageBus messageBus) : base(messageBus)
        {
            _service = ServiceLocator.Instance.GetService<TimeChallengeService>();
            _service.GetTimeChallengeTemplatesCall.OnComplete += OnGetTemplates;

            messageBus.Subscribe<SimTickMessage>(OnSimulationTick);
            messageBus.Subscribe<UserDataReceivedMessage>(OnGetUser);
            messageBus.Subscribe<StoryTaskDoneMessage>(OnStoryTaskDone);

            _activeTimeChallenges = new List<BaseTimeChallenge>();
        }

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Late;
            }
        }

        /// <summary>
        /// Before the user manager (High): the user data's challenges are read with the templates.
        /// </summary>
        public override int PriorityNum
        {
            get
            {
                return (int)InitPriority.Immediate;
            }
        }

        private void OnStoryTaskDone(StoryTaskDoneMessage storyTaskDoneMessage)
        {
            var rewards = storyTaskDoneMessage.Task.Rewards;

            if (rewards != null && rewards.Length > 0)
            {
                // Only the first reward of type TimeChallenge is used; any further ones on the
                // same task are ignored.
                var reward = rewards.ToList().Find(r => r.Type == RewardType.TimeChallenge);

                if (reward != null)
                {
                    // An unknown id, or a template of another type, gives null here, and the
                    // handler then throws.
                    var templateEpoch = GetTemplate(reward.Params["time_challenge_id"]) as VOEpochChallengeTemplate;

                    if (templateEpoch == null)
                        throw new System.InvalidOperationException("No template for this time challenge!");

                    // A new challenge starts RUNNING with the template's full Duration as its
                    // remaining time.
                    var epochChallenge = new EpochChallenge(templateEpoch, new VOTimeChallenge
                    {
                        RemainingTime = templateEpoch.Duration,
                        State = TimeChallengeState.STATE_RUNNING,
                        TemplateId = templateEpoch.Id
                    });
                    epochChallenge.Init();

                    _activeTimeChallenges.Add(epochChallenge);

                    // The state is checked after Init, so a state set during initialisation can
                    // keep the challenge off the UI; it stays in the active list either way.
                    if (epochChallenge.Data.State != TimeChallengeState.STATE_FAIL &&
                        epochChallenge.Data.State !=
                        TimeChallengeState.STATE_COLLECTED)
                    {
                        _bus.Publish(new AddTimeChallengeMessage(this, epochChallenge,
                            epochChallenge.OnTimeChallengeButtonClicked));
                    }
                }
            }

            // Runs on every finished story task, whether or not it carried a challenge reward.
            UpdateTimeChallenge();
        }

        private void OnGetUser(UserDataReceivedMessage userMessage)
        {
            if (userMessage.UserData.TimeChallenges != null)
            {
                foreach (var timeChallenge in userMessage.UserData.TimeChallenges)
                {
                    if (timeChallenge.State == TimeChallengeState.STATE_COLLECTED)
                        continue;

                    // Only challenges the user was already notified of are restored here; the
                    // others are left to OnBackendSimulation, which takes only those with
                    // UserNotified false.
                    if(!timeChallenge.UserNotified)
                        continue;

                    // The user's level must reach the template's MinEvolevel; for example, level 3
                    // against MinEvolevel 5 skips the challenge.
                    var userEpoch = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;

                    // Challenges without a known template are skipped.
                    var template = GetTemplate(timeChallenge.TemplateId);
                    if (template == null || userEpoch < template.MinEvolevel)
                        continue;

                    var challenge = CreateFromData(timeChallenge);
                    challenge.Init();

                    _activeTimeChallenges.Add(challenge);

                    if (challenge.Template.ShowUI)
                        _bus.Publish(new AddTimeChallengeMessage(this, challenge,
                            challenge.OnTimeChallengeButtonClicked));
                }
            }

            // The single level challenge skips the template, level and ShowUI checks and is
            // announced before Init. Its template must still be loaded, because CreateFromData
            // reads its Type.
            if (userMessage.UserData.TimeChallenge != null)
            {
                var evolevelTimeChallenge = userMessage.UserData.TimeChallenge;

                if (evolevelTimeChallenge.State != TimeChallengeState.STATE_COLLECTED)
                {
                    var evolevelChallenge = CreateFromData(evolevelTimeChallenge);

                    _bus.Publish(new AddTimeChallengeMessage(this, evolevelChallenge,
                        evolevelChallenge.OnTimeChallengeButtonClicked));


                    evolevelChallenge.Init();

                    _activeTimeChallenges.Add(evolevelChallenge);
                }
            }

            // With nothing active there is nothing to advance.
            if(!_activeTimeChallenges.Any())
                return;

            UpdateTimeChallenge();
        }

        private void OnGetTemplates(List<VOTimeChallengeTemplate> templates)
        {
            _templates = templates;
            // Marks this service's own initialisation as done; UpdateTimeChallenge does nothing
            // until IsInitialized is true.
            IsInitializedSelf = true;
        }

        private void OnSimulationTick(SimTickMessage msg)
        {
            UpdateTimeChallenge();
        }
        
        /// <summary>
        /// Backend Updates
        /// </summary>
        private void OnBackendSimulation(ParkBackendSimulationMessage msg)
        {
            var challengessFromSim = msg.Simulation.TimeChallenges;
            if (challengessFromSim == null) return;
            foreach (var t in challengessFromSim)
            {
                if(t.UserNotified)
                    continue;
                
                // At most one active challenge per template id comes through here: a template that
                // is already active is not added again.
                if (_activeTimeChallenges.Any(c => c.Data.TemplateId == t.TemplateId))
                    continue;
                
                var userEpoch = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;
                var template = GetTemplate(t.TemplateId);
                if (template == null || userEpoch < template.MinEvolevel)
                    continue;

                if (t.State == TimeChallengeState.STATE_COLLECTED)
                    continue;

                var challenge = CreateFromData(t);
                challenge.Init();
                // Only this path calls StartChallenge after Init.
                challenge.StartChallenge();
                _activeTimeChallenges.Add(challenge);

                if (GetTemplate(t.TemplateId).ShowUI)
                    _bus.Publish(new AddTimeChallengeMessage(this, challenge,
                        challenge.OnTimeChallengeButtonClicked));

                // The flag is set locally and reported with the template id; a challenge carrying
                // this flag is skipped here and is accepted only by OnGetUser.
                t.UserNotified = true;
                
                var command = new TimeChallengeNotifiedCommand(t.TemplateId);
                command.Execute();
            }
        }

        private void UpdateTimeChallenge()
        {
            // Ticks and events that arrive before initialisation completes change no challenge
            // state.
            if (!IsInitialized)
                return;

            foreach (var challenge in _activeTimeChallenges)
            {
                challenge.UpdateTimeChallenge();
            }
        }

        protected override void InitializeSelf()
        {
            // Subscribed only once the service initialises, unlike the subscriptions made in the
            // constructor.
            AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnBackendSimulation));
            _service.GetTimeChallenges();
        }
        
        protected override void DeInitializeSelf()
        {
            _activeTimeChallenges.ForEach(challenge => { challenge.DeInit(); });
            _activeTimeChallenges.Clear();
        }

        public VOTimeChallengeTemplate GetTemplate(string challengeTemplateId)
        {
            // Exact, case-sensitive id match; returns null when no template has the id.
            return _templates.Find(t => string.Equals(t.Id, challengeTemplateId));
        }

        public BaseTimeChallenge GetChallenge(string challengeId)
        {
            // Matches the argument against each challenge's template id, not a per-instance id;
            // the first active challenge with that template is returned.
            return _activeTimeChallenges.FirstOrDefault(c => string.Equals(c.Data.TemplateId, challengeId));
        }

        /// <summary>
        /// The template for data.TemplateId must be loaded, or reading its Type throws. The as
        /// casts give null when the runtime type doesn't match, for example a plain VOTimeChallenge
        /// passed on to ProduceChallenge.
        /// </summary>
        private BaseTimeChallenge CreateFromData(ITimeChallengeData data)
        {
            var template = GetTemplate(data.TemplateId);

            switch (template.Type)
            {
                case "evolevel":
                    return new EpochChallenge(template as VOEpochChallengeTemplate, data as VOTimeChallenge);
                // TimeChallengeTemplateConverter has no branch for this type, so its template is a
                // plain VOTimeChallengeTemplate and is passed on uncast.
                case "timed_gift_challenge":
                    return new TimedGiftChallenge(template, data as VOTimeChallenge);
                case "produce_challenge":
                    return new ProduceChallenge(template as VOProduceChallengeTemplate, data as VOProduceChallenge);
                case "upgrade_building_challenge":
                    return new UpgradeBuildingChallenge(template as VOUpgradeBuildingChallengeTemplate, data as VOTimeChallenge);
                case "collect_challenge":
                    return new CollectChallenge(template as VOCollectChallengeTemplate, data as VOCollectChallenge);
                default:
                    return new TimeChallenge<VOTimeChallengeTemplate, VOTimeChallenge>(template, data as VOTimeChallenge); 
            }
        }

        public bool IsChallengeActive(string challengeId)
        {
            long time = EpochTime.NOW().ToLong();
            // Checks the template's time window, not the active list. With start 1000 and Duration
            // 600, the challenge is active strictly between 1000 and 1600, so at 1600 this returns
            // false.
            return _templates.Any(t => t.Id.Equals(challengeId) && t.StartDate.ToLong() < time && t.StartDate.ToLong() + t.Duration > time);
        }
    }
}
