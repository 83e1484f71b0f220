/*
 * Exposes one layout item record to COM clients. It has three methods that return strings, two of
 * which take a bool flag, a bool query, and a long list of read-write string and int properties.
 * Members keep their declaration order when exposed through COM, so the position of each method,
 * including IsFontBold between TextStyle and Justific1, is part of the interface. The fixed Guid
 * keeps the interface's identity stable for its clients.
 */
using System;
using System.Runtime.InteropServices;

namespace B1CRBridge.PLD.MetaData
{
    /// <summary>
    /// COM interface of RITM: its properties and methods as the class has them.
    /// </summary>
    [ComVisible(true)]
    [Guid("6F0B7A52-1C7E-4C57-9D0E-3A5B2E4D1F02")]
    public interface IRitm
    {
        /// <summary>
        /// The interface is dual by default, so each method, getter and setter holds a slot in
        /// declaration order. New members belong at the end, or early-bound clients will call the
        /// wrong slot.
        /// </summary>
        string GetSectionCode();
        /// <summary>
        /// The bool parameter crosses COM as a VARIANT_BOOL, which is the default for a bool in a
        /// COM interface.
        /// </summary>
        string GetDagTableName(bool bWithSection);
        string GetItemTableName(bool bWithSection);
        string DocCode { get; set; }
        int ItemId { get; set; }
        int Container { get; set; }
        int Type { get; set; }
        string VISIBLE { get; set; }
        string SupZeros { get; set; }
        int ItemLeft { get; set; }
        int ItemTop { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int LMargin { get; set; }
        int RMargin { get; set; }
        int TMargin { get; set; }
        int BMargin { get; set; }
        int LeftLine { get; set; }
        int RightLine { get; set; }
        int TopLine { get; set; }
        int BottomLine { get; set; }
        int Shadow { get; set; }
        /// <summary>
        /// Each colour comes as three separate int properties, one per channel, so changing a
        /// colour takes three calls.
        /// </summary>
        int BGRed { get; set; }
        int BGGreen { get; set; }
        int BGBlue { get; set; }
        int FGRed { get; set; }
        int FGGreen { get; set; }
        int FGBlue { get; set; }
        int MrkrRed { get; set; }
        int MrkrGreen { get; set; }
        int MrkrBlue { get; set; }
        int BrdrRed { get; set; }
        int BrdrGreen { get; set; }
        int BrdrBlue { get; set; }
        int FromPane { get; set; }
        int ToPane { get; set; }
        int ItemGroup { get; set; }
        string FontName { get; set; }
        int FontSize { get; set; }
        int TextStyle { get; set; }
        /// <summary>
        /// This is a method rather than a property, so COM clients can call it but can't assign it.
        /// It still takes its own slot in the declaration order.
        /// </summary>
        bool IsFontBold();
        int Justific1 { get; set; }
        int Justific { get; set; }
        int WRAP { get; set; }
        int PictSize { get; set; }
        int DataSource { get; set; }
        string ItemStr { get; set; }
        int VarNum { get; set; }
        string FileName { get; set; }
        string FieldNum { get; set; }
        string ShowDescr { get; set; }
        string CalcType { get; set; }
        int ChangFlags { get; set; }
        int ApplID { get; set; }
        int CalcCol { get; set; }
        int YJustific { get; set; }
        int SortLevel { get; set; }
        string RevOrder { get; set; }
        int SortType { get; set; }
        string IsUnique { get; set; }
        string IsGroup { get; set; }
        string NewPage { get; set; }
        string BarCode { get; set; }
        string Condition { get; set; }
        string LinkTo { get; set; }
        int Operator1 { get; set; }
        int Operator2 { get; set; }
        int Operation { get; set; }
        int BCStandard { get; set; }
        string SumInWords { get; set; }
        string ExcFonting { get; set; }
        int StrIndex { get; set; }
        int ContIndex { get; set; }
        int ItemIndex { get; set; }
        int StrLength { get; set; }
        string StrFiller { get; set; }
        string RelatedTo { get; set; }
        string NextSeg { get; set; }
        string HightAdjst { get; set; }
        string DupRpttAre { get; set; }
        int LnsRpttAre { get; set; }
        int RptDupDist { get; set; }
        string FieldId { get; set; }
        string FGEnabled { get; set; }
        string BGEnabled { get; set; }
        string MKEnabled { get; set; }
        string BDEnabled { get; set; }
        string HidEmpRptt { get; set; }
        string RpttFtrAll { get; set; }
        int GbiDataTyp { get; set; }
        string GbiDataLen { get; set; }
        int PageBreak { get; set; }
        string IsLogo { get; set; }
    }
}
