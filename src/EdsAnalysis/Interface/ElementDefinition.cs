/*
 * Pairs an atomic number with the colour used for that element; no range check is made on the
 * number.
 */
namespace ChemiSemSal.EdsAnalysis.Interface
{
    public class ElementDefinition
    {
        public ElementDefinition(int atomicNumber, Color color)
        {
            AtomicNumber = atomicNumber;
            Color = color;
        }

        public int AtomicNumber { get; }
        public Color Color { get; }
    }
}
