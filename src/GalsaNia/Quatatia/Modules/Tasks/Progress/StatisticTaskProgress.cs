/*
 * Reads task progress from the statistics service, either from one stat or as the sum of several;
 * when an array was given, it takes precedence. CalcStartCount returns the same value unless start
 * progress was turned off, so a task started now counts only growth after that point. Stats a=3
 * and b=4 give a progress and a start count of 7.
 */
using System;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress {
    public class StatisticTaskProgress : ITaskProgress {

        protected IStatistics _statistic;
        protected string _stat;
        private string[] _stats;
        private bool _calcStartProgress;

        public StatisticTaskProgress (IStatistics statistic, string stat, bool calcStartProgress = true) {
            _statistic = statistic;
            _stat = stat;
            _calcStartProgress = calcStartProgress;
        }

        public StatisticTaskProgress (IStatistics statistic, string[] stats, bool calcStartProgress = true) {
            _statistic = statistic;
            _stats = stats;
            _calcStartProgress = calcStartProgress;
        }

        public float CalcProgress () {
            if (_stats != null) {
                float progress = 0;

                foreach (string stat in _stats) {
                    progress += _statistic.GetStatValue(stat);
                }

                return progress;

            } else {
                return _statistic.GetStatValue (_stat);    
            }

        }

        public virtual float CalcStartCount () {

            // With start progress turned off, the start count is 0, so values gathered earlier
            // count toward the target.
            if (!_calcStartProgress) {
                return 0;
            }

            if (_stats != null) {

                float progress = 0;

                foreach (string stat in _stats) {
                    progress += _statistic.GetStatValue(stat);
                }

                return progress;

            } else {
                return _statistic.GetStatValue (_stat);    
            }
        }
    }
}
