using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Agents
{
    /// <summary>
    /// Runs the jobs of a character. When no job is left, the behaviours are asked in the order
    /// given for new ones; the first behaviour that queues a job wins. Nothing runs until the
    /// renderer has set the actor controller.
    /// </summary>
    public class AgentModule : IGameEntityModule
    {
        private readonly List<IAgentBehaviour> _behaviours;
        private Queue<IBehaviourJob> _jobs = new Queue<IBehaviourJob>();
        private IBehaviourJob _currentJob;

        public AgentModule(params IAgentBehaviour[] behaviours)
        {
            _behaviours = new List<IAgentBehaviour>(behaviours);
        }

        public GameEntity Owner { get; set; }

        public IActorController Controller { get; set; }

        public AudioSource SoundSource { get; set; }

        /// <summary>
        /// The highlight effect shown on the character during a friend visit, or null.
        /// </summary>
        public ParticleSystem FriendHighlighting { get; set; }

        public T GetBehaviour<T>() where T : class
        {
            return _behaviours.OfType<T>().FirstOrDefault();
        }

        public bool CurrentJobIsOfType<T>()
        {
            return _currentJob is T;
        }

        /// <summary>
        /// Queues the job after the jobs already waiting. With cancelCurrentJob the running and the
        /// waiting jobs are dropped first, so this job is the next to run.
        /// </summary>
        public void AddBehaviourJob(IBehaviourJob job, bool cancelCurrentJob = false)
        {
            if (cancelCurrentJob)
            {
                CancelCurrentJob();
            }

            _jobs.Enqueue(job);
        }

        /// <summary>
        /// Runs the job at once. The running job is stopped and starts again after the new job is
        /// done, before any other waiting job.
        /// </summary>
        public void InterruptedCurrentJob(IBehaviourJob job)
        {
            var jobs = new Queue<IBehaviourJob>();
            jobs.Enqueue(job);

            if (_currentJob != null)
            {
                StopJob(_currentJob);
                jobs.Enqueue(_currentJob);
                _currentJob = null;
            }

            foreach (var waiting in _jobs)
            {
                jobs.Enqueue(waiting);
            }

            _jobs = jobs;
        }

        /// <summary>
        /// Stops the running job and drops the waiting ones; the behaviours start over with new
        /// jobs at the next Advance.
        /// </summary>
        public void CancelCurrentJob()
        {
            if (_currentJob != null)
            {
                _currentJob.DoneForced = true;
                StopJob(_currentJob);
                _currentJob = null;
            }

            _jobs.Clear();

            foreach (var behaviour in _behaviours)
            {
                behaviour.ResetTime();
            }
        }

        /// <summary>
        /// Moves the character on by dtime seconds: ends a finished job, starts the next one and
        /// updates the running job.
        /// </summary>
        public void Advance(float dtime)
        {
            if (Owner == null || Controller == null)
            {
                return;
            }

            if (_currentJob != null && _currentJob.JobStarted && _currentJob.IsDone(Owner, Controller))
            {
                StopJob(_currentJob);
                _currentJob = null;
            }

            if (_currentJob == null)
            {
                if (_jobs.Count == 0)
                {
                    FillQueue(dtime);
                }

                if (_jobs.Count > 0)
                {
                    _currentJob = _jobs.Dequeue();
                }
            }

            if (_currentJob != null)
            {
                if (!_currentJob.JobStarted)
                {
                    _currentJob.Start(Owner, Controller);
                    _currentJob.JobStarted = true;
                }

                _currentJob.Update(Owner, Controller, dtime);
            }
        }

        private void FillQueue(float dtime)
        {
            foreach (var behaviour in _behaviours)
            {
                behaviour.FillQueue(_jobs, Owner, dtime, Controller);
                if (_jobs.Count > 0)
                {
                    return;
                }
            }
        }

        private void StopJob(IBehaviourJob job)
        {
            if (job.JobStarted)
            {
                if (Owner != null && Controller != null)
                {
                    job.Stop(Owner, Controller);
                }

                job.JobStarted = false;
            }
        }
    }
}
