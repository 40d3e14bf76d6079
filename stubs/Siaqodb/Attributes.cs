// Stand-in for Siaqodb's field attributes (the licensed library is not here): they mark how the store
// would keep a field; the rows carry them for the legacy store only.
using System;

namespace Sqo.Attributes
{
    /// <summary>A field the store indexes for lookups.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IndexAttribute : Attribute
    {
    }

    /// <summary>A string field kept as text of any length.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAttribute : Attribute
    {
    }

    /// <summary>A field or property the store leaves out.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class IgnoreAttribute : Attribute
    {
    }
}
