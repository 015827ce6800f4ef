using System.Text;

namespace ESIBase
{
    /// <summary>
    /// The access modes an init command applies to, as the bit mask an init command stores: one bit
    /// per AccessAssignType, P (bit 0) to VPT (bit 6). -1 sets every bit.
    /// </summary>
    public class AccessModeType
    {
        public AccessModeType(int val)
        {
            Val = val;
        }

        public int Val { get; set; }

        public bool Position { get => GetBit(0); set => SetBit(0, value); }
        public bool Velocity { get => GetBit(1); set => SetBit(1, value); }
        public bool Torque { get => GetBit(2); set => SetBit(2, value); }
        public bool PosVel { get => GetBit(3); set => SetBit(3, value); }
        public bool VelPos { get => GetBit(4); set => SetBit(4, value); }
        public bool PosVelTor { get => GetBit(5); set => SetBit(5, value); }
        public bool VelPosTor { get => GetBit(6); set => SetBit(6, value); }

        private bool GetBit(int bit) => (Val & (1 << bit)) != 0;

        private void SetBit(int bit, bool isSet)
        {
            Val = isSet ? Val | (1 << bit) : Val & ~(1 << bit);
        }

        /// <summary>
        /// The letters of the set modes, each followed by a space, e.g. "P PV ".
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            string[] names = { "P", "V", "T", "PV", "VP", "PVT", "VPT" };
            for (int bit = 0; bit < names.Length; bit++)
            {
                if (GetBit(bit))
                    text.Append(names[bit]).Append(' ');
            }
            return text.ToString();
        }
    }
}
