/*
 * Holds one report item's layout, style, data-binding, sort and print settings as plain mutable
 * values, each starting at a fixed default, and exposes them to COM only through IRitm, because
 * ClassInterfaceType.None generates no class interface. The three methods at the top derive names
 * from this state. The section code comes from Container and ContIndex. Both table-name builders
 * pass that code to DataSource.BuildTableName only when asked, so changing either field changes
 * the names they return. Nothing in the class validates a value, so every setter stores exactly
 * what it is given.
 */
using System;


namespace B1CRBridge.PLD.MetaData
{
    /// <summary>
    /// 报表项定义
    /// DAG$RITM
    /// </summary>
    [System.Runtime.InteropServices.Guid("FAEA8B06-5D32-411b-A608-8A1DD2980A35")]
    [System.Runtime.InteropServices.ProgId("B1CRBridge.RITM")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class RITM : IRitm
    {        
        /// <summary>
        /// Combines the container and its string-var index into one section code. PrintPort tags
        /// each captured row with a code from the same SectionSuffix helper.
        /// </summary>
        public string GetSectionCode()
        {
            return MetaData.SectionSuffix.GetSectionCode(Container, ContIndex);
        }

        /// <summary>
        /// The class name is spelled out in full because, inside RITM, the bare name DataSource
        /// binds to the int property further down rather than to the MetaData.DataSource class.
        /// With bWithSection false the suffix passed is null, so the name is built from FileName
        /// alone.
        /// </summary>
        public string GetDagTableName(bool bWithSection)
        {
            return B1CRBridge.PLD.MetaData.DataSource.BuildTableName(FileName, bWithSection ? GetSectionCode() : null);
        }

        /// <summary>
        /// Works like GetDagTableName but on the fixed base "_ITEMS", so the result varies only
        /// with the section code and never with FileName.
        /// </summary>
        public string GetItemTableName(bool bWithSection)
        {
            return B1CRBridge.PLD.MetaData.DataSource.BuildTableName("_ITEMS", bWithSection ? GetSectionCode() : null);
        }
        /// <summary>
        /// 报表编号
        /// </summary>
        private string docCode = "";

        public string DocCode
        {
            get { return docCode; }
            set { docCode = value; }
        }
        /// <summary>
        /// 报表项Id
        /// </summary>
        private int itemId = -1;

        /// <summary>
        /// Defaults to -1 rather than 0, so an item whose id was never assigned holds a value
        /// distinct from id 0.
        /// </summary>
        public int ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }
        /// <summary>
        /// 分区
        /// </summary>
        private int container = 0;

        /// <summary>
        /// Container is one of the two inputs to GetSectionCode. Reassigning it changes the section
        /// code and both table names built with bWithSection true.
        /// </summary>
        public int Container
        {
            get { return container; }
            set { container = value; }
        }
        /// <summary>
        /// 报表项类型
        /// </summary>
        private int type = 10;

        /// <summary>
        /// Defaults to 10. Any other int is stored as given, with no check against a set of known
        /// types.
        /// </summary>
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// 是否可见
        /// </summary>
        private string vISIBLE = "Y";

        /// <summary>
        /// Flag properties like this one hold the strings "Y" or "N" rather than bool. Nothing here
        /// checks the value, so any string, including null, is kept as set and later compared as
        /// text.
        /// </summary>
        public string VISIBLE
        {
            get { return vISIBLE; }
            set { vISIBLE = value; }
        }
        /// <summary>
        /// 是否有前导零
        /// </summary>
        private string supZeros = "N";

        /// <summary>
        /// Defaults to "N". Like the other flags, it is a string, so "y" or "Yes" would be stored
        /// unchanged.
        /// </summary>
        public string SupZeros
        {
            get { return supZeros; }
            set { supZeros = value; }
        }
        /// <summary>
        /// 左边沿
        /// </summary>
        private int itemLeft = 0;

        /// <summary>
        /// The position and size properties below are plain ints with no unit conversion or range
        /// check, so a negative or zero value is stored unchanged.
        /// </summary>
        public int ItemLeft
        {
            get { return itemLeft; }
            set { itemLeft = value; }
        }
        /// <summary>
        /// 顶部坐标
        /// </summary>
        private int itemTop = 0;

        public int ItemTop
        {
            get { return itemTop; }
            set { itemTop = value; }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        private int width = 0;

        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        /// <summary>
        /// 高度
        /// </summary>
        private int height = 0;

        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        /// <summary>
        /// 左边距
        /// </summary>
        private int lMargin = 0;

        /// <summary>
        /// The four margins default to 0 and are independent of ItemLeft, ItemTop, Width and
        /// Height. Nothing here keeps a margin inside the item's size.
        /// </summary>
        public int LMargin
        {
            get { return lMargin; }
            set { lMargin = value; }
        }
        /// <summary>
        /// 右边距
        /// </summary>
        private int rMargin = 0;

        public int RMargin
        {
            get { return rMargin; }
            set { rMargin = value; }
        }
        /// <summary>
        /// 上边距
        /// </summary>
        private int tMargin = 0;

        public int TMargin
        {
            get { return tMargin; }
            set { tMargin = value; }
        }
        /// <summary>
        /// 下边距
        /// </summary>
        private int bMargin = 0;

        public int BMargin
        {
            get { return bMargin; }
            set { bMargin = value; }
        }
        /// <summary>
        /// 左边框
        /// </summary>
        private int leftLine = 0;

        /// <summary>
        /// The four border-line values default to 0 and are set independently of each other and of
        /// the border colour.
        /// </summary>
        public int LeftLine
        {
            get { return leftLine; }
            set { leftLine = value; }
        }
        /// <summary>
        /// 右边框
        /// </summary>
        private int rightLine = 0;

        public int RightLine
        {
            get { return rightLine; }
            set { rightLine = value; }
        }
        /// <summary>
        /// 上边框
        /// </summary>
        private int topLine = 0;

        public int TopLine
        {
            get { return topLine; }
            set { topLine = value; }
        }
        /// <summary>
        /// 下边框
        /// </summary>
        private int bottomLine = 0;

        public int BottomLine
        {
            get { return bottomLine; }
            set { bottomLine = value; }
        }
        /// <summary>
        /// 阴影
        /// </summary>
        private int shadow = 0;

        public int Shadow
        {
            get { return shadow; }
            set { shadow = value; }
        }
        /// <summary>
        /// 背景RGB-R
        /// </summary>
        private int bGRed = 255;

        /// <summary>
        /// Each colour is kept as three separate ints. Background and marker default to 255,255,255
        /// (white), while foreground and border default to 0,0,0 (black). No clamping to 0–255
        /// happens, so 300 is stored as 300.
        /// </summary>
        public int BGRed
        {
            get { return bGRed; }
            set { bGRed = value; }
        }
        /// <summary>
        /// 背景RGB-G
        /// </summary>
        private int bGGreen = 255;

        public int BGGreen
        {
            get { return bGGreen; }
            set { bGGreen = value; }
        }
        /// <summary>
        /// 背景RGB-B
        /// </summary>
        private int bGBlue = 255;

        public int BGBlue
        {
            get { return bGBlue; }
            set { bGBlue = value; }
        }
        /// <summary>
        /// 字体RGB-R
        /// </summary>
        private int fGRed = 0;

        /// <summary>
        /// Foreground colour components. Whether they apply is held separately in FGEnabled, which
        /// defaults to "Y".
        /// </summary>
        public int FGRed
        {
            get { return fGRed; }
            set { fGRed = value; }
        }
        /// <summary>
        /// 字体RGB-G
        /// </summary>
        private int fGGreen = 0;

        public int FGGreen
        {
            get { return fGGreen; }
            set { fGGreen = value; }
        }
        /// <summary>
        /// 字体RGB-B
        /// </summary>
        private int fGBlue = 0;

        public int FGBlue
        {
            get { return fGBlue; }
            set { fGBlue = value; }
        }
        /// <summary>
        /// 标记RGB-R
        /// </summary>
        private int mrkrRed = 255;

        /// <summary>
        /// Marker colour components default to white, the same as the background.
        /// </summary>
        public int MrkrRed
        {
            get { return mrkrRed; }
            set { mrkrRed = value; }
        }
        /// <summary>
        /// 标记RGB-G
        /// </summary>
        private int mrkrGreen = 255;

        public int MrkrGreen
        {
            get { return mrkrGreen; }
            set { mrkrGreen = value; }
        }
        /// <summary>
        /// 标记RGB-B
        /// </summary>
        private int mrkrBlue = 255;

        public int MrkrBlue
        {
            get { return mrkrBlue; }
            set { mrkrBlue = value; }
        }
        /// <summary>
        /// 边框RGB-R
        /// </summary>
        private int brdrRed = 0;

        /// <summary>
        /// Border colour components default to black. Their on/off switch is BDEnabled.
        /// </summary>
        public int BrdrRed
        {
            get { return brdrRed; }
            set { brdrRed = value; }
        }
        /// <summary>
        /// 边框RGB-G
        /// </summary>
        private int brdrGreen = 0;

        public int BrdrGreen
        {
            get { return brdrGreen; }
            set { brdrGreen = value; }
        }
        /// <summary>
        /// 边框RGB-B
        /// </summary>
        private int brdrBlue = 0;

        public int BrdrBlue
        {
            get { return brdrBlue; }
            set { brdrBlue = value; }
        }
        /// <summary>
        /// 页中起始面
        /// </summary>
        private int fromPane = 0;

        /// <summary>
        /// FromPane and ToPane both default to 0 and are set independently, so nothing ensures
        /// FromPane is not greater than ToPane.
        /// </summary>
        public int FromPane
        {
            get { return fromPane; }
            set { fromPane = value; }
        }
        /// <summary>
        /// 页中结束面
        /// </summary>
        private int toPane = 0;

        public int ToPane
        {
            get { return toPane; }
            set { toPane = value; }
        }
        /// <summary>
        /// 报表项群组
        /// </summary>
        private int itemGroup = 0;

        /// <summary>
        /// Defaults to 0, so every item starts in the same group until assigned.
        /// </summary>
        public int ItemGroup
        {
            get { return itemGroup; }
            set { itemGroup = value; }
        }
        /// <summary>
        /// 字体名
        /// </summary>
        private string fontName = "Arial";

        /// <summary>
        /// Defaults to "Arial" at size 10. The name is not checked against installed fonts here.
        /// </summary>
        public string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }
        /// <summary>
        /// 字号
        /// </summary>
        private int fontSize = 10;

        public int FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }
        /// <summary>
        /// 字体粗体斜体下划线
        /// </summary>
        private int textStyle = 0;

        /// <summary>
        /// A bit mask stored as an int. Within this class only bit 0 is read, by IsFontBold.
        /// </summary>
        public int TextStyle
        {
            get { return textStyle; }
            set { textStyle = value; }
        }

        /// <summary>
        /// Tests bit 0 of TextStyle alone. TextStyle 3 gives 3 &amp; 1 = 1, so the item is bold.
        /// TextStyle 2 gives 2 &amp; 1 = 0, so it is not bold, whatever the other bits mean.
        /// </summary>
        public bool IsFontBold()
        {
            return (this.TextStyle & 0x01) == 0x01;
        }

        /// <summary>
        /// A single backing field shared by both Justific and Justific1, starting at 2.
        /// </summary>
        private int justific = 2;

        /// <summary>
        /// Reads and writes the same field as Justific, so setting either property changes what the
        /// other returns.
        /// </summary>
        public int Justific1
        {
            get { return justific; }
            set { justific = value; }
        }

        public int Justific
        {
            get { return justific; }
            set { justific = value; }
        }
        /// <summary>
        /// 折行
        /// </summary>
        private int wRAP = 1;

        /// <summary>
        /// Defaults to 1 and is stored as an int rather than a Y/N string like the other flags.
        /// </summary>
        public int WRAP
        {
            get { return wRAP; }
            set { wRAP = value; }
        }
        /// <summary>
        /// 图片指定
        /// </summary>
        private int pictSize = 1;

        /// <summary>
        /// Defaults to 1, and any int is accepted.
        /// </summary>
        public int PictSize
        {
            get { return pictSize; }
            set { pictSize = value; }
        }
        /// <summary>
        /// 项目内容数据来源类型：1-输入静态内容；2-数据源
        /// </summary>
        private int dataSource = 1;

        /// <summary>
        /// Per the field comment, 1 means static text kept in ItemStr and 2 means data pulled from
        /// a source; the default is 1. Because this property is named DataSource, GetDagTableName
        /// must fully qualify the DataSource class.
        /// </summary>
        public int DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }
        /// <summary>
        /// 静态显示内容
        /// </summary>
        private string itemStr = "";

        public string ItemStr
        {
            get { return itemStr; }
            set { itemStr = value; }
        }
        /// <summary>
        /// 数据源变量序号
        /// </summary>
        private int varNum = 0;

        public int VarNum
        {
            get { return varNum; }
            set { varNum = value; }
        }
        /// <summary>
        /// 来源数据表
        /// </summary>
        private string fileName = "";

        /// <summary>
        /// FileName is the base that GetDagTableName passes to BuildTableName, so changing it
        /// renames the DAG table.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        /// <summary>
        /// 来源字段序号
        /// </summary>
        private string fieldNum = "";

        /// <summary>
        /// Kept as a string even though the field comment describes it as a field number.
        /// </summary>
        public string FieldNum
        {
            get { return fieldNum; }
            set { fieldNum = value; }
        }
        /// <summary>
        /// 动态字段内容的显示方式
        /// </summary>
        private string showDescr = "N";

        public string ShowDescr
        {
            get { return showDescr; }
            set { showDescr = value; }
        }
        /// <summary>
        /// 计算类型：1-求和；
        /// 2-平均；
        /// 3-最大值；
        /// 4-最小值；
        /// 5-计数；
        /// 6-累计百分比；
        /// 7-环比总计；
        /// 8-平均百分比；
        /// 9-总百分比；
        /// A-公式计算；
        /// B-累计；
        /// C-排名；
        /// D-用户打印器；
        /// E-报表级的条件打印
        /// F-方差
        /// </summary>
        private string calcType = "1";

        /// <summary>
        /// A one-character code, digits 1 to 9 then letters A to F as listed, so it is stored as a
        /// string rather than an int. The default "1" is the first code in that list.
        /// </summary>
        public string CalcType
        {
            get { return calcType; }
            set { calcType = value; }
        }
        /// <summary>
        /// 变更标识
        /// </summary>
        private int changFlags = 0;

        /// <summary>
        /// Defaults to 0 and is stored as a plain int with no bit meaning applied in this class.
        /// </summary>
        public int ChangFlags
        {
            get { return changFlags; }
            set { changFlags = value; }
        }
        /// <summary>
        /// APPLICATION ID
        /// </summary>
        private int applID = 0;

        public int ApplID
        {
            get { return applID; }
            set { applID = value; }
        }
        /// <summary>
        /// 计算栏索引
        /// </summary>
        private int calcCol = 0;

        public int CalcCol
        {
            get { return calcCol; }
            set { calcCol = value; }
        }
        /// <summary>
        /// 垂直对齐：1-下；2-中；3-上
        /// </summary>
        private int yJustific = 1;

        /// <summary>
        /// Only 1, 2 and 3 are described in the field comment, but any int is accepted. The default
        /// 1 is the first of these.
        /// </summary>
        public int YJustific
        {
            get { return yJustific; }
            set { yJustific = value; }
        }
        /// <summary>
        /// 排序字段：（0-2）
        /// </summary>
        private int sortLevel = 0;

        /// <summary>
        /// The field comment allows only 0 to 2, but the setter accepts any int.
        /// </summary>
        public int SortLevel
        {
            get { return sortLevel; }
            set { sortLevel = value; }
        }
        /// <summary>
        /// 排序方向：（Y）升序；（N）降序
        /// </summary>
        private string revOrder = "N";

        public string RevOrder
        {
            get { return revOrder; }
            set { revOrder = value; }
        }
        /// <summary>
        /// 排序类型：排序内容：（12）字符；（10）数值
        /// </summary>
        private int sortType = 0;

        /// <summary>
        /// Per the field comment, 12 marks text sorting and 10 numeric sorting. The default 0 is
        /// neither of these.
        /// </summary>
        public int SortType
        {
            get { return sortType; }
            set { sortType = value; }
        }
        /// <summary>
        /// 是否唯一：（Y）唯一；（N）非唯一
        /// </summary>
        private string isUnique = "N";

        public string IsUnique
        {
            get { return isUnique; }
            set { isUnique = value; }
        }
        /// <summary>
        /// 分组字段：（Y）是；（N）否
        /// </summary>
        private string isGroup = "N";

        public string IsGroup
        {
            get { return isGroup; }
            set { isGroup = value; }
        }
        /// <summary>
        /// 是否新开页 ：（Y）是；（N）否
        /// </summary>
        private string newPage = "N";

        public string NewPage
        {
            get { return newPage; }
            set { newPage = value; }
        }
        /// <summary>
        /// 条码标志：（Y）是；（N）否
        /// </summary>
        private string barCode = "N";

        public string BarCode
        {
            get { return barCode; }
            set { barCode = value; }
        }
        /// <summary>
        /// 条件表达式
        /// </summary>
        private string condition = "";

        /// <summary>
        /// Kept as free text and not parsed or checked in this class.
        /// </summary>
        public string Condition
        {
            get { return condition; }
            set { condition = value; }
        }
        /// <summary>
        /// 链接项
        /// </summary>
        private string linkTo = "";

        public string LinkTo
        {
            get { return linkTo; }
            set { linkTo = value; }
        }
        /// <summary>
        /// 比较1
        /// </summary>
        private int operator1 = 0;

        /// <summary>
        /// The two operands and the operation below default to 0 and are stored independently, with
        /// no check that they form a valid comparison.
        /// </summary>
        public int Operator1
        {
            get { return operator1; }
            set { operator1 = value; }
        }
        /// <summary>
        /// 比较2
        /// </summary>
        private int operator2 = 0;

        public int Operator2
        {
            get { return operator2; }
            set { operator2 = value; }
        }
        /// <summary>
        /// 比较方式
        /// </summary>
        private int operation = 0;

        public int Operation
        {
            get { return operation; }
            set { operation = value; }
        }
        /// <summary>
        /// 条码标准：
        /// 1-CODE128
        /// 2-CODE93
        /// 3-CODE39
        /// 4-ITF25
        /// 5-MSI
        /// 6-UPC-A
        /// 7-UPC-E
        /// 8-EAN13
        /// 9-EAN8
        /// 10-Codabar
        /// </summary>
        private int bCStandard = 1;

        /// <summary>
        /// Defaults to 1, the first entry in the list of standards above. Numbers outside 1 to 10
        /// are stored unchanged.
        /// </summary>
        public int BCStandard
        {
            get { return bCStandard; }
            set { bCStandard = value; }
        }
        /// <summary>
        /// 数值型资料列示及填词标记
        /// </summary>
        private string sumInWords = "N";

        public string SumInWords
        {
            get { return sumInWords; }
            set { sumInWords = value; }
        }
        /// <summary>
        /// 整数重排标记
        /// </summary>
        private string excFonting = "N";

        public string ExcFonting
        {
            get { return excFonting; }
            set { excFonting = value; }
        }
        /// <summary>
        /// 变量自动调用功能第一次开始下标
        /// </summary>
        private int strIndex = 0;

        public int StrIndex
        {
            get { return strIndex; }
            set { strIndex = value; }
        }
        /// <summary>
        /// 容器STRING VAR的序号
        /// </summary>
        private int contIndex = 0;

        /// <summary>
        /// ContIndex is the second input to GetSectionCode, alongside Container.
        /// </summary>
        public int ContIndex
        {
            get { return contIndex; }
            set { contIndex = value; }
        }
        /// <summary>
        /// 容器STRING VAR下标
        /// </summary>
        private int itemIndex = 0;

        public int ItemIndex
        {
            get { return itemIndex; }
            set { itemIndex = value; }
        }
        /// <summary>
        /// 字符长度自变量
        /// </summary>
        private int strLength = 0;

        /// <summary>
        /// Defaults to 0, and negative lengths are not rejected here.
        /// </summary>
        public int StrLength
        {
            get { return strLength; }
            set { strLength = value; }
        }
        /// <summary>
        /// 自动填充标记
        /// </summary>
        private string strFiller = "";

        public string StrFiller
        {
            get { return strFiller; }
            set { strFiller = value; }
        }
        /// <summary>
        /// 与PRINT INDEXES关联
        /// </summary>
        private string relatedTo = "";

        public string RelatedTo
        {
            get { return relatedTo; }
            set { relatedTo = value; }
        }
        /// <summary>
        /// 继续段自动调用功能标志
        /// </summary>
        private string nextSeg = "";

        public string NextSeg
        {
            get { return nextSeg; }
            set { nextSeg = value; }
        }
        /// <summary>
        /// 动态高度：（Y）自动调整下一个区域；（N）不自动调整
        /// </summary>
        private string hightAdjst = "N";

        public string HightAdjst
        {
            get { return hightAdjst; }
            set { hightAdjst = value; }
        }
        /// <summary>
        /// 重复打印区域：（Y）是；（N）否
        /// </summary>
        private string dupRpttAre = "N";

        public string DupRpttAre
        {
            get { return dupRpttAre; }
            set { dupRpttAre = value; }
        }
        /// <summary>
        /// 删除区域下面的空行：（Y）是；（N）否
        /// </summary>
        private int lnsRpttAre = 0;

        /// <summary>
        /// Although the field comment describes a Y/N choice, this value is stored as an int that
        /// defaults to 0.
        /// </summary>
        public int LnsRpttAre
        {
            get { return lnsRpttAre; }
            set { lnsRpttAre = value; }
        }
        /// <summary>
        /// 打印间隔
        /// </summary>
        private int rptDupDist = 0;

        public int RptDupDist
        {
            get { return rptDupDist; }
            set { rptDupDist = value; }
        }
        /// <summary>
        /// 打印指示单标志
        /// </summary>
        private string fieldId = "";

        public string FieldId
        {
            get { return fieldId; }
            set { fieldId = value; }
        }
        /// <summary>
        /// 使用字体前景当前值
        /// </summary>
        private string fGEnabled = "Y";

        /// <summary>
        /// The four Enabled flags, one for each colour group, all default to "Y" and are
        /// independent of the colour values they pair with.
        /// </summary>
        public string FGEnabled
        {
            get { return fGEnabled; }
            set { fGEnabled = value; }
        }
        /// <summary>
        /// 使用字体背景当前值
        /// </summary>
        private string bGEnabled = "Y";

        public string BGEnabled
        {
            get { return bGEnabled; }
            set { bGEnabled = value; }
        }
        /// <summary>
        /// 使用字体标记当前值
        /// </summary>
        private string mKEnabled = "Y";

        public string MKEnabled
        {
            get { return mKEnabled; }
            set { mKEnabled = value; }
        }
        /// <summary>
        /// 使用字体边框当前值
        /// </summary>
        private string bDEnabled = "Y";

        public string BDEnabled
        {
            get { return bDEnabled; }
            set { bDEnabled = value; }
        }
        /// <summary>
        /// 是否隐藏空报表：（Y）是；（N）不
        /// </summary>
        private string hidEmpRptt = "N";

        public string HidEmpRptt
        {
            get { return hidEmpRptt; }
            set { hidEmpRptt = value; }
        }
        /// <summary>
        /// 打印所有尾标题：（Y）是；（N）不
        /// </summary>
        private string rpttFtrAll = "N";

        public string RpttFtrAll
        {
            get { return rpttFtrAll; }
            set { rpttFtrAll = value; }
        }

        private int gbiDataTyp = 0;

        public int GbiDataTyp
        {
            get { return gbiDataTyp; }
            set { gbiDataTyp = value; }
        }
        /// <summary>
        /// 图片固定长度：格式nn#nn
        /// </summary>
        private string gbiDataLen = "";

        /// <summary>
        /// The nn#nn text is kept as one string and is not split or checked here.
        /// </summary>
        public string GbiDataLen
        {
            get { return gbiDataLen; }
            set { gbiDataLen = value; }
        }
        /// <summary>
        /// 分页区域数
        /// </summary>
        private int pageBreak = 1;

        /// <summary>
        /// Defaults to 1, and values of 0 or below are accepted.
        /// </summary>
        public int PageBreak
        {
            get { return pageBreak; }
            set { pageBreak = value; }
        }

        private string isLogo = "N";

        /// <summary>
        /// Defaults to "N", like the other Y/N string flags.
        /// </summary>
        public string IsLogo
        {
            get { return isLogo; }
            set { isLogo = value; }
        }
    }
}
