namespace obmeno.Geo
{
    // ----------------------------------------------------------------------------
    // public class: CL_obmenoFixAndStakeOutPoints
    // ----------------------------------------------------------------------------
    public class CL_obmenoFixAndStakeOutPoints
    {
        // Festpunkte
        public CL_obmenoPointContainer FixPoints { get; set; } = new CL_obmenoPointContainer();

        // Absteckpunkte
        public CL_obmenoPointContainer StakeOutPoints { get; set; } = new CL_obmenoPointContainer();
    }
}
