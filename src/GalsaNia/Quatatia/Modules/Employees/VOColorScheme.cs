using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// An employee's colours, each as an RGB triple of floats from 0 to 1.
    /// </summary>
    public class VOColorScheme
    {
        public List<float> HairRGB { get; set; }
        public List<float> SkinRGB { get; set; }
        public List<float> ClothRGB { get; set; }
        public List<float> ShoeRGB { get; set; }
        public List<float> AccessoryRGB { get; set; }
    }
}
