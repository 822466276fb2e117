using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.WorkingOptions
{
    /// <summary>
    /// The working options of a working place and their factors. Option n lets the worker work
    /// n + 1 times the base duration for a result of 1 + n / 2 times the base amount; no option
    /// (null) works the base duration for the base amount.
    /// </summary>
    public static class WorkingOption
    {
        public static IEnumerable<IWorkingOption> CreateOptions(int duration, int count)
        {
            var options = new List<IWorkingOption>();
            for (int option = 0; option < count; option++)
            {
                options.Add(new Entry
                {
                    Option = option,
                    ResultFactor = GetFactor(option),
                    Duration = (int)GetDuration(duration, option),
                    Premuim = GetPremium(option)
                });
            }
            return options;
        }

        /// <summary>
        /// The premium price of the option's buy option "working_option_<n>_premium"; 0 (no
        /// purchase) where the shop offers none.
        /// </summary>
        private static int GetPremium(int option)
        {
            var payment = ServiceLocator.Instance.GetService<IPaymentManager>();
            var buyOption = "working_option_" + option + "_premium";
            return payment.HasBuyOption(buyOption) ? (int)payment.GetBuyOption(buyOption).Amount : 0;
        }

        /// <summary>
        /// Factor on the result amount, and on the experience gain and durability loss that go
        /// with it.
        /// </summary>
        public static float GetFactor(this int? option)
        {
            return option.HasValue ? 1f + option.Value * 0.5f : 1f;
        }

        public static float GetDurationFactor(this int? option)
        {
            return option.HasValue ? option.Value + 1f : 1f;
        }

        public static float GetDuration(int duration, int? option)
        {
            return duration * GetDurationFactor(option);
        }

        /// <summary>
        /// Factor on the energy a harvest with energy needs; it follows the result amount.
        /// </summary>
        public static float GetManaFactor(int? option)
        {
            return GetFactor(option);
        }

        [JsonObject]
        private class Entry : IWorkingOption
        {
            public int Option { get; set; }

            public float ResultFactor { get; set; }

            public int Duration { get; set; }

            public int Premuim { get; set; }
        }
    }
}
