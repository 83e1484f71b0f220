using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace BELLERIA.Runtime.Formula
{
    /// <summary>
    /// How a formula function is reached from a mapping: a built-in XPath 1.0 function, a method
    /// of the extension object (prefix sap:), or an XSLT named template.
    /// </summary>
    public enum FunctionType
    {
        XPATH1,
        EXTOBJ,
        XSLT_TEMPLATE
    }

    /// <summary>
    /// The functions of the formula library, named as they are called.
    /// </summary>
    public enum FunctionNames
    {
        sum, formatDate, now, today, dateDiff, dateAdd, nodeConcat, isNumber, roundup, replace,
        int2ASCIIChar, padding, align, paddingAlign, splitByLength, split, left, right, repeat,
        lower, upper, regexFind, regexMatch, regexReplace, regexSplit, format, equal
    }

    /// <summary>
    /// One parameter of a formula function; an unnamed one is described by its type alone.
    /// </summary>
    public class FunctionParameter
    {
        public FunctionParameter(XPathResultType type) : this(null, type, false, false)
        {
        }

        public FunctionParameter(XPathResultType type, bool isOptional) : this(null, type, isOptional, false)
        {
        }

        public FunctionParameter(string name, XPathResultType type) : this(name, type, false, false)
        {
        }

        public FunctionParameter(string name, XPathResultType type, bool isOptional, bool isRepeatable)
        {
            Name = name;
            Type = type;
            IsOptional = isOptional;
            IsRepeatable = isRepeatable;
        }

        public string Name { get; private set; }
        public XPathResultType Type { get; private set; }
        public bool IsOptional { get; private set; }
        public bool IsRepeatable { get; private set; }

        public override string ToString()
        {
            string text = string.IsNullOrEmpty(Name) ? Type.ToString() : Name + " as " + Type;
            return IsOptional ? "[" + text + "]" : text;
        }
    }

    /// <summary>
    /// A formula function as a mapping sees it: its name, result type, kind and parameters.
    /// </summary>
    public class FunctionSignature
    {
        public FunctionSignature(FunctionNames name, XPathResultType returnType, FunctionType type, string ns)
            : this(name, name.ToString(), returnType, type, ns)
        {
        }

        public FunctionSignature(FunctionNames name, string xsltName, XPathResultType returnType, FunctionType type, string ns)
        {
            Name = name;
            XsltName = xsltName;
            ReturnType = returnType;
            Type = type;
            Namespace = ns;
            Parameters = new List<FunctionParameter>();
        }

        public FunctionNames Name { get; private set; }
        public string XsltName { get; private set; }
        public XPathResultType ReturnType { get; private set; }
        public FunctionType Type { get; private set; }
        public string Namespace { get; private set; }
        public List<FunctionParameter> Parameters { get; private set; }

        public override string ToString()
        {
            return XsltName + "(" + string.Join(", ", Parameters) + ") as " + ReturnType;
        }
    }

    /// <summary>
    /// A formula function was called with a missing or unusable argument.
    /// </summary>
    public class InvalidParameterException : Exception
    {
        public InvalidParameterException(FunctionParameter parameter)
            : base("Invalid parameter: " + parameter)
        {
            Parameter = parameter;
        }

        public FunctionParameter Parameter { get; private set; }
    }

    /// <summary>
    /// A formula function failed while it ran; the cause is the inner exception.
    /// </summary>
    public class FunctionExecutionException : Exception
    {
        public FunctionExecutionException(FunctionSignature signature, Exception inner)
            : base("Execution of function " + signature + " failed: " + inner.Message, inner)
        {
            Signature = signature;
        }

        public FunctionSignature Signature { get; private set; }
    }
}
