/*
 * Implements IDeviceManager with a fixed four-device topology built by the test builder. It has no
 * real device details, and its async methods finish after a one-millisecond delay. Every
 * expression-bodied property builds a new object each time it is read.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DiagnosticTool
{
    class FakeFixedDeviceManager : IDeviceManager
    {
        /// <summary>
        /// Device 1001 has P1 on the primary NIC, P3 to 1004 and P4 to 1002. Then 1002 leads on to
        /// 1003 and 1003 to 1004, and 1004 links back to 1001 on P4, closing a ring. A new list is
        /// built on each read.
        /// </summary>
        public SmartCollection<IDeviceInfo> SlaveDevices =>
                new List<IDeviceInfo>()
                {
                    Test.DeviceInfoBuilder.Build(
                        address: 1001,
                        p1: new ConnectState(ConnectType.PrimaryNic, true),
                        p2: null,
                        p3: new ConnectState(1004, true),
                        p4: new ConnectState(1002, true),
                        true),
                    Test.DeviceInfoBuilder.Build(
                        address: 1002,
                        p0: new ConnectState(1001, true),
                        p3: new ConnectState(1003, true),
                        true),
                    Test.DeviceInfoBuilder.Build(
                        address: 1003,
                        p0: new ConnectState(1002, true),
                        p3: new ConnectState(1004, true),
                        true),
                    Test.DeviceInfoBuilder.Build(
                        address: 1004,
                        p0: new ConnectState(1003, true),
                        p3: new ConnectState(ConnectType.None, true),
                        p4: new ConnectState(1001, true),
                        true)
                }.ToSmartCollection();

        /// <summary>
        /// Always a new, empty collection, so no device details are ever reported.
        /// </summary>
        public SmartCollection<DeviceDetails> SlaveDeviceDetailsList => new SmartCollection<DeviceDetails>();

        public DeviceDetails SelectedDeviceDetails { get; set; }
        public bool IsSlaveDeviceSelected { get; set; }
        public bool IsMasterSelected { get; set; }

        public MasterInfo MasterInfo => new MasterInfo();

        public bool IsNonOpMessageVisible { get; set; }
        public string NonOpMessage { get; set; }

        public async Task ClearSlaveDevices() => await Task.Delay(1);

        /// <summary>
        /// Every update asks for the topology tree to be redrawn.
        /// </summary>
        public async Task<DeviceUpdateSummary> UpdateMasterAndSlaves(SubsystemDiagnostics2 subsystemDiagnostics)
        {
            await Task.Delay(1);

            return new DeviceUpdateSummary()
            {
                IsTopologyTreeRedrawingNeeded = true
            };
        }
    }
}
