using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser43
{
	/// <summary>
	/// Converts "access mode" and "sm" structure to a Class.
	/// </summary>
	[Serializable]
	public class KSAccessModeSm : KSType
	{
		/// <summary>
		/// Each access mode starts at -1, which the DefaultValue attribute also uses, so an
		/// unassigned mode is left out of the XML.
		/// </summary>
		private int p = -1;

		/// <summary>
		/// Gets or sets the P.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int P
		{
			get { return this.p; }
			set
			{
				if (this.p == value)
				{
					return;
				}

				this.p = value;
				OnPropertyChanged(PropertyNames.P);
			}
		}

		private int v = -1;

		/// <summary>
		/// Gets or sets the V.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int V
		{
			get { return this.v; }
			set
			{
				if (this.v == value)
				{
					return;
				}

				this.v = value;
				OnPropertyChanged(PropertyNames.V);
			}
		}

		private int t = -1;

		/// <summary>
		/// Gets or sets the T.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int T
		{
			get { return this.t; }
			set
			{
				if (this.t == value)
				{
					return;
				}

				this.t = value;
				OnPropertyChanged(PropertyNames.T);
			}
		}

		private int pv = -1;

		/// <summary>
		/// Gets or sets the PV.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int PV
		{
			get { return this.pv; }
			set
			{
				if (this.pv == value)
				{
					return;
				}

				this.pv = value;
				OnPropertyChanged(PropertyNames.PV);
			}
		}

		private int vp = -1;

		/// <summary>
		/// Gets or sets the VP.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int VP
		{
			get { return this.vp; }
			set
			{
				if (this.vp == value)
				{
					return;
				}

				this.vp = value;
				OnPropertyChanged(PropertyNames.VP);
			}
		}

		private int pvt = -1;

		/// <summary>
		/// Gets or sets the PVT.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int PVT
		{
			get { return this.pvt; }
			set
			{
				if (this.pvt == value)
				{
					return;
				}

				this.pvt = value;
				OnPropertyChanged(PropertyNames.PVT);
			}
		}

		private int vpt = -1;

		/// <summary>
		/// Gets or sets the VPT.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(-1)]
		public int VPT
		{
			get { return this.vpt; }
			set
			{
				if (this.vpt == value)
				{
					return;
				}

				this.vpt = value;
				OnPropertyChanged(PropertyNames.VPT);
			}
		}

		/// <summary>
		/// Sets the sm.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="smIndex">Index of the sm.</param>
		public void SetSm(AccessAssignType type, int smIndex)
		{
			// A type with no case here changes nothing, with no error; GetSm throws instead for
			// the same input.
			switch (type)
			{
				// All writes the same index into every mode, and each setter raises its own change
				// notification.
				case AccessAssignType.All:
					this.P = smIndex;
					this.V = smIndex;
					this.T = smIndex;
					this.PV = smIndex;
					this.VP = smIndex;
					this.PVT = smIndex;
					this.VPT = smIndex;
					break;
				case AccessAssignType.P:
					this.P = smIndex;
					break;
				case AccessAssignType.V:
					this.V = smIndex;
					break;
				case AccessAssignType.T:
					this.T = smIndex;
					break;
				case AccessAssignType.PV:
					this.PV = smIndex;
					break;
				case AccessAssignType.VP:
					this.VP = smIndex;
					break;
				case AccessAssignType.PVT:
					this.PVT = smIndex;
					break;
				case AccessAssignType.VPT:
					this.VPT = smIndex;
					break;
			}
		}

		/// <summary>
		/// Gets the sm.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The sm index.</returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public int GetSm(AccessAssignType type)
		{
			switch (type)
			{
				// Reading All returns P only; this is correct only when all modes were set
				// together through All.
				case AccessAssignType.All:
				case AccessAssignType.P:
					return this.P;
				case AccessAssignType.V:
					return this.V;
				case AccessAssignType.T:
					return this.T;
				case AccessAssignType.PV:
					return this.PV;
				case AccessAssignType.VP:
					return this.VP;
				case AccessAssignType.PVT:
					return this.PVT;
				case AccessAssignType.VPT:
					return this.VPT;
				default:
					// Values outside the enum members listed above throw instead of returning -1.
					throw new NotSupportedException();
			}
		}
	}
}
