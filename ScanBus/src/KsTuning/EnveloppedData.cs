/*
 * Defines the XML-serializable snapshot of one bus scan. ScanResult carries an error text plus
 * lists of axes and I/O modules. Each entry copies its identity fields from a library module
 * object when constructed, and the I/O and axis subclasses add their lengths or resolution. The
 * parameterless constructors let XmlSerializer create and fill instances.
 */
namespace KsTuning
{
  using System;
  using System.Collections.Generic;

  using RennoLix.KINGSTAR.Base.Class;

  public class ScanResult
  {
    public ScanResult()
    {
      // Both lists start empty rather than null, so a result returned after an early failure still
      // serializes with empty lists.
      this.Axes = new List<ConnectedAxis>();
      this.GalvoDor = new List<ConnectedIO>();
    }

    public String Exception { get; set; }
    public List<ConnectedAxis> Axes { get; set; }
    public List<ConnectedIO> GalvoDor { get; set; }
  }

  public class ConnectedSlave
  {
    public ConnectedSlave()
    {
    }

    public ConnectedSlave(IModule module)
    {
      this.Index = module.Index;
      this.AliasAddress = module.AliasAddress;
      this.Name = module.Name;
      this.ProductCode = module.ProductCode;
      this.RevisionNumber = module.RevisionNumber;
      this.SerialNumber = module.SerialNumber;
      this.VendorId = module.VendorId;
      // The null-conditional access leaves SlaveId null when the module has no Slave object,
      // rather than throwing.
      this.SlaveId = module.Slave?.Index;
    }

    public Int32 Index { get; set; }

    public UInt16 AliasAddress { get; set; }

    public String Name { get; set; }

    public UInt32 ProductCode { get; set; }

    public UInt32 RevisionNumber { get; set; }

    public UInt32 SerialNumber { get; set; }

    public UInt32 VendorId { get; set; }

    public Int32? SlaveId { get; set; }
    
    /// <summary>
    /// The constructor does not fill this from the module, so it stays false unless set afterwards.
    /// </summary>
    public bool IsLocked { get; set; }
  }

  public class ConnectedIO : ConnectedSlave
  {
    public ConnectedIO()
    {
    }

    public ConnectedIO(IIoModule ioModule) : base(ioModule)
    {
      this.InputLength = ioModule.InputLength;
      this.OutputLength = ioModule.OutputLength;
    }

    public UInt32 InputLength { get; set; }

    public UInt32 OutputLength { get; set; }
  }

  public class ConnectedAxis : ConnectedSlave
  {
    public ConnectedAxis()
    {
    }

    public ConnectedAxis(IAxis axis) : base(axis)
    {
      this.Resolution = axis.Resolution;
    }

    public Double Resolution { get; set; }
  }
}
