namespace NorteNix.Portable.WebClient.Grpc.Encryption {

  public partial class SecureRequest {
    /// <summary>
    /// A new request has an empty payload ready for its data.
    /// </summary>
    partial void OnConstruction() {
      payload_ = new SecurePayload();
    }
  }
}
