// Stand-in for the game server: the one account and park of data.json, kept in memory, answering each call
// and each batched command with the fields the client reads, and changing as the commands arrive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Quatatia.Server
{
    /// <summary>
    /// An error the server answers with instead of a result.
    /// </summary>
    public class RpcException : Exception
    {
        public RpcException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    /// <summary>
    /// data.json holds: "account" (login password), "user" (what user.getUser answers), "park" (what
    /// park.getCompleteParkOfUser answers), "prototypes" (park object templates), one entry per
    /// other start call ("constants", "localization", "evo_levels", "products", ...),
    /// "extension_objects" (park objects that come with an extension), "friend_parks" (each friend's
    /// park by the friend's _id) and "content" (manifest).
    /// Premium spends pay with the warehouse product product_currency_premium.
    /// </summary>
    public partial class GameState
    {
        public const string PremiumProduct = "product_currency_premium";
        // The seconds a couple waits for its baby.
        public const long BabyTime = 3600;
        private const int PaymentFault = 1;
        private const int FailureBalance = 2;
        private const int PaymentInvalid = 4;

        // Batched create/update/remove commands name a kind; each kind is one list of the park and
        // the key that holds the object's template id.
        private static readonly Dictionary<string, KeyValuePair<string, string>> Kinds = new Dictionary<string, KeyValuePair<string, string>>
        {
            { "Building", new KeyValuePair<string, string>("buildings", "building_id") },
            { "EventBuilding", new KeyValuePair<string, string>("buildings", "building_id") },
            { "Decoration", new KeyValuePair<string, string>("decoration", "decoration_id") },
            { "Enclosure", new KeyValuePair<string, string>("enclosures", "enclosure_id") },
            { "Field", new KeyValuePair<string, string>("fields", "field_id") },
            { "Container", new KeyValuePair<string, string>("containers", "container_id") },
            { "Construction", new KeyValuePair<string, string>("constructions", "construction_plan_id") },
            { "MaterialSupplier", new KeyValuePair<string, string>("material_suppliers", "material_supplier_id") },
            { "Pets", new KeyValuePair<string, string>("pets", "pets_id") },
            { "RewardPets", new KeyValuePair<string, string>("pets", "pets_id") },
        };

        // Commands for real money, the portal or ads: the stand-in refuses them.
        private static readonly HashSet<string> Refused = new HashSet<string>
        {
            "receiveVideoRewards", "grantStarterPackRewards", "fetchPayment"
        };

        private readonly JsonObject _data;
        private readonly string _baseUrl;

        public GameState(JsonObject data, string baseUrl)
        {
            _data = data;
            _baseUrl = baseUrl;
        }

        public JsonObject Data
        {
            get { return _data; }
        }

        public JsonObject User
        {
            get { return _data["user"].AsObject(); }
        }

        public JsonObject Park
        {
            get { return _data["park"].AsObject(); }
        }

        public bool LoggedIn { get; private set; }

        public static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        public int ProductCount(string productId)
        {
            JsonObject entry = WarehouseEntry(productId);
            return entry == null ? 0 : (int)entry["count"];
        }

        public JsonNode Call(string service, string method, JsonArray args)
        {
            switch ((service ?? string.Empty).ToLowerInvariant() + "." + method)
            {
                case "user.validateVersion":
                    return true;
                case "user.getContentLocation":
                    return new JsonObject
                    {
                        ["Path"] = GameServer.ManifestPath,
                        ["Host"] = _baseUrl,
                        ["AnimationVersion"] = Copy(_data["content"]["animation_version"])
                    };
                case "user.loginAction":
                    LoggedIn = true;
                    return 1;
                case "user.validateLogin":
                    return ValidateLogin(Text(args, 0), Text(args, 1));
                case "user.portalLogin":
                case "user.linkPortalAccount":
                case "user.loginWithSessionId":
                case "user.loginActionSteam":
                    // Portal, session and Steam sign-in are not served.
                    return 0;
                case "user.getUser":
                    User["server_time"] = Now;
                    return Copy(User);
                case "user.changeUserName":
                    return ChangeUserName(Text(args, 0));
                case "user.setLoginPassword":
                    User["login"] = Text(args, 0);
                    _data["account"]["password"] = Text(args, 1);
                    User["settings"]["UsernameValidated"] = true;
                    return 1;
                case "settings.saveSettings":
                    User["settings"] = Copy(args.Count > 0 ? args[0] : null) ?? User["settings"];
                    return true;
                case "settings.changeEmail":
                    bool emailChanged = Text(args, 1) == (string)_data["account"]["password"];
                    if (emailChanged)
                    {
                        _data["account"]["email"] = Text(args, 0);
                    }
                    return new JsonObject { ["Result"] = emailChanged, ["Email"] = Text(args, 0) };
                case "settings.changePassword":
                    bool passwordChanged = Text(args, 0) == (string)_data["account"]["password"];
                    if (passwordChanged)
                    {
                        _data["account"]["password"] = Text(args, 1);
                    }
                    return passwordChanged;
                case "settings.deleteAccount":
                    // The one account of the stand-in stays; the client starts over with a new device login.
                    return Text(args, 0) == (string)_data["account"]["password"];
                case "user.checkLoginExists":
                    return string.IsNullOrEmpty(Text(args, 0)) || Text(args, 0) == (string)User["login"] || _data["friends"].AsArray().Any(f => Str(f["login"]) == Text(args, 0)) ? -2 : 1;
                case "user.getNotifications":
                    return Copy(Notifications);
                case "user.setNotificationFetched":
                    RemoveNotification(Text(args, 0));
                    return Copy(args.Count > 0 ? args[0] : null);
                case "user.getTutorialRewards":
                    return Copy(_data["tutorial_rewards"]);
                case "user.registerTutorialUser":
                    return true;
                case "user.getPaymentConfig":
                    return Copy(_data["payment_config"]);
                case "util.getLocalizationPart":
                    return LocalizationPart(Number(args, 0), Number(args, 1), Text(args, 2), Text(args, 3));
                case "util.getLocalization":
                    return Localization(Text(args, 0), Text(args, 1));
                case "util.getGameConstantsTable":
                    return Copy(_data["constants"]);
                case "util.throwException":
                    Console.Error.WriteLine("[client error] " + Text(args, 1));
                    return true;
                case "evolevels.getEvoLevels":
                    return Copy(_data["evo_levels"]);
                case "products.getProducts":
                    return Copy(_data["products"]);
                case "products.getProductionSlotsForBuilding":
                    return Copy(FindObject("buildings", Text(args, 0))?["production_slots"]) ?? new JsonArray();
                case "extension.getExtensions":
                    return Copy(_data["extensions"]);
                case "employees.getPrototypeInfos":
                    return Copy(_data["employee_prototypes"]);
                case "research.getResearches":
                    return Copy(_data["researches"]);
                case "shop.getShopItems":
                    return Copy(_data["shop_items"]);
                case "storytasks.getStoryTasks":
                    return Copy(_data["story_tasks"]);
                case "gifts.getGiftsProviders":
                    return Copy(_data["gifts_providers"]);
                case "timechallenge.getTimechallengeTemplates":
                    return Copy(_data["timechallenge_templates"]);
                case "timechallenge.collectRewards":
                    return 0;
                case "payment.getPaymentPrototypes":
                    return Copy(_data["payment_prototypes"]);
                case "friends.getFriends":
                    return new JsonObject { ["data"] = new JsonArray(_data["friends"].AsArray().Skip(Number(args, 1)).Take(Number(args, 0)).Select(Copy).ToArray()) };
                case "friends.getFriendSuggestions":
                    return new JsonArray();
                case "friends.getMessages":
                    // The messages of the relation, kept by sendMessage.
                    return Copy(Relation(Text(args, 0))["Messages"] ?? new JsonArray());
                case "friends.createInvite":
                    // The stand-in knows no other player than the friends of data.json.
                    bool isFriend = _data["friends"].AsArray().Any(f => Str(f["login"]) == Text(args, 0));
                    return new JsonObject { ["Success"] = false, ["IsEmail"] = false, ["login"] = Text(args, 0), ["State"] = isFriend ? "Accepted" : "Unknown", ["Email"] = null };
                case "friends.acceptInvite":
                    // The user's entry of the relation accepts; an invite no longer there is gone.
                    JsonNode invite = Relation(Text(args, 0));
                    if (invite == null)
                        return new JsonObject { ["Success"] = false, ["Reason"] = "Deleted" };
                    OwnEntry(invite)["State"] = "Accepted";
                    return new JsonObject { ["Success"] = true };
                case "friends.removeInvite":
                    // The relation ends (an invite declined or deleted, a friend removed): the friend leaves the user's list.
                    JsonNode removed = Relation(Text(args, 0));
                    return removed != null && _data["friends"].AsArray().Remove(removed.Parent);
                case "friends.sendMessage":
                    JsonNode relation = Relation(Text(args, 0));
                    if (relation["Messages"] == null)
                        relation["Messages"] = new JsonArray();
                    relation["Messages"].AsArray().Add(new JsonObject { ["Sender"] = Str(User["_id"]), ["Created"] = Now, ["Message"] = Text(args, 1) });
                    // FriendMessageResult.MESSAGE_RESULT_SUCCESS
                    return 1;
                case "friends.jobDone":
                    HelpFriend(Relation(Text(args, 0)));
                    return new JsonObject { ["granted_points"] = 0, ["invite_id"] = Text(args, 0) };
                case "highscores.getUserHighscores":
                    return Highscores();
                case "construction.getTemplates":
                    return Copy(_data["prototypes"]["constructions"]);
                case "park.getGamePrototypes":
                    JsonObject prototypes = Copy(_data["prototypes"]).AsObject();
                    prototypes["Checksum"] = Checksum(_data["prototypes"]);
                    prototypes["ChecksumMatches"] = Text(args, 0) == (string)prototypes["Checksum"];
                    return prototypes;
                case "park.getCompleteParkOfUser":
                    return CompletePark(Text(args, 0));
                case "batch.executeBatch":
                    return ExecuteBatch(args.Count > 0 ? args[0] as JsonArray : null, Text(args, 1));
                default:
                    throw new RpcException(404, "unknown call " + service + "." + method);
            }
        }

        private JsonNode ValidateLogin(string login, string password)
        {
            if (login != (string)User["login"])
            {
                return -1;
            }
            if (password != (string)_data["account"]["password"])
            {
                return -3;
            }
            LoggedIn = true;
            return 1;
        }

        private JsonNode ChangeUserName(string name)
        {
            if (name == (string)User["login"])
            {
                return new JsonObject { ["username"] = name, ["success"] = false, ["state"] = "same_name" };
            }
            User["login"] = name;
            return new JsonObject { ["username"] = name, ["success"] = true, ["state"] = "changed" };
        }

        /// <summary>
        /// The table of the language (English when it has none) in key order, count entries from
        /// offset; a chunk below count tells the client it has the whole table. The checksum is the
        /// chunk's: when the client's cached copy has it, the client reads that copy.
        /// </summary>
        private JsonNode LocalizationPart(int count, int offset, string language, string checksum)
        {
            JsonObject table = LocalizationTable(language);
            var part = new JsonObject();
            foreach (var entry in table.OrderBy(e => e.Key, StringComparer.Ordinal).Skip(offset).Take(count))
            {
                part[entry.Key] = Copy(entry.Value);
            }
            string sum = Checksum(part);
            return new JsonObject { ["Loca"] = part, ["ChecksumMatches"] = checksum == sum, ["Checksum"] = sum };
        }

        private JsonNode Localization(string key, string language)
        {
            JsonNode value = key != null ? LocalizationTable(language)[key] : null;
            return new JsonObject { ["hash"] = key, ["value"] = value != null ? (string)value : key };
        }

        private JsonObject LocalizationTable(string language)
        {
            JsonObject tables = _data["localization"].AsObject();
            return (language != null && tables[language] != null ? tables[language] : tables["en"]).AsObject();
        }

        private JsonNode CompletePark(string userId)
        {
            if (!string.IsNullOrEmpty(userId) && userId != (string)User["_id"])
            {
                // A friend's park: "friend_parks" in data.json holds one for each friend, by the friend's _id.
                JsonNode friendPark = _data["friend_parks"] != null ? _data["friend_parks"][userId] : null;
                if (friendPark == null)
                {
                    throw new RpcException(2, "unknown user " + userId);
                }
                return new JsonObject { ["park"] = Copy(friendPark) };
            }
            Park["last_sim_update"] = Park["last_sim_update"] ?? Now;
            return new JsonObject { ["park"] = Copy(Park) };
        }

        private JsonNode ExecuteBatch(JsonArray actions, string batchId)
        {
            var results = new JsonArray();
            foreach (JsonNode action in actions ?? new JsonArray())
            {
                bool success;
                JsonNode data;
                try
                {
                    success = Execute(action.AsObject(), out data);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[GameServer] " + Str(action["command_name"]) + " failed: " + e.Message);
                    success = false;
                    data = new JsonObject { ["reason"] = e.Message };
                }
                results.Add(new JsonObject { ["success"] = success, ["data"] = data });
            }
            return new JsonObject { ["batch_id"] = batchId, ["results"] = results };
        }

        /// <summary>
        /// Premium spends (with price_payed) are answered with a PaymentResponse: result 0 after
        /// the price was taken from the premium balance, result 1 (Fault) when the balance is
        /// short, and then nothing else of the command happens.
        /// </summary>
        private bool Execute(JsonObject action, out JsonNode data)
        {
            string name = Str(action["command_name"]);
            if (Refused.Contains(name))
            {
                data = new JsonObject { ["reason"] = "not served by the stand-in" };
                return false;
            }

            // A prime day offer is sold only while the payment config holds it.
            if (name == "buyPrimedayItem" && !_data["payment_config"]["primeday_items"].AsArray().Any(o => Str(o["_id"]) == Str(action["template_id"])))
            {
                data = new JsonObject { ["result"] = PaymentFault, ["error_reason"] = PaymentInvalid, ["exception"] = "no such offer" };
                return true;
            }

            if (action.ContainsKey("price_payed"))
            {
                int price = (int)Math.Ceiling(ToDouble(action["price_payed"]));
                if (ProductCount(PremiumProduct) < price)
                {
                    data = new JsonObject { ["result"] = PaymentFault, ["error_reason"] = FailureBalance, ["exception"] = "premium balance too low" };
                    return true;
                }
                AddProduct(PremiumProduct, -price);
                JsonNode ignored;
                Apply(name, action, out ignored);
                data = new JsonObject { ["result"] = 0 };
                return true;
            }

            return Apply(name, action, out data);
        }

        private bool Apply(string name, JsonObject action, out JsonNode data)
        {
            data = new JsonObject();
            // The workers a command's work_times name leave their place, as the client's UnassignAll frees them.
            foreach (JsonObject worker in Workers(action))
            {
                Unassign(worker);
            }
            switch (name)
            {
                case "updateParkSimulation":
                    Park["last_sim_update"] = Now;
                    SimulateTimeAway(action);
                    AgeEmployees(action);
                    data = new JsonObject { ["payments"] = new JsonArray(), ["gifts_info"] = DailyGift(), ["baby_info"] = AnnounceBaby(), ["time_challenges"] = Copy(User["time_challenges"]) };
                    return true;
                case "timeChallengeUserNotified":
                    // The event starts for the player: its start rewards are granted.
                    GrantRewards(FindById(_data["timechallenge_templates"] as JsonArray, Str(action["template_id"]))["start_rewards"] as JsonArray);
                    UserTimeChallenge(Str(action["template_id"]))["user_notified"] = true;
                    return true;
                case "grantTimeChallengeRewards":
                    // As the client: only an epoch (evolevel) challenge grants its template's rewards on collecting.
                    JsonObject challengeTemplate = FindById(_data["timechallenge_templates"] as JsonArray, Str(action["template_id"]));
                    if (Str(challengeTemplate["type"]) == "evolevel")
                    {
                        GrantRewards(challengeTemplate["rewards"] as JsonArray);
                    }
                    UserTimeChallenge(Str(action["template_id"]))["state"] = 3;
                    return true;
                case "storyTaskDone":
                    string storyTaskId = Str(action["story_task_id"]);
                    JsonObject storyTask = FindById(User["story_tasks"] as JsonArray, storyTaskId, "story_task_id", "Tasks");
                    if (storyTask == null)
                    {
                        storyTask = new JsonObject { ["story_task_id"] = storyTaskId, ["Active"] = true, ["start_count"] = 0 };
                        User["story_tasks"].AsArray().Add(storyTask);
                    }
                    GrantRewards(FindById(_data["story_tasks"]["Templates"] as JsonArray, storyTaskId, "_id", "Tasks")["Rewards"] as JsonArray);
                    storyTask["finished_time"] = Now;
                    return true;
                case "getNotifications":
                    data = Copy(Notifications);
                    return true;
                case "setNotificationFetched":
                    RemoveNotification(Str(action["notification_id"]));
                    data = Copy(action["notification_id"]);
                    return true;
                case "buyItem":
                    JsonNode item = _data["shop_items"].AsArray().FirstOrDefault(i => Str(i["_id"]) == Str(action["item_id"]));
                    foreach (JsonNode reward in item?["Rewards"] as JsonArray ?? new JsonArray())
                    {
                        if (Str(reward["type"]) == "Product")
                        {
                            AddProduct(Str(reward["params"]["product_id"]), int.Parse(Str(reward["params"]["amount"])));
                        }
                        else if (Str(reward["type"]) == "RefillEnergy")
                        {
                            User["energy"] = Copy(User["max_energy"]);
                        }
                    }
                    return item != null;
                case "getFriendNews":
                    data = new JsonObject { ["points"] = new JsonArray(), ["current_invites"] = 0, ["friends_with_messages"] = new JsonArray() };
                    return true;
                case "changeUserName":
                    JsonObject answer = ChangeUserName(Str(action["new_name"])).AsObject();
                    data = new JsonObject { ["state"] = Copy(answer["state"]), ["success"] = Copy(answer["success"]) };
                    return true;
                case "tutorialFinished":
                    RemoveText(User["tutorials_todo"] as JsonArray, Str(action["type"]));
                    JsonObject tutorialReward = FindById(_data["tutorial_rewards"] as JsonArray, Str(action["type"]), "tutorial_id");
                    if (tutorialReward != null)
                    {
                        GrantRewards(tutorialReward["rewards"] as JsonArray);
                    }
                    return true;
                case "createEmployee":
                case "createRewardExtraEmployee":
                case "birthBaby":
                    if (name == "createRewardExtraEmployee")
                    {
                        // The user's pending extra-employee reward is settled by placing the employee.
                        JsonNode pending = User["pending_rewards"].AsArray().FirstOrDefault(r => Str(r["type"]) == "ExtraEmployee");
                        if (pending == null)
                        {
                            return false;
                        }
                        User["pending_rewards"].AsArray().Remove(pending);
                    }
                    JsonObject employee = Copy(action).AsObject();
                    employee.Remove("command_name");
                    employee.Remove("forced_id");
                    employee.Remove("skill_points");
                    employee["_id"] = Copy(action["forced_id"]);
                    // The server lists an employee's clothing slots first, as its data does.
                    JsonArray slots = Field(employee["inventory"], "Slots").AsArray();
                    List<JsonNode> clothingFirst = slots.OrderBy(s => Field(s, "categories").AsArray().Count > 0 ? 0 : 1).ToList();
                    slots.Clear();
                    clothingFirst.ForEach(slots.Add);
                    // As the client does, the newcomer is given its life phase's start age and the longest life span.
                    employee["age"] = Copy(_data["constants"]["employee_life_phase_" + (long)action["lifePhase"] + "_start"]);
                    employee["life_span"] = Copy(_data["constants"]["employee_max_lifespan"]);
                    Park["employees"].AsArray().Add(employee);
                    Park["current_population"] = (int)Park["current_population"] + 1;
                    if (name == "birthBaby")
                    {
                        BirthBaby(employee);
                    }
                    return true;
                case "assignEmployeeToWorkingPlace":
                case "buyWorkingOptionAndAssignToWorkplace":
                    JsonObject assigned = FindObject("employees", Str(action["employee_id"]));
                    assigned["working_place_id"] = Copy(action["working_place_id"]);
                    assigned["working_place_type"] = Copy(action["working_place_type"]);
                    assigned["assigned_time"] = Now;
                    StartPraying(action);
                    return true;
                case "setEmployeeParts":
                    FindObject("employees", Str(action["employee_id"]))["parts"] = Copy(action["parts"]);
                    return true;
                case "unassignEmployeeFromWorkingPlace":
                    Unassign(FindObject("employees", Str(action["employee_id"])));
                    return true;
                case "extendPark":
                    data = ExtendPark(Str(action["extension_id"]), action["used_products"] as JsonArray);
                    return true;
                case "collectPetsReward":
                    data = CollectRandomReward("pets", "pets", Str(action["instance_id"]), Str(action["prototype_id"]));
                    return true;
                case "collectDecorationReward":
                    data = CollectRandomReward("decoration", "decorations", Str(action["instance_id"]), Str(action["prototype_id"]));
                    return true;
                case "finishDecoReward":
                    FindObject("decoration", Str(action["instance_id"]))["next_charge_time"] = Now;
                    return true;
                case "harvestMaterialSupplier":
                case "harvestMaterialSupplierWithoutEnergy":
                    AddProducts(action["products"] as JsonArray, 1);
                    JsonObject supplier = FindObject("material_suppliers", Str(action["instance_id"]));
                    if (supplier != null)
                    {
                        // A worker's harvest takes every quarry left, a friend's help one.
                        supplier["quarries_left"] = name == "harvestMaterialSupplier" ? 0 : Math.Max(0, (int)supplier["quarries_left"] - 1);
                    }
                    // Harvests read the supplier's next random rewards.
                    data = new JsonObject { ["next_rewards"] = new JsonArray() };
                    return true;
                case "harvestMaterialSupplierWithEnergy":
                    // Every quarry left is harvested at once for the energy the client spent.
                    AddProducts(action["products"] as JsonArray, 1);
                    FindObject("material_suppliers", Str(action["instance_id"]))["quarries_left"] = 0;
                    User["energy"] = Math.Max(0, (int)(ToDouble(action["user_energy"]) - ToDouble(action["energy_needed"])));
                    data = new JsonObject { ["next_rewards"] = new JsonArray() };
                    return true;
                case "collectProductsSlot":
                    AddProducts(action["products"] as JsonArray, 1);
                    SetSlot("production_slots", action, null, 0);
                    return true;
                case "cancelProduction":
                    SetSlot("production_slots", action, null, 0);
                    return true;
                case "planProduction":
                    SetSlot("production_slots", action, Copy(action["product_conversion_id"]), (int)action["amount"]);
                    return true;
                case "buyFinishProduction":
                    JsonObject finished = Slot("production_slots", action);
                    finished["completion_time"] = Now;
                    return true;
                case "collectAnimalProducts":
                    WearAnimalFood(action);
                    AddProducts(action["products_changed"] as JsonArray, 1);
                    return true;
                case "harvestField":
                    AddProducts(action["products_changed"] as JsonArray, 1);
                    // The field is empty again, as after cancelSeed.
                    JsonObject harvested = FindObject("fields", Str(action["instance_id"]));
                    harvested["current_seed"] = null;
                    harvested["completion_time"] = null;
                    return true;
                case "collectLoot":
                    AddProducts(action["granted_loot"] as JsonArray, 1);
                    FindAnimal(Str(action["instance_id"]))["Loot"] = null;
                    return true;
                case "startProduction":
                    AddProducts(action["spent_products"] as JsonArray, -1);
                    return true;
                case "buyMissingProducts":
                    foreach (JsonNode added in action["added_products"] as JsonArray ?? new JsonArray())
                    {
                        AddProduct(Str(added["product_id"]), (int)added["amount"]);
                    }
                    return true;
                case "removeProductsFromWarehouse":
                    AddProduct(Str(action["product_id"]), -(int)action["amount"]);
                    return true;
                case "convertProductToFood":
                    double food = ToDouble(Park["current_food"]) + ToDouble(ProductTemplate(Str(action["product_id"]))["food_value"]) * (int)action["amount"];
                    Park["current_food"] = Math.Min(food, ToDouble(Park["max_food"]));
                    AddProduct(Str(action["product_id"]), -(int)action["amount"]);
                    return true;
                case "usePotion":
                    AddProduct(Str(action["product_id"]), -(int)action["amount"]);
                    foreach (JsonNode effect in ProductTemplate(Str(action["product_id"]))["potion_effects"] as JsonArray ?? new JsonArray())
                    {
                        if (Str(effect["type"]) == "Energy")
                        {
                            User["energy"] = Math.Min((int)User["max_energy"], (int)User["energy"] + (int)ToDouble(effect["amount"]) * (int)action["amount"]);
                        }
                    }
                    return true;
                case "convertProduct":
                    JsonNode convertible = ProductTemplate(Str(action["product_id"]))["convertible_info"];
                    int input = (int)action["input"];
                    AddProduct(Str(action["product_id"]), -input);
                    AddProduct(Str(convertible["result"]), input / (int)convertible["required_amount"] * (int)convertible["result_amount"]);
                    return true;
                case "addMaterialToConstruction":
                    AddProduct(Str(action["product_id"]), -(int)action["amount"]);
                    return true;
                case "buyWarehouseSpace":
                    JsonObject warehouse = User["warehouse"].AsObject();
                    warehouse["max_space"] = (int)warehouse["max_space"] + (int)_data["constants"]["buy_warehouse_space_size"];
                    warehouse["space_bought"] = (int)warehouse["space_bought"] + 1;
                    return true;
                case "buyRefillEnergy":
                    User["energy"] = Copy(User["max_energy"]);
                    return true;
                case "buyRefillFood":
                    Park["current_food"] = Copy(Park["max_food"]);
                    return true;
                case "buyIncreaseMaxFood":
                    Park["max_food"] = ToDouble(Park["max_food"]) + (int)_data["constants"]["buy_foodbar_space_size"];
                    Park["current_food"] = Copy(Park["max_food"]);
                    return true;
                case "completeFriendJobs":
                    // The friend's jobs bought done: the user's entry of their relation records the help.
                    HelpFriend(_data["friends"].AsArray().First(f => Str(f["_id"]) == Str(action["friend_id"]))["Relation"]);
                    return true;
                case "completeAllFriendJobs":
                    foreach (JsonNode friendRelation in _data["friends"].AsArray().Select(f => f["Relation"]).Where(r => r["Friends"].AsArray().All(e => Str(e["State"]) == "Accepted")).ToList())
                        HelpFriend(friendRelation);
                    return true;
                case "fetchCollectedPoints":
                case "fetchReceivedPoints":
                    AddProduct("product_friend_point", (int)ToDouble(action["amount"]));
                    return true;
                case "extendMaxFriendSlots":
                    User["max_friends"] = (int)User["max_friends"] + 1;
                    return true;
                case "cancelConstruction":
                    RemoveObject("constructions", Str(action["instance_id"]));
                    return true;
                case "planUpgrade":
                    JsonObject upgradable = FindObject("buildings", Str(action["instance_id"]));
                    upgradable["upgrades"] = upgradable["upgrades"] ?? new JsonArray();
                    if (Upgrade(action) == null)
                    {
                        upgradable["upgrades"].AsArray().Add(new JsonObject { ["upgrade_id"] = Str(action["upgrade_id"]), ["completion_time"] = null, ["work_bonus"] = 0, ["working_option"] = null, ["Planned"] = true, ["Started"] = false, ["Finished"] = false });
                    }
                    return true;
                case "startUpgrade":
                    StartUpgrade(action);
                    return true;
                case "finishUpgrade":
                    FinishUpgrade(action);
                    return true;
                case "cancelUpgrade":
                case "abortUpgrade":
                    FindObject("buildings", Str(action["instance_id"]))["upgrades"].AsArray().Remove(Upgrade(action));
                    return true;
                case "buyAccelerateUpgrade":
                    Upgrade(action)["completion_time"] = Now;
                    return true;
                case "createBuilding":
                    StorageSpace(Str(action["prototype_id"]), 1);
                    break;
                case "removeBuilding":
                    StorageSpace(Str(FindObject("buildings", Str(action["instance_id"]))?["building_id"]), -1);
                    break;
                case "collectDecorationTimeSkipReward":
                    TimeSkip(FindObject("decoration", Str(action["instance_id"])), FindObject("buildings", Str(action["target_instance_id"])));
                    return true;
                case "addSeed":
                    JsonObject seeded = FindObject("fields", Str(action["instance_id"]));
                    AddProduct(Str(action["product_id"]), -(int)action["amount"]);
                    seeded["current_seed"] = Copy(action["product_id"]);
                    seeded["completion_time"] = null;
                    return true;
                case "buyAccelerateSeed":
                    FindObject("fields", Str(action["instance_id"]))["completion_time"] = Now;
                    return true;
                case "cancelSeed":
                    JsonObject unseeded = FindObject("fields", Str(action["instance_id"]));
                    unseeded["current_seed"] = null;
                    unseeded["completion_time"] = null;
                    return true;
                case "planResearch":
                    JsonObject planned = Slot("research_slots", action);
                    planned["research_id"] = Copy(action["research_id"]);
                    SetField(planned, "Planned", true);
                    return true;
                case "startResearch":
                    AddProducts(action["spent_products"] as JsonArray, -1);
                    JsonObject researching = Slot("research_slots", action);
                    researching["research_id"] = Copy(action["research_id"]);
                    researching["completion_time"] = null;
                    SetField(researching, "Started", true);
                    return true;
                case "finishResearch":
                    FinishResearch(Slot("research_slots", action));
                    return true;
                case "cancelResearch":
                    JsonObject cancelled = Slot("research_slots", action);
                    cancelled["research_id"] = null;
                    EndWork(cancelled);
                    return true;
                case "buyFinishResearch":
                    Slot("research_slots", action)["completion_time"] = Now;
                    return true;
                case "buyAccelerateHarvest":
                    FindObject("material_suppliers", Str(action["instance_id"]))["quarry_completion_delta_time"] = Now;
                    return true;
                case "swapMaterialSupplierQuarries":
                    JsonObject supplierA = FindObject("material_suppliers", Str(action["instance_id_a"]));
                    JsonObject supplierB = FindObject("material_suppliers", Str(action["instance_id_b"]));
                    JsonNode quarries = Copy(supplierA["quarries_left"]);
                    supplierA["quarries_left"] = Copy(supplierB["quarries_left"]);
                    supplierB["quarries_left"] = quarries;
                    return true;
                case "finishPraying":
                case "cancelPraying":
                    JsonObject praying = FindObject("buildings", Str(action["building_instance_id"]))["praying_slot"].AsObject();
                    praying["completion_time"] = null;
                    SetField(praying, "Started", false);
                    if (name == "finishPraying")
                    {
                        AddProduct("product_premium_shard", (int)_data["constants"]["pray_reward"]);
                    }
                    return true;
                case "convertPotion":
                    ConvertPotion(Str(action["product_id"]), Str(action["instance_id"]));
                    return true;
                case "improveSkills":
                    ImproveSkills(FindObject("employees", Str(action["instance_id"])), action["changed_skills"].AsArray());
                    return true;
                case "equipToEmployeeInventorySlot":
                case "exchangeEquipmentWithWarehouse":
                    JsonObject equipped = InventorySlot(action);
                    JsonNode previous = Field(equipped, "Equipment");
                    TakeEquipment(equipped, Str(action["equipment_template_id"]));
                    if (name == "exchangeEquipmentWithWarehouse")
                    {
                        MoveToWarehouse(previous);
                    }
                    DyeClothing(equipped, Str(action["equipment_template_id"]), name == "exchangeEquipmentWithWarehouse");
                    return true;
                case "removeFromEmployeeInventorySlot":
                case "lockInventorySlot":
                    JsonObject emptied = InventorySlot(action);
                    if (name == "lockInventorySlot")
                    {
                        SetField(emptied, "Locked", true);
                    }
                    if (Field(emptied, "Equipment") != null)
                    {
                        MoveToWarehouse(Field(emptied, "Equipment"));
                        SetField(emptied, "Equipment", null);
                        emptied["dye_color"] = "None";
                    }
                    return true;
                case "unlockInventorySlot":
                case "buyNextInventorySlot":
                    SetField(InventorySlot(action), "Locked", false);
                    return true;
                case "repairEquipment":
                    SetField(Field(InventorySlot(action), "Equipment").AsObject(), "Durability", Copy(ProductTemplate(Str(action["equipment_id"]))["durability"]));
                    return true;
                case "dyeSlot":
                    AddProduct(Str(action["dye_id"]), -1);
                    InventorySlot(action)["dye_color"] = Copy(ProductTemplate(Str(action["dye_id"]))["dyeing"]["color"]);
                    return true;
                case "planRepair":
                    SetField(RepairSlot(action), "Planned", true);
                    return true;
                case "startRepair":
                    AddProducts(action["spent_products"] as JsonArray, -1);
                    SetField(RepairSlot(action), "Started", true);
                    SetField(RepairSlot(action), "Planned", false);
                    return true;
                case "addProductToRepairSlot":
                    TakeEquipment(RepairEquipmentSlot(action), Str(action["equipment_template_id"]));
                    return true;
                case "removeProductFromRepairSlot":
                    MoveToWarehouse(Field(RepairEquipmentSlot(action), "Equipment"));
                    SetField(RepairEquipmentSlot(action), "Equipment", null);
                    return true;
                case "collectRepairSlot":
                    foreach (JsonNode repaired in action["equipment_slots"] as JsonArray ?? new JsonArray())
                    {
                        MoveToWarehouse(repaired);
                    }
                    foreach (JsonNode equipmentSlot in RepairSlot(action)["equipment_slots"] as JsonArray ?? new JsonArray())
                    {
                        SetField(equipmentSlot.AsObject(), "Equipment", null);
                    }
                    EndWork(RepairSlot(action));
                    return true;
                case "cancelRepair":
                    EndWork(RepairSlot(action));
                    return true;
                case "buyFinishRepair":
                    RepairSlot(action)["completion_time"] = Now;
                    return true;
                case "buyNextRepairEquipmentSlot":
                    SetField(RepairEquipmentSlot(action), "Locked", false);
                    return true;
                case "assignToLivingPlace":
                case "startFamily":
                    JsonObject family = AssignToLivingPlace(FindObject("buildings", Str(action["building_instance_id"])), action["employee_ids"].AsArray());
                    if (name == "startFamily")
                    {
                        family["baby_count"] = 0;
                        SetField(family, "Couple", Copy(action["employee_ids"]));
                    }
                    return true;
                case "confirmBabyBirth":
                    JsonObject named = FamilyInfo(FindObject("buildings", Str(action["building_instance_id"])));
                    named["baby_name_id"] = Copy(action["baby_name_id"]);
                    named["baby_gender"] = Copy(action["baby_gender"]);
                    return true;
                case "buyShuffleName":
                    // The price is all: the client draws the baby's new name and confirms it with confirmBabyBirth.
                    return true;
                case "buyFinishBabyBirth":
                    FamilyInfo(FindObject("buildings", Str(action["instance_id"])))["baby_completion_time"] = Now;
                    return true;
                case "chargeBuildingWithEnergy":
                    JsonObject building = FindObject("buildings", Str(action["building_instance_id"]));
                    if (building != null)
                    {
                        building["charged"] = true;
                        // The charge takes the energy the building's extension costs.
                        JsonObject extension = FindById(_data["extensions"] as JsonArray, Str(building["extension_id"]));
                        User["energy"] = Math.Max(0, (int)User["energy"] - (extension != null ? (int)extension["energy_cost"] : 0));
                    }
                    return true;
            }

            if (ApplyMore(name, action, ref data))
            {
                return true;
            }
            return ApplyParkObjectCommand(name, action, ref data);
        }

        /// <summary>
        /// create&lt;Kind&gt;, update&lt;Kind&gt; and remove&lt;Kind&gt;; any other command is
        /// accepted without a change.
        /// </summary>
        private bool ApplyParkObjectCommand(string name, JsonObject action, ref JsonNode data)
        {
            foreach (string verb in new[] { "create", "update", "remove" })
            {
                KeyValuePair<string, string> kind;
                if (!name.StartsWith(verb, StringComparison.Ordinal) || !Kinds.TryGetValue(name.Substring(verb.Length), out kind))
                {
                    continue;
                }
                JsonArray list = ParkList(kind.Key);
                if (verb == "create")
                {
                    var created = new JsonObject
                    {
                        ["_id"] = Copy(action["forced_id"]),
                        [kind.Value] = Copy(action["prototype_id"]),
                        ["cell_x"] = Copy(action["cell_x"]),
                        ["cell_y"] = Copy(action["cell_y"]),
                        ["rotation"] = Copy(action["rotation"]),
                        ["scale"] = Copy(action["scale"]),
                        ["flipped"] = false
                    };
                    list.Add(created);
                    if (action["construction_id"] != null)
                    {
                        RemoveObject("constructions", Str(action["construction_id"]));
                    }
                    // Decorations and pets answer when their next reward is due.
                    data = new JsonObject { ["next_charge_time"] = Now + 3600, ["next_rewards"] = new JsonArray(), ["times_used"] = 0 };
                    if (kind.Key == "decoration")
                    {
                        // A decoration draws its first reward from its template and is due after its charge time.
                        JsonObject template = FindById(_data["prototypes"]["decorations"] as JsonArray, Str(action["prototype_id"]));
                        JsonArray possible = template["possible_rewards"] as JsonArray ?? new JsonArray();
                        created["next_rewards"] = possible.Count > 0 ? new JsonArray(Copy(possible[0])) : new JsonArray();
                        created["next_charge_time"] = Now + (int)template["charge_time"];
                        created["times_used"] = 0;
                        data = new JsonObject { ["next_charge_time"] = Copy(created["next_charge_time"]), ["next_rewards"] = Copy(created["next_rewards"]), ["times_used"] = 0 };
                    }
                }
                else if (verb == "update")
                {
                    JsonObject target = FindObject(kind.Key, Str(action["instance_id"]));
                    if (target == null)
                    {
                        return false;
                    }
                    foreach (string key in new[] { "cell_x", "cell_y", "rotation", "scale", "flipped" })
                    {
                        if (action[key] != null)
                        {
                            target[key] = Copy(action[key]);
                        }
                    }
                }
                else
                {
                    return RemoveObject(kind.Key, Str(action["instance_id"]));
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Unlocks the extension and answers with it and the park objects that come with it
        /// ("extension_objects" in data.json), in the lists of a park.
        /// </summary>
        private JsonNode ExtendPark(string extensionId, JsonArray usedProducts)
        {
            AddProducts(usedProducts, -1);
            JsonArray unlocked = Park["unlocked_extensions"].AsArray();
            if (!unlocked.Any(e => (string)e == extensionId))
            {
                unlocked.Add(extensionId);
            }

            var answer = new JsonObject { ["extension_id"] = extensionId };
            foreach (string list in new[] { "buildings", "decoration", "enclosures", "material_suppliers", "constructions", "fields", "animals", "pets", "containers" })
            {
                answer[list] = new JsonArray();
            }
            JsonNode objects = _data["extension_objects"] != null ? _data["extension_objects"][extensionId] : null;
            if (objects != null)
            {
                foreach (var entry in objects.AsObject())
                {
                    foreach (JsonNode parkObject in entry.Value.AsArray())
                    {
                        answer[entry.Key].AsArray().Add(Copy(parkObject));
                        ParkList(entry.Key).Add(Copy(parkObject));
                    }
                }
                _data["extension_objects"].AsObject().Remove(extensionId);
            }
            return answer;
        }

        /// <summary>
        /// The slot (slot_id) of the building (building_instance_id) in the building's list of slots.
        /// </summary>
        private JsonObject Slot(string slots, JsonObject action)
        {
            JsonObject building = FindObject("buildings", Str(action["building_instance_id"]));
            string slotId = Str(action["slot_id"]);
            return building[slots].AsArray().Select(o => o.AsObject()).First(o => Str(o["_id"]) == slotId);
        }

        private void SetSlot(string slots, JsonObject action, JsonNode conversionId, int quantity)
        {
            JsonObject slot = Slot(slots, action);
            slot["product_conversion_id"] = conversionId;
            slot["Quantity"] = quantity;
            slot["completion_time"] = null;
        }

        /// <summary>
        /// A key of a stored object as the client's binding finds it: names that the client's
        /// classes carry without a JSON name (Locked, Started, Equipment, Durability ...) match
        /// in any case.
        /// </summary>
        private static JsonNode Field(JsonNode node, string name)
        {
            return node.AsObject().FirstOrDefault(e => string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        private static void SetField(JsonObject node, string name, JsonNode value)
        {
            string key = node.Select(e => e.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            node[key ?? name] = value;
        }

        /// <summary>
        /// A research or repair slot's work ends: no completion time, neither started nor planned.
        /// </summary>
        private static void EndWork(JsonObject slot)
        {
            slot["completion_time"] = null;
            SetField(slot, "Started", false);
            SetField(slot, "Planned", false);
        }

        /// <summary>
        /// The building's (instance_id) upgrade of upgrade_id.
        /// </summary>
        private JsonObject Upgrade(JsonObject action)
        {
            JsonArray upgrades = FindObject("buildings", Str(action["instance_id"]))["upgrades"] as JsonArray ?? new JsonArray();
            return upgrades.Select(u => u.AsObject()).FirstOrDefault(u => Str(u["upgrade_id"]) == Str(action["upgrade_id"]));
        }

        private JsonObject UpgradeTemplate(JsonObject building, string upgradeId)
        {
            JsonObject template = FindById(_data["prototypes"]["buildings"] as JsonArray, Str(building["building_id"]));
            return template["upgrades"].AsArray().Select(u => u.AsObject()).First(u => Str(Field(u, "Id")) == upgradeId);
        }

        /// <summary>
        /// The upgrade's products are taken and the building's current upgrade (the first planned
        /// or started one) is started.
        /// </summary>
        private void StartUpgrade(JsonObject action)
        {
            JsonObject building = FindObject("buildings", Str(action["instance_id"]));
            foreach (JsonNode required in UpgradeTemplate(building, Str(action["upgrade_id"]))["required_products"] as JsonArray ?? new JsonArray())
            {
                AddProduct(Str(required["product_id"]), -(int)ToDouble(Field(required, "Amount")));
            }
            JsonObject current = building["upgrades"].AsArray().Select(u => u.AsObject())
                .First(u => (bool?)Field(u, "Planned") == true || (bool?)Field(u, "Started") == true);
            SetField(current, "Planned", false);
            SetField(current, "Started", true);
        }

        /// <summary>
        /// The upgrade is finished and the building takes its stage and its boni: upgrade
        /// production slots unlocked, the production cap raised on the building and its slots,
        /// the user's maximum energy raised, the experience factor set for the building and the
        /// employees who live in it.
        /// </summary>
        private void FinishUpgrade(JsonObject action)
        {
            JsonObject building = FindObject("buildings", Str(action["instance_id"]));
            JsonObject upgrade = Upgrade(action);
            upgrade["completion_time"] = null;
            SetField(upgrade, "Finished", true);
            SetField(upgrade, "Started", false);
            JsonObject template = UpgradeTemplate(building, Str(action["upgrade_id"]));
            building["upgrade_stage"] = Copy(Field(template, "Stage"));
            foreach (JsonNode bonus in template["upgrade_boni"] as JsonArray ?? new JsonArray())
            {
                double amount = ToDouble(Field(bonus, "Amount"));
                JsonArray slots = building["production_slots"] as JsonArray ?? new JsonArray();
                switch (Str(Field(bonus, "Type")))
                {
                    case "production_slot":
                        int unlock = (int)amount;
                        foreach (JsonObject slot in slots.Select(o => o.AsObject()))
                        {
                            string type = Str(Field(slot, "Type"));
                            if ((bool?)Field(slot, "Locked") == true && (type == "1" || string.Equals(type, "Upgrade", StringComparison.OrdinalIgnoreCase)))
                            {
                                SetField(slot, "Locked", false);
                                unlock--;
                            }
                            if (unlock == 0)
                            {
                                break;
                            }
                        }
                        break;
                    case "production_cap":
                        building["cur_max_production"] = (int)ToDouble(building["cur_max_production"] ?? 0) + (int)amount;
                        foreach (JsonObject slot in slots.Select(o => o.AsObject()))
                        {
                            slot["max_production"] = Copy(building["cur_max_production"]);
                        }
                        break;
                    case "energy_cap":
                        User["max_energy"] = (int)User["max_energy"] + (int)amount;
                        break;
                    case "experience_factor":
                        building["experience_factor"] = amount;
                        foreach (JsonNode id in building["family_info"] != null ? Field(building["family_info"], "Employees") as JsonArray ?? new JsonArray() : new JsonArray())
                        {
                            Experience(FindObject("employees", Str(id)))["bonus_factor"] = amount;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A storage building raises (sign 1) or lowers (sign -1) the warehouse's max_space by its space.
        /// </summary>
        private void StorageSpace(string buildingId, int sign)
        {
            JsonObject template = FindById(_data["prototypes"]["buildings"] as JsonArray, buildingId);
            if (template != null && Str(template["building_type"]) == "storage")
            {
                JsonObject warehouse = User["warehouse"].AsObject();
                warehouse["max_space"] = (int)warehouse["max_space"] + sign * (int)template["storage_space"];
            }
        }

        /// <summary>
        /// A time-skip decoration's reward shortens the living place's wait for its baby to the
        /// reward's time_factor of the time left and adds its baby_skill_points.
        /// </summary>
        private void TimeSkip(JsonObject decoration, JsonObject target)
        {
            JsonNode parameters = decoration["next_rewards"][0]["params"];
            JsonNode family = target["family_info"];
            if (family != null && family["baby_completion_time"] != null && (long)ToDouble(family["baby_completion_time"]) > Now)
            {
                long completion = (long)ToDouble(family["baby_completion_time"]);
                family["baby_completion_time"] = completion - (long)((completion - Now) * (1 - ToDouble(parameters["time_factor"])));
                family["baby_skill_points"] = (long)ToDouble(family["baby_skill_points"] ?? 0) + (long)ToDouble(parameters["baby_skill_points"]);
            }
            decoration["times_used"] = (decoration["times_used"] != null ? (int)decoration["times_used"] : 0) + 1;
        }

        /// <summary>
        /// An employee sent to a praying slot (working_place_id) prays: the slot is started and its completion time
        /// set as the client's WorkingPlace.UpdateWorkTime sets it, the work left (the pray_time constant when no
        /// prayer runs; praying has no working options and the data no boosts) at the place's new work_bonus.
        /// </summary>
        private void StartPraying(JsonObject action)
        {
            JsonObject slot = ParkList("buildings").Select(b => b["praying_slot"] as JsonObject).FirstOrDefault(p => p != null && Str(p["_id"]) == Str(action["working_place_id"]));
            if (slot == null)
            {
                return;
            }
            double bonus = ToDouble(action["work_bonus"]);
            double left = slot["completion_time"] != null ? ToDouble(slot["completion_time"]) - Now : 0;
            double work = left > 0 && ToDouble(slot["work_bonus"]) > 0 ? left * ToDouble(slot["work_bonus"]) : ToDouble(_data["constants"]["pray_time"]);
            SetField(slot, "Started", true);
            slot["work_bonus"] = bonus;
            slot["completion_time"] = Now + (long)Math.Ceiling(work / bonus);
        }

        /// <summary>
        /// The employees a command's work_times name.
        /// </summary>
        private IEnumerable<JsonObject> Workers(JsonObject action)
        {
            return (action["work_times"] as JsonArray ?? new JsonArray()).Select(work => FindObject("employees", Str(work["employee_id"])));
        }

        /// <summary>
        /// The employee leaves its working place.
        /// </summary>
        private static void Unassign(JsonObject employee)
        {
            employee["working_place_id"] = null;
            employee["working_place_type"] = null;
            employee["assigned_time"] = null;
        }

        /// <summary>
        /// The research is the user's and its rewards are granted; the slot is free again.
        /// </summary>
        private void FinishResearch(JsonObject slot)
        {
            string researchId = Str(slot["research_id"]);
            if (!User["finished_research"].AsArray().Any(r => Str(r) == researchId))
            {
                User["finished_research"].AsArray().Add(researchId);
            }
            GrantRewards(Field(FindById(_data["researches"] as JsonArray, researchId), "Rewards") as JsonArray);
            slot["research_id"] = null;
            EndWork(slot);
        }

        /// <summary>
        /// A potion used on a material supplier or on a building's production slot: time skips
        /// take seconds (Absolute) or a percentage of the time left (Relative) off a running
        /// completion, output boosts add to the slot's quantity; the potion is used up.
        /// </summary>
        private void ConvertPotion(string productId, string instanceId)
        {
            JsonObject supplier = FindObject("material_suppliers", instanceId);
            JsonObject target = supplier ?? (FindObject("buildings", instanceId)["production_slots"][0]).AsObject();
            string completionKey = supplier != null ? "quarry_completion_delta_time" : "completion_time";
            foreach (JsonNode effect in ProductTemplate(productId)["potion_effects"] as JsonArray ?? new JsonArray())
            {
                double amount = ToDouble(effect["amount"]);
                bool absolute = Str(effect["mode"]) == "Absolute" || Str(effect["mode"]) == "1";
                if (Str(effect["type"]) == "TimeSkip" && target[completionKey] != null && (long)ToDouble(target[completionKey]) > Now)
                {
                    long completion = (long)ToDouble(target[completionKey]);
                    target[completionKey] = completion - (long)(absolute ? amount : (completion - Now) * amount / 100);
                }
                else if (Str(effect["type"]) == "Output" && supplier == null)
                {
                    int quantity = (int)ToDouble(Field(target, "Quantity"));
                    SetField(target, "Quantity", quantity + (absolute ? (int)amount : (int)Math.Ceiling(quantity * amount / 100)));
                }
            }
            target["potion_ids"] = target["potion_ids"] ?? new JsonArray();
            target["potion_ids"].AsArray().Add(productId);
            AddProduct(productId, -1);
        }

        /// <summary>
        /// Each changed skill takes its new level; every level gained costs the employee one skill point.
        /// </summary>
        private void ImproveSkills(JsonObject employee, JsonArray changedSkills)
        {
            employee["skills"] = employee["skills"] ?? new JsonArray();
            int used = 0;
            foreach (JsonNode changed in changedSkills)
            {
                JsonNode skill = employee["skills"].AsArray().FirstOrDefault(k => Str(k["skill_id"]) == Str(Field(changed, "Id")));
                if (skill == null)
                {
                    skill = new JsonObject { ["skill_id"] = Str(Field(changed, "Id")), ["level"] = 0 };
                    employee["skills"].AsArray().Add(skill);
                }
                used += (int)Field(changed, "Level") - (int)skill["level"];
                skill["level"] = (int)Field(changed, "Level");
            }
            Experience(employee)["points"] = (int)ToDouble(employee["experience"]["points"]) - used;
        }

        /// <summary>
        /// The employee's inventory slot (slot_id) of the employee (employee_id).
        /// </summary>
        private JsonObject InventorySlot(JsonObject action)
        {
            JsonNode inventory = FindObject("employees", Str(action["employee_id"]))["inventory"];
            return Field(inventory, "Slots").AsArray().Select(o => o.AsObject()).First(o => Str(o["_id"]) == Str(action["slot_id"]));
        }

        /// <summary>
        /// The animal food the collect's workers (work_times) carry wears by the animal's collect units, as the client
        /// wears it (their other gear by the collect's durability_loss, 0 in the data).
        /// </summary>
        private void WearAnimalFood(JsonObject action)
        {
            double units = ToDouble(AnimalTemplate(FindAnimal(Str(action["instance_id"])))["collect_info"]["durability_loss_units"]);
            foreach (JsonObject worker in Workers(action))
            {
                foreach (JsonNode slot in Field(worker["inventory"], "Slots").AsArray())
                {
                    JsonNode equipment = Field(slot, "Equipment");
                    if (equipment != null && ProductTemplate(Str(equipment["equipment_id"]))["animal_food_types"] != null)
                    {
                        SetField(equipment.AsObject(), "Durability", Math.Max(0, ToDouble(Field(equipment, "Durability")) - units));
                    }
                }
            }
        }

        /// <summary>
        /// The repair slot (repair_slot_id, or slot_id) of the building (building_instance_id).
        /// </summary>
        private JsonObject RepairSlot(JsonObject action)
        {
            string slotId = Str(action["repair_slot_id"] ?? action["slot_id"]);
            JsonObject building = FindObject("buildings", Str(action["building_instance_id"]));
            return building["repair_slots"].AsArray().Select(o => o.AsObject()).First(o => Str(o["_id"]) == slotId);
        }

        private JsonObject RepairEquipmentSlot(JsonObject action)
        {
            return RepairSlot(action)["equipment_slots"].AsArray().Select(o => o.AsObject()).First(o => Str(o["_id"]) == Str(action["equipment_slot_id"]));
        }

        /// <summary>
        /// One piece of the warehouse's equipment goes into the slot with the warehouse stack's durability.
        /// </summary>
        private void TakeEquipment(JsonObject slot, string equipmentId)
        {
            JsonObject stack = WarehouseEntry(equipmentId);
            JsonNode durability = stack != null && stack["durability"] != null ? stack["durability"] : ProductTemplate(equipmentId)["durability"];
            SetField(slot, "Equipment", new JsonObject { ["equipment_id"] = equipmentId, ["Durability"] = Copy(durability) });
            AddProduct(equipmentId, -1);
        }

        /// <summary>
        /// Clothing dyed in its template takes the dye's colour; on an exchange, undyed clothing
        /// leaves the slot without colour.
        /// </summary>
        private void DyeClothing(JsonObject slot, string equipmentId, bool exchange)
        {
            JsonArray clothing = ProductTemplate(equipmentId)["clothing"] as JsonArray;
            string dyeId = clothing != null && clothing.Count > 0 ? Str(clothing[0]["dye_id"]) : null;
            if (!string.IsNullOrEmpty(dyeId))
            {
                slot["dye_color"] = Copy(ProductTemplate(dyeId)["dyeing"]["color"]);
            }
            else if (clothing != null && exchange)
            {
                slot["dye_color"] = "None";
            }
        }

        /// <summary>
        /// Equipment with durability left goes back to the warehouse; the stack's durability
        /// becomes the count-weighted average.
        /// </summary>
        private void MoveToWarehouse(JsonNode equipment)
        {
            double durability = ToDouble(Field(equipment, "Durability"));
            if (durability > 0)
            {
                string equipmentId = Str(equipment["equipment_id"]);
                int count = ProductCount(equipmentId);
                JsonNode old = WarehouseEntry(equipmentId)?["durability"];
                AddProduct(equipmentId, 1);
                WarehouseEntry(equipmentId)["durability"] = count == 0 || old == null ? durability : (ToDouble(old) * count + durability) / (count + 1);
            }
        }

        /// <summary>
        /// The employee's experience; an employee created without one starts at none.
        /// </summary>
        private static JsonObject Experience(JsonObject employee)
        {
            if (employee["experience"] == null)
            {
                employee["experience"] = new JsonObject { ["current"] = 0, ["points"] = 0, ["points_total"] = 0, ["bonus_factor"] = 1 };
            }
            return employee["experience"].AsObject();
        }

        private JsonObject FamilyInfo(JsonObject house)
        {
            if (house["family_info"] == null)
            {
                house["family_info"] = new JsonObject { ["Employees"] = new JsonArray(), ["Couple"] = new JsonArray(), ["baby_completion_time"] = null, ["baby_count"] = 0, ["baby_skill_points"] = 0, ["baby_name_id"] = null };
            }
            return house["family_info"].AsObject();
        }

        /// <summary>
        /// The employees move into the house: out of their old house's family, into this one's,
        /// with the house's experience factor (the template's bonus_factor when it has none).
        /// </summary>
        private JsonObject AssignToLivingPlace(JsonObject house, JsonArray employeeIds)
        {
            JsonObject family = FamilyInfo(house);
            double factor = house["experience_factor"] != null && ToDouble(house["experience_factor"]) > 0
                ? ToDouble(house["experience_factor"])
                : ToDouble(FindById(_data["prototypes"]["buildings"] as JsonArray, Str(house["building_id"]))["bonus_factor"]);
            foreach (JsonNode id in employeeIds)
            {
                JsonObject employee = FindObject("employees", Str(id));
                JsonObject oldHouse = employee["living_place_id"] != null ? FindObject("buildings", Str(employee["living_place_id"])) : null;
                if (oldHouse != null)
                {
                    JsonArray members = Field(FamilyInfo(oldHouse), "Employees").AsArray();
                    members.Remove(members.FirstOrDefault(m => Str(m) == Str(id)));
                }
                Field(family, "Employees").AsArray().Add(Str(id));
                employee["living_place_id"] = Copy(house["_id"]);
                Experience(employee)["bonus_factor"] = factor;
            }
            return family;
        }

        /// <summary>
        /// A couple that has had no baby and waits for none is expecting one now (one a couple here): the
        /// wait of BabyTime seconds starts, the population counts the baby; the simulation's answer tells
        /// the client (baby_info), else null.
        /// </summary>
        private JsonNode AnnounceBaby()
        {
            JsonObject family = ParkList("buildings").Select(b => b["family_info"] as JsonObject)
                .FirstOrDefault(f => f != null && (Field(f, "Couple") as JsonArray)?.Count == 2 && f["baby_completion_time"] == null && (int)ToDouble(f["baby_count"] ?? 0) == 0);
            if (family == null)
            {
                return null;
            }
            family["baby_completion_time"] = Now + BabyTime;
            family["baby_count"] = 1;
            family["baby_skill_points"] = 0;
            Park["current_population"] = (int)Park["current_population"] + 1;
            string house = Str(ParkList("buildings").First(b => b["family_info"] == family)["_id"]);
            return new JsonObject { ["BuildingInstanceId"] = house, ["baby_completion_time"] = Copy(family["baby_completion_time"]), ["baby_skill_points"] = 0 };
        }

        /// <summary>
        /// The baby born in its family's house: its parents (the grown-ups there), its home, the
        /// family's skill points; the family waits for no baby now. The population was counted
        /// when the baby was announced.
        /// </summary>
        private void BirthBaby(JsonObject baby)
        {
            JsonObject house = FindObject("buildings", Str(baby["building_instance_id"]));
            JsonObject family = FamilyInfo(house);
            baby.Remove("building_instance_id");
            Park["current_population"] = (int)Park["current_population"] - 1;
            baby["parents"] = new JsonArray(Field(family, "Employees").AsArray().Where(id => (int)ToDouble(FindObject("employees", Str(id))["lifePhase"]) == 3).Select(Copy).ToArray());
            baby["living_place_id"] = Copy(house["_id"]);
            long points = family["baby_skill_points"] != null ? (long)ToDouble(family["baby_skill_points"]) : 0;
            Experience(baby)["points"] = (long)ToDouble(baby["experience"]["points"]) + points;
            baby["experience"]["points_total"] = (long)ToDouble(baby["experience"]["points_total"]) + points;
            family["baby_completion_time"] = null;
            Field(family, "Employees").AsArray().Add(Str(baby["_id"]));
            family["baby_name_id"] = null;
        }

        /// <summary>
        /// The employees age by the time away as the client ages them (a minute for 50 to 120 seconds, the whole
        /// time beyond; visitors without a home not at all); one whose age reached the life span and who does not
        /// work dies: the client sends no command for it, the gear with durability left goes to the warehouse,
        /// the employee leaves its house's family (a couple ends) and the park.
        /// </summary>
        private void AgeEmployees(JsonObject action)
        {
            int absent = action["absent_seconds"] != null ? (int)ToDouble(action["absent_seconds"]) : 0;
            JsonArray employees = Park["employees"].AsArray();
            // An employee the client created carries no age the server knows of.
            foreach (JsonObject employee in employees.Cast<JsonObject>().Where(e => e["age"] != null && e["life_span"] != null).ToList())
            {
                if (absent >= 50 && (employee["living_place_id"] != null || Str(employee["worker_type"]) != "External" && Str(employee["worker_type"]) != "1"))
                {
                    employee["age"] = (long)ToDouble(employee["age"]) + (absent > 120 ? absent : 60);
                }
                if (ToDouble(employee["age"]) < ToDouble(employee["life_span"]) || employee["working_place_id"] != null)
                {
                    continue;
                }
                foreach (JsonNode slot in Field(employee["inventory"], "Slots") as JsonArray ?? new JsonArray())
                {
                    if (Field(slot, "Equipment") != null)
                    {
                        MoveToWarehouse(Field(slot, "Equipment"));
                    }
                }
                JsonObject house = employee["living_place_id"] != null ? FindObject("buildings", Str(employee["living_place_id"])) : null;
                if (house != null)
                {
                    JsonArray members = Field(FamilyInfo(house), "Employees").AsArray();
                    members.Remove(members.FirstOrDefault(m => Str(m) == Str(employee["_id"])));
                    if (Field(FamilyInfo(house), "Couple").AsArray().Any(m => Str(m) == Str(employee["_id"])))
                    {
                        Field(FamilyInfo(house), "Couple").AsArray().Clear();
                    }
                }
                employees.Remove(employee);
                Park["current_population"] = (int)Park["current_population"] - 1;
            }
        }

        /// <summary>
        /// Rewards of a template (story task, gift, event, tutorial) as the server grants them;
        /// those the player places later wait among the user's pending rewards.
        /// </summary>
        private void GrantRewards(JsonArray rewards)
        {
            foreach (JsonNode reward in rewards ?? new JsonArray())
            {
                JsonNode parameters = reward["params"];
                int amount = parameters != null && parameters["amount"] != null ? (int)ToDouble(parameters["amount"]) : 0;
                switch (Str(reward["type"]))
                {
                    case "Product":
                        AddProduct(Str(parameters["product_id"]), amount);
                        break;
                    case "Premium":
                        AddProduct(PremiumProduct, amount);
                        break;
                    case "PremiumShard":
                        AddProduct("product_premium_shard", amount);
                        break;
                    case "Energy":
                        User["energy"] = Math.Min((int)User["max_energy"], (int)User["energy"] + amount);
                        break;
                    case "RefillEnergy":
                        User["energy"] = Copy(User["max_energy"]);
                        break;
                    case "RefillFood":
                        Park["current_food"] = Copy(Park["max_food"]);
                        break;
                    case "PaintingBox":
                        // The client creates the boxes with createPaintingBox.
                        break;
                    case "EvoLevel":
                        User["evolevel"] = (int)User["evolevel"] + 1;
                        break;
                    case "UnlockObject":
                        User["unlocked_objects"].AsArray().Add(Str(parameters["object_id"]));
                        break;
                    default:
                        User["pending_rewards"].AsArray().Add(Copy(reward));
                        break;
                }
            }
        }

        /// <summary>
        /// Grants the park object's drawn rewards and draws the next ones from its template's
        /// possible_rewards in turn; the charge time grows by a tenth per use.
        /// </summary>
        private JsonNode CollectRandomReward(string list, string prototypes, string instanceId, string prototypeId)
        {
            JsonObject target = FindObject(list, instanceId);
            JsonObject template = FindById(_data["prototypes"][prototypes] as JsonArray, prototypeId);
            int used = target["times_used"] != null ? (int)target["times_used"] : 0;
            GrantRewards(target["next_rewards"] as JsonArray);
            JsonArray possible = template["possible_rewards"] as JsonArray ?? new JsonArray();
            target["next_rewards"] = possible.Count > 0 ? new JsonArray(Copy(possible[used % possible.Count])) : new JsonArray();
            target["times_used"] = used + 1;
            int charge = (int)template["charge_time"];
            target["next_charge_time"] = Now + charge + charge / 10 * (used + 1);
            return new JsonObject { ["next_charge_time"] = Copy(target["next_charge_time"]), ["next_rewards"] = Copy(target["next_rewards"]) };
        }

        /// <summary>
        /// A ranking of each type and filter: the user and the friends by evolevel, points from
        /// the statistic of the type.
        /// </summary>
        private JsonNode Highscores()
        {
            var lists = new JsonArray();
            foreach (string type in new[] { "Deco", "Relish", "Nature", "Produce", "Build" })
            {
                foreach (string filter in new[] { "Evolevel", "Friends" })
                {
                    var players = new[] { User }.Concat(filter == "Friends" ? _data["friends"].AsArray().Select(f => f.AsObject()) : Enumerable.Empty<JsonObject>())
                        .OrderByDescending(u => u["evolevel"] != null ? (int)u["evolevel"] : 0).ToList();
                    var entries = new JsonArray();
                    for (int i = 0; i < players.Count; i++)
                    {
                        JsonNode points = players[i]["statistics"] != null ? players[i]["statistics"][type.ToLowerInvariant() + "_points"] : null;
                        entries.Add(new JsonObject { ["rank"] = i + 1, ["rank_diff"] = 0, ["login"] = Copy(players[i]["login"]), ["evolevel"] = Copy(players[i]["evolevel"]), ["points"] = points != null ? (int)points : 0 });
                    }
                    lists.Add(new JsonObject { ["type"] = type, ["filter"] = filter, ["user"] = entries });
                }
            }
            return new JsonObject { ["highscores"] = lists, ["next_update"] = Now + 3600 };
        }

        /// <summary>
        /// The gift of the day once the user's next_daily_gift time has come: the daily gifts in
        /// turn, granted here, the next one a day later; null before then.
        /// </summary>
        private JsonArray DailyGift()
        {
            JsonArray daily = _data["gifts_providers"]["daily"] as JsonArray;
            if (daily == null || daily.Count == 0 || User["next_daily_gift"] == null || (long)User["next_daily_gift"] > Now)
            {
                return null;
            }
            int received = User["daily_gifts_received"] != null ? (int)User["daily_gifts_received"] : 0;
            JsonNode gift = daily[received % daily.Count];
            GrantRewards(gift["rewards"] as JsonArray);
            User["next_daily_gift"] = Now + 24 * 60 * 60;
            User["daily_gifts_received"] = received + 1;
            return new JsonArray(Copy(gift["_id"]));
        }

        /// <summary>
        /// The user's run of the event, started when the user first hears of it.
        /// </summary>
        private JsonObject UserTimeChallenge(string templateId)
        {
            JsonObject challenge = FindById(User["time_challenges"] as JsonArray, templateId, "template_id");
            if (challenge == null)
            {
                JsonObject template = FindById(_data["timechallenge_templates"] as JsonArray, templateId);
                challenge = new JsonObject { ["template_id"] = templateId, ["state"] = 0, ["time_left"] = Copy(template["duration"]), ["user_notified"] = false };
                User["time_challenges"].AsArray().Add(challenge);
            }
            return challenge;
        }

        /// <summary>
        /// The entry of a list whose key holds the id, looked for in the entries' sub-lists too.
        /// </summary>
        private static JsonObject FindById(JsonArray list, string id, string key = "_id", string children = null)
        {
            foreach (JsonNode entry in list ?? new JsonArray())
            {
                if (Str(entry[key]) == id)
                {
                    return entry.AsObject();
                }
                JsonObject found = children != null ? FindById(entry[children] as JsonArray, id, key, children) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The user's server notifications ("notifications" in data.json) that were not fetched yet.
        /// </summary>
        private JsonArray Notifications
        {
            get { return _data["notifications"].AsArray(); }
        }

        private void RemoveNotification(string id)
        {
            JsonNode fetched = Notifications.FirstOrDefault(n => Str(n["_id"]) == id);
            if (fetched != null)
            {
                Notifications.Remove(fetched);
            }
        }

        private void AddProducts(JsonArray changes, int sign)
        {
            foreach (JsonNode change in changes ?? new JsonArray())
            {
                AddProduct(Str(change["id"]), sign * (int)change["amount"]);
            }
        }

        public void AddProduct(string productId, int amount)
        {
            JsonObject entry = WarehouseEntry(productId);
            if (entry == null)
            {
                entry = new JsonObject { ["product_id"] = productId, ["count"] = 0 };
                User["warehouse"]["products"].AsArray().Add(entry);
            }
            entry["count"] = Math.Max(0, (int)entry["count"] + amount);
        }

        private JsonObject ProductTemplate(string productId)
        {
            return FindById(_data["products"]["products"] as JsonArray, productId);
        }

        private JsonObject WarehouseEntry(string productId)
        {
            return User["warehouse"]["products"].AsArray()
                .Select(p => p.AsObject())
                .FirstOrDefault(p => (string)p["product_id"] == productId);
        }

        private JsonArray ParkList(string list)
        {
            if (Park[list] == null)
            {
                Park[list] = new JsonArray();
            }
            return Park[list].AsArray();
        }

        private JsonObject FindObject(string list, string id)
        {
            return ParkList(list).Select(o => o.AsObject()).FirstOrDefault(o => Str(o["_id"]) == id);
        }

        private bool RemoveObject(string list, string id)
        {
            JsonObject target = FindObject(list, id);
            return target != null && ParkList(list).Remove(target);
        }

        private static void RemoveText(JsonArray list, string text)
        {
            JsonNode entry = list == null ? null : list.FirstOrDefault(e => (string)e == text);
            if (entry != null)
            {
                list.Remove(entry);
            }
        }

        /// <summary>
        /// A checksum of the data an answer holds, as the client keeps it with its cached copy.
        /// </summary>
        private static string Checksum(JsonNode node)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(node.ToJsonString())));
        }

        private static JsonNode Copy(JsonNode node)
        {
            return node == null ? null : node.DeepClone();
        }

        // The relation (invite) of that id between the user and a friend, or null.
        private JsonNode Relation(string inviteId)
        {
            return _data["friends"].AsArray().Select(f => f["Relation"]).FirstOrDefault(r => Str(r["_id"]) == inviteId);
        }

        // The user's entry of the relation.
        private JsonNode OwnEntry(JsonNode relation)
        {
            return relation["Friends"].AsArray().First(e => Str(e["user_id"]) == Str(User["_id"]));
        }

        // The user's entry of the relation records the help, today.
        private void HelpFriend(JsonNode relation)
        {
            OwnEntry(relation)["job_done_date"] = Now;
        }

        private static string Text(JsonArray args, int index)
        {
            return index < args.Count ? Str(args[index]) : null;
        }

        /// <summary>
        /// A string as it is, any other value as its JSON text (ids may come as numbers).
        /// </summary>
        private static string Str(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            return node.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)node : node.ToJsonString();
        }

        private static int Number(JsonArray args, int index)
        {
            return index < args.Count && args[index] != null ? (int)ToDouble(args[index]) : 0;
        }

        private static double ToDouble(JsonNode node)
        {
            return double.Parse(node.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)node : node.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
