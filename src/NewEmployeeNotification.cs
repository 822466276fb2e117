/*
 * Shows a new-employee notification. ProcessData stores the employee and manager, and Init fills
 * the localized title. When an employee is present, Init also fills the text and clones the
 * employee entity and a preview camera into the image view. DeInit destroys those clones.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using UnityEngine;
using UnityEngine.UI;
using Services = GalsaNia.Quatatia.Services;

public class NewEmployeeNotification : AbstractNotification<NewEmployeeNotifcationData>
{
    #region unity component fields

    public Text EmployeeText;
    public Text Title;
    public GameObject Effect;
    public UIGameEntityView ImageEmployee;

    #endregion

    /// <summary>
    /// Each cloned entity is placed this far along x from the previous one, and _xPos tracks the
    /// next free position.
    /// </summary>
    private const int EntityOffset = 10;
    private int _xPos;
    private Camera _cameraPrefab;

    private IEmployee _employee;
    private IEmployeeManager _employeeManager;

    protected override void registerServices ()
    {
        base.registerServices ();
        // The camera prefab is loaded here, so it must be loaded before InitEntityView clones it.
        _cameraPrefab = Resources.Load<Camera> ("Prefabs/UI/Cameras/UIGameEntityViewCamera");
    }

    protected override void ProcessData (NewEmployeeNotifcationData data)
    {
        _employee = data.Employee;
        _employeeManager = data.EmployeeManager;
    }

    protected override void Init ()
    {
        base.Init ();

        Title.text = Services.Loca.Get ("new_employee_notification_title");

        if (_employee != null) {
            // The array passes the placeholder name and its value, the employee's translated name.
            EmployeeText.text = Services.Loca.Get ("new_employee_notification_content", new string[] {"employee", _employee.Name.Translation});
            InitEntityView(ImageEmployee, _employee, 0);
            Effect.SetActive(true);
        }
    }

    protected override void DeInit ()
    {
        base.DeInit ();

        DeInitEntityView (ImageEmployee);
    }

    private void InitEntityView (UIGameEntityView view, IEmployee data, int rotationOffset)
    {
        // Both clones receive the employee id, which ties the camera and the entity together.
        view.Camera = EntityCloner.Clone (data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);
        view.GameObject = EntityCloner.Clone (data.Id, _employeeManager.GetEmployeeEntity (data), new Vector3 (_xPos, 100, 0), Quaternion.Euler (new Vector3 (0, 180 + rotationOffset))); // Also modify this value when changing additional values!
        // Advancing _xPos keeps a later clone from overlapping this one, and DeInitEntityView
        // moves it back.
        _xPos += EntityOffset;

        StartCoroutine (EntityCloner.EnableCameraDelayed (view.Camera));
    }

    private void DeInitEntityView (UIGameEntityView view)
    {
        _xPos -= EntityOffset;

        if (view.Camera != null) {
            // The camera's render texture is an asset of its own, so it is destroyed explicitly
            // before the camera object.
            Destroy (view.Camera.targetTexture);
            Destroy (view.Camera.gameObject);
            // Nulling the references makes a repeated DeInit skip the destroy calls.
            view.Camera = null;
        }

        if (view.GameObject != null) {
            Destroy (view.GameObject);
            view.GameObject = null;
        }
    }
}
