// Stand-in for the game server's side of the animals' and the cave's batched commands (enclosures, taming,
// hunting, container chambers, deco storage, cave paintings), of rewards and money (event building and
// chamber deco rewards, reward multipliers, pending rewards, prime day offers) and of the park
// simulation's time away: each changes the stored park and account as the client changes its own copy.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Quatatia.Server
{
    public partial class GameState
    {
        // The client's reward types (RewardType); buyMultiplyReward names them in lower case.
        private static readonly string[] RewardTypes =
        {
            "Premium", "Employee", "StoryTask", "UnlockObject", "EvoLevel", "Energy", "RefillEnergy", "RefillFood",
            "TimeChallenge", "Product", "Decoration", "Pets", "Building", "ExtraEmployee", "Bundle", "Construction",
            "TimeSkip", "PremiumShard", "PaintingBox", "Boost", "NoReward"
        };

        /// <summary>
        /// The commands of this part; true when the command was handled here.
        /// </summary>
        private bool ApplyMore(string name, JsonObject action, ref JsonNode data)
        {
            switch (name)
            {
                case "animalEnterEnclosure":
                    JsonObject entering = TakeAnimal(Str(action["instance_id"]));
                    SetAnimal(entering, action, true);
                    JsonObject enclosure = FindObject("enclosures", Str(action["enclosure_instance_id"]));
                    if (enclosure["animals"] == null)
                    {
                        enclosure["animals"] = new JsonArray();
                    }
                    enclosure["animals"].AsArray().Add(entering);
                    return true;
                case "setAnimalFree":
                    JsonObject freed = TakeAnimal(Str(action["instance_id"]));
                    SetAnimal(freed, action, false);
                    ParkList("animals").Add(freed);
                    return true;
                case "tameFinished":
                    FindAnimal(Str(action["instance_id"]))["tamed"] = true;
                    return true;
                case "executeHunt":
                    // The hunted animal is killed and holds the products of its template's loot.
                    JsonObject hunted = FindAnimal(Str(action["instance_id"]));
                    JsonObject animalTemplate = AnimalTemplate(hunted);
                    JsonArray loot = animalTemplate["loot_info"] != null ? animalTemplate["loot_info"]["Loot"] as JsonArray : null;
                    hunted["Loot"] = new JsonArray((loot ?? new JsonArray()).Select(l => (JsonNode)Str(l["product_id"])).ToArray());
                    hunted["Alive"] = false;
                    hunted["cell_x"] = Copy(action["cell_x"]);
                    hunted["cell_y"] = Copy(action["cell_y"]);
                    return true;
                case "buyAccelerateLoot":
                    FindAnimal(Str(action["instance_id"]))["completion_time"] = Now;
                    return true;
                case "collectEventbuildingReward":
                    data = CollectEventBuildingReward(FindObject("buildings", Str(action["instance_id"])), true);
                    return true;
                case "getEventbuildingNextReward":
                    data = CollectEventBuildingReward(FindObject("buildings", Str(action["instance_id"])), false);
                    return true;
                case "collectChamberDeco":
                    data = CollectChamberDeco(Chamber(Str(action["container_instance_id"]), null, "DecoStorage"), Str(action["decoration_instance_id"]));
                    return true;
                case "createChamber":
                    CreateChamber(FindObject("containers", Str(action["container_instance_id"])), Str(action["chamber_id"]));
                    return true;
                case "buyContainerChamberSlot":
                    JsonObject slotChamber = Chamber(Str(action["container_instance_id"]), Str(action["chamber_id"]), null);
                    slotChamber["deco_slots_max"] = (int)slotChamber["deco_slots_max"] + 1;
                    return true;
                case "moveDecoToContainer":
                    JsonObject stored = FindObject("decoration", Str(action["decoration_instance_id"]));
                    RemoveObject("decoration", Str(stored["_id"]));
                    Chamber(Str(action["container_instance_id"]), null, "DecoStorage")["decorations"].AsArray().Add(new JsonObject
                    {
                        ["_id"] = Copy(stored["_id"]),
                        ["decoration_id"] = Copy(stored["decoration_id"]),
                        ["next_charge_time"] = Copy(stored["next_charge_time"]),
                        ["next_rewards"] = Copy(stored["next_rewards"]),
                        ["times_used"] = Copy(stored["times_used"]) ?? 0
                    });
                    return true;
                case "moveChamberDecoToPark":
                    JsonArray chamberDecos = Chamber(Str(action["container_instance_id"]), null, "DecoStorage")["decorations"].AsArray();
                    JsonObject moved = FindById(chamberDecos, Str(action["decoration_instance_id"]));
                    chamberDecos.Remove(moved);
                    foreach (string key in new[] { "cell_x", "cell_y", "rotation", "scale" })
                    {
                        moved[key] = Copy(action[key]);
                    }
                    moved["flipped"] = false;
                    ParkList("decoration").Add(moved);
                    return true;
                case "deleteDecoFromChamber":
                    JsonArray decos = Chamber(Str(action["container_instance_id"]), Str(action["chamber_id"]), null)["decorations"].AsArray();
                    decos.Remove(FindById(decos, Str(action["decoration_instance_id"])));
                    return true;
                case "createPaintingBox":
                    JsonObject boxChamber = PaintingsChamber(Str(action["container_instance_id"]));
                    foreach (JsonNode partId in action["part_ids"] as JsonArray ?? new JsonArray())
                    {
                        // Boxes the park simulation left pending are created here and leave the pending list.
                        RemoveText(boxChamber["pending_boxes"] as JsonArray, Str(action["painting_box_id"]));
                        boxChamber["boxes"].AsArray().Add(new JsonObject { ["painting_box_id"] = Copy(action["painting_box_id"]), ["part_id"] = Str(partId) });
                    }
                    return true;
                case "addPartToPainting":
                    JsonObject partChamber = PaintingsChamber(Str(action["container_instance_id"]));
                    JsonArray boxes = partChamber["boxes"].AsArray();
                    boxes.Remove(boxes.FirstOrDefault(b => Str(b["part_id"]) == Str(action["part_id"])));
                    AddPaintingPart(partChamber, Str(action["part_id"]));
                    return true;
                case "buyPaintingPart":
                    AddPaintingPart(PaintingsChamber(Str(action["container_instance_id"])), Str(action["part_id"]));
                    return true;
                case "recyclePaintingPart":
                    JsonArray recycled = PaintingsChamber(Str(action["container_instance_id"]))["boxes"].AsArray();
                    recycled.Remove(recycled.FirstOrDefault(b => Str(b["painting_box_id"]) == Str(action["painting_box_id"]) && Str(b["part_id"]) == Str(action["part_id"])));
                    GrantRewards(PaintingPart(Str(action["part_id"]))["recycle_rewards"] as JsonArray);
                    return true;
                case "buyMultiplyReward":
                    // The reward was granted once already; the multiplier adds factor - 1 more.
                    JsonObject multiplier = FindById(_data["products"]["reward_multiplier"] as JsonArray, Str(action["multiplier_id"]));
                    string type = RewardTypes.First(t => string.Equals(t, Str(action["reward_type"]), StringComparison.OrdinalIgnoreCase));
                    var multiplied = new JsonArray();
                    for (int i = 0; i < (int)ToDouble(multiplier["factor"]) - 1; i++)
                    {
                        multiplied.Add(new JsonObject { ["type"] = type, ["params"] = Copy(action["params"]) });
                    }
                    GrantRewards(multiplied);
                    return true;
                case "buyPrimedayItem":
                    // The offer grants the rewards of the user's evolevel bracket.
                    int evolevel = (int)User["evolevel"];
                    JsonNode offer = _data["payment_config"]["primeday_items"].AsArray().First(o => Str(o["_id"]) == Str(action["template_id"]));
                    JsonNode bracket = (offer["evolevel_rewards"] as JsonArray ?? new JsonArray()).FirstOrDefault(r => (int)r["min_evolevel"] <= evolevel && evolevel <= (int)r["max_evolevel"]);
                    GrantRewards(bracket != null ? bracket["rewards"] as JsonArray : null);
                    return true;
                case "createDecoration":
                case "createBuilding":
                case "createRewardPets":
                    // A placed pending reward leaves the pending list; the object is created as any other.
                    RemovePendingReward(name == "createRewardPets" ? "Pets" : name.Substring(6), Str(action[name == "createRewardPets" ? "prototype_id" : "construction_id"]));
                    return false;
                case "grantConstructionPendingReward":
                    RemovePendingReward("Construction", Str(action["construction_id"]));
                    ParkList("constructions").Add(new JsonObject
                    {
                        ["_id"] = Copy(action["forced_id"]),
                        ["construction_plan_id"] = Copy(action["prototype_id"]),
                        ["cell_x"] = Copy(action["cell_x"]),
                        ["cell_y"] = Copy(action["cell_y"]),
                        ["rotation"] = Copy(action["rotation"]),
                        ["scale"] = Copy(action["scale"]),
                        ["flipped"] = false
                    });
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The time away as the client simulates it: from 50 seconds on, energy grows by
        /// energy_gain_per_minute per whole minute (one minute up to 120 seconds), up to the
        /// maximum, and each supplier respawn timer of the user's highest extension counts down,
        /// starting again with the time left over when it ran out; the suppliers the client
        /// respawned have their quarries again.
        /// </summary>
        private void SimulateTimeAway(JsonObject action)
        {
            int absent = action["absent_seconds"] != null ? (int)ToDouble(action["absent_seconds"]) : 0;
            if (absent >= 50)
            {
                double gain = ToDouble(_data["constants"]["energy_gain_per_minute"]) * (absent > 120 ? absent / 60 : 1);
                User["energy"] = (int)Math.Min((int)User["max_energy"], (int)User["energy"] + gain);
                JsonNode extension = _data["extensions"].AsArray().OrderBy(e => (int)e["evo_level"])
                    .LastOrDefault(e => Park["unlocked_extensions"].AsArray().Any(u => Str(u) == Str(e["_id"])));
                JsonArray infos = extension != null ? extension["respawn_infos"].AsArray() : new JsonArray();
                JsonObject remainings = Park["material_supplier_respawn_remainings"].AsObject();
                foreach (JsonNode info in infos.Where(i => remainings[Str(i["material_supplier_id"])] == null))
                {
                    // The client keeps a timer for each supplier of its respawn infos, starting at the charge time.
                    remainings[Str(info["material_supplier_id"])] = new JsonObject { ["remaining"] = Copy(info["charge_time"]) };
                }
                foreach (var timer in remainings.ToList())
                {
                    JsonNode info = infos.FirstOrDefault(i => Str(i["material_supplier_id"]) == timer.Key);
                    int remaining = (int)timer.Value["remaining"];
                    remainings[timer.Key] = new JsonObject { ["remaining"] = info != null && absent >= remaining ? (int)info["charge_time"] - (absent - remaining) % (int)info["charge_time"] : remaining - absent };
                }
            }
            foreach (var respawn in action["respawns"] as JsonObject ?? new JsonObject())
            {
                JsonObject template = FindById(_data["prototypes"]["materialSuppliers"] as JsonArray, respawn.Key);
                foreach (JsonNode id in respawn.Value.AsArray())
                {
                    FindObject("material_suppliers", Str(id))["quarries_left"] = Copy(template["quarry_amount"]);
                }
            }
        }

        private void RemovePendingReward(string type, string id)
        {
            string key = type == "Pets" ? "pets_id" : type.ToLowerInvariant() + "_id";
            JsonArray pending = User["pending_rewards"].AsArray();
            JsonNode granted = pending.FirstOrDefault(r => Str(r["type"]) == type && r["params"] != null && Str(r["params"][key]) == id);
            if (granted != null)
            {
                pending.Remove(granted);
            }
        }

        /// <summary>
        /// The animal (instance_id) taken out of the park's list or its enclosure's.
        /// </summary>
        private JsonObject TakeAnimal(string id)
        {
            JsonObject animal = FindAnimal(id);
            ((JsonArray)animal.Parent).Remove(animal);
            return animal;
        }

        private JsonObject FindAnimal(string id)
        {
            return ParkList("animals").Concat(ParkList("enclosures").SelectMany(e => e["animals"] as JsonArray ?? new JsonArray()))
                .Select(a => a.AsObject()).First(a => Str(a["_id"]) == id);
        }

        // The template the animal is of.
        private JsonObject AnimalTemplate(JsonObject animal)
        {
            return FindById(_data["prototypes"]["animals"] as JsonArray, Str(animal["animal_id"]));
        }

        // An animal that enters or leaves an enclosure starts untamed and without a job.
        private static void SetAnimal(JsonObject animal, JsonObject action, bool inEnclosure)
        {
            animal["in_enclosure"] = inEnclosure;
            animal["completion_time"] = null;
            animal["tamed"] = false;
            animal["current_job"] = 0;
            animal["cell_x"] = Copy(action["cell_x"]);
            animal["cell_y"] = Copy(action["cell_y"]);
        }

        /// <summary>
        /// Grants the event building's drawn rewards (when collected) and draws the next ones from
        /// the upgrade reward of its stage; the charge time grows by a tenth per whole hundred
        /// seconds per use, as the client reckons it.
        /// </summary>
        private JsonNode CollectEventBuildingReward(JsonObject building, bool collect)
        {
            JsonObject template = FindById(_data["prototypes"]["buildings"] as JsonArray, Str(building["building_id"]));
            int stage = building["upgrade_stage"] != null ? (int)building["upgrade_stage"] : 0;
            JsonNode upgradeReward = (template["upgrade_rewards"] as JsonArray ?? new JsonArray()).FirstOrDefault(u => (int)u["upgrade_stage"] == stage);
            if (building["event_building_data"] == null)
            {
                building["event_building_data"] = new JsonObject { ["times_used"] = 0, ["next_rewards"] = new JsonArray(), ["event_id"] = Copy(template["event_id"]) };
            }
            JsonObject slot = building["event_building_data"].AsObject();
            int used = slot["times_used"] != null ? (int)slot["times_used"] : 0;
            int charge = upgradeReward != null ? (int)upgradeReward["charge_time"] : 0;
            slot["next_charge_time"] = Now + charge + charge / 100 * 10 * used;
            if (collect)
            {
                GrantRewards(slot["next_rewards"] as JsonArray);
                used++;
            }
            JsonArray possible = upgradeReward != null ? upgradeReward["possible_rewards"] as JsonArray ?? new JsonArray() : new JsonArray();
            slot["next_rewards"] = possible.Count > 0 ? new JsonArray(Copy(possible[used % possible.Count])) : new JsonArray();
            slot["times_used"] = used;
            return new JsonObject { ["next_charge_time"] = Copy(slot["next_charge_time"]), ["next_rewards"] = Copy(slot["next_rewards"]) };
        }

        /// <summary>
        /// Grants the stored deco's drawn rewards and draws the next ones from its template, as a
        /// park decoration's reward is collected.
        /// </summary>
        private JsonNode CollectChamberDeco(JsonObject chamber, string decorationId)
        {
            JsonObject deco = FindById(chamber["decorations"] as JsonArray, decorationId);
            JsonObject template = FindById(_data["prototypes"]["decorations"] as JsonArray, Str(deco["decoration_id"]));
            int used = (deco["times_used"] != null ? (int)deco["times_used"] : 0) + 1;
            GrantRewards(deco["next_rewards"] as JsonArray);
            JsonArray possible = template["possible_rewards"] as JsonArray ?? new JsonArray();
            deco["next_rewards"] = possible.Count > 0 ? new JsonArray(Copy(possible[used % possible.Count])) : new JsonArray();
            deco["times_used"] = used;
            int charge = (int)template["charge_time"];
            deco["next_charge_time"] = Now + charge + charge / 100 * 10 * used;
            return new JsonObject { ["next_charge_time"] = Copy(deco["next_charge_time"]), ["next_rewards"] = Copy(deco["next_rewards"]) };
        }

        /// <summary>
        /// Adds the chamber of the container's template as the client creates it: a deco storage
        /// with its free slots and no decorations, a paintings chamber without paintings or boxes.
        /// </summary>
        private void CreateChamber(JsonObject container, string chamberId)
        {
            JsonObject template = FindById(_data["prototypes"]["containers"] as JsonArray, Str(container["container_id"]));
            JsonObject chamberTemplate = FindById(template["chambers"] as JsonArray, chamberId, "chamber_id");
            var chamber = new JsonObject { ["chamber_id"] = chamberId, ["container_instance_id"] = Copy(container["_id"]), ["type"] = Copy(chamberTemplate["type"]) };
            if (Str(chamberTemplate["type"]) == "DecoStorage")
            {
                chamber["deco_slots_max"] = Copy(chamberTemplate["deco_slots_free"]) ?? 0;
                chamber["decorations"] = new JsonArray();
            }
            else if (Str(chamberTemplate["type"]) == "Paintings")
            {
                chamber["paintings"] = new JsonArray();
                chamber["boxes"] = new JsonArray();
            }
            if (container["chambers"] == null)
            {
                container["chambers"] = new JsonArray();
            }
            container["chambers"].AsArray().Add(chamber);
        }

        /// <summary>
        /// The container's chamber with the id, else its first chamber of the type.
        /// </summary>
        private JsonObject Chamber(string containerId, string chamberId, string type)
        {
            JsonArray chambers = FindObject("containers", containerId)["chambers"].AsArray();
            return chambers.Select(c => c.AsObject()).First(c => chamberId != null ? Str(c["chamber_id"]) == chamberId : Str(c["type"]) == type);
        }

        /// <summary>
        /// The paintings chamber of the container, or of the first container that has one (the
        /// client sends no container with a new box).
        /// </summary>
        private JsonObject PaintingsChamber(string containerId)
        {
            JsonObject container = containerId != null ? FindObject("containers", containerId)
                : ParkList("containers").Select(c => c.AsObject()).First(c => (c["chambers"] as JsonArray ?? new JsonArray()).Any(ch => Str(ch["type"]) == "Paintings"));
            JsonObject chamber = Chamber(Str(container["_id"]), null, "Paintings");
            if (chamber["boxes"] == null)
            {
                chamber["boxes"] = new JsonArray();
            }
            return chamber;
        }

        /// <summary>
        /// The part joins its painting's collected parts; a painting with every part of its
        /// template grants the template's rewards.
        /// </summary>
        private void AddPaintingPart(JsonObject chamber, string partId)
        {
            JsonObject template = (_data["products"]["paintings"] as JsonArray ?? new JsonArray()).Select(p => p.AsObject())
                .First(p => p["parts"].AsArray().Any(part => Str(part["part_id"]) == partId));
            if (chamber["paintings"] == null)
            {
                chamber["paintings"] = new JsonArray();
            }
            JsonObject painting = FindById(chamber["paintings"].AsArray(), Str(template["_id"]), "painting_id");
            if (painting == null)
            {
                painting = new JsonObject { ["painting_id"] = Str(template["_id"]), ["parts_collected"] = new JsonArray() };
                chamber["paintings"].AsArray().Add(painting);
            }
            JsonArray collected = painting["parts_collected"].AsArray();
            collected.Add(partId);
            if (template["parts"].AsArray().All(part => collected.Any(c => Str(c) == Str(part["part_id"]))))
            {
                GrantRewards(template["rewards"] as JsonArray);
            }
        }

        private JsonObject PaintingPart(string partId)
        {
            return (_data["products"]["paintings"] as JsonArray ?? new JsonArray())
                .SelectMany(p => p["parts"].AsArray()).Select(p => p.AsObject()).First(p => Str(p["part_id"]) == partId);
        }
    }
}
