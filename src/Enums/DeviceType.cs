/*
 * Platform codes; UWP is 16 instead of following iOS at 2, so the values have a gap.
 */
namespace FENLEVIA.App.Enums
{
    public enum DeviceType
    {
        Android = 0,
        iOS = 1,
        UWP = 16
    }
}
