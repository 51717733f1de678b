namespace DEXi
{
    // One rule of a function: the interval Low..High of the attribute's scale indexes
    public class Rule
    {
        public int Low { get; }
        public int High { get; }

        public Rule(int low, int high)
        {
            Low = low;
            High = high;
        }
    }
}
