// Stands in for Lextm.SharpSnmpLib: user-based security model of SNMPv3 (RFC 3414: key localization,
// HMAC-MD5-96, HMAC-SHA-96, CBC-DES) and AES-128 CFB privacy (RFC 3826), and the user registry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace Lextm.SharpSnmpLib.Security
{
    /// <summary>Authentication protocol of a user: key localization and message digest.</summary>
    public interface IAuthenticationProvider
    {
        /// <summary>Length of the digest carried in msgAuthenticationParameters (12).</summary>
        int DigestLength { get; }

        /// <summary>Localized key of a password for an engine (RFC 3414 A.2).</summary>
        byte[] PasswordToKey(byte[] password, byte[] engineId);

        /// <summary>Truncated HMAC of a whole message, with the user's key localized for the engine.</summary>
        byte[] ComputeHash(byte[] message, byte[] engineId);
    }

    /// <summary>Privacy protocol of a user; it also carries the user's authentication protocol.</summary>
    public interface IPrivacyProvider
    {
        /// <summary>The authentication provider, or null for noAuthNoPriv.</summary>
        IAuthenticationProvider AuthenticationProvider { get; }

        byte[] Encrypt(byte[] scopedPdu, byte[] engineId, int engineBoots, int engineTime, out byte[] privacyParameters);

        byte[] Decrypt(byte[] encrypted, byte[] engineId, int engineBoots, int engineTime, byte[] privacyParameters);
    }

    public abstract class HashAuthenticationProvider : IAuthenticationProvider
    {
        private readonly object _cacheLock = new object();
        private readonly Dictionary<string, byte[]> _keyCache = new Dictionary<string, byte[]>();

        protected HashAuthenticationProvider(OctetString phrase)
        {
            if (phrase == null)
                throw new ArgumentNullException(nameof(phrase));
            Phrase = phrase.GetRaw();
            if (Phrase.Length < 8)
                throw new ArgumentException("The password must be at least 8 octets long", nameof(phrase));
        }

        internal byte[] Phrase { get; }

        protected abstract HashAlgorithm CreateHash();

        protected abstract HMAC CreateHmac(byte[] key);

        public int DigestLength => 12;

        public byte[] PasswordToKey(byte[] password, byte[] engineId)
        {
            var cacheKey = BitConverter.ToString(password) + "/" + BitConverter.ToString(engineId);
            lock (_cacheLock)
            {
                if (_keyCache.TryGetValue(cacheKey, out var cached))
                    return cached;
            }

            // Ku: digest of 1 MiB made of the password repeated (RFC 3414 A.2.1/A.2.2).
            var stretched = new byte[1048576];
            for (var i = 0; i < stretched.Length; i++)
                stretched[i] = password[i % password.Length];
            byte[] ku;
            using (var hash = CreateHash())
                ku = hash.ComputeHash(stretched);

            // Kul: digest of Ku, engine ID, Ku.
            var buffer = ku.Concat(engineId).Concat(ku).ToArray();
            byte[] kul;
            using (var hash = CreateHash())
                kul = hash.ComputeHash(buffer);

            lock (_cacheLock)
                _keyCache[cacheKey] = kul;
            return kul;
        }

        public byte[] ComputeHash(byte[] message, byte[] engineId)
        {
            using (var hmac = CreateHmac(PasswordToKey(Phrase, engineId)))
            {
                var digest = hmac.ComputeHash(message);
                var truncated = new byte[DigestLength];
                Array.Copy(digest, truncated, DigestLength);
                return truncated;
            }
        }
    }

    public sealed class MD5AuthenticationProvider : HashAuthenticationProvider
    {
        public MD5AuthenticationProvider(OctetString phrase) : base(phrase)
        {
        }

        protected override HashAlgorithm CreateHash()
        {
            return MD5.Create();
        }

        protected override HMAC CreateHmac(byte[] key)
        {
            return new HMACMD5(key);
        }
    }

    public sealed class SHA1AuthenticationProvider : HashAuthenticationProvider
    {
        public SHA1AuthenticationProvider(OctetString phrase) : base(phrase)
        {
        }

        protected override HashAlgorithm CreateHash()
        {
            return SHA1.Create();
        }

        protected override HMAC CreateHmac(byte[] key)
        {
            return new HMACSHA1(key);
        }
    }

    /// <summary>No encryption: authNoPriv with an authentication provider, noAuthNoPriv without.</summary>
    public sealed class DefaultPrivacyProvider : IPrivacyProvider
    {
        public DefaultPrivacyProvider(IAuthenticationProvider auth)
        {
            AuthenticationProvider = auth;
        }

        /// <summary>
        /// The library exposes its noAuthNoPriv pair publicly as
        /// DefaultPrivacyProvider.DefaultPair, built on DefaultAuthenticationProvider.Instance.
        /// This stub instead has an internal NoAuth whose authentication provider is null.
        /// </summary>
        internal static readonly DefaultPrivacyProvider NoAuth = new DefaultPrivacyProvider(null);

        public IAuthenticationProvider AuthenticationProvider { get; }

        public byte[] Encrypt(byte[] scopedPdu, byte[] engineId, int engineBoots, int engineTime, out byte[] privacyParameters)
        {
            privacyParameters = new byte[0];
            return scopedPdu;
        }

        public byte[] Decrypt(byte[] encrypted, byte[] engineId, int engineBoots, int engineTime, byte[] privacyParameters)
        {
            return encrypted;
        }
    }

    public abstract class KeyedPrivacyProvider : IPrivacyProvider
    {
        protected KeyedPrivacyProvider(OctetString phrase, IAuthenticationProvider auth)
        {
            if (phrase == null)
                throw new ArgumentNullException(nameof(phrase));
            AuthenticationProvider = auth ?? throw new ArgumentNullException(nameof(auth));
            Phrase = phrase.GetRaw();
            if (Phrase.Length < 8)
                throw new ArgumentException("The privacy password must be at least 8 octets long", nameof(phrase));
        }

        internal byte[] Phrase { get; }

        public IAuthenticationProvider AuthenticationProvider { get; }

        /// <summary>The privacy key: the privacy password localized with the authentication protocol.</summary>
        protected byte[] GetKey(byte[] engineId)
        {
            return AuthenticationProvider.PasswordToKey(Phrase, engineId);
        }

        public abstract byte[] Encrypt(byte[] scopedPdu, byte[] engineId, int engineBoots, int engineTime, out byte[] privacyParameters);

        public abstract byte[] Decrypt(byte[] encrypted, byte[] engineId, int engineBoots, int engineTime, byte[] privacyParameters);

        internal static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }

    /// <summary>CBC-DES (RFC 3414 8.1).</summary>
    public sealed class DESPrivacyProvider : KeyedPrivacyProvider
    {
        private static int _salt = new Random().Next();

        public DESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : base(phrase, auth)
        {
        }

        public override byte[] Encrypt(byte[] scopedPdu, byte[] engineId, int engineBoots, int engineTime, out byte[] privacyParameters)
        {
            var key = GetKey(engineId);
            privacyParameters = BigEndian(engineBoots).Concat(BigEndian(Interlocked.Increment(ref _salt))).ToArray();
            var iv = MakeIv(key, privacyParameters);
            var padded = new byte[(scopedPdu.Length + 7) / 8 * 8];
            Array.Copy(scopedPdu, padded, scopedPdu.Length);
            using (var des = CreateDes())
            using (var encryptor = des.CreateEncryptor(key.Take(8).ToArray(), iv))
                return encryptor.TransformFinalBlock(padded, 0, padded.Length);
        }

        public override byte[] Decrypt(byte[] encrypted, byte[] engineId, int engineBoots, int engineTime, byte[] privacyParameters)
        {
            if (privacyParameters == null || privacyParameters.Length != 8)
                throw new CryptographicException("The DES salt must be 8 octets");
            if (encrypted.Length == 0 || encrypted.Length % 8 != 0)
                throw new CryptographicException("The DES cipher text must be a multiple of 8 octets");
            var key = GetKey(engineId);
            var iv = MakeIv(key, privacyParameters);
            using (var des = CreateDes())
            using (var decryptor = des.CreateDecryptor(key.Take(8).ToArray(), iv))
                return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
        }

        private static byte[] MakeIv(byte[] key, byte[] salt)
        {
            // The last 8 octets of the 16-octet privacy key are the pre-IV, XOR-ed with the salt.
            var iv = new byte[8];
            for (var i = 0; i < 8; i++)
                iv[i] = (byte)(key[8 + i] ^ salt[i]);
            return iv;
        }

        private static DES CreateDes()
        {
            var des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.None;
            return des;
        }
    }

    /// <summary>AES-128 in CFB-128 mode (RFC 3826).</summary>
    public sealed class AESPrivacyProvider : KeyedPrivacyProvider
    {
        private static long _salt = new Random().Next() * 65536L;

        public AESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : base(phrase, auth)
        {
        }

        public override byte[] Encrypt(byte[] scopedPdu, byte[] engineId, int engineBoots, int engineTime, out byte[] privacyParameters)
        {
            var salt = Interlocked.Increment(ref _salt);
            privacyParameters = BigEndian((int)(salt >> 32)).Concat(BigEndian((int)salt)).ToArray();
            return Cfb(scopedPdu, GetKey(engineId), MakeIv(engineBoots, engineTime, privacyParameters), true);
        }

        public override byte[] Decrypt(byte[] encrypted, byte[] engineId, int engineBoots, int engineTime, byte[] privacyParameters)
        {
            if (privacyParameters == null || privacyParameters.Length != 8)
                throw new CryptographicException("The AES salt must be 8 octets");
            return Cfb(encrypted, GetKey(engineId), MakeIv(engineBoots, engineTime, privacyParameters), false);
        }

        private static byte[] MakeIv(int engineBoots, int engineTime, byte[] salt)
        {
            return BigEndian(engineBoots).Concat(BigEndian(engineTime)).Concat(salt).ToArray();
        }

        private static byte[] Cfb(byte[] input, byte[] key, byte[] iv, bool encrypt)
        {
            var output = new byte[input.Length];
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (var block = aes.CreateEncryptor(key.Take(16).ToArray(), null))
                {
                    var feedback = (byte[])iv.Clone();
                    var stream = new byte[16];
                    for (var pos = 0; pos < input.Length; pos += 16)
                    {
                        block.TransformBlock(feedback, 0, 16, stream, 0);
                        var n = Math.Min(16, input.Length - pos);
                        for (var i = 0; i < n; i++)
                            output[pos + i] = (byte)(input[pos + i] ^ stream[i]);
                        Array.Copy(encrypt ? output : input, pos, feedback, 0, n);
                    }
                }
            }
            return output;
        }
    }

    /// <summary>The SNMPv3 users an agent knows, each with its privacy (and authentication) provider.</summary>
    public sealed class UserRegistry
    {
        private readonly Dictionary<OctetString, IPrivacyProvider> _users = new Dictionary<OctetString, IPrivacyProvider>();

        public void Add(OctetString userName, IPrivacyProvider provider)
        {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));
            _users[userName] = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        internal IPrivacyProvider Find(OctetString userName)
        {
            return userName != null && _users.TryGetValue(userName, out var provider) ? provider : null;
        }
    }
}
