/*
 * Internal contract for input modes that rotate by a given degree value.
 */
namespace GalsaNia.Quatatia.Input
{
    interface IRotationInputMode
    {
        void Rotate(float degree);
    }
}
