namespace GalsaNia.Animations
{
    public interface IAnimationResourceProvider
    {
    }
}
