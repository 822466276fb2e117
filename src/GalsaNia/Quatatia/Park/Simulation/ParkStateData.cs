namespace GalsaNia.Quatatia.Park.Simulation
{
    // What one simulation step adds up to: energy gained and the decay of food, animals, babies
    // and employee age over the time it covers.
    public class ParkStateData
    {
        public float energy_gain { get; set; }

        public float food_spoilage { get; set; }

        public float animal_revive_decay { get; set; }

        public float animal_hunger_decay { get; set; }

        public uint employee_age_gain { get; set; }

        public uint baby_decay { get; set; }
    }
}
