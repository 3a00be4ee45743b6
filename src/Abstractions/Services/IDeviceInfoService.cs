/*
 * Read-only device facts: type, model, an integer version, a float scale, camera presence, the
 * base OS and further identifier strings.
 */
namespace FENLEVIA.App.Abstractions.Services
{
    public interface IDeviceInfoService
    {
        string Type { get; }
        string Model { get; }
        int Version { get; }
        float Scale { get; }
        bool HasCamera { get; }
        string BaseOS { get; }
        string Codename { get; }
        string DeviceS { get; }
    }
}
