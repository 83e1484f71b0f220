/*
 * Models a report as a tree of typed nodes and writes it out as XML. A node gets its parent link
 * when it is added through another node's child collection, and CreateNode picks the subclass for
 * each kind. Report.WriteXML opens the output and has each child write itself and its subtree
 * through WriteNode, where subclasses add their own attributes. It then appends the sample values
 * held by the export helper.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace BELLERIA.Data.Adapter.CrystalReport2008
{
    /// <summary>
    /// FLAGEND is a const, so its value is copied into every assembly that uses it, and a changed
    /// value reaches them only when they are rebuilt.
    /// </summary>
    public static class PreDefinedValues
    {
        /// <summary>
        /// Name ending of text objects that only mark a place in the layout and are left out of the tree.
        /// </summary>
        public const string FLAGEND = "_FLAGEND";
    }

    /// <summary>
    /// AM and PM designators of a twelve-hour field, which its format string names only as "tt".
    /// </summary>
    public class ExtraDateTimeFormatInfo
    {
        /// <summary>
        /// Both designators are fixed at construction; ReportField writes them as its am and pm
        /// attributes.
        /// </summary>
        public ExtraDateTimeFormatInfo(string am, string pm)
        {
            AMDesignator = am;
            PMDesignator = pm;
        }

        public string AMDesignator { get; private set; }
        public string PMDesignator { get; private set; }
    }

    /// <summary>
    /// Children of a node; adding one makes this node its parent.
    /// </summary>
    public class ReportNodeCollection : Collection<ReportNode>
    {
        private readonly ReportNode m_owner;

        internal ReportNodeCollection(ReportNode owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Both Add and Insert pass through here, so every child gets this collection's owner as
        /// its Parent before it is stored.
        /// </summary>
        protected override void InsertItem(int index, ReportNode item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// A node of the report tree: an area, group, section, field, text or subreport.
    /// </summary>
    public class ReportNode
    {
        public ReportNodeCollection _childs;

        public ReportNode(ReportNodeType type)
        {
            Type = type;
            // The collection is tied to this node, so children added later point back to it.
            _childs = new ReportNodeCollection(this);
        }

        public string Name { get; set; }
        public ReportNodeType Type { get; private set; }
        public ReportNode Parent { get; set; }
        public bool IsPlaceHolder { get; set; }

        /// <summary>
        /// The node class for a kind; null for Unknown.
        /// </summary>
        public static ReportNode CreateNode(ReportNodeType type)
        {
            switch (type)
            {
                // Unknown gives null, so a caller that casts the result with as must handle null.
                // Kinds without their own class below fall through to a plain ReportNode that
                // carries the given type.
                case ReportNodeType.Unknown: return null;
                case ReportNodeType.Root: return new Report();
                case ReportNodeType.Group: return new ReportGroup();
                case ReportNodeType.Section: return new ReportSection();
                case ReportNodeType.FieldObject: return new ReportField();
                case ReportNodeType.TextObject: return new ReportTextObject();
                case ReportNodeType.SubReport: return new ReportSubReport();
                default: return new ReportNode(type);
            }
        }

        internal void WriteNode(XmlWriter writer)
        {
            // The element is named after the kind; for example, a ReportGroup named "G1" with
            // Level 2 writes <Group name="G1" level="2"> around its children.
            writer.WriteStartElement(Type.ToString());
            if (!string.IsNullOrEmpty(Name)) writer.WriteAttributeString("name", Name);
            if (IsPlaceHolder) writer.WriteAttributeString("placeHolder", "true");
            // Attributes must come before the children, because once a child element starts the
            // writer can no longer add attributes to this element.
            WriteAttributes(writer);
            foreach (ReportNode child in _childs)
            {
                child.WriteNode(writer);
            }
            writer.WriteEndElement();
        }

        protected virtual void WriteAttributes(XmlWriter writer)
        {
        }
    }

    public class Report : ReportNode
    {
        public Report() : base(ReportNodeType.Root)
        {
        }

        public bool HasSampleData { get; set; }
        public string XMLFilePath { get; set; }

        /// <summary>
        /// Writes the tree, then the sample values the helper read from the data export.
        /// </summary>
        public void WriteXML(XmlTextWriter writer, RPTExportHelper helper)
        {
            // The root writes its own Report element instead of calling WriteNode, so its Name,
            // IsPlaceHolder and XMLFilePath never appear in the output.
            writer.WriteStartElement("Report");
            writer.WriteAttributeString("hasSampleData", HasSampleData ? "true" : "false");
            foreach (ReportNode child in _childs)
            {
                child.WriteNode(writer);
            }
            writer.WriteStartElement("SampleData");
            // SampleData is written whatever HasSampleData says, and it is empty when the helper
            // holds no values.
            foreach (string value in helper.ValueList)
            {
                writer.WriteElementString("Value", value);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    public class ReportGroup : ReportNode
    {
        public ReportGroup() : base(ReportNodeType.Group)
        {
        }

        public int Level { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("level", Level.ToString());
        }
    }

    public class ReportSection : ReportNode
    {
        public ReportSection() : base(ReportNodeType.Section)
        {
        }

        public int SectionNumber { get; set; }
        public int TotalSectionNumber { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("number", SectionNumber.ToString());
            writer.WriteAttributeString("total", TotalSectionNumber.ToString());
        }
    }

    public class ReportTextObject : ReportNode
    {
        public ReportTextObject() : base(ReportNodeType.TextObject)
        {
        }

        public string Text { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("text", Text);
        }
    }

    public class ReportSubReport : ReportNode
    {
        public ReportSubReport() : base(ReportNodeType.SubReport)
        {
        }
    }

    public class ReportField : ReportNode
    {
        public ReportField() : base(ReportNodeType.FieldObject)
        {
        }

        public FieldValueType ValueType { get; set; }
        public string FormatString { get; set; }
        public ExtraDateTimeFormatInfo ExtraFormatInfo { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            // valueType is always written, Unknown included. format is written only when
            // non-empty, and am and pm are written together only when ExtraFormatInfo is set.
            writer.WriteAttributeString("valueType", ValueType.ToString());
            if (!string.IsNullOrEmpty(FormatString)) writer.WriteAttributeString("format", FormatString);
            if (ExtraFormatInfo != null)
            {
                writer.WriteAttributeString("am", ExtraFormatInfo.AMDesignator);
                writer.WriteAttributeString("pm", ExtraFormatInfo.PMDesignator);
            }
        }
    }
}
