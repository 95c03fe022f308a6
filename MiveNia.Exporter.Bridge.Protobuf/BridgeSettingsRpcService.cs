#pragma warning disable 0414, 1591, 8981, CS8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace MiveNia.Exporter.Bridge.Protobuf {
  public static class BridgeSettingsRpcService
  {
    static readonly string __ServiceName = "BridgeSettingsRpcService";

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest> __Marshaller_GetBridgeSettingsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse> __Marshaller_GetBridgeSettingsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest> __Marshaller_SaveBridgeSettingsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse> __Marshaller_SaveBridgeSettingsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest> __Marshaller_GetCompaniesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse> __Marshaller_GetCompaniesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse.Parser));

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest, global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse> __Method_GetBridgeSettings = new grpc::Method<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest, global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetBridgeSettings",
        __Marshaller_GetBridgeSettingsRequest,
        __Marshaller_GetBridgeSettingsResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest, global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse> __Method_SaveBridgeSettings = new grpc::Method<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest, global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SaveBridgeSettings",
        __Marshaller_SaveBridgeSettingsRequest,
        __Marshaller_SaveBridgeSettingsResponse);

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest, global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse> __Method_GetCompanies = new grpc::Method<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest, global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCompanies",
        __Marshaller_GetCompaniesRequest,
        __Marshaller_GetCompaniesResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::MiveNia.Exporter.Bridge.Protobuf.BridgeSettingsReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of BridgeSettingsRpcService</summary>
    [grpc::BindServiceMethod(typeof(BridgeSettingsRpcService), "BindService")]
    public abstract class BridgeSettingsRpcServiceBase
    {
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse> GetBridgeSettings(global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse> SaveBridgeSettings(global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::System.Threading.Tasks.Task<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse> GetCompanies(global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for BridgeSettingsRpcService</summary>
    public class BridgeSettingsRpcServiceClient : grpc::ClientBase<BridgeSettingsRpcServiceClient>
    {
      /// <summary>Creates a new client for BridgeSettingsRpcService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public BridgeSettingsRpcServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for BridgeSettingsRpcService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public BridgeSettingsRpcServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected BridgeSettingsRpcServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected BridgeSettingsRpcServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse GetBridgeSettings(global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetBridgeSettings(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse GetBridgeSettings(global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetBridgeSettings, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse> GetBridgeSettingsAsync(global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetBridgeSettingsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse> GetBridgeSettingsAsync(global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetBridgeSettings, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse SaveBridgeSettings(global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SaveBridgeSettings(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse SaveBridgeSettings(global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SaveBridgeSettings, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse> SaveBridgeSettingsAsync(global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SaveBridgeSettingsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse> SaveBridgeSettingsAsync(global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SaveBridgeSettings, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse GetCompanies(global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCompanies(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse GetCompanies(global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetCompanies, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse> GetCompaniesAsync(global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCompaniesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse> GetCompaniesAsync(global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetCompanies, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
      protected override BridgeSettingsRpcServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new BridgeSettingsRpcServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public static grpc::ServerServiceDefinition BindService(BridgeSettingsRpcServiceBase serviceImpl)
    {
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetBridgeSettings, serviceImpl.GetBridgeSettings)
          .AddMethod(__Method_SaveBridgeSettings, serviceImpl.SaveBridgeSettings)
          .AddMethod(__Method_GetCompanies, serviceImpl.GetCompanies).Build();
    }

    /// <summary>Register service method implementations with a service binder. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    public static void BindService(grpc::ServiceBinderBase serviceBinder, BridgeSettingsRpcServiceBase serviceImpl)
    {
      serviceBinder.AddMethod(__Method_GetBridgeSettings, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsRequest, global::MiveNia.Exporter.Bridge.Protobuf.GetBridgeSettingsResponse>(serviceImpl.GetBridgeSettings));
      serviceBinder.AddMethod(__Method_SaveBridgeSettings, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsRequest, global::MiveNia.Exporter.Bridge.Protobuf.SaveBridgeSettingsResponse>(serviceImpl.SaveBridgeSettings));
      serviceBinder.AddMethod(__Method_GetCompanies, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesRequest, global::MiveNia.Exporter.Bridge.Protobuf.GetCompaniesResponse>(serviceImpl.GetCompanies));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      #if !GRPC_DISABLE_FAST_SERIALIZATION
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      #endif
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      #if !GRPC_DISABLE_FAST_SERIALIZATION
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      #endif
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

  }
}
#endregion
