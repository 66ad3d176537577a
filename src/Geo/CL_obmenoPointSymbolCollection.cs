/*
 * Holds a table of point symbols keyed by button-style strings, resolves a point code or a symbol
 * file name to a symbol, and draws it as a block insert in a VectorDraw document. DefineStandard
 * or DefineStandard_Navi must run first, because each one clears the table and sets RootPath and
 * DefaultSymbol, which the public lookups fall back to. LoadUserSymbolTableFromFile reads a
 * semicolon-separated file into a second collection held in UserSymbolTable, and while that
 * collection has entries, lookups search it before this table. The Draw overloads resolve a symbol
 * and a layer, attach XData and insert the block.
 */
namespace obmeno.Geo
{
    public class CL_obmenoPointSymbolCollection
    {
        /// <summary>
        /// Lookups scan the values and match Code or the symbol file name, so the keys only need to
        /// be unique. Adding an existing key throws ArgumentException. The field is internal so
        /// LoadUserSymbolTableFromFile can fill the nested user table directly.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, CL_obmenoPointSymbol> m_Items = new System.Collections.Generic.Dictionary<string, CL_obmenoPointSymbol>();

        /// <summary>
        /// Base folder for FullFilename, FullFilenameDefault, FullFilenameByCode and Draw. It stays
        /// null until a Define method or the user-table loader sets it, and Path.Combine throws on
        /// a null RootPath.
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// Returned by GetItem and GetItem_Symbol when nothing matches or the matched file is
        /// missing. It is not stored in m_Items, so a code or file-name scan never finds it
        /// directly. It is null until a Define method runs.
        /// </summary>
        public CL_obmenoPointSymbol DefaultSymbol { get; set; }
                
        /// <summary>
        /// Die benutzerdefinierte PointSymbolTable
        /// </summary>
        public CL_obmenoPointSymbolCollection UserSymbolTable = null;

        /// <summary>
        /// Leaves the table empty, with RootPath and DefaultSymbol null, so DefineStandard or
        /// DefineStandard_Navi must be called before any lookup or draw.
        /// </summary>
        public CL_obmenoPointSymbolCollection() {
        }

        /// <summary>
        /// Hier die vdcl-Dateien definieren
        /// </summary>
        /// <param name="csRootPath"></param>
        public void DefineStandard(string csRootPath)
        {
            RootPath = csRootPath;
            // Clearing first lets the method run more than once; otherwise Add would throw on the
            // first repeated key.
            m_Items.Clear();
            // Codes are not unique in this table. RingGreen, RingOrange, RingMagenta, CrossBlue,
            // CrossGreen and CrossMagenta appear again in the Ring and Cross groups below with
            // other files, and a code lookup returns whichever matching entry the dictionary
            // enumeration yields first.
            m_Items.Add("button_pkt01", new CL_obmenoPointSymbol("RingGreen", @"SystemDrawings\PS_greenRing.vdcl", 0.25, "OBMENO_PointsRingGreen", this));
            m_Items.Add("button_pkt02", new CL_obmenoPointSymbol("RingOrange", @"SystemDrawings\PS_orangeRing.vdcl", 0.25, "OBMENO_PointsRingOrange", this));
            m_Items.Add("button_pkt03", new CL_obmenoPointSymbol("RingMagenta", @"SystemDrawings\PS_magentaRing.vdcl", 0.25, "OBMENO_PointsRingMagenta", this));
            m_Items.Add("button_pkt04", new CL_obmenoPointSymbol("Gully", @"SystemDrawings\PS_gulli.vdcl", 0.5, "OBMENO_PointsGully", this));
            m_Items.Add("button_pkt05", new CL_obmenoPointSymbol("CrossBlue", @"SystemDrawings\PS_blueKreisKreuz100_0.3.vdcl", 0.5, "OBMENO_PointsCrossBlue", this));
            m_Items.Add("button_pkt06", new CL_obmenoPointSymbol("CrossGreen", @"SystemDrawings\PS_greenKreisKreuz100_0.3.vdcl", 0.5, "OBMENO_PointsCrossGreen", this));
            m_Items.Add("button_pkt07", new CL_obmenoPointSymbol("CrossMagenta", @"SystemDrawings\PS_magentaKreisKreuz100_0.3.vdcl", 0.5, "OBMENO_PointsCrossMagenta", this));
            m_Items.Add("button_pktDGM", new CL_obmenoPointSymbol("DGM", @"SystemDrawings\PS_DGM.vdcl", 0.5, "OBMENO_PointsDGM", this));
            // neue Symbole:
            m_Items.Add("button_pkt_Ring01", new CL_obmenoPointSymbol("RingBlack", @"SystemDrawings\PS_Ring_Black.vdcl", 0.25, "OBMENO_PointsRingBlack", this));
            m_Items.Add("button_pkt_Ring02", new CL_obmenoPointSymbol("RingRed", @"SystemDrawings\PS_Ring_Red.vdcl", 0.25, "OBMENO_PointsRingRed", this));
            m_Items.Add("button_pkt_Ring03", new CL_obmenoPointSymbol("RingBlue", @"SystemDrawings\PS_Ring_Blue.vdcl", 0.25, "OBMENO_PointsRingBlue", this));
            m_Items.Add("button_pkt_Ring04", new CL_obmenoPointSymbol("RingGreen", @"SystemDrawings\PS_Ring_Green.vdcl", 0.25, "OBMENO_PointsRingGreen", this));
            m_Items.Add("button_pkt_Ring05", new CL_obmenoPointSymbol("RingMagenta", @"SystemDrawings\PS_Ring_Magenta.vdcl", 0.25, "OBMENO_PointsRingMagenta", this));
            m_Items.Add("button_pkt_Ring06", new CL_obmenoPointSymbol("RingOrange", @"SystemDrawings\PS_Ring_Orange.vdcl", 0.25, "OBMENO_PointsRingOrange", this));
            m_Items.Add("button_pkt_Ring07", new CL_obmenoPointSymbol("RingTürkis", @"SystemDrawings\PS_Ring_Türkis.vdcl", 0.25, "OBMENO_PointsRingTürkis", this));
            m_Items.Add("button_pkt_Ring08", new CL_obmenoPointSymbol("RingYellow", @"SystemDrawings\PS_Ring_Yellow.vdcl", 0.25, "OBMENO_PointsRingYellow", this));
            m_Items.Add("button_pkt_Ring09", new CL_obmenoPointSymbol("RingLightGreen", @"SystemDrawings\PS_Ring_LightGreen.vdcl", 0.25, "OBMENO_PointsRingLightGreen", this));

            // Each shape group holds the same nine colours under the suffixes 01 to 09. The
            // ring-cross symbols use scale 0.5, while the plain ring, cross and square groups use
            // 0.25.
            m_Items.Add("button_pkt_RingCross01", new CL_obmenoPointSymbol("RingCrossBlack", @"SystemDrawings\PS_RingCross_Black.vdcl", 0.5, "OBMENO_PointsRingCrossBlack", this));
            m_Items.Add("button_pkt_RingCross02", new CL_obmenoPointSymbol("RingCrossRed", @"SystemDrawings\PS_RingCross_Red.vdcl", 0.5, "OBMENO_PointsRingCrossRed", this));
            m_Items.Add("button_pkt_RingCross03", new CL_obmenoPointSymbol("RingCrossBlue", @"SystemDrawings\PS_RingCross_Blue.vdcl", 0.5, "OBMENO_PointsRingCrossBlue", this));
            m_Items.Add("button_pkt_RingCross04", new CL_obmenoPointSymbol("RingCrossGreen", @"SystemDrawings\PS_RingCross_Green.vdcl", 0.5, "OBMENO_PointsRingCrossGreen", this));
            m_Items.Add("button_pkt_RingCross05", new CL_obmenoPointSymbol("RingCrossMagenta", @"SystemDrawings\PS_RingCross_Magenta.vdcl", 0.5, "OBMENO_PointsRingCrossMagenta", this));
            m_Items.Add("button_pkt_RingCross06", new CL_obmenoPointSymbol("RingCrossOrange", @"SystemDrawings\PS_RingCross_Orange.vdcl", 0.5, "OBMENO_PointsRingCrossOrange", this));
            m_Items.Add("button_pkt_RingCross07", new CL_obmenoPointSymbol("RingCrossTürkis", @"SystemDrawings\PS_RingCross_Türkis.vdcl", 0.5, "OBMENO_PointsRingCrossTürkis", this));
            m_Items.Add("button_pkt_RingCross08", new CL_obmenoPointSymbol("RingCrossYellow", @"SystemDrawings\PS_RingCross_Yellow.vdcl", 0.5, "OBMENO_PointsRingCrossYellow", this));
            m_Items.Add("button_pkt_RingCross09", new CL_obmenoPointSymbol("RingCrossLightGreen", @"SystemDrawings\PS_RingCross_LightGreen.vdcl", 0.5, "OBMENO_PointsRingCrossLightGreen", this));

            m_Items.Add("button_pkt_Cross01", new CL_obmenoPointSymbol("CrossBlack", @"SystemDrawings\PS_Cross_Black.vdcl", 0.25, "OBMENO_PointsCrossBlack", this));
            m_Items.Add("button_pkt_Cross02", new CL_obmenoPointSymbol("CrossRed", @"SystemDrawings\PS_Cross_Red.vdcl", 0.25, "OBMENO_PointsCrossRed", this));
            m_Items.Add("button_pkt_Cross03", new CL_obmenoPointSymbol("CrossBlue", @"SystemDrawings\PS_Cross_Blue.vdcl", 0.25, "OBMENO_PointsCrossBlue", this));
            m_Items.Add("button_pkt_Cross04", new CL_obmenoPointSymbol("CrossGreen", @"SystemDrawings\PS_Cross_Green.vdcl", 0.25, "OBMENO_PointsCrossGreen", this));
            m_Items.Add("button_pkt_Cross05", new CL_obmenoPointSymbol("CrossMagenta", @"SystemDrawings\PS_Cross_Magenta.vdcl", 0.25, "OBMENO_PointsCrossMagenta", this));
            m_Items.Add("button_pkt_Cross06", new CL_obmenoPointSymbol("CrossOrange", @"SystemDrawings\PS_Cross_Orange.vdcl", 0.25, "OBMENO_PointsCrossOrange", this));
            m_Items.Add("button_pkt_Cross07", new CL_obmenoPointSymbol("CrossTürkis", @"SystemDrawings\PS_Cross_Türkis.vdcl", 0.25, "OBMENO_PointsCrossTürkis", this));
            m_Items.Add("button_pkt_Cross08", new CL_obmenoPointSymbol("CrossYellow", @"SystemDrawings\PS_Cross_Yellow.vdcl", 0.25, "OBMENO_PointsCrossYellow", this));
            m_Items.Add("button_pkt_Cross09", new CL_obmenoPointSymbol("CrossLightGreen", @"SystemDrawings\PS_Cross_LightGreen.vdcl", 0.25, "OBMENO_PointsCrossLightGreen", this));

            m_Items.Add("button_pkt_Square01", new CL_obmenoPointSymbol("SquareBlack", @"SystemDrawings\PS_Square_Black.vdcl", 0.25, "OBMENO_PointsSquareBlack", this));
            m_Items.Add("button_pkt_Square02", new CL_obmenoPointSymbol("SquareRed", @"SystemDrawings\PS_Square_Red.vdcl", 0.25, "OBMENO_PointsSquareRed", this));
            m_Items.Add("button_pkt_Square03", new CL_obmenoPointSymbol("SquareBlue", @"SystemDrawings\PS_Square_Blue.vdcl", 0.25, "OBMENO_PointsSquareBlue", this));
            m_Items.Add("button_pkt_Square04", new CL_obmenoPointSymbol("SquareGreen", @"SystemDrawings\PS_Square_Green.vdcl", 0.25, "OBMENO_PointsSquareGreen", this));
            m_Items.Add("button_pkt_Square05", new CL_obmenoPointSymbol("SquareMagenta", @"SystemDrawings\PS_Square_Magenta.vdcl", 0.25, "OBMENO_PointsSquareMagenta", this));
            m_Items.Add("button_pkt_Square06", new CL_obmenoPointSymbol("SquareOrange", @"SystemDrawings\PS_Square_Orange.vdcl", 0.25, "OBMENO_PointsSquareOrange", this));
            m_Items.Add("button_pkt_Square07", new CL_obmenoPointSymbol("SquareTürkis", @"SystemDrawings\PS_Square_Türkis.vdcl", 0.25, "OBMENO_PointsSquareTürkis", this));
            m_Items.Add("button_pkt_Square08", new CL_obmenoPointSymbol("SquareYellow", @"SystemDrawings\PS_Square_Yellow.vdcl", 0.25, "OBMENO_PointsSquareYellow", this));
            m_Items.Add("button_pkt_Square09", new CL_obmenoPointSymbol("SquareLightGreen", @"SystemDrawings\PS_Square_LightGreen.vdcl", 0.25, "OBMENO_PointsSquareLightGreen", this));
            // Set after the items and kept outside m_Items; the lookup fallbacks, DrawStandard and
            // FullFilenameDefault use it.
            this.DefaultSymbol = new CL_obmenoPointSymbol("PointDefault", @"SystemDrawings\PS_Default.vdcl", 0.5, "OBMENO_PointsDefault", this);
        }

        /// <summary>
        /// Replaces the table with a smaller set under other button keys, including entries that
        /// DefineStandard lacks, such as Reference, StakeOut and the two mower symbols. RootPath
        /// and DefaultSymbol are set the same way as in DefineStandard.
        /// </summary>
        public void DefineStandard_Navi(string csRootPath) {
            RootPath = csRootPath;
            m_Items.Clear();
            m_Items.Add("BUT_RingGruen", new CL_obmenoPointSymbol("RingGreen", @"SystemDrawings\PS_greenRing.vdcl", 0.25, "OBMENO_PointsRingGreen", this));
            m_Items.Add("BUT_RingOrange", new CL_obmenoPointSymbol("RingOrange", @"SystemDrawings\PS_orangeRing.vdcl", 0.25, "OBMENO_PointsRingOrange", this));
            m_Items.Add("BUT_RingMagenta", new CL_obmenoPointSymbol("RingMagenta", @"SystemDrawings\PS_magentaRing.vdcl", 0.25, "OBMENO_PointsRingMagenta", this));
            m_Items.Add("BUT_Gulli", new CL_obmenoPointSymbol("Gully", @"SystemDrawings\PS_gulli.vdcl", 0.5, "OBMENO_PointsGully", this));
            m_Items.Add("BUT_KreuzBlauInnen", new CL_obmenoPointSymbol("CrossBlue", @"SystemDrawings\PS_blueKreisKreuz100_0.3.vdcl", 0.5, "OBMENO_PointsCrossBlue", this));
            m_Items.Add("BUT_KreuzGruen", new CL_obmenoPointSymbol("CrossGreen", @"SystemDrawings\PS_greenKreisKreuz100_0.3.vdcl", 0.5, "OBMENO_PointsCrossGreen", this));
            m_Items.Add("BUT_Point_KreuzMagenta", new CL_obmenoPointSymbol("CrossMagenta", @"SystemDrawings\PS_magentaKreisKreuz100_0.3.vdcl", 0.5, "OBMENO_PointsCrossMagenta", this));
            m_Items.Add("BUT_Festpunkt", new CL_obmenoPointSymbol("Reference", @"SystemDrawings\PS_Festpunkt.vdcl", 0.5, "OBMENO_PointsReference", this));
            m_Items.Add("BUT_Absteckpunkt", new CL_obmenoPointSymbol("StakeOut", @"SystemDrawings\PS_Absteckpunkt.vdcl", 0.5, "OBMENO_PointsStakeOut", this));
            m_Items.Add("BUT_DgmCrossed", new CL_obmenoPointSymbol("DgmCrossed", @"SystemDrawings\PS_DgmCrossed.vdcl", 0.5, "OBMENO_DgmCrossed", this));
            // Both mower entries reuse the OBMENO_DgmCrossed layer of the entry above, so all
            // three draw onto one layer unless a caller passes a layer name.
            m_Items.Add("MowerLeft", new CL_obmenoPointSymbol("DgmCrossedMowerLeft", @"SystemDrawings\PS_mower_left.vdcl", 0.25, "OBMENO_DgmCrossed", this));
            m_Items.Add("MowerRight", new CL_obmenoPointSymbol("DgmCrossedMowerRight", @"SystemDrawings\PS_mower_right.vdcl", 0.25, "OBMENO_DgmCrossed", this));

            this.DefaultSymbol = new CL_obmenoPointSymbol("PointDefault", @"SystemDrawings\PS_Default.vdcl", 0.5, "OBMENO_PointsDefault", this);
        }

        #region Properties

        /// <summary>
        /// Hands out the same dictionary object as m_Items, so any change made through it changes
        /// what the lookups see.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, CL_obmenoPointSymbol> Items { get { return m_Items; } }

        /// <summary>
        /// Needs a Define method to have run first: a null DefaultSymbol throws
        /// NullReferenceException, and a null RootPath makes Path.Combine throw.
        /// </summary>
        public string FullFilenameDefault { get { return System.IO.Path.Combine(RootPath, DefaultSymbol.PathRelative_Symbol); } }

        /// <summary>
        /// True only when a user table has been loaded and kept at least one row. A file holding
        /// only comment lines or malformed lines leaves it false, and the lookups then ignore the
        /// user table completely.
        /// </summary>
        public bool UserSymbolTableExists
        {
            get
            {
                if (UserSymbolTable == null) return false;
                if (UserSymbolTable.Items.Count == 0) return false;
                return true;
            }
        }

        #endregion Properties

        #region Public Functions

        /// <summary>
        /// Joins RootPath with a relative path: root R and SystemDrawings\PS_gulli.vdcl give
        /// R\SystemDrawings\PS_gulli.vdcl. If the second argument is rooted, Path.Combine returns
        /// it unchanged.
        /// </summary>
        public string FullFilename(string csPathRelative) { return System.IO.Path.Combine(RootPath, csPathRelative); }

        /// <summary>
        /// Soll immer einen Filenamen liefern, wenn dieser Code nicht in der Collection gefunden wird, dann ist er "Default"
        /// </summary>
        /// <param name="csCode"></param>
        /// <returns></returns>
        public string FullFilenameByCode(string csCode) {
            // GetItem returns null only when the fallback default itself is null, so once a Define
            // method has run, an unknown code still yields a path, namely the default symbol's.
            // The path is built from this collection's RootPath even when the symbol came from
            // UserSymbolTable.
            CL_obmenoPointSymbol clPointSymbol = GetItem(csCode);
            if (clPointSymbol == null) return string.Empty;
            return System.IO.Path.Combine(RootPath, clPointSymbol.PathRelative_Symbol);
        }

        /// <summary>
        /// Searches only this table's entries, with no defaults and no user table, comparing each
        /// entry's Code with Equals and stopping at the first match. An unknown code gives null.
        /// </summary>
        private CL_obmenoPointSymbol GetItemOrNull(string csCode)
        {
            CL_obmenoPointSymbol clPointSymbol = null;
            foreach (System.Collections.Generic.KeyValuePair<string, CL_obmenoPointSymbol> pair in this.m_Items)
            {
                if (pair.Value.Code.Equals(csCode))
                {
                    clPointSymbol = pair.Value;
                    break;
                }
            }
            return clPointSymbol;
        }

        /// <summary>
        /// Uses the same search order as GetItem(string) but checks no files. It returns true for a
        /// match in the user table or in this table. Otherwise it returns false and sets the out
        /// value to the user table's default, or to DefaultSymbol when the user table has no
        /// entries.
        /// </summary>
        public bool GetItem(string csCode, out CL_obmenoPointSymbol clPointSymbol)
        {
            clPointSymbol = null;
            if (UserSymbolTableExists)
            {
                clPointSymbol = UserSymbolTable.GetItemOrNull(csCode);
            }
            if (clPointSymbol == null) clPointSymbol = GetItemOrNull(csCode);
            if (clPointSymbol != null) return true;

            if (UserSymbolTableExists) clPointSymbol = UserSymbolTable.DefaultSymbol;
            else clPointSymbol = this.DefaultSymbol;
            return false;
        }

        /// <summary>
        /// Searches the user table first, then this table, and keeps a match only if its symbol
        /// file exists. Otherwise it falls back to the user table's default if that file exists,
        /// and failing that to DefaultSymbol, whose file it does not check.
        /// </summary>
        public CL_obmenoPointSymbol GetItem(string csCode)
        {
            CL_obmenoPointSymbol clPointSymbol = null;
            if (UserSymbolTableExists)
            {
                clPointSymbol = UserSymbolTable.GetItemOrNull(csCode);
            }
            if (clPointSymbol == null) clPointSymbol = GetItemOrNull(csCode);
            if (clPointSymbol != null)
            {
                // A match whose file is missing is not retried in this table under the same code;
                // control goes straight to the defaults. Example with DefineStandard and no user
                // table: code Gully finds button_pkt04, and if that file is absent the result is
                // DefaultSymbol.
                if (System.IO.File.Exists(clPointSymbol.FullFilename)) return clPointSymbol;                
            }    
            if (UserSymbolTableExists)
            {
                if (System.IO.File.Exists(UserSymbolTable.DefaultSymbol.FullFilename)) clPointSymbol = UserSymbolTable.DefaultSymbol;
                else
                {
                    clPointSymbol = this.DefaultSymbol;
                }

            }
            else clPointSymbol = this.DefaultSymbol;
            return clPointSymbol;
        }

        /// <summary>
        /// Resolves by symbol file name rather than by code, through GetItem_Symbol, so an unknown
        /// name gives the default symbol's path rather than an empty string, as long as a default
        /// is set.
        /// </summary>
        public string FullFilenameBySymbol(string csSymbol) {
            CL_obmenoPointSymbol clPointSymbol = GetItem_Symbol(csSymbol);
            if (clPointSymbol == null) return string.Empty;
            // A relative path containing DrawingSymbols is combined with a fixed user-symbol
            // folder instead of RootPath. This Contains check is case-sensitive.
            if (clPointSymbol.PathRelative_Symbol.Contains("DrawingSymbols")) return System.IO.Path.Combine("C:\\obmeno-pilot-data\\UserSymbols",clPointSymbol.PathRelative_Symbol);
            return System.IO.Path.Combine(RootPath, clPointSymbol.PathRelative_Symbol);
        }

        /// <summary>
        /// Compares only the file-name part of each entry's relative path with csSymbol,
        /// case-sensitively and including the extension. PS_gulli.vdcl matches the Gully entry of
        /// DefineStandard, but PS_gulli does not.
        /// </summary>
        private CL_obmenoPointSymbol GetItemOrNull_Symbol(string csSymbol)
        {
            CL_obmenoPointSymbol clPointSymbol = null;
            foreach (System.Collections.Generic.KeyValuePair<string, CL_obmenoPointSymbol> pair in this.m_Items)
            {
                string filename = System.IO.Path.GetFileName(pair.Value.PathRelative_Symbol);
                if (filename.Equals(csSymbol))
                {
                    clPointSymbol = pair.Value;
                    break;
                }
            }
            return clPointSymbol;
        }

        /// <summary>
        /// File-name counterpart of GetItem(string, out): csCode is matched against symbol file
        /// names, with the same true or false result, the same default rules and no file check.
        /// </summary>
        public bool GetItem_Symbol(string csCode, out CL_obmenoPointSymbol clPointSymbol)
        {
            clPointSymbol = null;
            if (UserSymbolTableExists)
            {
                clPointSymbol = UserSymbolTable.GetItemOrNull_Symbol(csCode);
            }
            if (clPointSymbol == null) clPointSymbol = GetItemOrNull_Symbol(csCode);
            if (clPointSymbol != null) return true;

            if (UserSymbolTableExists) clPointSymbol = UserSymbolTable.DefaultSymbol;
            else clPointSymbol = this.DefaultSymbol;
            return false;
        }

        /// <summary>
        /// File-name counterpart of GetItem(string): same search order, same file-existence check,
        /// and the same fallback to the user default and then to DefaultSymbol.
        /// </summary>
        public CL_obmenoPointSymbol GetItem_Symbol(string csSymbol)
        {
            CL_obmenoPointSymbol clPointSymbol = null;
            if (UserSymbolTableExists)
            {
                clPointSymbol = UserSymbolTable.GetItemOrNull_Symbol(csSymbol);
            }
            if (clPointSymbol == null) clPointSymbol = GetItemOrNull_Symbol(csSymbol);
            if (clPointSymbol != null)
            {
                if (System.IO.File.Exists(clPointSymbol.FullFilename))
                    return clPointSymbol;
            }
            if (UserSymbolTableExists)
            {
                if (System.IO.File.Exists(UserSymbolTable.DefaultSymbol.FullFilename)) clPointSymbol = UserSymbolTable.DefaultSymbol;
                else
                {
                    clPointSymbol = this.DefaultSymbol;
                }
            }
            else clPointSymbol = this.DefaultSymbol;
            return clPointSymbol;
        }

        /// <summary>
        /// Zeichnet das übergebene Symbol im vdDoc
        /// </summary>
        /// <param name="m_vdDocument"></param>
        /// <param name="clPoint"></param>
        /// <param name="clPointSymbol"></param>
        /// <param name="csPointNo"></param>
        /// <param name="csLayername"></param>
        /// <param name="csApplicationName"></param>
        /// <param name="csTheme"></param>
        /// <param name="eXDataID"></param>
        /// <returns></returns>
        public VectorDraw.Professional.vdObjects.vdHandle Draw(VectorDraw.Professional.vdObjects.vdDocument m_vdDocument,
                                                                gtc.GEO.Point3D clPoint, CL_obmenoPointSymbol clPointSymbol,
                                                                string csPointNo, string csLayername, string csApplicationName, string csTheme,
                                                                eOBMENO_XDataID eXDataID)
        {
            VectorDraw.Professional.vdObjects.vdHandle hBlockInsert = null;
            // A null, empty or whitespace layer name falls back to the symbol's own layer.
            string csLayer = string.IsNullOrWhiteSpace(csLayername) ? clPointSymbol.Layername : csLayername;
            // The block file path uses this collection's RootPath and is not checked for existence
            // here.
            string csFile = this.FullFilename(clPointSymbol.PathRelative_Symbol);
            // The XData carries the application name, the theme and the integer value of eXDataID.
            gtc.VDRAW.CL_gtcXData clXData = new gtc.VDRAW.CL_gtcXData(csApplicationName, csTheme, (int)eXDataID);

            // The point number is passed only when it is not blank, which selects the
            // BlockInsert_HDL overload that takes it. Both calls pass the symbol's Scale and 0,
            // and the handle they return is passed back unchanged.
            if (!string.IsNullOrWhiteSpace(csPointNo)) hBlockInsert = gtc.VDRAW.CL_gtcVDRAW.BlockInsert_HDL(m_vdDocument, csFile, clPoint, clPointSymbol.Scale, 0, csLayer, csPointNo, clXData);
            else hBlockInsert = gtc.VDRAW.CL_gtcVDRAW.BlockInsert_HDL(m_vdDocument, csFile, clPoint, clPointSymbol.Scale, 0, csLayer, clXData);

            return hBlockInsert;
        }

        /// <summary>
        /// Resolves the code with GetItem, so the symbol passed on is never a match whose file is
        /// missing; in that case it is one of the defaults.
        /// </summary>
        public VectorDraw.Professional.vdObjects.vdHandle Draw(VectorDraw.Professional.vdObjects.vdDocument m_vdDocument,
                                                                gtc.GEO.Point3D clPoint, string csCode,
                                                                string csPointNo, string csLayername, string csApplicationName, string csTheme,
                                                                eOBMENO_XDataID eXDataID)
        {
            CL_obmenoPointSymbol clPointSymbol = GetItem(csCode);
            return Draw(m_vdDocument, clPoint, clPointSymbol, csPointNo, csLayername, csApplicationName, csTheme, eXDataID);
        }


        /// <summary>
        /// Always uses eOBMENO_XDataID.Point. The layer fallback here repeats the one in the main
        /// Draw, which then receives a layer that is already non-blank.
        /// </summary>
        public VectorDraw.Professional.vdObjects.vdHandle Draw(VectorDraw.Professional.vdObjects.vdDocument m_vdDocument,
                                                                gtc.GEO.Point3D clPoint, string csCode,
                                                                string csPointNo, string csLayername, string csApplicationName, string csTheme)
        {
            CL_obmenoPointSymbol clPointSymbol = GetItem(csCode);
            string csLayer = string.IsNullOrWhiteSpace(csLayername) ? clPointSymbol.Layername : csLayername;
            return Draw(m_vdDocument, clPoint, clPointSymbol, csPointNo, csLayer, csApplicationName, csTheme, eOBMENO_XDataID.Point);
        }

        /// <summary>
        /// Has no layer parameter, so the symbol's own layer is always used, with XData id Point.
        /// </summary>
        public VectorDraw.Professional.vdObjects.vdHandle Draw(VectorDraw.Professional.vdObjects.vdDocument m_vdDocument,
                                                                gtc.GEO.Point3D clPoint, string csCode,
                                                                string csPointNo, string csApplicationName, string csTheme)
        {
            CL_obmenoPointSymbol clPointSymbol = GetItem(csCode);
            return Draw(m_vdDocument, clPoint, clPointSymbol, csPointNo, clPointSymbol.Layername, csApplicationName, csTheme, eOBMENO_XDataID.Point);
        }
        /// <summary>
        /// Draws DefaultSymbol without any lookup; a blank layer name falls back to the default
        /// symbol's layer inside the main Draw.
        /// </summary>
        public VectorDraw.Professional.vdObjects.vdHandle DrawStandard(VectorDraw.Professional.vdObjects.vdDocument m_vdDocument,
                                                                gtc.GEO.Point3D clPoint, string csPointNo, string csLayername, string csApplicationName, string csTheme)
        {
            return Draw(m_vdDocument, clPoint, this.DefaultSymbol, csPointNo, csLayername, csApplicationName, csTheme, eOBMENO_XDataID.Point);
        }

        /// <summary>
        /// Like the overload above, but always uses the default symbol's own layer.
        /// </summary>
        public VectorDraw.Professional.vdObjects.vdHandle DrawStandard(VectorDraw.Professional.vdObjects.vdDocument m_vdDocument,
                                                                        gtc.GEO.Point3D clPoint, string csPointNo, string csApplicationName, string csTheme)
        {
            return Draw(m_vdDocument, clPoint, this.DefaultSymbol, csPointNo, this.DefaultSymbol.Layername, csApplicationName, csTheme, eOBMENO_XDataID.Point);
        }


        #region PointSymbolTable.csv

        /// <summary>
        /// Builds a new user table from a text file. Each line not starting with '/' is split on
        /// ';'. Rows with 4 fields (code, symbol file, scale, layer) or 5 fields (code, symbol
        /// file, picture file, scale, layer) become symbols, and all other rows are skipped. When
        /// _RootPath is null, the first non-comment line becomes the user table's root path; it
        /// still goes through the row parsing, where a line without semicolons is skipped.
        /// </summary>
        public void LoadUserSymbolTableFromFile(string csPointSymbolFile, string _RootPath)
        {
            string csLine = string.Empty;
            string[] strArray = null;
            System.IFormatProvider provider = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            int iLine = 1;
            bool bRootPathOK = false;

            // The previous user table is dropped before the file is opened, so if opening throws,
            // for a missing file for example, the user table stays empty and UserSymbolTableExists
            // is false.
            UserSymbolTable = new CL_obmenoPointSymbolCollection();
            UserSymbolTable.Items.Clear();
            // Takes this table's DefaultSymbol as it is at call time, so a Define method must run
            // before loading, or the user table's default is null.
            UserSymbolTable.DefaultSymbol = this.DefaultSymbol;

            using (System.IO.StreamReader file = new System.IO.StreamReader(csPointSymbolFile))
            {
                while ((csLine = file.ReadLine()) != null)
                {
                    // Only lines whose very first character is '/' count as comments. These lines,
                    // like rows skipped for a wrong field count, do not advance iLine, so iLine is
                    // the 1-based number of the accepted row being added, not the file's line
                    // number.
                    if (csLine.StartsWith("/")) continue;  // auskommentierte Zeilen

                    if (!bRootPathOK)
                    {
                        // iLine is still 1 on the first non-comment line, so with a null _RootPath
                        // that line, trimmed and stripped of double quotes, becomes the root path.
                        if (_RootPath == null && iLine == 1) UserSymbolTable.RootPath = csLine.Trim().Trim(new char[] { '"' });
                        else UserSymbolTable.RootPath = _RootPath;
                        bRootPathOK = true;
                    }


                    // An empty line splits into a single field and is skipped by the field-count
                    // check below.
                    strArray = csLine.Split(new char[] { ';' });
                    string csCode = string.Empty;
                    string csSymbolFile = string.Empty;
                    string csPicFile = string.Empty; 
                    double dScale = 1.0;
                    string csLayer = string.Empty;
                    if (strArray.Length == 4)
                    {
                        // Each field is trimmed and then loses its surrounding double quotes, so
                        // "RingRed" and RingRed give the same code.
                        csCode = strArray[0].Trim().Trim(new char[] { '"' });
                        csSymbolFile = strArray[1].Trim().Trim(new char[] { '"' });
                        dScale = 1.0;
                        // Scale is parsed with en-US rules and NumberStyles.Float: 0.5 gives 0.5,
                        // while 0,5 fails and, like any unparsable value, becomes 1.0.
                        if (!double.TryParse(strArray[2].Trim(), System.Globalization.NumberStyles.Float, provider, out dScale)) dScale = 1.0;
                        csLayer = strArray[3].Trim().Trim(new char[] { '"' });
                    }
                    else if (strArray.Length == 5)
                    {
                        // The 5-field form adds the picture file as the third field and shifts
                        // scale and layer one field to the right.
                        csCode = strArray[0].Trim().Trim(new char[] { '"' });
                        csSymbolFile = strArray[1].Trim().Trim(new char[] { '"' });
                        csPicFile = strArray[2].Trim().Trim(new char[] { '"' });
                        dScale = 1.0;
                        if (!double.TryParse(strArray[3].Trim(), System.Globalization.NumberStyles.Float, provider, out dScale)) dScale = 1.0;
                        csLayer = strArray[4].Trim().Trim(new char[] { '"' });
                    }
                    else continue;

                    // Each symbol gets UserSymbolTable as its owner, plus the picture file, which
                    // stays empty in the 4-field form.
                    CL_obmenoPointSymbol clPointSymbol = new CL_obmenoPointSymbol(csCode, csSymbolFile, dScale, csLayer, UserSymbolTable, csPicFile);
                    // Keys come from the accepted-row number. Rows 1 to 10 get button_pkt_User00
                    // to User09, rows 11 to 19 get User11 to User19, and rows 20 to 28 get User21
                    // to User29 (row 20: 20-20+1 gives User21). Rows after 28 are parsed but not
                    // stored, so at most 28 entries exist.
                    if (iLine <= 10) UserSymbolTable.m_Items.Add("button_pkt_User0" + (iLine - 1).ToString(), clPointSymbol);
                    else if(iLine > 10 && iLine <=19) UserSymbolTable.m_Items.Add("button_pkt_User1" + (iLine-10).ToString(), clPointSymbol);
                    else if (iLine > 19 && iLine <= 28) UserSymbolTable.m_Items.Add("button_pkt_User2" + (iLine - 20 + 1).ToString(), clPointSymbol);

                    // Incremented for every accepted row, including those past 28 that were not
                    // stored.
                    iLine++;
                }

                file.Close();
            }
        }

        /// <summary>
        /// Passes a null root path, so the file's first non-comment line supplies the user table's
        /// RootPath.
        /// </summary>
        public void LoadUserSymbolTableFromFile(string csPointSymbolFile)
        {
            this.LoadUserSymbolTableFromFile(csPointSymbolFile, null);
        }


        /// <summary>
        /// Testfunktion
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="SymbolMainPath"></param>
        /// <returns></returns>
        public bool SavePointTableToFile(string FilePath, string SymbolMainPath)
        {
            if (string.IsNullOrWhiteSpace(FilePath)) return false;
            System.Collections.Generic.List<CL_CSV_PointSymbolTableOut> clPoints = new System.Collections.Generic.List<CL_CSV_PointSymbolTableOut>();
            string csPicPath = string.Empty;

            // The output is semicolon-separated, has no header row and uses the en-US number
            // format, and only properties that carry CsvColumn attributes are written.
            LINQtoCSV.CsvFileDescription outputFileDescription = new LINQtoCSV.CsvFileDescription
            {
                SeparatorChar = ';',
                FirstLineHasColumnNames = false,
                EnforceCsvColumnAttribute = true,
                FileCultureInfo = new System.Globalization.CultureInfo("en-US")
            };

            // One row per entry, in dictionary enumeration order, taking the code, relative symbol
            // path, scale, layer and relative picture path from each symbol.
            foreach (System.Collections.Generic.KeyValuePair<string, CL_obmenoPointSymbol> pair in m_Items)
            {
                clPoints.Add(new CL_CSV_PointSymbolTableOut()
                {
                    Code = pair.Value.Code,
                    SymbolPath = pair.Value.PathRelative_Symbol, 
                    Skale = pair.Value.Scale,
                    Layer = pair.Value.Layername,
                    PicPath = pair.Value.PathRelative_Pic
                });
            }
            try
            {
                LINQtoCSV.CsvContext cc = new LINQtoCSV.CsvContext();
                cc.Write(clPoints, FilePath, outputFileDescription);
            }
            catch
            {
                // Any failure is only logged, and the caller sees false.
                obmeno.Utilities.Logger.writeToLogFile("Codes to CSV Konvertierung fehlgeschlagen");
                return false;
            }

            return true;
        }


        #endregion PointSymbolTable.csv

        #endregion Public Functions
    }
}
