/*
 * Plain data holders for a scan of connected modules. ScanResult carries an exception text plus
 * lists of axes and I/O modules, while ConnectedSlave and its I/O and axis subclasses copy
 * identifying fields from a module interface into settable properties.
 */
namespace KsTuning
{
    using System;
    using System.Collections.Generic;
    using RennoLix.KINGSTAR.Base.Class;

    public class ScanResult
    {
        /// <summary>
        /// Lists start empty so callers can add entries without null checks.
        /// </summary>
        public ScanResult()
        {
            Axes = new List<ConnectedAxis>();
            GalvoDor = new List<ConnectedIO>();
        }

        public string Exception { get; set; }
        public List<ConnectedAxis> Axes { get; set; }
        public List<ConnectedIO> GalvoDor { get; set; }
    }

    public class ConnectedSlave
    {
        public ConnectedSlave()
        {
        }

        /// <summary>
        /// Values are copied once here; later changes to the module are not reflected.
        /// </summary>
        public ConnectedSlave(IModule module)
        {
            Index = module.Index;
            AliasAddress = module.AliasAddress;
            Name = module.Name;
            ProductCode = module.ProductCode;
            RevisionNumber = module.RevisionNumber;
            SerialNumber = module.SerialNumber;
            VendorId = module.VendorId;
            // When the module has no Slave, SlaveId stays null instead of throwing.
            SlaveId = module.Slave?.Index;
        }

        public int Index { get; set; }
        public ushort AliasAddress { get; set; }
        public string Name { get; set; }
        public uint ProductCode { get; set; }
        public uint RevisionNumber { get; set; }
        public uint SerialNumber { get; set; }
        public uint VendorId { get; set; }

        public int? SlaveId { get; set; }  //  Slave가 없을수 있음.
        public bool IsLocked { get; set; }
    }

    public class ConnectedIO : ConnectedSlave
    {
        public ConnectedIO()
        {
        }

        /// <summary>
        /// The base constructor fills the shared identity fields first; the I/O lengths are added
        /// after.
        /// </summary>
        public ConnectedIO(IIoModule ioModule) : base(ioModule)
        {
            InputLength = ioModule.InputLength;
            OutputLength = ioModule.OutputLength;
        }

        public uint InputLength { get; set; }
        public uint OutputLength { get; set; }
    }

    public class ConnectedAxis : ConnectedSlave
    {
        public ConnectedAxis()
        {
        }

        public ConnectedAxis(IAxis axis) : base(axis)
        {
            Resolution = axis.Resolution;
        }

        public double Resolution { get; set; }
    }
}
