/*
 * Reports whether ESI parsing succeeded and looks up SDO object lists and PDO entries by vendor,
 * product and revision, or by module ident.
 */
using ESIParser;
using System;
using System.Collections.Generic;

namespace KsTuning
{
	public interface ITuningEsiParser
	{
		bool ParseSucceeded { get; }
		List<List<SdoObjectInfo>> GetSdoObjectLists(uint vendor, uint product, uint revision);
		PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision);
		PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent);
		KSDataHeader ESI { get; }
		IEnumerable<Tuple<uint, uint, uint>> GetAllDevices();
	}
}
