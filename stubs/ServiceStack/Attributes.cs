// Stands in for the ServiceStack framework (not served): the service-metadata attributes of the
// request and model types. Only the members the device code uses.
using System;
using System.Collections.Generic;

namespace ServiceStack
{
    /// <summary>Binds a request type to a path, for the listed verbs (all verbs when none).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path) : this(path, null)
        {
        }

        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; set; }

        public string Verbs { get; set; }

        public string Summary { get; set; }

        public string Notes { get; set; }
    }

    /// <summary>Describes a service or type in the API metadata.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public class ApiAttribute : Attribute
    {
        public ApiAttribute()
        {
        }

        public ApiAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; set; }
    }

    /// <summary>Describes one member of a request or model type in the API metadata.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ApiMemberAttribute : Attribute
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ParameterType { get; set; }

        public bool IsRequired { get; set; }

        public bool AllowMultiple { get; set; }

        public bool ExcludeInSchema { get; set; }
    }

    /// <summary>Lists the values a member accepts: the names of an enum.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ApiAllowableValuesAttribute : Attribute
    {
        public ApiAllowableValuesAttribute(string name, Type enumType)
        {
            Name = name;
            Type = "LIST";
            Values = enumType.IsEnum ? Enum.GetNames(enumType) : new string[0];
        }

        public string Name { get; set; }

        public string Type { get; set; }

        public string[] Values { get; set; }
    }

    /// <summary>Groups services under a name in the API metadata.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class TagAttribute : Attribute
    {
        public TagAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
