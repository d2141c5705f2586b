/*
 * Immutable RGB colour with value equality over its three byte channels, so equal colours match
 * through ==, Equals and hash-based collections.
 */
using System;

namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class Color : IEquatable<Color>
    {
        public Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public bool Equals(Color other)
        {
            // Null never equals a colour; the reference check only saves comparing the channels.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                R == other.R &&
                G == other.G &&
                B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color color && Equals(color);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = R.GetHashCode();
                // Multiplying by 397 before each xor makes channel order matter: (1,2,3) hashes to
                // 158400 while (3,2,1) hashes to 472032.
                hashCode = (hashCode * 397) ^ G.GetHashCode();
                hashCode = (hashCode * 397) ^ B.GetHashCode();

                return hashCode;
            }
        }

        public static bool operator==(Color left, Color right)
        {
            // Static object.Equals handles null on either side before calling the override, so two
            // null colours compare equal.
            return Equals(left, right);
        }

        public static bool operator!=(Color left, Color right)
        {
            return !Equals(left, right);
        }
    }
}
