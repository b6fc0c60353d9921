#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Jalvotro.Onehub.Api.V1.Fax {
  /// <summary>FaxService is responsible for sending fax and managing fax.</summary>
  public static partial class FaxService
  {
    /// <summary>
    /// gRPC builds each call's full path as a slash, this name, a slash and the method name, for
    /// example /&lt;this name&gt;/SendFax. Client and server must therefore agree on this name
    /// exactly, and changing it stops calls between builds that use different values.
    /// </summary>
    static readonly string __ServiceName = "jalvotro.onehub.api.v1.fax.FaxService";

    /// <summary>
    /// Each marshaller pairs the shared serialize helper with a deserializer bound to one message's
    /// Parser, so an incoming payload is always parsed as the exact type the call expects. This
    /// Empty marshaller is reused by seven of the ten calls. The attribute only suppresses the
    /// CS0618 obsolete-member warning with the stated justification and has no effect at run time;
    /// the same holds for the attributes below.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.Empty.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.SendFaxRequest> __Marshaller_jalvotro_onehub_api_v1_fax_SendFaxRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.SendFaxRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesRequest> __Marshaller_jalvotro_onehub_api_v1_fax_GetFaxesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.DownloadFaxFileRequest> __Marshaller_jalvotro_onehub_api_v1_fax_DownloadFaxFileRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.DownloadFaxFileRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxRequest> __Marshaller_jalvotro_onehub_api_v1_fax_DeleteFaxRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxesRequest> __Marshaller_jalvotro_onehub_api_v1_fax_DeleteFaxesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxesRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxRequest> __Marshaller_jalvotro_onehub_api_v1_fax_MoveFaxRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxesRequest> __Marshaller_jalvotro_onehub_api_v1_fax_MoveFaxesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxesRequest.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.GetOutgoingFaxesResponse> __Marshaller_jalvotro_onehub_api_v1_fax_GetOutgoingFaxesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.GetOutgoingFaxesResponse.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.SendFaxResponse> __Marshaller_jalvotro_onehub_api_v1_fax_SendFaxResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.SendFaxResponse.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesResponse> __Marshaller_jalvotro_onehub_api_v1_fax_GetFaxesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesResponse.Parser));
    /// <summary>
    /// This response type comes from the shared types namespace rather than the fax one. It is the
    /// element type of the DownloadFaxFile stream, and each streamed message is parsed on its own
    /// with this parser.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Types.FileChunkResponse> __Marshaller_jalvotro_onehub_api_v1_types_FileChunkResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Types.FileChunkResponse.Parser));
    /// <summary>
    /// This and the next marshaller serve the two subscription streams; every message on those
    /// streams is deserialized independently.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse> __Marshaller_jalvotro_onehub_api_v1_fax_FaxEventResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse.Parser));
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Google.Protobuf.Reflection.FieldDescriptor.AccessorApi", "CS0618:Type or member is obsolete", Justification = "Message contains enum type it does not own")]
    static readonly grpc::Marshaller<global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse> __Marshaller_jalvotro_onehub_api_v1_fax_OutgoingFaxEventResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse.Parser));

    /// <summary>
    /// Takes an Empty request, so the call carries no filter or paging parameters. The whole
    /// GetOutgoingFaxesResponse arrives in one reply.
    /// </summary>
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Jalvotro.Onehub.Api.V1.Fax.GetOutgoingFaxesResponse> __Method_GetOutgoingFaxes = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Jalvotro.Onehub.Api.V1.Fax.GetOutgoingFaxesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetOutgoingFaxes",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_jalvotro_onehub_api_v1_fax_GetOutgoingFaxesResponse);

    /// <summary>
    /// A unary call, as declared here: one SendFaxRequest, which carries a fax number and a
    /// FileChunk, yields one SendFaxResponse holding a FaxId.
    /// </summary>
    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.SendFaxRequest, global::Jalvotro.Onehub.Api.V1.Fax.SendFaxResponse> __Method_SendFax = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.SendFaxRequest, global::Jalvotro.Onehub.Api.V1.Fax.SendFaxResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SendFax",
        __Marshaller_jalvotro_onehub_api_v1_fax_SendFaxRequest,
        __Marshaller_jalvotro_onehub_api_v1_fax_SendFaxResponse);

    /// <summary>
    /// The request carries the time filters, folder filter, ordering, group, Limit and Offset. The
    /// response carries the Faxes list together with a TotalCount.
    /// </summary>
    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesRequest, global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesResponse> __Method_GetFaxes = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesRequest, global::Jalvotro.Onehub.Api.V1.Fax.GetFaxesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetFaxes",
        __Marshaller_jalvotro_onehub_api_v1_fax_GetFaxesRequest,
        __Marshaller_jalvotro_onehub_api_v1_fax_GetFaxesResponse);

    /// <summary>
    /// A server-streaming call: one request naming a FaxId yields a sequence of FileChunkResponse
    /// messages. The caller reads until the stream ends, and gRPC delivers the messages in the
    /// order the server wrote them.
    /// </summary>
    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.DownloadFaxFileRequest, global::Jalvotro.Onehub.Api.V1.Types.FileChunkResponse> __Method_DownloadFaxFile = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.DownloadFaxFileRequest, global::Jalvotro.Onehub.Api.V1.Types.FileChunkResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "DownloadFaxFile",
        __Marshaller_jalvotro_onehub_api_v1_fax_DownloadFaxFileRequest,
        __Marshaller_jalvotro_onehub_api_v1_types_FileChunkResponse);

    /// <summary>
    /// This call and the three after it return Empty. Success shows only as the call completing,
    /// failure arrives as an RpcException on the client, and there is no reply payload to inspect.
    /// </summary>
    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_DeleteFax = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteFax",
        __Marshaller_jalvotro_onehub_api_v1_fax_DeleteFaxRequest,
        __Marshaller_google_protobuf_Empty);

    /// <summary>
    /// The batch form takes a repeated FaxIds field, and the message shape itself allows an empty
    /// list.
    /// </summary>
    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxesRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_DeleteFaxes = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.DeleteFaxesRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteFaxes",
        __Marshaller_jalvotro_onehub_api_v1_fax_DeleteFaxesRequest,
        __Marshaller_google_protobuf_Empty);

    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_MoveFax = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MoveFax",
        __Marshaller_jalvotro_onehub_api_v1_fax_MoveFaxRequest,
        __Marshaller_google_protobuf_Empty);

    /// <summary>
    /// The batch counterpart of MoveFax: every id in FaxIds shares the request's single FaxFolder
    /// value.
    /// </summary>
    static readonly grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxesRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_MoveFaxes = new grpc::Method<global::Jalvotro.Onehub.Api.V1.Fax.MoveFaxesRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MoveFaxes",
        __Marshaller_jalvotro_onehub_api_v1_fax_MoveFaxesRequest,
        __Marshaller_google_protobuf_Empty);

    /// <summary>
    /// A server-streaming subscription opened with an Empty request. Each FaxEventResponse has the
    /// FaxEvent oneof alongside its FaxCreated, FaxMoved and FaxDeleted fields, so a reader checks
    /// which field is set before using it.
    /// </summary>
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse> __Method_SubscribeFaxEvents = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Jalvotro.Onehub.Api.V1.Fax.FaxEventResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "SubscribeFaxEvents",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_jalvotro_onehub_api_v1_fax_FaxEventResponse);

    /// <summary>
    /// A second subscription, also opened with Empty, whose messages each wrap an
    /// OutgoingFaxUpdated value. It is separate from the fax event stream, so a caller that wants
    /// both kinds of event holds two streams.
    /// </summary>
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse> __Method_SubscribeOutgoingFaxEvents = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::Jalvotro.Onehub.Api.V1.Fax.OutgoingFaxEventResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "SubscribeOutgoingFaxEvents",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_jalvotro_onehub_api_v1_fax_OutgoingFaxEventResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 ties this class to the first service declared in the fax file's descriptor, so
      // declaring another service ahead of it would make this return the wrong service. Reading it
      // also runs the reflection class's static constructor if that has not run yet.
      get { return global::Jalvotro.Onehub.Api.V1.Fax.FaxProxyReflection.Descriptor.Services[0]; }
    }
  }
}
#endregion
