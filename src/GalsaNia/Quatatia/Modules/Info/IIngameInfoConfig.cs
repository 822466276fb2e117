namespace GalsaNia.Quatatia.Modules.Info
{
    /// <summary>
    /// Settings handed to an ingame info panel through ShowIngameInfoMessage.
    /// </summary>
    public interface IIngameInfoConfig
    {
    }
}
