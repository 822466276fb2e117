/*
 * Shapes server replies for user data, read with Json.NET. ChangeUserNameResponse holds the
 * outcome of a rename, with constants for the known failure states. GetUserResponse maps the full
 * user record and serves as the IUser, energy and friends view of the user. The JsonProperty
 * attributes name the snake_case keys; members without one are matched by their own name.
 * PaymentStoreItemInfo and PaymentItemInfo are the per-item purchase counts inside the two
 * bought-item dictionaries.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Settings;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.User.DataTransfer
{
	public class ChangeUserNameResponse {
		/// <summary>
		/// These are values of the State field, compared against the "state" string that
		/// ChangeUserNameCommand copies in from the reply.
		/// </summary>
		public const string CHANGE_NAME_STATE_USER_EXISTS = "user_exists";
		public const string CHANGE_NAME_STATE_SAME_NAME = "same_name";

		public string Username { get; set; }
		public bool Success { get; set; }
		public string State { get; set; }
	}
	
	public class GetContentLocationResponse
	{
		public string Path;
		public string Host;
		public string AnimationVersion;
	}
	
	/// <summary>
	/// Besides plain data, two members are computed: Username depends on Settings, and MayCheat
	/// depends on Role.
	/// </summary>
	public class GetUserResponse : IUser, Modules.Energy.IEnergyInfo, IUserFriendsInfo {
        
        [JsonProperty("_id")]
		public MongoId Id { get; set; }
		
		[JsonProperty("payment_id")]
		public long PaymentId { get; private set; }

		[JsonProperty("portal_game_unr")]
		public long PortalGameId { get; private set; }
		
        [JsonProperty("server_time")]
        public System.DateTime ServerTime { get; set; }
        
        public UserRole Role { get; set; }

        private string _username;
        [JsonProperty("login")]
        public string Username {
            get {
                // Until Settings.UsernameValidated is true, readers get the localized
                // "username_placeholder" text instead of the stored name, although the setter
                // still stores it. Settings must be set before this getter is read, or it throws a
                // NullReferenceException.
                return Settings.UsernameValidated ? _username : Services.Loca.Get("username_placeholder");
            } set {
                _username = value;
            }
        }

        [JsonProperty("is_intern")] 
        public bool IsIntern;

		/// <summary>
		/// The IUser interface exposes the settings through this explicit member, which returns the
		/// same Settings object as the public property below.
		/// </summary>
		[JsonIgnore] ISettings IUser.Settings => Settings;
        public Settings Settings { get; set; }

        public WarehouseData Warehouse { get; set; }

        public Dictionary<string, float> Statistics { get; set; }

        [JsonProperty("tutorials_todo")]
        public List<string> TutorialsToDo { get; set; }

        public float Energy { get; set; }

        [JsonProperty("max_energy")]
        public float MaxEnergy { get; set; }

        [JsonProperty("unlocked_objects")]
        public HashSet<MongoId> UnlockedObjects { get; set; }

        [JsonProperty("finished_research")]
        public List<MongoId> FinishedResearch { get; set; }

        public int EvoLevel {
			get; set;
		}

        [JsonProperty("story_tasks")]
		public List<Modules.StoryTasks.VOUserStoryTask> StoryTasks { get; set; }

        [JsonProperty("friend_buff_active_time")]
		public EpochTime FriendBuffActiveTime { get; set; }

        [JsonProperty("max_friends")]
		public int MaxFriendSlots { get; set; }

		public bool MayCheat {
			// Only the Admin and Tester roles give true; any other role, including an unset
			// default, gives false.
			get { return Role == UserRole.Admin || Role == UserRole.Tester; }
		}

		[JsonProperty("pending_rewards")]
		public List<Modules.Rewards.VOReward> PendingRewards { get; set; }

		[JsonProperty("time_challenge")] 
		public Alvario.Stonies.Modules.TimeChallenge.VOTimeChallenge TimeChallenge { get; set; }
		
		[JsonProperty("time_challenges")] 
		public List<Alvario.Stonies.Modules.TimeChallenge.VOTimeChallenge> TimeChallenges { get; set; }
		
		[JsonProperty("payment_store_items")] 
		public Dictionary<string, PaymentStoreItemInfo> BoughtItems { get; set; }
		
		[JsonProperty("payment_items")] 
		public Dictionary<string, PaymentItemInfo> BoughtPaymentItems { get; set; }

        [JsonProperty("video_ads")]
        public List<System.DateTime> WatchedVideos { get; set; }

        [JsonProperty("boosts")] 
        public List<global::Quatatia.Modules.Boost.VOBoost> Boosts { get; set; }
    }

	public class PaymentStoreItemInfo
	{
		[JsonProperty("amount:")] 
		public int Amount;
	}

	public class PaymentItemInfo
	{
		[JsonProperty("amount:")] 
		public int Amount;
	}
}
