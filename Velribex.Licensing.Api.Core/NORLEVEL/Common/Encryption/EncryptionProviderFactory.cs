/*
 * Creates encryption providers either by reflection over any provider type or directly as AES.
 */
using System;
using System.Security.Cryptography;

namespace NORLEVEL.Common.Encryption;

public static class EncryptionProviderFactory
{
    public static IEncryptionProvider Build<T>(string initVector, int keysize = 256) where T : IEncryptionProvider
    {
        object[] parameters = { initVector, keysize };

        // NonPublic lets reflection reach internal constructors; T needs one taking a string and
        // an int, since both arguments are always passed.
        return (IEncryptionProvider)Activator.CreateInstance(typeof(T),
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
            null, parameters, null);
    }

    public static IEncryptionProvider BuildAes(string initVector, int keysize = 256)
    {
        return new AesEncryptionProvider(initVector, keysize);
    }
}
