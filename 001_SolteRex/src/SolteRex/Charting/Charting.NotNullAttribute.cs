using System;

namespace SolteRex.Charting
{
    /// <summary>
    /// Indicates that property never returns null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    sealed class NotNullAttribute : Attribute { }
}
