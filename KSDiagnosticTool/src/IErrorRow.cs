/*
 * A row bound to one device address, with a visited flag and an update typed by error kind.
 */
namespace DiagnosticTool
{
    public interface IErrorRow<TErrorType> : IErrorRow
    {
        void UpdateFromDevice(DeviceDetails device, TErrorType errorType);
    }

    public interface IErrorRow
    {
        ushort DeviceAddress { get; }
        bool IsVisited { get; set; }
    }
}
