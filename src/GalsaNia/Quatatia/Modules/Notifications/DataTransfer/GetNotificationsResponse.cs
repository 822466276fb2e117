/*
 * Shape of the backend's notification list as Newtonsoft.Json reads it: "_id" maps to Id through
 * MongoIdConverter, Type selects the handling in BackendNotificationManager, and Params stays raw
 * JSON that is read key by key.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer {
	public class GetNotificationsResponse : List<VOBackendNotification> { }

	public class VOBackendNotification {
		[JsonProperty("_id")] public MongoId Id { get; set; }

		public int Type { get; set; }

		public JToken Params { get; set; }
	}
}
