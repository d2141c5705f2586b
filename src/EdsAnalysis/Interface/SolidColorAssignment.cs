/*
 * Immutable pairing of an integer subject with a colour, with value equality over both. SetColor
 * returns a new instance and leaves this one unchanged.
 */
using System;

namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class SolidColorAssignment: IEquatable<SolidColorAssignment>
    {
        public SolidColorAssignment(int subject, Color color)
        {
            Subject = subject;
            Color = color;
        }

        public int Subject { get; }
        public Color Color { get; }

        public SolidColorAssignment SetColor(Color color)
        {
            return new SolidColorAssignment(Subject, color);
        }

        public bool Equals(SolidColorAssignment other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Static object.Equals lets a null Color equal another null Color without throwing.
            return Subject == other.Subject && Equals(Color, other.Color);
        }

        public override bool Equals(object obj)
        {
            return obj is SolidColorAssignment assignment && Equals(assignment);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Color contributes 0, so hashing never dereferences it. Color's hash is
                // value-based, so equal assignments always hash the same.
                return (Subject * 397) ^ (Color != null ? Color.GetHashCode() : 0);
            }
        }

        public static bool operator==(SolidColorAssignment left, SolidColorAssignment right)
        {
            return Equals(left, right);
        }

        public static bool operator!=(SolidColorAssignment left, SolidColorAssignment right)
        {
            return !Equals(left, right);
        }
    }
}
