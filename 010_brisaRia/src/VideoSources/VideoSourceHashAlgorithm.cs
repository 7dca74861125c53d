using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using brisaRia.Interfaces;

namespace brisaRia.VideoSources
{
    // Таблица ассоциаций URL и хеша используется для того чтобы при непрерывном
    // перезапуске RTSP сервера и повторному подключению к нему клиента хеш от одного и того-же URL
    // вычислялся одинаковым. В зависимоти от этого у клиента не возникает ошибок воспроизведения архива.
    public class VideoSourceHashAlgorithm : IMediaSourceHash
    {
        /// <summary>
        /// Static, so hashes stay the same for all instances for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, uint>   _urlHashes = new ConcurrentDictionary<string, uint>();
        private static readonly HashSet<uint>                        _uniqHashes = new HashSet<uint>();

        public const int HASH_SIZE = sizeof(uint);

        public uint GetHash(IMediaSource src)
        {
            // Если URL уже был когда-то захеширован - возвращаем его
            if (_urlHashes.ContainsKey(src.Name))
                return _urlHashes[src.Name];

            uint newHash = 0;
            
            // Time-based fallback, returned only when no free 4-byte window is found in the MD5
            // digest.
            UInt32.TryParse(DateTime.UtcNow.ToString("HHmmssff"), out newHash);
           
            using (MD5 md5 = MD5.Create())
            {
                byte[] sourceURL = Encoding.ASCII.GetBytes(src.Name);
                byte[] hash = md5.ComputeHash(sourceURL);
                bool found = false;
                int i = 0;

                do
                {
                    // Slides a 4-byte window through the 16-byte MD5 until a value not yet used is
                    // found.
                    if (hash.Length - i < HASH_SIZE)
                        break;

                    newHash = BitConverter.ToUInt32(hash, i);

                    if (!_uniqHashes.Contains(newHash))
                    {
                        _uniqHashes.Add(newHash);
                        _urlHashes[src.Name] = newHash;
                        found = true;
                    }
                    else
                    {
                        i++;
                    }
                }
                while (!found);
            }

            return newHash;
        }
    }
}
