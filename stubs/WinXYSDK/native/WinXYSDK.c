/* Stands in for the native media engine's WinXYSDK.dll (not served): only its export getSHA256Signature,
   which VellaLix's RestStringSign calls to sign the SDK's REST requests. The signature is the SHA-256 of the uri
   bytes followed by the data bytes, hashed by Windows' own CNG. */
#include <windows.h>
#include <bcrypt.h>

__declspec(dllexport) void __cdecl getSHA256Signature(const unsigned char *uri, int uriLen,
                                                      const unsigned char *data, int dataLen, unsigned char *sig)
{
    BCRYPT_ALG_HANDLE alg = NULL;
    BCRYPT_HASH_HANDLE hash = NULL;
    if (BCryptOpenAlgorithmProvider(&alg, BCRYPT_SHA256_ALGORITHM, NULL, 0) != 0)
        return;
    if (BCryptCreateHash(alg, &hash, NULL, 0, NULL, 0, 0) == 0)
    {
        if (uri != NULL && uriLen > 0)
            BCryptHashData(hash, (PUCHAR)uri, (ULONG)uriLen, 0);
        if (data != NULL && dataLen > 0)
            BCryptHashData(hash, (PUCHAR)data, (ULONG)dataLen, 0);
        BCryptFinishHash(hash, sig, 32, 0);
        BCryptDestroyHash(hash);
    }
    BCryptCloseAlgorithmProvider(alg, 0);
}
