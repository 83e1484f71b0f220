/*
 * Defines a record of report document settings that COM clients can create and fill, plus the
 * string constants used for its orientation and paper size defaults. RDOC keeps each setting in a
 * private field behind a plain get/set property, with no validation and no links between fields.
 * Callers can therefore set properties in any order. Its constructor seeds only paper size,
 * orientation and UseSysPref. Every other string starts null, every integer zero and both dates at
 * DateTime's default. RDOCConst supplies the orientation letters and paper size names, but nothing
 * forces the properties to hold one of them.
 */
using System;
using System.Runtime.InteropServices;
namespace B1CRBridge.PLD.MetaData
{

    /// <summary>
    /// Const values are compiled into any code that references them, so changing one here means
    /// rebuilding that code as well.
    /// </summary>
    public class RDOCConst
    {
        public const String Oreint_Portrait = "P";
        public const String Oreint_Landscape = "L";
        public const String PaperSize_A4 = "A4";
        public const String PaperSize_A3 = "A3";
        public const String PaperSize_Executive = "Executive";
        public const String PaperSize_Letter = "Letter";
    }
    /// <summary>
    /// ProgId and Guid fix how COM clients register and create this class, so changing either
    /// breaks existing registrations. ClassInterfaceType.None generates no class interface, so COM
    /// clients reach the object only through the interfaces it implements, here IRdoc.
    /// </summary>
    [System.Runtime.InteropServices.ProgId("B1CRBridge.RDOC")]
    [
    Guid("A7E74408-7EF9-412b-B901-F394D9D2A07C"),
    ClassInterface(ClassInterfaceType.None)
    ]
    public class RDOC : IRdoc
    {
        /// <summary>
        /// Backing fields, one per public property below; the class keeps no other state and no
        /// field is derived from another.
        /// </summary>
        String docCode, docName, author, notes;
        Int32 width, height, lMargin, rMargin, tMargin, bMargin;
        String canChange, paperSize, oreint;
        Int32 gridSize;
        String gridType, showGrid, snapGrid;
        String picture;
        String typeCode, frgnReport, canSort, leaderCode, followCode;
        String swapOnScrn, screenFont;
        int scrFOffset;
        String swpInEmail, emailFont;
        int emFOffset;
        String qString, qType;
        int language, robjCode;
        String extName, extOnErr;
        int numRepArs;
        String algnFooter;
        String timeFormat, dateFormat, dateSep, decSep, thousSep;
        String printer;
        int numLayPage, numCopy;
        String gbiSupport, use1stPrtr, prtr1st, shading, template, category;
        /// <summary>
        /// Both dates hold DateTime.MinValue, the default for an unset DateTime, until a caller
        /// assigns them.
        /// </summary>
        DateTime createDate, updateDate;
        String useSysPref;
        int userSign, userSign2;
        String status;
        String b1Version, cRVersion;
        String local;
        /// <summary>
        /// Each property is a bare pass-through to its field. Nulls, negative sizes and strings
        /// outside RDOCConst are stored unchanged.
        /// </summary>
        public String DocCode { get { return docCode; } set { docCode = value; } }
        public String DocName { get { return docName; } set { docName = value; } }
        public String Author { get { return author; } set { author = value; } }
        public String Notes { get { return notes; } set { notes = value; } }
        public Int32 Width { get { return width; } set { width = value; } }
        public Int32 Height { get { return height; } set { height = value; } }
        public Int32 LMargin { get { return lMargin; } set { lMargin = value; } }
        public Int32 RMargin { get { return rMargin; } set { rMargin = value; } }
        public Int32 TMargin { get { return tMargin; } set { tMargin = value; } }
        public Int32 BMargin { get { return bMargin; } set { bMargin = value; } }
        public String CanChange { get { return canChange; } set { canChange = value; } }
        /// <summary>
        /// Starts as A4 from the constructor; any string assigned replaces it without being checked
        /// against RDOCConst.
        /// </summary>
        public String PaperSize { get { return paperSize; } set { paperSize = value; } }
        /// <summary>
        /// Starts as P from the constructor and, like PaperSize, accepts any string.
        /// </summary>
        public String Oreint { get { return oreint; } set { oreint = value; } }
        public Int32 GridSize { get { return gridSize; } set { gridSize = value; } }
        public String GridType { get { return gridType; } set { gridType = value; } }
        public String ShowGrid { get { return showGrid; } set { showGrid = value; } }
        public String SnapGrid { get { return snapGrid; } set { snapGrid = value; } }
        public String Picture { get { return picture; } set { picture = value; } }
        public String TypeCode { get { return typeCode; } set { typeCode = value; } }
        public String FrgnReport { get { return frgnReport; } set { frgnReport = value; } }
        public String CanSort { get { return canSort; } set { canSort = value; } }
        public String LeaderCode { get { return leaderCode; } set { leaderCode = value; } }
        public String FollowCode { get { return followCode; } set { followCode = value; } }
        public String SwapOnScrn { get { return swapOnScrn; } set { swapOnScrn = value; } }
        public String ScreenFont { get { return screenFont; } set { screenFont = value; } }
        public Int32 ScrFOffset { get { return scrFOffset; } set { scrFOffset = value; } }
        public String SwpInEmail { get { return swpInEmail; } set { swpInEmail = value; } }
        public String EmailFont { get { return emailFont; } set { emailFont = value; } }
        public Int32 EmFOffset { get { return emFOffset; } set { emFOffset = value; } }
        public String QString { get { return qString; } set { qString = value; } }
        public String QType { get { return qType; } set { qType = value; } }
        public Int32 Language { get { return language; } set { language = value; } }
        public Int32 RobjCode { get { return robjCode; } set { robjCode = value; } }
        public String ExtName { get { return extName; } set { extName = value; } }
        public String ExtOnErr { get { return extOnErr; } set { extOnErr = value; } }
        public Int32 NumRepArs { get { return numRepArs; } set { numRepArs = value; } }
        public String AlgnFooter { get { return algnFooter; } set { algnFooter = value; } }
        public String TimeFormat { get { return timeFormat; } set { timeFormat = value; } }
        public String DateFormat { get { return dateFormat; } set { dateFormat = value; } }
        public String DateSep { get { return dateSep; } set { dateSep = value; } }
        public String DecSep { get { return decSep; } set { decSep = value; } }
        public String ThousSep { get { return thousSep; } set { thousSep = value; } }
        public String Printer { get { return printer; } set { printer = value; } }
        public Int32 NumLayPage { get { return numLayPage; } set { numLayPage = value; } }
        public Int32 NumCopy { get { return numCopy; } set { numCopy = value; } }
        public String GbiSupport { get { return gbiSupport; } set { gbiSupport = value; } }
        public String Use1stPrtr { get { return use1stPrtr; } set { use1stPrtr = value; } }
        public String Prtr1st { get { return prtr1st; } set { prtr1st = value; } }
        public String Shading { get { return shading; } set { shading = value; } }
        public String Template { get { return template; } set { template = value; } }
        public String Category { get { return category; } set { category = value; } }
        public DateTime CreateDate { get { return createDate; } set { createDate = value; } }
        public DateTime UpdateDate { get { return updateDate; } set { updateDate = value; } }
        public Int32 UserSign { get { return userSign; } set { userSign = value; } }
        public Int32 UserSign2 { get { return userSign2; } set { userSign2 = value; } }
        public String Status { get { return status; } set { status = value; } }
        public String B1Version { get { return b1Version; } set { b1Version = value; } }
        public String CRVersion { get { return cRVersion; } set { cRVersion = value; } }
        public String Local { get { return local; } set { local = value; } }
        /// <summary>
        /// The only string besides PaperSize and Oreint with a non-null starting value, N, set in
        /// the constructor.
        /// </summary>
        public String UseSysPref { get { return useSysPref; } set { useSysPref = value; } }
        /// <summary>
        /// Seeds A4 and portrait so a new instance has a paper size and orientation before any
        /// property is set. COM also needs this public parameterless constructor to create the
        /// object through its ProgId.
        /// </summary>
        public RDOC()
        {
            paperSize = RDOCConst.PaperSize_A4;
            oreint = RDOCConst.Oreint_Portrait;
            useSysPref = "N";
        }
    }
}
