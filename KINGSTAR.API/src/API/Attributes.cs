using System;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>Marks an enum member with the release (date and build) since which it keeps its value.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class BackwardCompatibleSinceAttribute : Attribute
    {
        public BackwardCompatibleSinceAttribute(int Year, int Month, int Day, int Build)
        {
            Date = new DateTime(Year, Month, Day);
            this.Build = Build;
        }

        public DateTime Date { get; }

        public int Build { get; }
    }

    /// <summary>The level at which a stop reason or error is logged.</summary>
    public enum LogLevel
    {
        Warning,
        Error,
    }

    /// <summary>Marks an enum member with the level at which it is logged.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LevelAttribute : Attribute
    {
        public LevelAttribute(LogLevel Level)
        {
            this.Level = Level;
        }

        public LogLevel Level { get; }
    }

    /// <summary>Marks an enum member with a numeric level (e.g. 600, 700).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ChowLevelAttribute : Attribute
    {
        public ChowLevelAttribute(int Level)
        {
            this.Level = Level;
        }

        public int Level { get; }
    }
}
