using System;

namespace SOLRELIO.Core
{
    /// <summary>
    /// This enumeration determines the level of the priority assigned to 
    /// the subscribed item.
    /// </summary>
    public enum Priorities
    {
        Critical = 0,
        High,
        Medium,
        Low,
        None,
        Override,
        UserInitiated,
        CurrentUserRequest,
        Driver,
        BackgroundHigh,
        Monitor,
        HIGH = High,
        Normal = Medium,
        NORMAL = Normal,
        Default = Medium
    }
}
