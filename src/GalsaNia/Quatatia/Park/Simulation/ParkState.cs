using System;

namespace GalsaNia.Quatatia.Park.Simulation
{
    // The simulation state of the own park: when it was last simulated and what the current step
    // adds up to. Without step data every amount is zero.
    public class ParkState
    {
        public DateTime LastSimUpdate { get; set; }

        public int LastSimTick { get; set; }

        public ParkStateData ParkStateData { get; set; }

        public float EnergyGain
        {
            get { return ParkStateData == null ? 0 : ParkStateData.energy_gain; }
        }

        public float FoodSpoilage
        {
            get { return ParkStateData == null ? 0 : ParkStateData.food_spoilage; }
        }

        public float AnimalReviveDecay
        {
            get { return ParkStateData == null ? 0 : ParkStateData.animal_revive_decay; }
        }

        public float AnimalHungerDecay
        {
            get { return ParkStateData == null ? 0 : ParkStateData.animal_hunger_decay; }
        }

        public uint EmployeeAgeGain
        {
            get { return ParkStateData == null ? 0 : ParkStateData.employee_age_gain; }
        }
    }
}
