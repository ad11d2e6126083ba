using System;

/// <summary>
/// The console libraries PS3 can use. Flags, so that AvailableAPIs can hold both; CurrentAPI
/// names exactly one.
/// </summary>
[Flags]
internal enum API
{
	NONE = 0,
	TMAPI = 1,
	CCAPI = 2
}
