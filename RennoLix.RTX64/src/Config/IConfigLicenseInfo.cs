/*
 * Declares read-only license details: feature, version, host, issue and expiry data, processor
 * count and edition. The issue and expiration dates are strings.
 */
using System;

namespace RennoLix.RTX64.Config
{
	public interface IConfigLicenseInfo
	{
		string FeatureName { get; }
		string Version { get; }
		string HostId { get; }
		bool IsExpired { get; }
		bool IsEvaluation { get; }
		string IssuedDate { get; }
		string ExpirationDate { get; }
		uint ExpirationDays { get; }
		uint LicensedProcessors { get; }
		LicenseInfo.ProductEdition Edition { get; }
		String ToString();
	}
}
