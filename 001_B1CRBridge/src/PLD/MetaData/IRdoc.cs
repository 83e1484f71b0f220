/*
 * Exposes one layout document record to COM clients as a flat set of read-write properties, typed
 * as String, Int32 or DateTime. It has no methods, so a client reads or writes each value through
 * its own property. The fixed Guid attribute keeps the interface's COM identity the same from one
 * build to the next, so clients that bind to it keep finding it.
 */
using System;
using System.Runtime.InteropServices;

namespace B1CRBridge.PLD.MetaData
{
    /// <summary>
    /// COM interface of RDOC: its properties and methods as the class has them.
    /// </summary>
    [ComVisible(true)]
    [Guid("6F0B7A52-1C7E-4C57-9D0E-3A5B2E4D1F01")]
    public interface IRdoc
    {
        /// <summary>
        /// With no InterfaceType attribute the interface is dual, and its COM slots follow the
        /// declaration order. Inserting, removing or reordering members here therefore moves the
        /// slots that early-bound clients call.
        /// </summary>
        String DocCode { get; set; }
        String DocName { get; set; }
        String Author { get; set; }
        String Notes { get; set; }
        Int32 Width { get; set; }
        Int32 Height { get; set; }
        Int32 LMargin { get; set; }
        Int32 RMargin { get; set; }
        Int32 TMargin { get; set; }
        Int32 BMargin { get; set; }
        String CanChange { get; set; }
        String PaperSize { get; set; }
        String Oreint { get; set; }
        Int32 GridSize { get; set; }
        String GridType { get; set; }
        String ShowGrid { get; set; }
        String SnapGrid { get; set; }
        String Picture { get; set; }
        String TypeCode { get; set; }
        String FrgnReport { get; set; }
        String CanSort { get; set; }
        String LeaderCode { get; set; }
        String FollowCode { get; set; }
        String SwapOnScrn { get; set; }
        String ScreenFont { get; set; }
        Int32 ScrFOffset { get; set; }
        String SwpInEmail { get; set; }
        String EmailFont { get; set; }
        Int32 EmFOffset { get; set; }
        String QString { get; set; }
        String QType { get; set; }
        Int32 Language { get; set; }
        Int32 RobjCode { get; set; }
        String ExtName { get; set; }
        String ExtOnErr { get; set; }
        Int32 NumRepArs { get; set; }
        String AlgnFooter { get; set; }
        String TimeFormat { get; set; }
        String DateFormat { get; set; }
        String DateSep { get; set; }
        String DecSep { get; set; }
        String ThousSep { get; set; }
        String Printer { get; set; }
        Int32 NumLayPage { get; set; }
        Int32 NumCopy { get; set; }
        String GbiSupport { get; set; }
        String Use1stPrtr { get; set; }
        String Prtr1st { get; set; }
        String Shading { get; set; }
        String Template { get; set; }
        String Category { get; set; }
        /// <summary>
        /// DateTime values cross to COM as automation DATE values.
        /// </summary>
        DateTime CreateDate { get; set; }
        DateTime UpdateDate { get; set; }
        Int32 UserSign { get; set; }
        Int32 UserSign2 { get; set; }
        String Status { get; set; }
        String B1Version { get; set; }
        String CRVersion { get; set; }
        String Local { get; set; }
        String UseSysPref { get; set; }
    }
}
