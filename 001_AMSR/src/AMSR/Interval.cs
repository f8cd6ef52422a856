/*
 * Gives interval a constructor storing its lower and upper bounds.
 */
namespace AMSR
{
    public partial class interval
    {
        public interval(double low, double up)
        {
            this.lowerBound = low;
            this.upperBound = up;
        }
    }
}
