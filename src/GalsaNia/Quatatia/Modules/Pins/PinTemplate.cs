namespace GalsaNia.Quatatia.Modules.Pins
{
    /// <summary>
    /// Each property builds a new PinConfig on every read, so callers can change the result without
    /// affecting other pins.
    /// </summary>
    public class PinTemplate
    {
        /// <summary>
        /// Draws at depth 2 and also spawns pins for assigned employees.
        /// </summary>
        public static PinConfig PIN_FINISH { get { return new PinConfig("icon_finish", PinBaseType.Info) { Depth = 2 , SpawnPinsForAssignedEmployees = true};  } }

        // This notification pin will alert the player that a worker is missing on an ingame object.
        public static PinConfig NOTIFICATION_WORKER_MISSING { get { return new PinConfig("missing_worker_icon", PinBaseType.NotificationMissingWorker) { EmployeesOverridePin = true , OffsetY=25};} }

        // This notification pin will alert the player that a material is missing on an ingame object.
        public static PinConfig NOTIFICATION_MATERIAL_MISSING { get { return new PinConfig("icon_missing_materials", PinBaseType.Notification) { EmployeesOverridePin = true}; } }

        // This notification pin will alert the player that no production is planned for an ingame object.
        public static PinConfig NOTIFICATION_NO_PRODUCTION_PLANNED { get { return new PinConfig("icon_missing_production", PinBaseType.Notification) { EmployeesOverridePin = true}; } }
    }
}
