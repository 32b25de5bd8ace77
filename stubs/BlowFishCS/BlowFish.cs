// Replacement for BlowFishCS, which no registry serves: the members that src/ calls, handing on to
// BouncyCastle's Blowfish engine in CBC mode. Input is zero-padded to whole 8-byte blocks, and every
// call starts its chain from IV.
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowFishCS
{
    public class BlowFish
    {
        private KeyParameter key;

        public byte[] IV { get; set; }

        public BlowFish(byte[] key)
        {
            this.key = new KeyParameter(key);
            IV = new byte[8];
        }

        public byte[] Encrypt_CBC(byte[] data)
        {
            return Crypt(data, true);
        }

        public byte[] Decrypt_CBC(byte[] data)
        {
            return Crypt(data, false);
        }

        private byte[] Crypt(byte[] data, bool encrypt)
        {
            IBlockCipher cipher = new CbcBlockCipher(new BlowfishEngine());
            cipher.Init(encrypt, new ParametersWithIV(key, IV));
            byte[] result = new byte[(data.Length + 7) / 8 * 8];
            Buffer.BlockCopy(data, 0, result, 0, data.Length);
            for (int i = 0; i < result.Length; i += 8)
                cipher.ProcessBlock(result, i, result, i);
            return result;
        }
    }
}
