/*
 * Wraps one KSPdo so that its sync manager indices can be read, written and watched by assignment
 * type. Reads and writes dispatch on PdoAssignmentType to DefaultSm, ManualSm or the matching
 * AccessModeSm property, and the IKSPdoSmAccess members forward to the same methods and event.
 * Property-change notifications from the PDO and from AccessModeSm are turned into SmIndexChanged
 * events that carry the assignment type whose index changed.
 */
using ESIParser;
using System;

namespace ESIImport
{
    public class PdoSmIndexAccess : IPdoSmIndexAccess, IKSPdoSmAccess
    {
        private readonly KSPdo _pdo;

        public PdoSmIndexAccess(KSPdo pdo)
        {
            _pdo = pdo;
            // Only ManualSm changes on the PDO itself are reported; a change to DefaultSm raises
            // no event.
            _pdo.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_pdo.ManualSm))
                {
                    RaiseSmIndexChanged(PdoAssignmentType.Manual);
                }
            };

            // Property names are matched as literal strings, so an AccessModeSm change under any
            // other name raises nothing. The AccessModeSm instance is read once here, when the
            // handler is attached.
            _pdo.AccessModeSm.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case "P":
                        RaiseSmIndexChanged(PdoAssignmentType.P);
                        break;
                    case "V":
                        RaiseSmIndexChanged(PdoAssignmentType.V);
                        break;
                    case "T":
                        RaiseSmIndexChanged(PdoAssignmentType.T);
                        break;
                    case "PV":
                        RaiseSmIndexChanged(PdoAssignmentType.PV);
                        break;
                    case "VP":
                        RaiseSmIndexChanged(PdoAssignmentType.VP);
                        break;
                    case "PVT":
                        RaiseSmIndexChanged(PdoAssignmentType.PVT);
                        break;
                    case "VPT":
                        RaiseSmIndexChanged(PdoAssignmentType.VPT);
                        break;
                }
            };
        }

        /// <summary>
        /// Default can be read but has no case in SetSmIndex; any value outside the listed cases
        /// throws.
        /// </summary>
        public int GetSmIndex(PdoAssignmentType assignmentType)
        {
            switch (assignmentType)
            {
                case PdoAssignmentType.Default:
                    return _pdo.DefaultSm;
                case PdoAssignmentType.Manual:
                    return _pdo.ManualSm;
                case PdoAssignmentType.P:
                    return _pdo.AccessModeSm.P;
                case PdoAssignmentType.V:
                    return _pdo.AccessModeSm.V;
                case PdoAssignmentType.T:
                    return _pdo.AccessModeSm.T;
                case PdoAssignmentType.PV:
                    return _pdo.AccessModeSm.PV;
                case PdoAssignmentType.VP:
                    return _pdo.AccessModeSm.VP;
                case PdoAssignmentType.PVT:
                    return _pdo.AccessModeSm.PVT;
                case PdoAssignmentType.VPT:
                    return _pdo.AccessModeSm.VPT;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Default and any unlisted type fall through without a case, and the call changes nothing.
        /// </summary>
        public void SetSmIndex(PdoAssignmentType assignmentType, int value)
        {
            switch (assignmentType)
            {
                case PdoAssignmentType.Manual:
                    _pdo.ManualSm = value;
                    return;
                case PdoAssignmentType.P:
                    _pdo.AccessModeSm.P = value;
                    return;
                case PdoAssignmentType.V:
                    _pdo.AccessModeSm.V = value;
                    return;
                case PdoAssignmentType.T:
                    _pdo.AccessModeSm.T = value;
                    return;
                case PdoAssignmentType.PV:
                    _pdo.AccessModeSm.PV = value;
                    return;
                case PdoAssignmentType.VP:
                    _pdo.AccessModeSm.VP = value;
                    return;
                case PdoAssignmentType.PVT:
                    _pdo.AccessModeSm.PVT = value;
                    return;
                case PdoAssignmentType.VPT:
                    _pdo.AccessModeSm.VPT = value;
                    return;
            }
        }

        public event EventHandler<PdoAssignmentType> SmIndexChanged;

        int IKSPdoSmAccess.GetSm(PdoAssignmentType assignmentType) => GetSmIndex(assignmentType);

        void IKSPdoSmAccess.SetSm(PdoAssignmentType assignmentType, int value) => SetSmIndex(assignmentType, value);

        /// <summary>
        /// Handlers added through the interface are stored on SmIndexChanged, so they get the same
        /// events as direct subscribers.
        /// </summary>
        event EventHandler<PdoAssignmentType> IKSPdoSmAccess.KSPdoSmChanged
        {
            add { SmIndexChanged += value; }
            remove { SmIndexChanged -= value; }
        }

        private void RaiseSmIndexChanged(PdoAssignmentType type)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler is removed in between.
            var handler = SmIndexChanged;
            if (handler != null)
            {
                handler(this, type);
            }
        }
    }
}
