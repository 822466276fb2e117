/*
 * Popup that shows an employee before and after a life-phase change as two 3D views rendered by
 * cloned cameras. The old view reuses the hidden clone passed in the notification data and moves
 * it onto the UI3D layer. The new view clones the employee's current entity beside it. DeInit
 * destroys the cameras, their render textures and both entity objects, so the old clone ends with
 * this popup.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Services;
using UniExtensions;
using UnityEngine;
using UnityEngine.UI;

public class LifePhaseChangedNotification : AbstractNotification<LifePhaseChangedNotifictionData>
{
    public Text EmployeeText;

    public UIGameEntityView ImageNewLifePhase;

    public UIGameEntityView ImageOldLifePhase;

    public Animator Animation;

    /// <summary>
    /// Horizontal spacing between cloned entities; _xPos places each new clone 10 units further
    /// along x.
    /// </summary>
    private const int EntityOffset = 10;

    private int _xPos = EntityOffset;
    private Camera _cameraPrefab;
    private IEmployeeManager _employeeManager;
    private GameObject _oldEmployee;
    private IEmployee _newEmployee;

    protected override void registerServices()
    {
        base.registerServices();
        _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
        _cameraPrefab = Resources.Load<Camera>("Prefabs/UI/Cameras/UIGameEntityViewCamera");
    }

    protected override void ProcessData(LifePhaseChangedNotifictionData data)
    {
        base.ProcessData(data);
        _oldEmployee = data.OldEmployee;
        _newEmployee = data.NewEmployee;
    }

    protected override void Init()
    {
        base.Init();
        EmployeeText.text = Loca.Get("new_life_phase_popup_content", "name", _newEmployee.Name.Translation);
        if (ImageOldLifePhase != null)
        {
            // The old view is set up first, but the old clone is only activated later inside
            // InitEntityView, so it stays hidden if ImageNewLifePhase is null.
            LateInitEntityView(ImageOldLifePhase, _newEmployee, _oldEmployee);
        }
        if (ImageNewLifePhase != null)
        {
            InitEntityView(ImageNewLifePhase, _newEmployee, 0);
        }
        if (ButtonGroup != null)
        {
            ButtonGroup.gameObject.SetActive(true);
        }
    }

    protected override void DeInit()
    {
        base.DeInit();
        DeInitEntityView(ImageNewLifePhase);
        DeInitEntityView(ImageOldLifePhase);
    }

    /// <summary>
    /// Clones the camera prefab and the employee's current entity at (_xPos, 150, 0), turned 180
    /// plus rotationOffset degrees about Y. With _xPos at 10 and offset 0, the clone sits at x 10
    /// facing 180 degrees. Camera enabling is deferred through a coroutine.
    /// </summary>
    private void InitEntityView(UIGameEntityView view, IEmployee data, int rotationOffset)
    {
        // clone camera
        view.Camera = EntityCloner.Clone(data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);

        // clone employee
        view.GameObject = EntityCloner.Clone(
            data.Id,
            _employeeManager.GetEmployeeEntity(data),
            new Vector3(_xPos, 150f, 0),
            Quaternion.Euler(new Vector3(0f, 180 + rotationOffset, 0f))
        );

        if (_oldEmployee != null)
        {
            _oldEmployee.SetActive(true);
        }

        _xPos += EntityOffset;

        StartCoroutine(EntityCloner.EnableCameraDelayed(view.Camera));
    }

    /// <summary>
    /// Uses the existing clone instead of creating one, keeping its x and z but setting its height;
    /// the 99.73 height applies when the employee's new phase is 2.
    /// </summary>
    private void LateInitEntityView(UIGameEntityView view, IEmployee data, GameObject employee)
    {
        // clone camera
        view.Camera = EntityCloner.Clone(data.Id, _cameraPrefab, Vector3.zero, Quaternion.identity);

        view.GameObject = employee;
        view.GameObject.SetLayer(LayerMask.NameToLayer("UI3D"));
        float height = 100f;
        if (data.LifePhase == 2)
        {
            height = 99.73f;
        }
        employee.transform.position = new Vector3(employee.transform.position.x, height, employee.transform.position.z);

        StartCoroutine(EntityCloner.EnableCameraDelayed(view.Camera));
    }

    private void DeInitEntityView(UIGameEntityView view)
    {
        // Each call moves _xPos back by one spacing.
        _xPos -= EntityOffset;
        if (view.Camera != null)
        {
            // destroy RT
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
