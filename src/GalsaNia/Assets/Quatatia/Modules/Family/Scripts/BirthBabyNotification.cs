/*
 * Popup shown while a baby grows: it names the parents and the baby, shows the skill points and
 * the remaining time, and renders both parents through cloned cameras and entity copies. Init
 * relies on the camera prefab loaded in registerServices and the employee manager stored by
 * ProcessData. Each timer tick rebuilds the name and time line, and once no time remains the popup
 * confirms the birth and closes. DeInit destroys the cloned views.
 */
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Services;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;

using GalsaNia.Quatatia.Payment.Requests;

using GalsaNia.Assets.Quatatia.Modules.Family.Payment;

using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Assets.Quatatia.Modules.Family.Scripts
{
	public class BirthBabyNotification : AbstractNotification<BirthBabyNotificationData>
    {        
        public Text ParentsInfo;
        public Text ChildPointsInfo;
        public Text ChildNameInfo;

        public Image IconMale;
        public Image IconFemale;

        public UIGameEntityView ImageFather;
        public UIGameEntityView ImageMother;

        private const int EntityOffset = 10;
        /// <summary>
        /// Shared x position for the next cloned entity, moved by EntityOffset per view so the
        /// copies sit apart: father at 0, mother at 10, leaving 20, and DeInit walks it back to 0.
        /// </summary>
        private int _xPos = 0;

        private Camera _cameraPrefab;
        private IEmployeeManager _employeeManager;
		
		#region AbstractNotification implementation

        protected override void registerServices()
        {
            base.registerServices();
            _cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
        }
	    protected override void ProcessData (BirthBabyNotificationData data)
        {
            _employeeManager = data.EmployeeManager;
        }

       
        protected override void Init()
        {
            base.Init();

            if (Data != null)
            {
                // ParentsInfo and ChildPointsInfo are filled only here; only ChildNameInfo is
                // rebuilt later, so a shuffled name reaches that line alone.
                ParentsInfo.text = Loca.Get("birth_baby_popup_parents_info", "mother", Data.Mother.Name.Translation, "father", Data.Father.Name.Translation, "name", Data.BabyName.Translation);
                ChildPointsInfo.text = Loca.Get("birth_baby_popup_points_info", "name", Data.BabyName.Translation, "points", Data.FamilyInfo.BabySkillPoints.ToString());
                UpdateChildInfo();

                InitEntityView(ImageFather, Data.Father, 0);
                InitEntityView(ImageMother, Data.Mother, 0);

                IconMale.gameObject.SetActive(Data.FamilyInfo.BabyGender == Gender.Male);
                IconFemale.gameObject.SetActive(Data.FamilyInfo.BabyGender == Gender.Female);

                StartTimer(1.0f);
            }
        }

        protected override void DeInit()
        {
            base.DeInit();

            DeInitEntityView(ImageFather);
            DeInitEntityView(ImageMother);
        }

        #endregion

        private void UpdateChildInfo()
        {
            // Falls back to "0" when no time provider was given.
            ChildNameInfo.text = Loca.Get("birth_baby_popup_name_info", "name", Data.BabyName.Translation, "time", Data.CompletionTime != null ? Data.CompletionTime.Text : "0");
        }

        private void RefreshContent()
        {
            // When the growth time has run out the popup confirms and closes itself; otherwise
            // only the name and time line is refreshed.
            if (Data.FamilyInfo.BabyCompletionTime.GetRemainingSeconds() <= 0)
            {
                CloseNotification();
            }
            else
            {
                UpdateChildInfo();
            }
        }

        private void InitEntityView(UIGameEntityView view, IEmployee data, int rotationOffset)
        {
            // Both clones are keyed by the employee id; the entity copy is placed at height 100
            // and turned 180 degrees plus the offset about the Y axis, which is exactly 180 here
            // since both callers pass 0.
            view.Camera = EntityCloner.Clone(data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
            view.GameObject = EntityCloner.Clone(data.Id, 
                _employeeManager.GetEmployeeEntity(data), 
                new Vector3(_xPos, 100f, 0), Quaternion.Euler(new Vector3(0,180 + rotationOffset))) ;
            _xPos += EntityOffset;
            StartCoroutine(EntityCloner.EnableCameraDelayed(view.Camera));
        }

        private void DeInitEntityView(UIGameEntityView view)
        {
            _xPos -= EntityOffset;
            if (view.Camera != null)
            {
                // The render texture is its own object and is not freed by destroying the camera's
                // GameObject, so it is destroyed first.
                Destroy(view.Camera.targetTexture);
                Destroy(view.Camera.gameObject);
                view.Camera = null;
            }
            if (view.GameObject != null)
            {
                Destroy(view.GameObject);
                view.GameObject = null;
            }
        }


        private void CloseNotification()
        {
            // The birth is confirmed for this family before the popup closes.
            var confirmCommand = new ConfirmBirthBabyCommand(Data.FamilyInfo);
            confirmCommand.Execute();
            Close();
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();

            if (Data != null)
            {
                RefreshContent();
            }
        }

        public bool IsSetOwnName()
        {
		return false;
        }

        public void ShuffleName()
        {
            Data.ShuffleName(Data.FamilyInfo.BabyGender);
        }
    }
}
