// Stands in for the ServiceStack framework (not served): the OrmLite data annotations the
// device code names.
using System;

namespace ServiceStack.DataAnnotations
{
    /// <summary>Marks a column whose value the database assigns on insert.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AutoIncrementAttribute : Attribute
    {
    }

    /// <summary>Asks for an index on the column, unique when Unique is set.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute()
        {
        }

        public IndexAttribute(bool unique)
        {
            Unique = unique;
        }

        public bool Unique { get; set; }
    }
}
