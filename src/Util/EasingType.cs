/*
 * Lists easing curve kinds with explicit integer values from zero to six.
 */
namespace Util
{
    public enum EasingType
    {
        Step = 0,
        Linear = 1,
        Sine = 2,
        Quadratic = 3,
        Cubic = 4,
        Quartic = 5,
        Quintic = 6
    }
}
