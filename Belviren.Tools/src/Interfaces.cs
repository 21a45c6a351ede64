/*
 * Small contracts of the tools: call interception steps, the Outlook facts and registry key the
 * S/MIME settings read, the certificate wrapper, and the serializer formats.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography.X509Certificates;

namespace Belviren.Tools
{
    public interface IPreProcessor
    {
        void Process(ref IMethodCallMessage callMsg);
    }

    public interface IPostProcessor
    {
        void Process(IMethodCallMessage callMsg, ref IMethodReturnMessage retMsg);
    }

    public interface IOutlookInformation
    {
        string Bitness { get; }

        string PathToOutlookRegSubKey { get; }

        Version OutlookVersion { get; }
    }

    public interface IRegistryKeyWrapper
    {
        object GetValue(string name);

        void SetValue(string name, object value);
    }

    public enum X509ValidationResult
    {
        Valid,
        Expired,
        NotYetValid,
        NoPrivateKey,
    }

    public interface IX509Wrapper : IDisposable
    {
        void FindCertificate(byte[] hashCode, StoreLocation location);

        X509ValidationResult Validate();
    }

    public enum ESerializeType
    {
        EXml,
        EUnsafe,
    }
}
