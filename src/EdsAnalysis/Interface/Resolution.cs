/*
 * Immutable width and height with value equality, so equal sizes match through ==, Equals and
 * hash-based collections.
 */
using System;

namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class Resolution : IEquatable<Resolution>
    {
        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public bool Equals(Resolution other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is Resolution resolution && Equals(resolution);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Width is scaled before the xor so swapped sizes differ: 640x480 hashes to
                // 254304, while 480x640 hashes to 191200.
                return (Width * 397) ^ Height;
            }
        }

        public static bool operator==(Resolution left, Resolution right)
        {
            // Static object.Equals deals with null on either side before the override runs, so two
            // null resolutions compare equal.
            return Equals(left, right);
        }

        public static bool operator!=(Resolution left, Resolution right)
        {
            return !Equals(left, right);
        }
    }
}
