using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;

namespace Alvario.Stonies.Modules.TimeChallenge
{
	/// <summary>
	/// Saved challenge state; RemainingTime, TemplateId, State and UserNotified map to JSON keys,
	/// while TimeOfCreation is runtime only.
	/// </summary>
	public class VOTimeChallenge : ITimeChallengeData
	{
		[JsonProperty("time_left")]
		public int RemainingTime {
			get;
			set;
		}

		[JsonProperty("template_id")]
		public string TemplateId {
			get;
			set;
		}

		[JsonProperty("state")]
		public int State {
			get;
			set;
		}
		
		[JsonProperty("user_notified")]
		public bool UserNotified {
			get;
			set;
		}

		/// <summary>
		/// not in json
		/// Current Time when User get the assignment
		/// </summary>
		/// <value>The time of creation.</value>
		public float TimeOfCreation { get; set;}
	}



	/// <summary>
	/// Picks the concrete challenge class from the template type that template_id refers to. Only
	/// produce and collect challenges get subclasses; every other type, including an empty one,
	/// gets the plain class, as does an unknown template.
	/// </summary>
	public class VOTimeChallengeConverter : JsonCreationConverter<VOTimeChallenge>
	{
		protected override VOTimeChallenge Create(Type objectType, JObject jObject)
		{
            // The template must already be known to the manager before deserialising, because the
            // chosen class depends on it.
            VOTimeChallengeTemplate template = ServiceLocator.Instance.GetService<ITimeChallengeManager>()
			                                                 .GetTemplate(jObject["template_id"].ToString());
            if (template == null || string.IsNullOrEmpty(template.Type))
            {
                return new VOTimeChallenge();
            }

			if (string.Equals(template.Type, "evolevel"))
			{
				return new VOTimeChallenge();
			}

			if (string.Equals(template.Type, "produce_challenge"))
			{
				return new VOProduceChallenge();
			}

			if (string.Equals(template.Type, "upgrade_building_challenge"))
			{
				return new VOTimeChallenge();
			}

			if (string.Equals(template.Type, "timed_gift_challenge"))
			{
				return new VOTimeChallenge();
			}
			
			if (string.Equals(template.Type, "collect_challenge"))
			{
				return new VOCollectChallenge();
			}
			
			return new VOTimeChallenge();
		}
	}
}
