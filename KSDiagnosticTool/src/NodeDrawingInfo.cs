/*
 * Holds per-node drawing state for the topology view. NodeDrawingInfo stores the grid position,
 * rectangle and lines of a node. NodeTextInfo is its bindable text and tooltip part.
 * RedundancyLoopbackInfo marks which node a redundancy loop should reach. Each NodeTextInfo setter
 * skips equal values and raises change notifications for itself and for NodeToolTip, so bound
 * views refresh only when something visible changes.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DiagnosticTool
{
    /// <summary>
    /// The parameterless form leaves RedundancyType at its default, which TreeBuilder treats as
    /// neither SlavePort nor SecondaryNic when ordering ports.
    /// </summary>
    public class RedundancyLoopbackInfo
    {
        public RedundancyLoopbackInfo()
        {
        }

        public RedundancyLoopbackInfo(NodeDrawingInfo redundancyNodeExpectConnect, RedundancyType redundancyType, int portNumber)
        {
            RedundancyNodeExpectConnect = redundancyNodeExpectConnect;
            RedundancyType = redundancyType;
            PortNumber = portNumber;
        }

        public NodeDrawingInfo RedundancyNodeExpectConnect { get; }
        public RedundancyType RedundancyType { get; }
        public int PortNumber { get; }
    }

    public class NodeDrawingInfo
    {
        public NodeTextInfo NodeTextInfo { get; } = new NodeTextInfo();
        private bool _isVisible = true;
        public int Row { get; set; }

        public int Column { get; set; }
        public NodeDrawingType Type { get; set; }
        public EthercatState EthercatState { get; set; }
        public Rect NodeRect { get; set; }

        /// <summary>
        /// A null value marks a node with no upstream neighbour to draw from.
        /// </summary>
        public NodeDrawingInfo UpstreamNode { get; set; } //May be null
        public bool IsRedundancyEndPort { get; set; }
        public bool IsTheLastPortOfTheDevice { get; set; }


        public LineDrawingInfo UpStreamLine { get; set; }//May be null
        public LineDrawingInfo RedundancyLine { get; set; } //May be null

        /// <summary>
        /// Yields from zero to two lines: the upstream line first, then the redundancy line. Null
        /// entries are skipped.
        /// </summary>
        public IEnumerable<LineDrawingInfo> Lines
        {
            get
            {
                if (UpStreamLine != null)
                {
                    yield return UpStreamLine;
                }
                if (RedundancyLine != null)
                {
                    yield return RedundancyLine;
                }
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            // Writing here also sets NodeTextInfo.IsVisible, so the label hides and shows together
            // with the node.
            set
            {
                _isVisible = value;
                NodeTextInfo.IsVisible = value;
            }
        }

        public override string ToString()
        {
            return $"{NodeTextInfo?.Address} Row: {Row}, Column: {Column}";
        }
    }

    public class LineDrawingInfo
    {
        public List<Point> Points { get; } = new List<Point>();

        /// <summary>
        /// Replaces the initializer's list with the caller's list instance, so later changes to
        /// that list show up in Points.
        /// </summary>
        public LineDrawingInfo(List<Point> points, bool isRedundancyLine)
        {
            Points = points;
            IsRedundancyLine = isRedundancyLine;
        }

        public bool IsConnected { get; set; }
        public bool IsRedundancyLine { get; }
    }

    /// <summary>
    /// Property order matters for bindings. Each tooltip-relevant setter raises NodeToolTip first
    /// and then itself. NameLeftMargin and IsVisible raise only themselves, because the tooltip
    /// does not read them.
    /// </summary>
    public class NodeTextInfo : PropertyChangedBase
    {
        private Thickness _nameLeftMargin;
        private int? _slaveIndex;
        private ushort? _address;

        private string _name;
        private string _state;
        private ushort _ownerDevice;

        private string _errors;
        private NodeType _type;
        private bool _isVisible = true;

        public Thickness NameLeftMargin
        {
            get => _nameLeftMargin;
            private set
            {
                if (_nameLeftMargin == value)
                {
                    return;
                }

                _nameLeftMargin = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Puts the name 100 units to the right of the node; for example, a rect with Right = 250
        /// gives a left margin of 350.
        /// </summary>
        public void SetNameLeftMargin(Rect nodeRect)
        {
            NameLeftMargin = new Thickness(nodeRect.Right + 100, 0, 0, 0);
        }

        public int? SlaveIndex
        {
            get => _slaveIndex;
            set
            {
                if (_slaveIndex == value)
                {
                    return;
                }

                // Notifies NodeToolTip as well, because the device tooltip text includes the slave
                // index.
                _slaveIndex = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public ushort? Address
        {
            get => _address;
            set
            {
                if (_address == value)
                {
                    return;
                }

                _address = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Strings compare ordinally, so a change in case alone still counts as a change.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public string State
        {
            get => _state;
            set
            {
                if (string.Equals(_state, value, StringComparison.Ordinal))
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public ushort OwnerDevice
        {
            get => _ownerDevice;
            set
            {
                if (_ownerDevice == value)
                {
                    return;
                }

                _ownerDevice = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public string Errors
        {
            get => _errors;
            set
            {
                if (string.Equals(_errors, value, StringComparison.Ordinal))
                {
                    return;
                }

                _errors = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public NodeType Type
        {
            get => _type;
            set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;
                RaisePropertyChanged(nameof(NodeToolTip));
                RaisePropertyChanged();
            }
        }

        public string NodeToolTip
        {
            get
            {
                // Type chooses the tooltip template, which is why setting Type also raises
                // NodeToolTip.
                switch (Type)
                {
                    case NodeType.Master:
                        return KsLanguage.LAN.KS_ECAT_MASTER;
                    case NodeType.Device:
                        // Three lines (index, fixed address, EtherCAT state), plus a fourth
                        // pointing to the errors tab only when Errors is non-empty.
                        var tooltip = $"{KsLanguage.LAN.SLAVE_INDEX_COLON} {SlaveIndex}" + Environment.NewLine +
                                      $"{KsLanguage.LAN.FIXED_ADDRESS_COLON} {Address}" + Environment.NewLine +
                                      $"{KsLanguage.LAN.ETHERCAT_STATE_COLON} " + State;

                        if (!string.IsNullOrEmpty(Errors))
                        {
                            tooltip += Environment.NewLine + KsLanguage.LAN.SEE_ERRORS_TAB_FOR_DETAILS;
                        }

                        return tooltip;
                    case NodeType.Port:
                        // Port tooltips use Name as the port label and OwnerDevice as the owning
                        // device address.
                        return string.Format(KsLanguage.LAN.PORT_N_OF_DEVICE, Name, OwnerDevice);
                    // An unexpected type goes through KDebugger.ThrowExceptionIfDebugOrUnitTest
                    // and otherwise gets an empty tooltip.
                    default:
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        return string.Empty;
                }
            }
        }
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                RaisePropertyChanged();
            }
        }
    }
}
