/*
 * These are bit flags, so types combine; for example, Outputs | Inputs is 3.
 */
using System;

namespace ESIParser
{
    //info. http://stackoverflow.com/questions/4340995/flags-of-enum-as-flags-in-c-sharp-net-4

		[Flags]
		public enum FmmuType {
			Outputs = 1,
			Inputs = 2,
			MBoxState = 4
		}
}
