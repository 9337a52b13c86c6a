// Stands in for the ServiceStack framework (not served): the interfaces request types and
// exceptions implement. Only the ones the device code uses.
namespace ServiceStack
{
    /// <summary>Marks a request type that has a response.</summary>
    public interface IReturn
    {
    }

    /// <summary>Marks a request type with the type of its response.</summary>
    public interface IReturn<T> : IReturn
    {
    }

    /// <summary>Marks a request type served by GET.</summary>
    public interface IGet
    {
    }
}

namespace ServiceStack.Model
{
    /// <summary>An exception that gives its own ResponseStatus to the caller.</summary>
    public interface IResponseStatusConvertible
    {
        ResponseStatus ToResponseStatus();
    }
}
