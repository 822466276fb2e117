/*
 * Standard popup data extended with the MongoId of the backend notification it belongs to.
 */
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Notifications {
	

	public class BackendNotificationData : StandardNotificationData {
        public MongoId Id { get; set; }
	}
}
