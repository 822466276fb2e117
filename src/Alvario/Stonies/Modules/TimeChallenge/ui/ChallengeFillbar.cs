/*
 * Draws a vertical progress bar of reward stages. Initialize spawns one stage view per reward,
 * marks the reached ones and finds the highest reached stage. LateUpdate then moves the liquid
 * every frame between that stage's view and the next one, in proportion to progress. Stages are
 * ordered by their first requirement's count, and only that count is used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class ChallengeFillbar : MonoBehaviour
    {
        public Transform RewardsRoot;
        public ProduceChallengeRewardViewModel StageRewardPrefab;
        public Transform FillbarLiquid;
        
        private List<VOTimeChallengeStageReward> _stageRewards;
        private int _currentProgress;
        private List<ProduceChallengeRewardViewModel> _stages;
        private int _highestReachedIndex = 0;

        /// <summary>
        /// Stages are spawned highest count first, so the views lay out in that order. Both lists
        /// are then reversed so that index 0 is the lowest stage.
        /// </summary>
        public void Initialize(List<VOTimeChallengeStageReward> stageRewards, int currentProgress, bool showBuyButton = false)
        {
            foreach (Transform child in RewardsRoot)
            {
                // Clears the views from an earlier call so that repeated Initialize calls don't
                // stack stages.
                Destroy(child.gameObject);
            }

            _currentProgress = currentProgress;
            _highestReachedIndex = 0;

            _stageRewards = stageRewards.OrderByDescending(r => r.Requirements.First().Count).ToList();
           
            _stages = new List<ProduceChallengeRewardViewModel>();
            var i = 0;
            foreach (var stageReward in _stageRewards)
            {
                var outerReward = Instantiate(StageRewardPrefab, RewardsRoot, false);
                
                var isReached = (stageReward.Requirements.First().Count <= currentProgress);
                // Count - 1 - i converts the descending loop index into the ascending index used
                // after the reverse. Example: three stages needing 50, 30 and 10 with progress 20
                // give index 0 for the 10 stage.
                if (isReached && _stageRewards.Count - 1 - i >= _highestReachedIndex)
                {
                    _highestReachedIndex = _stageRewards.Count - 1 - i;
                }
                
                outerReward.Initialize(stageReward, isReached, showBuyButton);
               _stages.Add(outerReward);
               i++;
            }
            
            _stages.Reverse();
            _stageRewards.Reverse();
        }

        void LateUpdate()
        {
            SetupLiquid();
        }
        
        void SetupLiquid()
        {
            var initPos = FillbarLiquid.localPosition;
            // reached value should be current reachedValue if max is reached. Otherwise its the next highest value
            var reachedNextValue = _highestReachedIndex < (_stageRewards.Count - 1)
                ? _stages[_highestReachedIndex + 1].transform.localPosition
                : _stages[_stageRewards.Count - 1].transform.localPosition;

            var reachedValue = _stages[_highestReachedIndex].transform.localPosition;
            
            // The divisor is the gap between the reached stage and the next stage. Example:
            // reached 10, next 30, progress 20 gives (20-10)/(30-10), 0.5.
            var diffToNextStage = _highestReachedIndex < (_stageRewards.Count - 1)
                ? _stageRewards[_highestReachedIndex + 1].Requirements.First().Count - _stageRewards[_highestReachedIndex].Requirements.First().Count
                : _stageRewards[_highestReachedIndex].Requirements.First().Count;
            
            var beforeReachedStage = _stageRewards[_highestReachedIndex].Requirements.First().Count;

            // Below the first stage the value goes negative, for example progress 5 with a first
            // stage of 10. The liquid then sits below that stage's view, because only values above
            // 1 are capped.
            var progress = ((float)_currentProgress - beforeReachedStage) / diffToNextStage;
            if (progress >1) {progress = 1;}
            // At the top stage both positions come from the same view, so the distance is zero and
            // the liquid rests on it.
            var newPositionY = Vector3.Distance(reachedValue, reachedNextValue) * progress;
            
            FillbarLiquid.localPosition =
                new Vector3(FillbarLiquid.localPosition.x, reachedValue.y + newPositionY,
                    FillbarLiquid.localPosition.z);
        }
    }
}
