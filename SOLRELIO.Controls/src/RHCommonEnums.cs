/*
 * Defines shared string constants and enumerations for control options such as orientation, text
 * alignment, font weight, date and time formatting, status and tank image file names, and limit
 * and storage kinds. The string constants are plain literals, so code that compares against them
 * must match their exact spelling and case.
 */
namespace SOLRELIO.Controls
{
    public struct OrientationType
    {
        public const string Vertical = "Vertical";

        public const string Horizontal = "Horizontal";
    }

    public struct TextAlignments
    {
        public const string Left = "Left";

        public const string Right = "Right";
    }
    /// <summary>
    /// Members get implicit values starting at 0 in declaration order, so inserting or reordering
    /// members changes the numbers behind any stored or compared values.
    /// </summary>
    public enum ControlStyle
    {
        Wave,
        Line,
        TextUnit,
        Plain
    }
    public struct FontWeights
    {
        public const string Normal = "Normal";

        public const string SemiBold = "SemiBold";

        public const string Bold = "Bold";
    }

    public enum DateTimePart
    {
        Day,
        DayName,
        AmPmDesignator,
        Millisecond,
        Hour12,
        Hour24,
        Minute,
        Month,
        MonthName,
        Other,
        Period,
        TimeZone,
        Second,
        Year
    }
    public enum DateTimeFormat
    {
        Custom,
        FullDateTime,
        LongDate,
        LongTime,
        MonthDay,
        RFC1123,
        ShortDate,
        ShortTime,
        SortableDateTime,
        UniversalSortableDateTime,
        YearMonth
    }

    public struct Images
    {
        public const string Bad = "Bad.gif";
        public const string Degraded = "Degraded.gif";
        public const string Simulated = "Simulated.gif";
        public const string Good = "Good.gif";
    }

    public struct ImageStateConstants
    {
        public const string Good = "Good";
        public const string Polled = "Polled";
        public const string Burst = "Burst";
        /// <summary>
        /// Unlike the other members, this value is all lower case, so exact string comparisons must
        /// use it as written.
        /// </summary>
        public const string Method = "method";
    }

    public struct TankImageConstants
    {
        public const string HorizontalRound = "Tank_round.png";

        public const string HorizontalElips = "Tank_ellips.png";

        public const string VerticalCone = "Tank_vertical_cone.png";

        public const string VerticalSphere = "Tank_vertical_sphere.png";

        public const string VerticalTrunc = "Tank_vertical_trunc.png"; 

        public const string HorizontalTank = "Transmitter_Horizontaal.png"; 
    }

    public struct VariableLimitsType
    {
        public const string Dynamic = "Dynamic";

        public const string Static = "Static";
    }


	/// <summary>
	/// Holds the same two literals as VariableLimitsType, but as a separate type.
	/// </summary>
	public struct StorageType
	{
		public const string Static="Static";
		public const string Dynamic="Dynamic";
	}

}
