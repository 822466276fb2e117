/*
 * Death popup that shows the deceased employee's name and a live 3D render of the employee.
 * ProcessData must run before Init so that Init can clone a dedicated camera and the employee
 * entity and switch the actor to its dead activity. Close does not close at once: it plays the
 * dead animation, sets the animator's OkButtonPress flag and hides the buttons, and base.Close
 * runs only through PlayCloseAnimation. DeInit destroys the clones and the camera's render
 * texture.
 */
using GalsaNia.Core.Helper;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
	public class EmployeeDeathNotification : AbstractNotification<EmployeeDeathNotificationData>
	{
		public Text EmployeeText;
		public UIGameEntityView ImageEmployee;
		public Animator Animation;

		private const int EntityOffset = 10;
		private int _xPos = 0;

		private Camera _cameraPrefab;

		private IEmployeeManager _employeeManager;
		private IEmployee _employee;
		private Assets.Scripts.Actors.HumanActorController _controller;

		protected override void registerServices()
		{
			base.registerServices();
			// Camera prefab loaded from Resources for the entity view.
			_cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
		}
		
		protected override void ProcessData(EmployeeDeathNotificationData data)
		{
			_employeeManager = data.EmployeeManager;
			_employee = data.Employee;

			EmployeeText.text = Loca.Get("employee_death_notification", new []{"name", _employee.Name.Translation});
		}

		protected override void Init()
		{
			base.Init();

			if (_employee != null)
			{
				// The view is set up only when ProcessData has supplied an employee, which also
				// keeps _controller set whenever PlayAnimation uses it.
				InitEntityView(ImageEmployee, _employee, 0);
			}

			if (ButtonGroup != null)
			{
				ButtonGroup.gameObject.SetActive(true);
			}
		}

		protected override void DeInit()
		{
			base.DeInit();
			DeInitEntityView(ImageEmployee);
		}

		private void InitEntityView(UIGameEntityView view, IEmployee data, int rotationOffset)
		{
			view.Camera = EntityCloner.Clone(data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
			// The clone is placed at x = _xPos, y = 100, and turned 180 degrees plus the offset
			// about Y. The first view sits at x 0.
			view.GameObject = EntityCloner.Clone(data.Id, _employeeManager.GetEmployeeEntity(data), new Vector3(_xPos, 100, 0), Quaternion.Euler(new Vector3(0, 180 + rotationOffset, 0)));

			_controller = ImageEmployee.GameObject.GetComponent<Assets.Scripts.Actors.HumanActorController>();
			_controller.SetActivity("dead", null);
			Animation.Play("DeadEmployeeIdle");

			// Each view shifts the next one by 10 units, and DeInitEntityView subtracts the shift
			// again.
			_xPos += EntityOffset;
			
			StartCoroutine(EntityCloner.EnableCameraDelayed(view.Camera));
		}

		private void DeInitEntityView(UIGameEntityView view)
		{
			_xPos -= EntityOffset;

			if (view.Camera != null)
			{
				// The render texture is destroyed along with the camera object. The references are
				// nulled so a repeated call skips them.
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

		public override void Close()
		{
			PlayAnimation();

			if (ButtonGroup != null)
			{
				ButtonGroup.gameObject.SetActive(false);
			}
		}

		public void PlayAnimation()
		{
			if (_employee != null)
			{
				_controller.PlayAnimation("dead_Var01");
			}
			
			if (Animation != null)
			{
				Animation.SetBool("OkButtonPress", true);
			}
		}

		public void PlayCloseAnimation()
		{
			base.Close();
		}
	}
}
