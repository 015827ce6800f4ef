/*
 * Stores one Sm index for each of seven access keys (P, V, T, PV, VP, PVT and VPT), each starting
 * at -1, and lets callers read or write them by AccessAssignType. SetSm either fills one slot or,
 * for All, copies the same index into all seven. GetSm maps the enum back to the matching
 * property. Each slot is an XML attribute whose default of -1 keeps unset slots out of the written
 * XML.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
    [Serializable]
    public class KSAccessModeSm : KSType
    {
        /// <summary>
        /// -1 means no index has been assigned. These initialisers and DefaultValue(-1) must agree,
        /// so that an untouched slot both reads as -1 and is omitted on write.
        /// </summary>
        private int _p = -1;
        private int _v = -1;
        private int _t = -1;
        private int _pv = -1;
        private int _vp = -1;
        private int _pvt = -1;
        private int _vpt = -1;

        [XmlAttribute]
        [DefaultValue(-1)]
        public int P
        {
            get { return _p; }
            set
            {
                if (_p == value)
                    return;

                _p = value;
            }
        }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int V
        {
            get { return _v; }
            set
            {
                if (_v == value)
                    return;

                _v = value;
            }
        }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int T
        {
            get { return _t; }
            set
            {
                if (_t == value)
                    return;

                _t = value;
            }
        }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int PV
        {
            get { return _pv; }
            set
            {
                if (_pv == value)
                    return;

                _pv = value;
            }
        }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int VP
        {
            get { return _vp; }
            set
            {
                if (_vp == value)
                    return;

                _vp = value;
            }
        }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int PVT
        {
            get { return _pvt; }
            set
            {
                if (_pvt == value)
                    return;

                _pvt = value;
            }
        }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int VPT
        {
            get { return _vpt; }
            set
            {
                if (_vpt == value)
                    return;

                _vpt = value;
            }
        }

        /// <summary>
        /// Sets a single subindex or All indexes
        /// </summary>
        /// <param name="type"></param>
        /// <param name="smIndex"></param>
        public void SetSm(AccessAssignType type, int smIndex)
        {
            // All writes every slot, and a single key writes only its own slot. Any enum value not
            // listed falls through the switch and changes nothing. Example: SetSm(All, 2) followed
            // by SetSm(PV, 3) leaves PV at 3 and the other six slots at 2.
            switch (type)
            {
                case AccessAssignType.All:
                {
                    P = smIndex;
                    V = smIndex;
                    T = smIndex;
                    PV = smIndex;
                    VP = smIndex;
                    PVT = smIndex;
                    VPT = smIndex;
                }
                break;
                case AccessAssignType.P:
                    P = smIndex;
                    break;
                case AccessAssignType.V:
                    V = smIndex;
                    break;
                case AccessAssignType.T:
                    T = smIndex;
                    break;
                case AccessAssignType.PV:
                    PV = smIndex;
                    break;
                case AccessAssignType.VP:
                    VP = smIndex;
                    break;
                case AccessAssignType.PVT:
                    PVT = smIndex;
                    break;
                case AccessAssignType.VPT:
                    VPT = smIndex;
                    break;
            }
        }

        public int GetSm(AccessAssignType type)
        {
            // All reads back P, which matches every slot only after SetSm(All, n) with no later
            // single-slot write. In the example above, GetSm(All) returns 2 and GetSm(PV) returns
            // 3. Unlisted values throw NotSupportedException, whereas SetSm ignores them.
            switch (type)
            {
                case AccessAssignType.P:
                case AccessAssignType.All:
                    return P;
                case AccessAssignType.V:
                    return V;
                case AccessAssignType.T:
                    return T;
                case AccessAssignType.PV:
                    return PV;
                case AccessAssignType.VP:
                    return VP;
                case AccessAssignType.PVT:
                    return PVT;
                case AccessAssignType.VPT:
                    return VPT;
                default:
                    throw new NotSupportedException();
            }
        }

        public override string ToString()
        {
            // For the SetSm example this yields "P2, V2, T2, PV3, VP2, PVT2".
            return $"P{P}, V{V}, T{T}, PV{PV}, VP{VP}, PVT{PVT}";
        }
    }
}
