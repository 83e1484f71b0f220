/*
 * Provides functions over XPath values (node-set iterators, strings, doubles and booleans): a
 * decimal sum over a node set, date parsing, formatting and day arithmetic, string slicing,
 * padding and alignment, regular-expression search, replace and split, composite formatting,
 * double arithmetic, and XPath 1.0 style conversions and comparisons. Most methods check their
 * arguments first and throw InvalidParameterException naming the bad parameter. Any other failure
 * is wrapped in a FunctionExecutionException that carries a FunctionSignature describing the
 * function and its parameters. Methods that return node sets build Temp elements under a
 * PlaceHolder element of a new XmlDocument and return a selection over them. The conversion
 * helpers boolean, number and str are shared by equal, the ordered comparisons, the logical
 * operators and every format overload; beyond the static name and literal fields, there is no
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;

namespace BELLERIA.Runtime.Formula
{
    /// <summary>
    /// Holds no instance state, so a single instance can serve any number of calls; each method
    /// depends only on its arguments, the static fields below, and the current clock or culture
    /// where noted.
    /// </summary>
    public class ExtFunctions
    {
        #region RootName,NodeName

        /// <summary>
        /// Element name used for the container element that splitByLength, split and regexSplit
        /// create to hold their result nodes.
        /// </summary>
        static string RootName = "PlaceHolder";
        /// <summary>
        /// Element name of each result node created by splitByLength, split and regexSplit; those
        /// methods also build their selection path from it ("/" + NodeName), so the two must stay
        /// in step.
        /// </summary>
        static string NodeName = "Temp";

        #endregion
        #region NaN,PositiveInfinity,NegativeInfinity Definitions

        /// <summary>
        /// String forms that str returns for special doubles, zero and booleans. They are public
        /// static fields rather than constants, so str reads whatever value they hold at the moment
        /// of the call.
        /// </summary>
        public static string NaN = "NaN";
        public static string PositiveInfinity = "Infinity";
        public static string NegativeInfinity = "-Infinity";
        public static string True = "true";
        public static string False = "false";
        public static string Zero = "0";

        #endregion
        #region Sum
        /// <summary>
        /// Adds up the values of the nodes in a node set as decimals. An empty node set returns 0.
        /// The iterator is advanced to its end, so a caller that needs the nodes again must pass a
        /// clone.
        /// </summary>
        public decimal sum(XPathNodeIterator nodeset)
        {
            decimal r = (decimal)0.0;
            try
            {
                if (null == nodeset)
                {
                    // A null node set is reported as an invalid parameter and rethrown unchanged
                    // by the first catch, not wrapped.
                    throw new InvalidParameterException(new FunctionParameter("nodeset", XPathResultType.NodeSet));
                }

                while (nodeset.MoveNext())
                {
                    // Each node's value is converted to decimal; a value that cannot be read as a
                    // number throws, and the whole sum fails through the general catch instead of
                    // skipping that node. Example: nodes "1.5" and "2" give 3.5.
                    r += (decimal)nodeset.Current.SelectSingleNode(".").ValueAs(typeof(decimal)); ;
                }
            }
            catch (InvalidParameterException ipe)
            {
                // Parameter errors pass through as they are, so callers can tell bad input from a
                // failed evaluation.
                throw ipe;
            }
            catch (Exception ex)
            {
                // Every other failure, such as a non-numeric node, is wrapped together with a
                // description of the sum signature: one node-set parameter and a number result.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.sum, XPathResultType.Number, FunctionType.XPATH1, "http://www.w3.org/1999/XSL/Transform")
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter(XPathResultType.NodeSet)
                            }
                }, ex);
            }
            return r;
        }
        #endregion
        #region String functions

        #region formatDate

        /// <summary>
        /// 格式化日期格式
        /// </summary>
        /// <param name="date">日期字符串</param>
        /// <param name="sourceFormat">原始格式</param>
        /// <param name="targetFormat">目标格式</param>
        /// <returns>返回格式化后的日期字符串</returns>
        public string formatDate(string date, string sourceFormat, string targetFormat)
        {
        
            // Parses date with sourceFormat under the invariant culture and writes it out again
            // with targetFormat. All three arguments must be non-empty.
            try
            {
                if (string.IsNullOrEmpty(date))
                {
                    throw new InvalidParameterException(new FunctionParameter("date", XPathResultType.String));
                }
                if (string.IsNullOrEmpty(sourceFormat))
                {
                    throw new InvalidParameterException(new FunctionParameter("sourceFormat,", XPathResultType.String));
                }
                if (string.IsNullOrEmpty(targetFormat))
                {
                    throw new InvalidParameterException(new FunctionParameter("targetFormat", XPathResultType.String));
                }
                
                // The initial value is only a placeholder; TryParseExact overwrites dt whether it
                // succeeds or not.
                DateTime dt = new DateTime();
                // The caller's exact format is tried first. Only if it fails is the fallback list
                // of standard format specifiers tried.
                if (!DateTime.TryParseExact(date, sourceFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dt))
                {
                    // Fallback: the date may match any of these standard .NET format patterns
                    // under the invariant culture. If none matches, ParseExact throws
                    // FormatException, which the general catch wraps.
                    dt = DateTime.ParseExact(date, new string[]{"d","D","f","F","g","G","M","o","R","s","t","T","u","U","Y"}, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                    
                }
                // Output uses the invariant culture, so month and day names in targetFormat come
                // out in English whatever the current culture is.
                return dt.ToString(targetFormat, DateTimeFormatInfo.InvariantInfo);
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // Wraps parse or format failures with the three-string signature of formatDate.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.formatDate, "formatDate", XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("date", XPathResultType.String),
                               new FunctionParameter("sourceFormat", XPathResultType.String),
                               new FunctionParameter("targetFormat", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region now
        /// <summary>
        /// 获取当前的时间字符串
        /// </summary>
        /// <param name="format">返回格式</param>
        /// <returns>现在的字符串日期</returns>
        public string now(string format)
        {
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                // Formats the current local time under the invariant culture. Only null is
                // rejected here; an empty format reaches DateTime.ToString, which then uses its
                // default general format.
                return DateTime.Now.ToString(format, DateTimeFormatInfo.InvariantInfo);
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // A format string that DateTime.ToString cannot use raises FormatException, which
                // is wrapped here; the parameter is described with the extra flags that the
                // overloads with a default use.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.now, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {

                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String, true, false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 获取当前的时间字符串
        /// </summary>
        public string now()
        {
            // Default format gives date and time to the second; the T is not a format specifier,
            // so it is copied as a literal separator between date and time.
            return now("yyyy-MM-ddTHH:mm:ss");
        }
        #endregion
        #region today
        /// <summary>
        /// 获取今天的日期字符串
        /// </summary>
        /// <param name="format">返回格式</param>
        /// <returns>当天的字符串日期</returns>
        public string today(string format)
        {
            try
            {
                // Unlike now, an empty format is rejected as well as null.
                if (string.IsNullOrEmpty(format))
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                // Reads the same DateTime.Now as now; only the default format below limits the
                // result to the date, so passing a format with hour fields gives a time as well.
                return DateTime.Now.ToString(format, DateTimeFormatInfo.InvariantInfo);
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.today, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String, true, false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 获取今天的日期字符串，默认"yyyy-MM-dd"格式
        /// </summary>
        /// <returns>返回当天的字符串</returns>
        public string today()
        {
            // Default gives a year-month-day date string with no time part.
            return today("yyyy-MM-dd");
        }
        #endregion
        #region  dateDiff
        /// <summary>
        /// 取得时间段
        /// </summary>
        /// <param name="date1">日期1，字符串格式</param>
        /// <param name="date2">日期2，字符串格式</param>
        /// <param name="format1">日期1日期格式</param>
        /// <param name="format2">日期2日期格式</param>
        /// <returns>两个日期的时间段，以天为单位</returns>
        public int datediff(string date1, string date2, string format1, string format2)
        {
            // Returns the whole number of days from date2 to date1, each parsed with its own exact
            // format under the invariant culture. The result is positive when date1 is later.
            try
            {
                if (string.IsNullOrEmpty(date1))
                {
                    throw new InvalidParameterException(new FunctionParameter("date1", XPathResultType.String));
                }
                if (string.IsNullOrEmpty(date2))
                {
                    throw new InvalidParameterException(new FunctionParameter("date2", XPathResultType.String));
                }
                if (string.IsNullOrEmpty(format1))
                {
                    throw new InvalidParameterException(new FunctionParameter("format1", XPathResultType.String));
                }
                if (string.IsNullOrEmpty(format2))
                {
                    throw new InvalidParameterException(new FunctionParameter("format2", XPathResultType.String));
                }
                // ParseExact throws FormatException on any mismatch between text and format; the
                // general catch wraps it.
                DateTime dt1 = DateTime.ParseExact(date1, format1, DateTimeFormatInfo.InvariantInfo);
                DateTime dt2 = DateTime.ParseExact(date2, format2, DateTimeFormatInfo.InvariantInfo);
                // The tick difference keeps hours and minutes, and TimeSpan.Days drops the part of
                // a day that is left over, truncating toward zero. Example: date1 36 hours after
                // date2 gives 1; 36 hours before gives -1.
                TimeSpan tsDate = new TimeSpan(dt1.Ticks - dt2.Ticks);
                return tsDate.Days;
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // Wraps parse failures; format1 and format2 are described as parameters with
                // defaults, matching the shorter overloads.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.dateDiff, "datediff", XPathResultType.Number, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("date1", XPathResultType.String),
                               new FunctionParameter("date2", XPathResultType.String),
                               new FunctionParameter("format1", XPathResultType.String, true, false),
                               new FunctionParameter("format2", XPathResultType.String, true, false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 取得时间段
        /// </summary>
        /// <param name="date1">日期1，字符串格式</param>
        /// <param name="date2">日期2，字符串格式</param>
        /// <param name="format1">日期1日期格式</param>
        /// <returns>两个日期的时间段，以天为单位</returns>
        public int datediff(string date1, string date2, string format1)
        {
            // Defaults format2 to year-month-day while keeping the caller's format for date1.
            return datediff(date1, date2, format1, "yyyy-MM-dd");
        }

        /// <summary>
        /// 取得时间段
        /// </summary>
        /// <param name="date1">日期1，字符串格式，yyyy-MM-dd</param>
        /// <param name="date2">日期2，字符串格式，yyyy-MM-dd</param>
        /// <returns>两个日期的时间段，以天为单位</returns>
        public int datediff(string date1, string date2)
        {
            // Both dates must then be in year-month-day form, since format1 and format2 both
            // default to it.
            return datediff(date1, date2, "yyyy-MM-dd");
        }
        #endregion
        #region dateAdd
        /// <summary>
        /// 对日期加、减指定的天数
        /// </summary>
        /// <param name="date">日期字符串</param>
        /// <param name="day">加、减的天数</param>
        /// <param name="format">date格式</param>
        /// <returns>返回加、减后的日期字符串</returns>
        public string dateadd(string date, int day, string format)
        {
            // Parses date with format, moves it by day days (negative values go back), and formats
            // the result with the same format, so input and output share one layout.
            try
            {
                if (string.IsNullOrEmpty(date))
                {
                    throw new InvalidParameterException(new FunctionParameter("date", XPathResultType.String));
                }
                if (string.IsNullOrEmpty(format))
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                // A text that does not match format exactly throws FormatException here and is
                // wrapped below.
                DateTime dt = DateTime.ParseExact(date, format, DateTimeFormatInfo.InvariantInfo);
                // AddDays throws ArgumentOutOfRangeException if the result falls outside the
                // DateTime range; that too ends up wrapped.
                return dt.AddDays(day).ToString(format, DateTimeFormatInfo.InvariantInfo);
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.dateAdd, "dateadd", XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("date", XPathResultType.String),
                               new FunctionParameter("day", XPathResultType.Number),
                               new FunctionParameter("format", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region nodeConcat
        /// <summary>
        /// 连接节点集内部所有节点间，内容一格半角空格。
        /// </summary>
        /// <param name="nodeset">操作节点集。</param>
        /// <param name="spaceMark">各节点串联时穿插的标记。</param>
        /// <returns>返回节点串联后的字符串。</returns>
        public string nodeConcat(XPathNodeIterator nodeset, string spaceMark)
        {
            // Joins the string values of all nodes, placing spaceMark between neighbours. The
            // iterator is consumed in the process.
            try
            {
                if (null == nodeset)
                {
                    throw new InvalidParameterException(new FunctionParameter("nodeset", XPathResultType.NodeSet));
                }
                else if (null == spaceMark)
                {
                    throw new InvalidParameterException(new FunctionParameter("spaceMark", XPathResultType.String));
                }
                else
                {
                    // Each value is appended followed by the mark, and the trailing mark is then
                    // cut off once at the end, instead of checking for a first element inside the
                    // loop.
                    StringBuilder sb = new StringBuilder();
                    while (nodeset.MoveNext())
                    {
                        // Example with mark ",": nodes "a" and "b" build "a,b," here and become
                        // "a,b" after the trim below.
                        sb.Append(nodeset.Current.SelectSingleNode(".").Value + spaceMark);
                    }
                    // An empty node set leaves the builder empty, so nothing is removed and an
                    // empty string is returned. With an empty mark the Remove call removes zero
                    // characters.
                    if (sb.Length > 0)
                    {
                        // Because every node added exactly one mark, the builder always ends with
                        // spaceMark when it is non-empty, and removing its length leaves only the
                        // separators between nodes.
                        sb.Remove(sb.Length - spaceMark.Length, spaceMark.Length);
                    }
                    return sb.ToString();
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.nodeConcat, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("nodeset", XPathResultType.NodeSet),
                               new FunctionParameter("spaceMark", XPathResultType.String, true, false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 连接节点集内部所有节点间，内容一格半角空格。
        /// </summary>
        /// <param name="nodeset">操作节点集。</param>
        /// <returns>返回节点串联后的字符串。</returns>
        public string nodeConcat(XPathNodeIterator nodeset)
        {
            // Default separator is a single half-width space.
            return nodeConcat(nodeset, " ");
        }
        #endregion
        #region isNumber
        /// <summary>
        /// 判断字符串是否可以转换成数字
        /// </summary>
        /// <param name="value">带判断的字符串</param>
        /// <returns>true,转换成功;false,转换失败</returns>
        public bool isNumber(string value)
        {
            // Reports whether value parses as a double under the invariant culture. It returns
            // false rather than throwing on unparseable text, but null is still rejected.
            try
            {
                if (null == value)
                {
                    throw new InvalidParameterException(new FunctionParameter("value", XPathResultType.String));
                }
                bool r = true;
                // The inner try turns every conversion failure into false, so the outer general
                // catch can only see failures from elsewhere in the method.
                try
                {
                    // Accepts whatever Double.Parse accepts under the invariant culture, including
                    // exponent notation such as "1e3". The empty string fails and gives false.
                    Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    r = false;
                }
                return r;
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.isNumber, "isNumber", XPathResultType.Boolean, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("value", XPathResultType.Any)
                            }
                }, ex);
            }
        }
        #endregion
        #region roundUp
        /// <summary>
        /// 按指定要求的小数位数，返回相近的数值
        /// </summary>
        /// <param name="value">原始值(字符串格式)</param>
        /// <param name="digits">指定小数位数</param>
        /// <returns>返回一个指定精度的数值。</returns>
        public string roundup(string value, int digits)
        {
            // Formats value as a fixed-point number with digits decimals. Despite the name,
            // formatting rounds to the nearest value, not always upward. Example: "3.14159" with 2
            // gives "3.14", and "7" with 2 gives "7.00".
            try
            {
                if (null == value)
                {
                    throw new InvalidParameterException(new FunctionParameter("value", XPathResultType.String));
                }
                else if (digits < 0)
                {
                    throw new InvalidParameterException(new FunctionParameter("digits", XPathResultType.Number));
                }
                else
                {
                    try
                    {
                        // Example: digits 3 builds the standard fixed-point specifier "f3".
                        string format = "f" + digits;
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(format, CultureInfo.InvariantCulture);
                    }
                    catch (Exception) { }
                    // Reached only when the conversion above failed, so unparseable input yields
                    // an empty string, not an error.
                    return string.Empty;
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.roundup, "roundup", XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("value", XPathResultType.String),
                               new FunctionParameter("digits", XPathResultType.Number)
                            }
                }, ex);
            }
        }
        #endregion
        #region replace
        /// <summary>
        /// 用新文本替换原始文本中的某文本。
        /// </summary>
        /// <param name="input">原始文本，此串不能为null。</param>
        /// <param name="from">要进行替换的文本。</param>
        /// <param name="to">要替换的文本。</param>
        public string replace(string input, string from, string to)
        {
            // Replaces every occurrence of from in input with to, using ordinal matching from
            // String.Replace.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (string.IsNullOrEmpty(from))
                {
                    throw new InvalidParameterException(new FunctionParameter("from", XPathResultType.String));
                }
                else if (null == to)
                {
                    throw new InvalidParameterException(new FunctionParameter("to", XPathResultType.String));
                }
                else
                {
                    return input.Replace(from, to);
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // This signature is tagged XSLT_TEMPLATE rather than EXTOBJ like most of the
                // others.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.replace, XPathResultType.String, FunctionType.XSLT_TEMPLATE, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("from", XPathResultType.String),
                               new FunctionParameter("to", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region int2ASCIIChar
        /// <summary>
        /// 将ASCII码，转换相应的字符。
        /// </summary>
        /// <param name="ch">表示字符的整数。</param>
        /// <returns>返回字符串。</returns>
        public string int2ASCIIChar(int ch)
        {
            // Turns a code from 1 to 255 into a one-character string. The cast produces the UTF-16
            // character with that value, so 128 to 255 give Latin-1 characters.
            try
            {
                // Zero and anything from 256 up are refused.
                if (ch <= 0 || ch >= 256)
                {
                    throw new InvalidParameterException(new FunctionParameter("ch", XPathResultType.Number));
                }
                return ((char)ch).ToString();
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.int2ASCIIChar, XPathResultType.String, FunctionType.XSLT_TEMPLATE, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("ch", XPathResultType.Number)
                            }
                }, ex);
            }
        }
        #endregion
        #region  padding
        /// <summary>
        /// 补齐
        /// </summary>
        /// <param name="length">需要字符串的总长度</param>
        /// <param name="padding">补齐的字符，可以是多个字符串</param>
        /// <returns>返回补齐后的字符串</returns>
        public string padding(int length, string padding)
        {
            // Builds a string of exactly length characters by repeating padding, cutting the last
            // copy short as needed.
            try
            {
                if (length < 0)
                {
                    throw new InvalidParameterException(new FunctionParameter("length", XPathResultType.Number));
                }
                else if (null == padding)
                {
                    throw new InvalidParameterException(new FunctionParameter("padding", XPathResultType.String));
                }
                else if (padding == string.Empty || length==0)
                {
                    return string.Empty;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();

                    //按每次填充padding.Length计算次数
                    int loopTime = length;

                    // Each pass takes as much of padding as still fits. Example: length 5 and "ab"
                    // append "ab" (3 left), "ab" (1 left), then "a", giving "ababa".
                    for (; loopTime > 0; )
                    {
                        int temp = Math.Min(loopTime, padding.Length);
                        sb.Append( padding.Substring(0, temp));
                        // Each pass takes away at least one character, because padding is
                        // non-empty here, so the loop always ends.
                        loopTime = loopTime - temp;
                    }

                    return sb.ToString();
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.padding, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("length", XPathResultType.Number),
                               new FunctionParameter("padding", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region align
        /// <summary>
        /// 指定字符串按靠左或靠右对齐，右侧剩余字符串用指定内容补齐
        /// </summary>
        /// <param name="target">指定字符串</param>
        /// <param name="padding">补齐字符串</param>
        /// <param name="alignToLeft">true,指定字符串靠左对齐;false,靠右对齐</param>
        /// <returns>对齐后字符串</returns>
        public string align(string target, string padding, bool alignToLeft)
        {
            // Lays target over padding so the result always has padding's length: on the left,
            // target replaces the start of padding; on the right, it replaces the end.
            try
            {
                if (null == target)
                {
                    throw new InvalidParameterException(new FunctionParameter("target", XPathResultType.String));
                }
                else if (null == padding)
                {
                    throw new InvalidParameterException(new FunctionParameter("padding", XPathResultType.String));
                }
                else
                {
                    string r = string.Empty;
                    // A target longer than padding is cut to padding's length, always keeping its
                    // leftmost characters, even for right alignment. After this step the substring
                    // arithmetic below cannot go out of range.
                    target = target.Substring(0, Math.Min(target.Length, padding.Length));
                    if (alignToLeft)
                    {
                        // Left: target followed by what padding has beyond target's length.
                        // Example: "42" over "00000" gives "42000".
                        r = string.Format("{0}{1}",target,padding.Substring(target.Length));
                    }
                    else
                    {
                        // Right: the leading part of padding followed by target. Example: "42"
                        // over "00000" gives "00042"; a cut target of equal length takes no
                        // padding at all.
                        r = string.Format("{0}{1}",padding.Substring(0, padding.Length - target.Length),target);
                    }
                    return r;
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // Describes the three align parameters for the wrapped error; the Boolean decides
                // which side target goes to.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.align, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("target", XPathResultType.String),
                               new FunctionParameter("padding", XPathResultType.String),
                               new FunctionParameter("alignToLeft", XPathResultType.Boolean),
                            }
                }, ex);
            }
        }
        #endregion
        #region paddingAlign
        /// <summary>
        /// 对齐和填充任意长的字符串
        /// </summary>
        /// <param name="target">期望对齐字符串</param>
        /// <param name="length">需要字符串的总长度</param>
        /// <param name="padding">补齐的字符，可以是多个字符串</param>
        /// <param name="alignToLeft">true, 左对齐, false, 右对齐</param>
        /// <param name="allowTruncate">是否允许,目标字符串长度大于指定长度,进行截断式对齐。</param>
        /// <returns>对齐后长度为length的字符串</returns>
        public string paddingAlign(string target, int length, string padding, bool alignToLeft, bool allowTruncate)
        {
            // Pads and aligns target to exactly length characters. It first builds a fill string
            // with padding(length, padding), then lays target over it with align.
            try
            {
                // target is not null-checked here; a null target fails at target.Length and comes
                // out wrapped as a FunctionExecutionException. When truncation is not allowed, a
                // target longer than length is an error on the length parameter.
                if (!allowTruncate && target.Length > length)
                {
                    throw new InvalidParameterException(new FunctionParameter("length", XPathResultType.Number));
                }
                else
                {
                    // Argument errors raised inside padding, such as a negative length or null
                    // padding, are InvalidParameterExceptions and pass through this method's first
                    // catch unchanged. An empty padding string gives an empty fill, so align
                    // returns an empty string.
                    string pad = this.padding(length, padding);
                    // Example: "7", length 3, padding "0", right alignment: the fill "000" becomes
                    // "007". With truncation allowed, "12345" at length 3 gives "123".
                    return align(target, pad, alignToLeft);
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.paddingAlign, "paddingAlign", XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("target", XPathResultType.String),
                               new FunctionParameter("length", XPathResultType.Number),
                               new FunctionParameter("padding", XPathResultType.String),
                               new FunctionParameter("alignToLeft", XPathResultType.Boolean),
                               new FunctionParameter("allowTruncate", XPathResultType.Boolean,true,false),
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 对齐和填充任意长的字符串
        /// </summary>
        /// <param name="target">期望对齐字符串</param>
        /// <param name="length">需要字符串的总长度</param>
        /// <param name="padding">补齐的字符，可以是多个字符串</param>
        /// <param name="bAlignToLeft">true, 左对齐, false, 右对齐</param>
        /// <returns>对齐后长度为length的字符串</returns>
        public string paddingAlign(string target, int length, string padding, bool bAlignToLeft)
        {
            // This overload allows truncation, so an overlong target is cut to length instead of
            // raising an error.
            return paddingAlign(target, length, padding, bAlignToLeft, true);
        }
        #endregion
        #region  splitByLength
        /// <summary>
        /// 将字符串分割为字符区块，格式为XmlDocument。
        /// 若指定分割长度超过字符串长度，则按字符串长度进行计算。
        /// </summary>
        /// <param name="input">分割字符串。</param>
        /// <param name="unitLength">单区块内部字符串长度。</param>
        /// <returns>返回分割后的字符串，格式为XmlDocument。</returns>
        public XPathNodeIterator splitByLength(string input, int unitLength)
        {
            // Cuts input into pieces of unitLength characters, the last piece holding whatever is
            // left, and returns them as Temp element nodes. Example: "abcdefg" with 3 gives "abc",
            // "def", "g".
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (unitLength <= 0)
                {
                    // Zero or negative lengths are rejected; with them the loop step would not
                    // move forward.
                    throw new InvalidParameterException(new FunctionParameter("unitLength", XPathResultType.Number));
                }
                else
                {
                    // Each "\n" becomes "\r\n" before cutting, so every newline counts as two
                    // characters toward the piece lengths.
                    input = input.Replace("\n", "\r\n");    // 将回行符都置为"\r\n"。

                    XmlDocument xd = new XmlDocument();
                    // The PlaceHolder element is never added to the document; the Temp nodes live
                    // under it and it only serves as the base for the navigator below.
                    XmlElement rootNode = xd.CreateElement(RootName);

                    // An empty input skips the loop entirely, so the result contains no Temp
                    // nodes.
                    for (int i = 0; i < input.Length; i = i + unitLength)
                    {
                        string strTemp = string.Empty;

                        // When a full piece would run exactly to or past the end, the else branch
                        // takes the remainder instead. That is the same substring when the length
                        // fits exactly.
                        if (i + unitLength < input.Length)
                        {
                            strTemp = input.Substring(i, unitLength);
                        }
                        else
                        {
                            strTemp = input.Substring(i, input.Length - i);
                        }

                        XmlNode childNode = xd.CreateElement(NodeName);
                        childNode.InnerText = strTemp;
                        rootNode.AppendChild(childNode);
                    }
                    // A navigator is created over the PlaceHolder element and the path "/" +
                    // NodeName is selected from it to return the chunk elements in order.
                    return rootNode.CreateNavigator().Select("/" + NodeName);
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.splitByLength, "splitByLength", XPathResultType.NodeSet, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("unitLength", XPathResultType.Number)
                            }
                }, ex);
            }
        }

        #endregion
        #region split
        /// <summary>
        /// 将string型变量以给定字符作为分割点，分割为以多个行节点。行节点与子节点名为"Temp"。
        /// </summary>
        /// <param name="input">输入string。</param>
        /// <param name="separator">分离字符，若分离字符中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <returns>返回一个XPathNavigator类型的节点集。</returns>
        public XPathNodeIterator split(string input, string separator)
        {
            // Splits input on every occurrence of separator and returns each part as a Temp
            // element node, in order.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));

                }
                else if (null == separator)
                {
                    throw new InvalidParameterException(new FunctionParameter("separator", XPathResultType.String));
                }
                else
                {
                    XmlDocument xd = new XmlDocument();
                    XmlElement rootNode = xd.CreateElement(RootName);

                    // StringSplitOptions.None keeps empty parts: "a,,b" split on "," gives "a",
                    // "", "b", and an empty input gives one empty Temp node.
                    string[] arrs = input.Split(new string[] { separator }, StringSplitOptions.None);

                    foreach (string str in arrs)
                    {
                        XmlNode childNode = xd.CreateElement(NodeName);
                        childNode.InnerText = str;
                        rootNode.AppendChild(childNode);
                    }

                    // Returns the pieces through the same detached-element selection that
                    // splitByLength uses.
                    return rootNode.CreateNavigator().Select("/" + NodeName );
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.split, XPathResultType.NodeSet, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("separator", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region find
        /// <summary>
        /// 寻找第一个匹配字符串，字符从指定地点开始。
        /// </summary>
        /// <param name="input">输入string。</param>
        /// <param name="target">寻找目标。若寻找目标中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <param name="startat">寻找的开始位置。若直接使用find(input,target)，此值默认为1。</param>
        /// <returns>返回寻找到的目标，在输入字符串中出现的第一位置序号。</returns>
        public int find(string input, string target, int startat)
        {
            // Returns the 1-based position of the first occurrence of target at or after startat,
            // or 0 when there is none. Example: find("abcabc", "c", 4) searches from index 3,
            // finds index 5, and returns 6.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (null == target)
                {
                    throw new InvalidParameterException(new FunctionParameter("target", XPathResultType.String));
                }
                else if (input == string.Empty || target == string.Empty)
                {
                    return 0;
                }
                else if (startat < 1 || startat > input.Length)
                {
                    throw new InvalidParameterException(new FunctionParameter("startat", XPathResultType.Number));
                }
                else
                {
                    // IndexOf returns -1 when nothing is found, so adding 1 maps "not found" to 0
                    // and turns 0-based indexes into 1-based positions. IndexOf with a string
                    // argument compares using the current culture.
                    return input.IndexOf(target, startat - 1) + 1;
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // Wraps failures with a number-returning signature of three parameters, the last
                // of them having a default.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.split, XPathResultType.Number, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("target", XPathResultType.String),
                               new FunctionParameter("startat", XPathResultType.Number, true, false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 寻找第一个匹配字符串
        /// </summary>
        /// <param name="input">输入string。</param>
        /// <param name="target">寻找目标。若寻找目标中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <returns>返回寻找到的目标，在输入字符串中出现的第一位置序号。</returns>
        public int find(string input, string target)
        {
            // Default start is the first character.
            return find(input, target, 1);
        }
        #endregion
        #region left
        /// <summary>
        /// 由左侧开始，从输入字符串中截取指定数量的字符。
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="length">指定，截取字符串数量。若大于输入字符串长度，返回输入字符串本身。</param>
        /// <returns>返回左侧截取字符串。</returns>
        public string left(string input, int length)
        {
            // Returns the first length characters of input, or all of input when length exceeds
            // its length. Length 0 gives an empty string.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (length < 0)
                {
                    throw new InvalidParameterException(new FunctionParameter("length", XPathResultType.Number));
                }
                else
                {
                    // When length equals input.Length, the Substring below returns the whole
                    // string, so only strictly longer requests need this branch.
                    if (length > input.Length)
                    {
                        return input;
                    }
                    else
                    {
                        return input.Substring(0, length);
                    }
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.left, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("length", XPathResultType.Number)
                            }
                }, ex);
            }
        }
        #endregion
        #region right
        /// <summary>
        /// 由右侧开始，从输入字符串中截取指定数量的字符。
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="length">指定，截取字符串数量。若大于输入字符串长度，返回输入字符串本身。</param>
        /// <returns>返回右侧截取字符串。</returns>
        public string right(string input, int length)
        {
            // Returns the last length characters of input, or all of input when length exceeds its
            // length.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (length < 0)
                {
                    throw new InvalidParameterException(new FunctionParameter("length", XPathResultType.Number));
                }
                else
                {
                    if (length > input.Length)
                    {
                        return input;
                    }
                    else
                    {
                        // Starts length characters from the end. Example: "abcdef" with 2 starts
                        // at index 4 and gives "ef".
                        return input.Substring(input.Length - length, length);
                    }
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.right, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("length", XPathResultType.Number)
                            }
                }, ex);
            }
        }
        #endregion
        #region repeat
        /// <summary>
        /// 重复指定输入文本，达到指定次数。
        /// </summary>
        /// <param name="input">输入文本。此过程中，文本中间不加任何字符。若希望在重复文本中间添加字符，如穿插空格等，可使用Duplicate过程。</param>
        /// <param name="frequency">重复次数。若为0，返回空字符串。</param>
        /// <returns>返回重复形成的文本。</returns>
        public string repeat(string input, int frequency)
        {
            // Concatenates frequency copies of input with nothing in between; frequency 0 gives an
            // empty string and a negative count is an error.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (frequency < 0)
                {
                    throw new InvalidParameterException(new FunctionParameter("frequency", XPathResultType.Number));
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < frequency; i++)
                    {
                        sb.Append(input);
                    }
                    return sb.ToString();
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.repeat, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("frequency", XPathResultType.Number)
                            }
                }, ex);
            }
        }
        #endregion
        #region lower
        /// <summary>
        /// 获取全小写字符串
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <returns>输出小写化字符串。</returns>
        public string lower(string input)
        {
            // Lowercases input using the current culture rules of String.ToLower, unlike the
            // invariant-culture conversions elsewhere in this class.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else
                {
                    return input.ToLower();
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.lower, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region upper
        /// <summary>
        /// 获取全大写字符串
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <returns>输出大写化字符串。</returns>
        public string upper(string input)
        {
            // Uppercases input using the current culture rules of String.ToUpper, so results can
            // differ between cultures for some letters.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else
                {
                    return input.ToUpper();
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.upper, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String)
                            }
                }, ex);
            }
        }
        #endregion
        #region  regexFind
        /// <summary>
        /// 使用正则表达式，查找目标字符串出现位置。
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="pattern">正则表达式。若表达式中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <param name="startat">开始搜寻的位置。若直接使用regexFind(input,pattern)，此值默认为1。</param>
        /// <returns>返回查找的结果位置whole。如果没有匹配的，返回0</returns>
        public int regexFind(string input, string pattern, int startat)
        {
            // Returns the 1-based position of the first regular-expression match found from
            // startat on, or 0 when there is none. Example: regexFind("ab12", "\\d") matches at
            // index 2 and returns 3.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (null == pattern)
                {
                    throw new InvalidParameterException(new FunctionParameter("pattern", XPathResultType.String));
                }
                else if (startat < 1 || startat > Math.Max(input.Length, 1))
                {
                    throw new InvalidParameterException(new FunctionParameter("startat", XPathResultType.Number));
                }
                else
                {
                    // An invalid pattern makes the Regex constructor throw ArgumentException,
                    // which is wrapped below. The pattern is compiled on each call.
                    Regex r = new Regex(pattern);
                    Match mt = r.Match(input, startat - 1);
                    // The match found on the line above is then confirmed with a second search
                    // from the same position; only then is its Index trusted.
                    if (r.IsMatch(input, startat - 1))
                    {
                        // Index is 0-based within the whole input, not relative to startat, so
                        // adding 1 gives a 1-based position in the full string.
                        return mt.Index + 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.regexFind, "regexFind", XPathResultType.Number, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("pattern", XPathResultType.String),
                               new FunctionParameter("startat", XPathResultType.Number,true,false)
                            }
                }, ex);
            }
        }

        /// <summary>
        ///  使用正则表达式，查找目标字符串出现位置。
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="pattern">正则表达式。若表达式中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <returns>返回查找的结果位置whole。如果没有匹配的，返回0</returns>
        public int regexFind(string input, string pattern)
        {
            return regexFind(input, pattern, 1);
        }
        #endregion
        #region regexMatch
        /// <summary>
        /// 使用正则表达式，判断是否匹配
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="pattern">正则表达式。若表达式中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <param name="startat">开始搜寻的位置。若直接使用match(input,pattern)，此值默认为1。</param>
        /// <returns>true,匹配;false,不匹配</returns>
        public bool regexMatch(string input, string pattern, int startat)
        {
            // Tests whether the text from startat to the end of input is matched by pattern as a
            // whole, not merely somewhere inside it.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (null == pattern)
                {
                    throw new InvalidParameterException(new FunctionParameter("pattern", XPathResultType.String));
                }
                else if (startat < 1)
                {
                    throw new InvalidParameterException(new FunctionParameter("startat", XPathResultType.Number));
                }
                else
                {
                    //增加起始和结束符号，确保从头到尾是匹配的。
                    Regex r = new Regex("\\G(?:" + pattern + ")$");
                    // \G pins the match to the start position and $ to the end of input (or just
                    // before a final newline). Example: "x123" with "\\d+" is false from 1 and
                    // true from 2. The group around the pattern keeps alternations like "a|b"
                    // inside those anchors.
                    return r.IsMatch(input, startat - 1);
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.regexMatch, "regexMatch", XPathResultType.Boolean, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("pattern", XPathResultType.String),
                               new FunctionParameter("startat", XPathResultType.Number,true,false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 使用正则表达式，判断是否匹配
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="pattern">正则表达式。若表达式中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <returns>true,匹配;false,不匹配</returns>
        public bool regexMatch(string input, string pattern)
        {
            return regexMatch(input, pattern, 1);
        }
        #endregion
        #region regexReplace
        /// <summary>
        /// 使用正则表达式，替换目标字符串。
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="pattern">正则表达式。若表达式中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <param name="replacement">替换目标字符串。</param>
        /// <param name="startat">开始搜寻的位置。若直接使用regexReplace(input,pattern,replacement)，此值默认为1。</param>
        /// <returns>返回替换结果字符串。</returns>
        public string regexReplace(string input, string pattern, string replacement, int startat)
        {
            // Replaces regular-expression matches in input from startat on; text before startat is
            // left as it is. The replacement may use the usual $-group references of
            // Regex.Replace.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (null == pattern)
                {
                    throw new InvalidParameterException(new FunctionParameter("pattern", XPathResultType.String));
                }
                else if (null == replacement)
                {
                    throw new InvalidParameterException(new FunctionParameter("replacement", XPathResultType.String));
                }
                else if (startat < 1 || startat > Math.Max(input.Length, 1))
                {
                    throw new InvalidParameterException(new FunctionParameter("startat", XPathResultType.Number));
                }
                else
                {
                    Regex r = new Regex(pattern);
                    // At most input.Length replacements are made, and the search starts at startat
                    // - 1.
                    return r.Replace(input, replacement, input.Length, startat-1);
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // This signature declares a Boolean result although the method returns a string.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.regexReplace, "regexReplace", XPathResultType.Boolean, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("pattern", XPathResultType.String),
                               new FunctionParameter("replacement", XPathResultType.String),
                               new FunctionParameter("startat", XPathResultType.Number,true,false)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 使用正则表达式，替换目标字符串。
        /// </summary>
        /// <param name="input">输入字符串。</param>
        /// <param name="pattern">正则表达式。若表达式中包含空格或其他特殊字符，请自附加""，做为特殊字符串处理。</param>
        /// <param name="replacement">替换目标字符串。</param>
        /// <returns>返回替换结果字符串。</returns>
        public string regexReplace(string input, string pattern, string replacement)
        {
            return regexReplace(input, pattern, replacement, 1);
        }
        #endregion
        #region regexSplit
        /// <summary>
        /// 将字符串分割为数组，格式为XmlDocument。
        /// </summary>
        /// <param name="input">分割字符串。</param>
        /// <param name="pattern">按照何种规则分割。</param>
        /// <returns>返回分割后的字符串，格式为XmlDocument。</returns>
        public XPathNodeIterator regexSplit(string input, string pattern)
        {
            // Splits input wherever pattern matches and returns the parts as Temp element nodes.
            // Text captured by groups in pattern is included among the parts, as Regex.Split does.
            try
            {
                if (null == input)
                {
                    throw new InvalidParameterException(new FunctionParameter("input", XPathResultType.String));
                }
                else if (null == pattern)
                {
                    throw new InvalidParameterException(new FunctionParameter("pattern", XPathResultType.String));
                }
                else
                {
                    XmlDocument xd = new XmlDocument();
                    XmlElement rootNode = xd.CreateElement(RootName);

                    Regex reg = new Regex(pattern);
                    // Adjacent matches and matches at either end produce empty parts, and each
                    // becomes an empty Temp node. Example: "a1b22c" with "\\d" gives "a", "b", "",
                    // "c".
                    string[] strs = reg.Split(input);
                    foreach (string str in strs)
                    {                       
                        XmlNode childNode = xd.CreateElement(NodeName);
                        childNode.InnerText = str;
                        rootNode.AppendChild(childNode);
                    }
                    // Returns the pieces through the same detached-element selection that split
                    // and splitByLength use.
                    return rootNode.CreateNavigator().Select("/" + NodeName);
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // The parameter list recorded for the error describes a number parameter named
                // unitLength, not the pattern argument.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.regexSplit, "regexSplit", XPathResultType.NodeSet, FunctionType.EXTOBJ, string.Empty)
                {
                    
                    Parameters = 
                            { 
                               new FunctionParameter("input", XPathResultType.String),
                               new FunctionParameter("unitLength", XPathResultType.Number)
                            }
                }, ex);
            }
        }
        #endregion
        #region format       
        /// <summary>
        /// 字符串格式化，传入带有特定标记的原始字符串，将其中的标记，用后传入的替代xml节点的值替换。
        /// </summary>
        /// <param name="format">格式化字符串，形如：本词条由{0}创建于{1}年{2}月{3}日，一共发生过{4}次贡献。</param>
        /// <param name="obj1">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj2">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj3">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj4">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj5">此格式化字符串中的参数，应置于此位置。</param>
        /// <returns>返回替换完毕的新话字符串。</returns>
        public string format(string format, object obj1, object obj2, object obj3, object obj4, object obj5)
        {
            // Fills placeholders {0} to {4} with the five arguments, each turned into text by str.
            // A node set therefore contributes the value of its first node and a double its
            // invariant text. Example: "{0}-{1}" with a node set whose first node is "a" and the
            // double 2 gives "a-2".
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                else if (null == obj1 || null == obj2 || null == obj3 || null == obj4 || null == obj5)
                {
                    throw new InvalidParameterException(new FunctionParameter(XPathResultType.Any));
                }
                else
                {
                    // A placeholder index above 4 or a malformed brace makes string.Format throw
                    // FormatException, which is wrapped below.
                    return string.Format(format, str(obj1), str(obj2), str(obj3), str(obj4), str(obj5));
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.format, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 字符串格式化，传入带有特定标记的原始字符串，将其中的标记，用后传入的替代xml节点的值替换。
        /// </summary>
        /// <param name="format">格式化字符串，形如：本词条由{0}创建于{1}年{2}月{3}日，一共发生过{4}次贡献。</param>
        /// <param name="obj1">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj2">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj3">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj4">此格式化字符串中的参数，应置于此位置。</param>
        /// <returns>返回替换完毕的新话字符串。</returns>
        public string format(string format, object obj1, object obj2, object obj3, object obj4)
        {
            // Same as the five-argument form with four arguments; a placeholder of {4} or higher
            // is a FormatException.
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                else if (null == obj1 || null == obj2 || null == obj3 || null == obj4)
                {
                    throw new InvalidParameterException(new FunctionParameter(XPathResultType.Any));
                }
                else
                {
                    return string.Format(format, str(obj1), str(obj2), str(obj3), str(obj4));
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                // The recorded signature lists five optional Any parameters whatever the overload,
                // so every format overload reports the same shape.
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.format, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 字符串格式化，传入带有特定标记的原始字符串，将其中的标记，用后传入的替代xml节点的值替换。
        /// </summary>
        /// <param name="format">格式化字符串，形如：本词条由{0}创建于{1}年{2}月{3}日，一共发生过{4}次贡献。</param>
        /// <param name="obj1">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj2">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj3">此格式化字符串中的参数，应置于此位置。</param>
        /// <returns>返回替换完毕的新话字符串。</returns>
        public string format(string format, object obj1, object obj2, object obj3)
        {
            // Same as the five-argument form with three arguments; placeholders 0 to 2 are usable.
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                else if (null == obj1 || null == obj2 || null == obj3)
                {
                    throw new InvalidParameterException(new FunctionParameter(XPathResultType.Any));
                }
                else
                {
                    return string.Format(format, str(obj1), str(obj2), str(obj3));
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.format, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 字符串格式化，传入带有特定标记的原始字符串，将其中的标记，用后传入的替代xml节点的值替换。
        /// </summary>
        /// <param name="format">格式化字符串，形如：本词条由{0}创建于{1}年{2}月{3}日，一共发生过{4}次贡献。</param>
        /// <param name="obj1">此格式化字符串中的参数，应置于此位置。</param>
        /// <param name="obj2">此格式化字符串中的参数，应置于此位置。</param>
        /// <returns>返回替换完毕的新话字符串。</returns>
        public string format(string format, object obj1, object obj2)
        {
            // Same as the five-argument form with two arguments; placeholders 0 and 1 are usable.
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                else if (null == obj1 || null == obj2)
                {
                    throw new InvalidParameterException(new FunctionParameter(XPathResultType.Any));
                }
                else
                {
                    return string.Format(format, str(obj1), str(obj2));
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.format, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 字符串格式化，传入带有特定标记的原始字符串，将其中的标记，用后传入的替代xml节点的值替换。
        /// </summary>
        /// <param name="format">格式化字符串，形如：本词条由{0}创建于{1}年{2}月{3}日，一共发生过{4}次贡献。</param>
        /// <param name="obj1">此格式化字符串中的参数，应置于此位置。</param>
        /// <returns>返回替换完毕的新话字符串。</returns>
        public string format(string format, object obj1)
        {
            // Same as the five-argument form with one argument; only {0} is usable.
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                else if (null == obj1)
                {
                    throw new InvalidParameterException(new FunctionParameter(XPathResultType.Any));
                }
                else
                {
                    return string.Format(format, str(obj1));
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.format, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// 字符串格式化，传入带有特定标记的原始字符串，将其中的标记，用后传入的替代xml节点的值替换。
        /// </summary>
        /// <param name="format">格式化字符串，形如：本词条由{0}创建于{1}年{2}月{3}日，一共发生过{4}次贡献。</param>
        /// <returns>返回替换完毕的新话字符串。</returns>
        public string format(string format)
        {
            // With no values to insert, format can contain no placeholder. Doubled braces such as
            // "{{" still come out as single braces, because the text still goes through
            // string.Format.
            try
            {
                if (null == format)
                {
                    throw new InvalidParameterException(new FunctionParameter("format", XPathResultType.String));
                }
                else
                {
                    // The empty array makes any {n} in format fail with FormatException, which the
                    // general catch wraps.
                    return string.Format(format, new object[] { });
                }
            }
            catch (InvalidParameterException ipe)
            {
                throw ipe;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.format, XPathResultType.String, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter("format", XPathResultType.String),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true),
                               new FunctionParameter(XPathResultType.Any,true)
                            }
                }, ex);
            }
        }
        #endregion

        #endregion
        #region Math functions

        /// <summary>
        /// 对两个对象做加法运算，返回结果
        /// </summary>
        /// <param name="arg1">运算对象一</param>
        /// <param name="arg2">运算对象二</param>
        /// <returns>两个对象的运算结果</returns>
        public double add(double arg1, double arg2)
        {
            // Plain double addition; NaN or infinite operands follow IEEE rules and no exception
            // is thrown.
            return arg1 + arg2;
        }

        /// <summary>
        /// 对三个对象做加法运算，返回结果
        /// </summary>
        /// <param name="arg1">运算对象一</param>
        /// <param name="arg2">运算对象二</param>
        /// <param name="arg3">运算对象三</param>
        /// <returns>三个对象的运算结果</returns>
        public double add(double arg1, double arg2, double arg3)
        {
            // Adds from left to right, so with very different magnitudes the rounding of the first
            // sum can affect the result.
            return arg1 + arg2 + arg3;
        }


        /// <summary>
        /// subtract
        /// </summary>
        public double subtract(double arg1, double arg2)
        {
            // Plain double subtraction of arg2 from arg1.
            return arg1 - arg2;
        }

        /// <summary>
        /// Left to right: subtract(10, 3, 2) is (10 - 3) - 2 = 5.
        /// </summary>
        public double subtract(double arg1, double arg2, double arg3)
        {
            return arg1 - arg2 - arg3;
        }

        /// <summary>
        /// Plain double multiplication; overflow gives an infinity, not an exception.
        /// </summary>
        public double multiply(double arg1, double arg2)
        {
            return arg1 * arg2;
        }

        /// <summary>
        /// Multiplies from left to right.
        /// </summary>
        public double multiply(double arg1, double arg2, double arg3)
        {
            return arg1 * arg2 * arg3;
        }

        /// <summary>
        /// Double division never throws: dividing by zero gives positive or negative infinity, and
        /// 0 / 0 gives NaN.
        /// </summary>
        public double divide(double arg1, double arg2)
        {
            return (double)arg1 / (double)arg2;
        }

        /// <summary>
        /// Divides from left to right: divide(12, 2, 3) is (12 / 2) / 3 = 2.
        /// </summary>
        public double divide(double arg1, double arg2, double arg3)
        {
            return divide(divide(arg1, arg2), arg3);
        }

        /// <summary>
        /// Double remainder whose sign follows arg1: 7 % 3 is 1, -7 % 3 is -1. A zero divisor gives
        /// NaN.
        /// </summary>
        public double modulus(double arg1, double arg2)
        {
            return arg1 % arg2;
        }

        /// <summary>
        /// Applies the remainder twice, left to right: modulus(17, 10, 4) is (17 % 10) % 4 = 3.
        /// </summary>
        public double modulus(double arg1, double arg2, double arg3)
        {
            return modulus(modulus(arg1, arg2), arg3);
        }
        #endregion
        #region Logic functions
        /// <summary>
        /// Compares two XPath values for equality, checking the kinds of operands in a fixed order.
        /// Node sets come first, then booleans, then numbers, then strings, as XPath 1.0 equality
        /// does. Two operands that match none of these kinds, such as two integers, compare as
        /// unequal.
        /// </summary>
        public bool equal(object obj1, object obj2)
        {
            bool r = false;
            try
            {
                // Two node sets are equal if any node of the first has the same string value as
                // any node of the second, so every pair is checked.
                if (obj1 is XPathNodeIterator && obj2 is XPathNodeIterator)
                {
                    XPathNodeIterator nodeset1, nodeset2;
                    nodeset1 = (obj1 as XPathNodeIterator);
                    nodeset2 = (obj2 as XPathNodeIterator);
                    // The loop keeps going after a match is found; r only moves from false to
                    // true, so the result does not depend on which pair matched.
                    foreach (XPathNavigator xpn1 in nodeset1)
                    {
                        foreach (XPathNavigator xpn2 in nodeset2)
                        {
                            if (xpn1.Value == xpn2.Value)
                            {
                                r = true;
                            }
                        }
                    }
                }
                else if (obj1 is XPathNodeIterator && obj2 is double || obj2 is XPathNodeIterator && obj1 is double)
                {
                    XPathNodeIterator nodeset = null;
                    double number = Double.NaN;
                    if (obj1 is double)
                    {
                        nodeset = obj2 as XPathNodeIterator;
                        number = Convert.ToDouble(obj1, CultureInfo.InvariantCulture);
                    }
                    else if (obj2 is double)
                    {
                        nodeset = obj1 as XPathNodeIterator;
                        number = Convert.ToDouble(obj2, CultureInfo.InvariantCulture);
                    }
                    // nodeset is never null here, because this branch is only entered when one
                    // operand is a node set and the other a double.
                    foreach (XPathNavigator xpn in nodeset)
                    {
                        double d = this.number(xpn.Value);
                        if (d == number)
                        {
                            r = true;
                        }
                    }
                }
                else if (obj1 is XPathNodeIterator && obj2 is string || obj2 is XPathNodeIterator && obj1 is string)
                {
                    XPathNodeIterator nodeset = null;
                    string str = null;
                    if (obj1 is string)
                    {
                        nodeset = obj2 as XPathNodeIterator;
                        str = obj1.ToString();
                    }
                    else if (obj2 is string)
                    {
                        nodeset = obj1 as XPathNodeIterator;
                        str = obj2.ToString();
                    }
                    foreach (XPathNavigator xpn in nodeset)
                    {
                        if (str == xpn.Value)
                        {
                            r = true;
                        }
                    }
                }
                else if (obj1 is XPathNodeIterator && obj2 is bool || obj2 is XPathNodeIterator && obj1 is bool)
                {
                    XPathNodeIterator nodeset = null;
                    bool bol = false;
                    if (obj1 is bool)
                    {
                        nodeset = obj2 as XPathNodeIterator;
                        bol = Convert.ToBoolean(obj1, CultureInfo.InvariantCulture);
                    }
                    else if (obj2 is bool)
                    {
                        nodeset = obj1 as XPathNodeIterator;
                        bol = Convert.ToBoolean(obj2, CultureInfo.InvariantCulture);
                    }
                    if (bol == this.boolean(nodeset))
                    {
                        r = true;
                    }
                }
                else if (obj1 is bool || obj2 is bool)
                {
                    bool bol1, bol2;
                    bol1 = this.boolean(obj1);
                    bol2 = this.boolean(obj2);
                    if (bol1 == bol2)
                    {
                        r = true;
                    }
                }
                else if (obj1 is double || obj2 is double)
                {
                    double number1, number2;
                    number1 = this.number(obj1);
                    number2 = this.number(obj2);
                    if (number1 == number2)
                    {
                        r = true;
                    }
                }
                else if (obj1 is string || obj2 is string)
                {
                    string str1, str2;
                    str1 = this.str(obj1);
                    str2 = this.str(obj2);
                    if (str1 == str2)
                    {
                        r = true;
                    }
                }
                return r;
            }
            catch (Exception ex)
            {
                throw new FunctionExecutionException(new FunctionSignature(FunctionNames.equal, XPathResultType.Boolean, FunctionType.EXTOBJ, string.Empty)
                {
                    Parameters = 
                            { 
                               new FunctionParameter(XPathResultType.Any),
                               new FunctionParameter(XPathResultType.Any)
                            }
                }, ex);
            }
        }

        /// <summary>
        /// Plain negation of equal, so for node sets it means "no pair is equal". Example: a set
        /// holding "a" and "b" compared with "a" gives false.
        /// </summary>
        public bool notEqual(object obj1, object obj2)
        {
            return !equal(obj1, obj2);
        }

        /// <summary>
        /// Compares both operands as numbers through number. A node set uses its first node's
        /// value, and any NaN makes the result false.
        /// </summary>
        public bool equalOrGreater(object obj1, object obj2)
        {
            double number1, number2;
            number1 = this.number(obj1);
            number2 = this.number(obj2);
            return number1 >= number2;
        }

        /// <summary>
        /// Numeric less-or-equal with the same conversions; NaN on either side gives false.
        /// </summary>
        public bool equalOrLess(object obj1, object obj2)
        {
            double number1, number2;
            number1 = this.number(obj1);
            number2 = this.number(obj2);
            return number1 <= number2;
        }

        /// <summary>
        /// Numeric greater-than; a non-numeric string gives NaN and so false.
        /// </summary>
        public bool greater(object obj1, object obj2)
        {
            double number1, number2;
            number1 = this.number(obj1);
            number2 = this.number(obj2);
            return number1 > number2;
        }

        /// <summary>
        /// Numeric less-than; booleans count as 1 and 0, so less(false, true) is true.
        /// </summary>
        public bool less(object obj1, object obj2)
        {
            double number1, number2;
            number1 = this.number(obj1);
            number2 = this.number(obj2);
            return number1 < number2;
        }

        /// <summary>
        /// Both operands are turned into booleans before testing, so the result is simply their
        /// logical AND.
        /// </summary>
        public bool logicalAnd(object obj1, object obj2)
        {
            bool bol1, bol2;
            bol1 = this.boolean(obj1);
            bol2 = this.boolean(obj2);
            if ( bol1 == true)
                return bol2;
           
            return false;
        }

        /// <summary>
        /// Both operands are turned into booleans first; the result is their logical OR.
        /// </summary>
        public bool logicalOr(object obj1, object obj2)
        {
            bool bol1, bol2;
            bol1 = this.boolean(obj1);
            bol2 = this.boolean(obj2);
            if (bol1 == false)
                return bol2;

            return true;
        }

        /// <summary>
        /// Converts a value to boolean by XPath rules: a number is true unless it is 0 or NaN, a
        /// node set is true when it has nodes, a string is true when it is non-empty, and a boolean
        /// stays itself. Any other type, including null, gives false. The string "false" is
        /// non-empty and therefore true.
        /// </summary>
        public bool boolean(object o)
        {
            bool r = false;
            if (o is double)
            {
                double d = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                if (d != 0 && !Double.IsNaN(d))
                {
                    r = true;
                }
            }
            else if (o is XPathNodeIterator)
            {
                XPathNodeIterator xpnIt = o as XPathNodeIterator;
                if (xpnIt.Count > 0)
                {
                    r = true;
                }
            }
            else if (o is string)
            {
                if (o.ToString().Length > 0)
                {
                    r = true;
                }
            }
            else if (o is Boolean)
            {
                r = Convert.ToBoolean(o, CultureInfo.InvariantCulture);
            }
            return r;
        }

        /// <summary>
        /// Converts a value to a double by XPath rules: a string is parsed under the invariant
        /// culture, a boolean becomes 1 or 0, and a node set converts the string value of its first
        /// node. Unparseable text, null and other types give NaN.
        /// </summary>
        public double number(object o)
        {
            double r = Double.NaN;
            if ( o is string)
            {
                // A failed parse is caught locally, so number never throws for strings; "abc" and
                // "" both become NaN.
                try
                {
                    r = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                }
                catch
                {
                    r = Double.NaN;
                }
            }
            else if (o is double)
            {
                r = Convert.ToDouble(o, CultureInfo.InvariantCulture);
            }
            else if (o is Boolean)
            {
                bool bol = Convert.ToBoolean(o, CultureInfo.InvariantCulture);
                if (bol == true)
                {
                    r = 1;
                }
                else
                { 
                    r = 0;
                }
            }
            else if (o is XPathNodeIterator)
            {
                // Goes through str, so only the first node counts and an empty node set becomes ""
                // and then NaN.
                r = number(str(o));
            }
            return r;
        }

        /// <summary>
        /// Converts a value to its XPath string form: a node set gives its first node's value, or
        /// "" when it has no nodes, and a boolean gives "true" or "false". Any other object uses
        /// ToString, so a null argument throws there.
        /// </summary>
        public string str(object o)
        {
            string r = null;
            if (o is XPathNodeIterator)
            {
                // Count is checked first to tell an empty set apart. MoveNext then advances the
                // caller's iterator, so a later read of the same iterator starts after the first
                // node. If the iterator has no next node, r stays null.
                XPathNodeIterator xpnIt = o as XPathNodeIterator;
                if (xpnIt.Count == 0)
                {
                    r = string.Empty;
                }
                else if (xpnIt.MoveNext())
                {
                    r = xpnIt.Current.Value;
                }
            }
            else if (o is double)
            {
                double d = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                if ( d == Double.NaN )
                {
                    r = NaN;
                }
                else if (d == Double.PositiveInfinity)
                {
                    r = PositiveInfinity;
                }
                else if (d == Double.NegativeInfinity)
                {
                    r = NegativeInfinity;
                }
                else if (d == 0)
                {
                    r = Zero;
                }
                else
                {
                    // Other values use the invariant culture, so the decimal separator is always a
                    // point. Example: 2.5 gives "2.5", and a large value such as 1e21 gives
                    // "1E+21".
                    r = d.ToString(CultureInfo.InvariantCulture);
                }
            
            }
            else if (o is Boolean)
            {
                Boolean b = Convert.ToBoolean(o, CultureInfo.InvariantCulture);
                if ( b == true)
                {
                    r = True;
                }
                else
                {
                    r = False;
                }
            }
            else
            {
                // Strings come back as they are; other types such as integers use their own
                // ToString.
                r = o.ToString();
            }
            return r;
        }
        /// <summary>
        /// Logical negation of a value that is already boolean; callers convert other values with
        /// boolean first.
        /// </summary>
        public bool not(bool b)
        {
            return !b;
        }
        #endregion
    }
}
