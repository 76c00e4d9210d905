/*
 * Enumerates three signature algorithms by name, MD5, SHA256 and HMAC_SHA256, implicitly numbered
 * 0 to 2.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
 
namespace VellaLix.Utils
{
    public enum SignType {
        MD5,
        SHA256,
        HMAC_SHA256
    }
}
