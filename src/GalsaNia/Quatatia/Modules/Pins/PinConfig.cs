/*
 * Settings for one pin: its type and icon name, lifetime, depth, screen visibility, click
 * behavior, offsets and the provider it belongs to.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinConfig
    {
        public PinBaseType PinBaseType;


        public int Depth = 1;

        public float LifeTime = float.PositiveInfinity;

        public bool ShowOnScreen = true;

        public bool RemoveOnClick = true;

        public bool ShowOffSceen;

        public string PinType;

        public string IconName;

        public IPinProvider PinProvider;

        public bool SpawnPinsForAssignedEmployees;

        public int OffsetX;
        public int OffsetY;

        public bool ShowInForeignPark;

        public bool EmployeesOverridePin;

        public bool PunchEffect;

        private string _clickSound = "pin_click";

        public string ClickSound
        {
            get { return _clickSound; }
            set { _clickSound = value; }
        }

        public PinConfig(string pinType, PinBaseType pinBaseType = PinBaseType.Info, float lifeTime = float.PositiveInfinity)
        {
            PinType = pinType;
            // The icon name starts out equal to the pin type and can be overwritten afterwards.
            IconName = pinType;
            PinBaseType = pinBaseType;
            LifeTime = lifeTime;
        }

        /// <summary>
        /// The copy takes over the type, base type, lifetime, depth, icon name, the show and remove
        /// flags, the same provider reference and the employee-spawn flag. The offsets,
        /// foreign-park visibility, employee override, punch effect and click sound start at their
        /// declared defaults.
        /// </summary>
        public PinConfig GetCopy()
        {
            return new PinConfig(PinType, PinBaseType, LifeTime)
            {
                Depth = Depth,
                IconName = IconName,
                ShowOffSceen = ShowOffSceen,
                ShowOnScreen = ShowOnScreen,
                RemoveOnClick = RemoveOnClick,
                PinProvider = PinProvider,
                SpawnPinsForAssignedEmployees = SpawnPinsForAssignedEmployees
            };
        }
    }
}
