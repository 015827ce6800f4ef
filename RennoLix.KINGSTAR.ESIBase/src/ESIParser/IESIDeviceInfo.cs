/*
 * Change-notifying minimal identities: a device by name and revision number, and a module by name
 * and module ident.
 */
using System.ComponentModel;
#pragma warning disable 1591

namespace ESIParser {
	public interface IBasicEsiDeviceInfo : INotifyPropertyChanged {
		string Name { get;  }
		uint RevisionNo { get;  }
	}

	public interface IBasicEsiModuleInfo : INotifyPropertyChanged {
		string Name { get;  }
		uint ModuleIdent { get;  }
	}    
}
