#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MiveNia.Exporter.Bridge.Protobuf {

public static class OauthReflection {

  #region Static variables
  private static pbr::FileDescriptor descriptor;
  /// <summary>
  /// Assigned in the static constructor, which runs before the first read.
  /// </summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  #endregion

  #region Static constructor
  static OauthReflection() {
    // These bytes are a serialized file descriptor; regenerate rather than edit them by hand.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CgtvYXV0aC5wcm90byJmCidQcm9jZXNzQnVzaW5lc3NDZW50cmFsT0F1dGhM",
          "b2dpblJlcXVlc3QSEAoIYXV0aENvZGUYASABKAkSEwoLcmVkaXJlY3RVcmwY",
          "AiABKAkSFAoMY29kZVZlcmlmaWVyGAMgASgJIk8KKFByb2Nlc3NCdXNpbmVz",
          "c0NlbnRyYWxPQXV0aExvZ2luUmVzcG9uc2USEgoKc3VjY2Vzc2Z1bBgBIAEo",
          "CBIPCgdtZXNzYWdlGAIgASgJMocBCgxPQXV0aFNlcnZpY2USdwogUHJvY2Vz",
          "c0J1c2luZXNzQ2VudHJhbE9BdXRoTG9naW4SKC5Qcm9jZXNzQnVzaW5lc3ND",
          "ZW50cmFsT0F1dGhMb2dpblJlcXVlc3QaKS5Qcm9jZXNzQnVzaW5lc3NDZW50",
          "cmFsT0F1dGhMb2dpblJlc3BvbnNlQiSqAiFTYWxlc1BhZC5FeHBvcnRlci5C",
          "cmlkZ2UuUHJvdG9idWZiBnByb3RvMw=="));
    // The type entries must follow the message order inside the descriptor bytes, and each name
    // list must follow field order, or reflection maps properties wrongly. The empty array means
    // no other proto file is imported.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::MiveNia.Exporter.Bridge.Protobuf.ProcessBusinessCentralOAuthLoginRequest), global::MiveNia.Exporter.Bridge.Protobuf.ProcessBusinessCentralOAuthLoginRequest.Parser, new[]{ "AuthCode", "RedirectUrl", "CodeVerifier" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::MiveNia.Exporter.Bridge.Protobuf.ProcessBusinessCentralOAuthLoginResponse), global::MiveNia.Exporter.Bridge.Protobuf.ProcessBusinessCentralOAuthLoginResponse.Parser, new[]{ "Successful", "Message" }, null, null, null, null)
        }));
  }
  #endregion
}

}

#endregion Designer generated code
