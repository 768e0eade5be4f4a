/*
 * Declares a WCF service contract with one parameterless operation returning nothing.
 */
using System.ServiceModel;

namespace Module
{
  [ServiceContract]
  public interface ICertificate
  {
    [OperationContract]
    void DisposeExe();
  }
}
