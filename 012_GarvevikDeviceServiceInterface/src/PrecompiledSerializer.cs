using System;
using System.IO;
using ProtoBuf.Meta;
using ServiceStack.ServiceHost;
using ServiceStack.WebHost.Endpoints;


namespace Garvevik.Device.ServiceInterface
{
  /// <summary>
  /// Adds the protobuf content type to the host: requests and answers of that type are read and
  /// written by the device types' precompiled model, for the types it knows, and by protobuf-net's
  /// runtime model (the same contracts) for the other ones, such as the request and response types.
  /// </summary>
  public class PrecompiledSerializer : IPlugin
  {
    public const string ContentType = "application/x-protobuf";

    private static readonly TypeModel precompiledModel = new GarvevikDeviceTypesSerializer();

    public void Register(IAppHost appHost)
    {
      appHost.ContentTypeFilters.Register(ContentType, Serialize, Deserialize);
    }

    public static void Serialize(IRequestContext requestContext, object dto, Stream outputStream)
    {
      ModelOf(dto.GetType()).Serialize(outputStream, dto);
    }

    public static object Deserialize(Type type, Stream fromStream)
    {
      return ModelOf(type).Deserialize(fromStream, null, type);
    }

    private static TypeModel ModelOf(Type type)
    {
      return precompiledModel.IsDefined(type) ? precompiledModel : RuntimeTypeModel.Default;
    }
  }
}
