/*
 * Popup announcing a new couple: it shows a text naming both partners and renders each through a
 * cloned camera and entity copy. Init reads the data and employee manager that ProcessData stored,
 * and DeInit destroys the views again.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Assets.Quatatia.Modules.Family.Scripts
{
    public class EmployeePartnerNotification : AbstractNotification<EmployeePartnerNotificationData>
    {        
        public Text PartnerText;

        public UIGameEntityView ImageFather;
        public UIGameEntityView ImageMother;

        private EmployeePartnerNotificationData _partnerData;

        private const int EntityOffset = 10;
        /// <summary>
        /// Next x position for a cloned entity: male at 0, female at 10, leaving 20; each
        /// DeInitEntityView subtracts 10 again.
        /// </summary>
        private int _xPos = 0;

        private Camera _cameraPrefab;
        private GalsaNia.Quatatia.Modules.Employees.IEmployeeManager _employeeManager;
		
		#region AbstractNotification implementation

        protected override void registerServices()
        {
            base.registerServices();
            _cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
        }
        protected override void ProcessData (EmployeePartnerNotificationData data)
        {
            _partnerData = data;
            _employeeManager = data.EmployeeManager;
        }
		
        protected override void Init ()
		{
            base.Init();
            
			// Without data nothing is built, and the null checks in DeInitEntityView then skip the
			// views that were never made.
			if (_partnerData != null) 
			{
				PartnerText.text = Loca.Get("employee_partner_popup_info", "female", _partnerData.Female.Name.Translation, "male", _partnerData.Male.Name.Translation);

                // Offsets of -60 and 60 turn the male copy to 120 degrees and the female copy to
                // 240 degrees about the Y axis.
                InitEntityView(ImageFather, _partnerData.Male, -60);
                InitEntityView(ImageMother, _partnerData.Female, 60);
			}
        }

        protected override void DeInit()
        {
            base.DeInit();

            DeInitEntityView(ImageFather);
            DeInitEntityView(ImageMother);
        }

        #endregion

        private void InitEntityView(UIGameEntityView view, GalsaNia.Quatatia.Modules.Employees.IEmployee data, int rotationOffset)
        {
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
                // The render texture is destroyed separately because destroying the camera's
                // GameObject does not free it.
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

    }
}
