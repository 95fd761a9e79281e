/*
 * Builds the protobuf file descriptor for five message types: SecureRequest, SecureResponse,
 * SecurePayload, SecureBinaryRequest and SecureBinaryResponse. It exposes that descriptor through
 * a static property. A static constructor decodes an embedded Base64 descriptor, links it to the
 * Timestamp well-known type, and binds each message to its CLR type, parser and property names.
 * The descriptor is built once, before any static member of the class is first used.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace NorteNix.Portable.WebClient.Grpc.Encryption {

  /// <summary>Holder for reflection information generated from Protos/securetypes.proto</summary>
  public static class SecuretypesReflection {

    #region Descriptor
    /// <summary>File descriptor for Protos/securetypes.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter's first call, so the field is
      // already set here unless construction threw.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, in the static constructor, and read only through the Descriptor property.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static SecuretypesReflection() {
      // The Base64 pieces are joined before decoding, so where the text is split has no effect;
      // the decoded bytes are the serialized descriptor that FromGeneratedCode parses.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChhQcm90b3Mvc2VjdXJldHlwZXMucHJvdG8SGHBvcnRhYmxlY2xpZW50ZW5j",
            "cnlwdGlvbhofZ29vZ2xlL3Byb3RvYnVmL3RpbWVzdGFtcC5wcm90byKQAQoN",
            "U2VjdXJlUmVxdWVzdBIKCgJpZBgBIAEoCRIXCg9jbGllbnRWZXJzaW9uTm8Y",
            "AiABKAkSOAoHcGF5bG9hZBgDIAEoCzInLnBvcnRhYmxlY2xpZW50ZW5jcnlw",
            "dGlvbi5TZWN1cmVQYXlsb2FkEg8KB3Rva2VuSWQYBCABKAkSDwoHQ29udGV4",
            "dBgFIAEoCSJsCg5TZWN1cmVSZXNwb25zZRIPCgdzdWNjZXNzGAEgASgIEg8K",
            "B21lc3NhZ2UYAiABKAkSOAoHcGF5bG9hZBgDIAEoCzInLnBvcnRhYmxlY2xp",
            "ZW50ZW5jcnlwdGlvbi5TZWN1cmVQYXlsb2FkIkwKDVNlY3VyZVBheWxvYWQS",
            "LQoJVGltZXN0YW1wGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFt",
            "cBIMCgREYXRhGAIgASgJIqwBChNTZWN1cmVCaW5hcnlSZXF1ZXN0EgoKAmlk",
            "GAEgASgJEhcKD2NsaWVudFZlcnNpb25ObxgCIAEoCRI4CgdwYXlsb2FkGAMg",
            "ASgLMicucG9ydGFibGVjbGllbnRlbmNyeXB0aW9uLlNlY3VyZVBheWxvYWQS",
            "DwoHdG9rZW5JZBgEIAEoCRIPCgdDb250ZXh0GAUgASgJEhQKDEJpbmFyeU9i",
            "amVjdBgGIAEoDCKkAQoUU2VjdXJlQmluYXJ5UmVzcG9uc2USDwoHc3VjY2Vz",
            "cxgBIAEoCBIPCgdtZXNzYWdlGAIgASgJEjgKB3BheWxvYWQYAyABKAsyJy5w",
            "b3J0YWJsZWNsaWVudGVuY3J5cHRpb24uU2VjdXJlUGF5bG9hZBIQCghGaWxl",
            "TmFtZRgEIAEoCRIQCghNaW1lVHlwZRgFIAEoCRIMCgREYXRhGAYgASgMQiuq",
            "AihEU29mdC5Qb3J0YWJsZS5XZWJDbGllbnQuR3JwYy5FbmNyeXB0aW9uYgZw",
            "cm90bzM="));
      // The dependency array supplies the Timestamp descriptor so references to that type resolve.
      // Entries are matched by position, so the type-info list must follow the descriptor's
      // message order, and each name array must follow that message's field order. The null
      // arguments mean there are no file-level enums or extensions, and no message has oneofs,
      // nested enums, extensions or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureRequest), global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureRequest.Parser, new[]{ "Id", "ClientVersionNo", "Payload", "TokenId", "Context" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureResponse), global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureResponse.Parser, new[]{ "Success", "Message", "Payload" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NorteNix.Portable.WebClient.Grpc.Encryption.SecurePayload), global::NorteNix.Portable.WebClient.Grpc.Encryption.SecurePayload.Parser, new[]{ "Timestamp", "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureBinaryRequest), global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureBinaryRequest.Parser, new[]{ "Id", "ClientVersionNo", "Payload", "TokenId", "Context", "BinaryObject" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureBinaryResponse), global::NorteNix.Portable.WebClient.Grpc.Encryption.SecureBinaryResponse.Parser, new[]{ "Success", "Message", "Payload", "FileName", "MimeType", "Data" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
