/*
 * An immutable point symbol record: all properties are set once in the constructor. It keeps a
 * reference to its owning collection, and FullFilename asks that collection to resolve the
 * relative block path on every read instead of storing a full path.
 */
namespace obmeno.Geo
{
    /// <summary>
    /// Ein Punktsymbol: Code, Block-Datei (relativ zum Wurzelpfad der Sammlung), Maßstab und Layer
    /// </summary>
    public class CL_obmenoPointSymbol
    {
        /// <summary>
        /// Needed by FullFilename; passing a null collection makes every FullFilename read throw.
        /// </summary>
        private CL_obmenoPointSymbolCollection m_clCollection;

        /// <summary>
        /// Delegates to the full constructor with a null picture path.
        /// </summary>
        public CL_obmenoPointSymbol(string csCode, string csPathRelative_Symbol, double dScale, string csLayername, CL_obmenoPointSymbolCollection clCollection)
            : this(csCode, csPathRelative_Symbol, dScale, csLayername, clCollection, null)
        {
        }

        public CL_obmenoPointSymbol(string csCode, string csPathRelative_Symbol, double dScale, string csLayername, CL_obmenoPointSymbolCollection clCollection, string csPathRelative_Pic)
        {
            Code = csCode;
            PathRelative_Symbol = csPathRelative_Symbol;
            Scale = dScale;
            Layername = csLayername;
            m_clCollection = clCollection;
            PathRelative_Pic = csPathRelative_Pic;
        }

        public string Code { get; private set; }
        public string PathRelative_Symbol { get; private set; }
        public string PathRelative_Pic { get; private set; }
        public double Scale { get; private set; }
        public string Layername { get; private set; }

        /// <summary>
        /// Recomputed on each access from PathRelative_Symbol through the collection, never cached.
        /// </summary>
        public string FullFilename { get { return m_clCollection.FullFilename(PathRelative_Symbol); } }
    }
}
