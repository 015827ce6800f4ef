/*
 * Pairs a device with the EtherCATInfo it came from and a key built from vendor id, product code
 * and revision number.
 */
using ESIParser;

namespace ESIBase
{
  public class DeviceWithId
  {
    public DeviceWithId(EtherCATInfo ecatInfo, DeviceType device)
    {
      this.EcatInfo = ecatInfo;
      this.Device = device;
      this.Id = new ESIDeviceId(ecatInfo.Vendor.Id, device.Type.ProductCode, device.Type.RevisionNo);
    }

    public ESIDeviceId Id { get; }

    public EtherCATInfo EcatInfo { get; }

    public DeviceType Device { get; }
  }
}
