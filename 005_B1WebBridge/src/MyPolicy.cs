using System.Net;

namespace B1WebBridge {
  /// <summary>
  /// Installed process-wide through ServicePointManager by the BIOnDemand and ServerInvoke
  /// constructors.
  /// </summary>
  public class MyPolicy : ICertificatePolicy {
    public bool CheckValidationResult(ServicePoint srvPoint, System.Security.Cryptography.X509Certificates.X509Certificate certificate, WebRequest request, int certificateProblem) {
      // Accept only certificates that the platform reports no problem with
      return certificateProblem == 0;
    }
  }
}
