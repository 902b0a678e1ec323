/*
 * Builds random strings of uppercase letters and digits.
 */
using System;
using System.Linq;

namespace Zendeto {
    internal class Toolbox {
        int randomSeed;

        public Toolbox() {
            randomSeed = (int)DateTime.Now.ToBinary();
        }

        public string RandomString(int length) {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            // Each call builds a new Random from the same stored seed, so one instance returns the
            // same string for the same length.
            var random = new System.Random(randomSeed);
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
