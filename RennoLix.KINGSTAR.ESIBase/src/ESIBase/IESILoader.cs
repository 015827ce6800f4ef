/*
 * Loads the named ESI or KESI files asynchronously, yielding EtherCATInfo results with a Progress.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESIParser;

namespace ESIBase {
	public interface IESILoader {
		Task<Tuple<List<EtherCATInfo>, Progress>> LoadESIorKESI(IEnumerable<string> fileNames);
	}
}
