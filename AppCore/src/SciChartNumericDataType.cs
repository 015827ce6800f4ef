/*
 * Five numeric data types, Int32 through UInt64, listed as enum values.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public enum SciChartNumericDataType
	{
		Int32, Int64, Float, Double, UInt64
	}
}
