using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using System.Linq;


namespace ExGPG.Utility
{
    /// <summary>
    /// Normalize the random numbers by encryption with the Salsa20 stream cipher.
    /// </summary>
    public class NormalizeRng : Rng
    {
        private Rng _baseRng;
        Salsa20Engine _cipher;

        public NormalizeRng(Rng baseRng)
        {
            _baseRng = baseRng;

            // Extract 40 random bytes from the _base stream: 32 bytes are the key, 8 bytes are the _cipher IV.
            var rngBytes = _baseRng.Generate(32 + 8);
            
            // The Salsa20 state is created once, so successive calls continue one keystream
            // instead of restarting it.
            _cipher = new Salsa20Engine();
            _cipher.Init(true, new ParametersWithIV(
                new KeyParameter(rngBytes.Part(0, 32)),
                rngBytes.Part(32, 8)));
        }

        public override byte[] Generate(int count)
        {
            var data = _baseRng.Generate(count);
            var result = new byte[count];
            // Each output byte is the base byte XORed with keystream. Generate(0) returns an empty
            // array and consumes no keystream.
            _cipher.ProcessBytes(data, 0, count, result, 0);
            return result;
        }
    }
}
