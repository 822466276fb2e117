/*
 * Collects what the birth popup shows: parents, owner, time provider and the baby's name. The
 * constructor fetches the employee manager from the service locator and then fixes the baby's
 * details. If the family has no name id yet, it picks a gender and a random name and writes both
 * back into the shared family info; otherwise it looks up the stored name. ShuffleName can be
 * called again later to replace the name.
 */
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Mongo;

using GalsaNia.Core.Service;

using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Assets.Quatatia.Modules.Family.Scripts
{
    public class BirthBabyNotificationData : INotificationData
    {
        /// <summary>
        /// Ids already offered in the current round of shuffling, so a name is not handed out twice
        /// before the round resets.
        /// </summary>
        private List<string> _shuffledIds;
        private int _countNames;
        public IEmployee Mother;
        public IEmployee Father;
        public GameEntity Owner;
        public bool SetOwnName;
        public IEmployeeName BabyName;

        #region INotificationData implementation
        public IEmployeeManager EmployeeManager { get; private set; }
        public string Title { get; set; }

        public string Content { get; set; }

        public GalsaNia.Quatatia.Modules.Notifications.PopupPriority Priority { get; set; }

        public bool ShowInForeignPark { get; set; }
        #endregion

        public VOFamilyInfo FamilyInfo { get; set; }

        public string RandomName { get; set; }

        public TimeStateProvider CompletionTime { get; set; }

        public BirthBabyNotificationData(VOFamilyInfo familyInfo, TimeStateProvider timeText, GameEntity owner)
        {
            EmployeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            _shuffledIds = new List<string>();
            Owner = owner;
            FamilyInfo = familyInfo;
            CompletionTime = timeText;

            DetermineBabyInfo();
        }

        private void DetermineBabyInfo()
        {
            // The couple lists the father at index 0 and the mother at index 1.
            Mother = EmployeeManager.GetEmployee(FamilyInfo.Couple.ElementAt(1));
            Father = EmployeeManager.GetEmployee(FamilyInfo.Couple.ElementAt(0));

            if (FamilyInfo.BabyNameId == null)
            {
                FamilyInfo.BabyGender = EmployeeManager.DetermineGenderChildrenBase();
                _countNames = EmployeeManager.GetEmployeeNames().Count(p => p.Gender == FamilyInfo.BabyGender);
                ShuffleName(FamilyInfo.BabyGender);
            }
            else
            {
                // First throws if no known name has the stored id.
                BabyName = EmployeeManager.GetEmployeeNames().First(e => e.Id == FamilyInfo.BabyNameId);
                _countNames = EmployeeManager.GetEmployeeNames().Count(p => p.Gender == FamilyInfo.BabyGender);
            }
        }

        public void ShuffleName(Gender gender)
        {
            //Set the counter back if we tried all
            if (_shuffledIds.Count == _countNames - 1)
            {
                // Example with 5 names of the gender: after 4 different picks the fifth call
                // clears the list and draws again, so a round never needs every name.
                _shuffledIds.Clear();
                ShuffleName(gender);
                return;
            }

            IEmployeeName randomName;
            // Up to three draws try to avoid both parents' names; after the third, the last draw
            // is kept even if it matches one of them.
            var counter = 0;
            do { 
                randomName = EmployeeManager.DetermineName(gender, Father.Name, Mother.Name);
                counter++;
                //Als we proberen het particulier naam aan nieuw baby ontstaan toch dezelfde kan dat er geen nieuw naam
                //willen zoeken.  Dan gaan we op in sommige gevalle ten minste een weinig pro navál en richt na 3 beurten het
                //naam te zoeken dat de ouders niet hebben. 
                if (!Father.Name.Equals(randomName)&&!Mother.Name.Equals(randomName)) break;
            } while (counter < 3);

            // A name already offered in this round triggers a fresh shuffle.
            if (_shuffledIds.Count > 0 && _shuffledIds.Contains(randomName.Id))
            {
                ShuffleName(gender);
                return;
            }
            _shuffledIds.Add(randomName.Id);
            // The id is also written into the shared family info, so later readers of that info
            // see the same choice.
            FamilyInfo.BabyNameId = randomName.Id;
            BabyName = randomName;
        }
    }
}
