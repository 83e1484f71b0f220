/*
 * Runs one mapping of a flow and exposes it to COM. The internal constructor wraps every source
 * input and the target output as XMLTreeInstance objects. Execute transforms the inputs with the
 * target's XSLT 1.0 rule into the output tree and also transforms placeholder files.
 * ExecuteAndValidateEx runs Execute only after CheckInputs accepts every input, then applies the
 * output's interim, validation and post-processing steps. GetOutputTempFilePath writes the result
 * to disk, and Clean releases the trees, that file and a per-user result folder.
 */
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime {
    using System;
    
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach the
    /// object only through IMappingInstance under this GUID and ProgId. Members marked
    /// ComVisible(false) are for .NET callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("99556DC7-64A6-438a-80B6-213212A48452")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("FD.Runtime.MappingInstance.1")]
    public class MappingInstance : IMappingInstance{
        /// <summary>
        /// Owning flow; its format definition name appears in error log entries.
        /// </summary>
        private FlowInstance flowInstance;
        /// <summary>
        /// Deserialized mapping definition; source, target, rule and id are all read from here.
        /// </summary>
        private mappingType mappingDefinition;
        private inputType currentExecutedInput;
        /// <summary>
        /// One tree per source input, in definition order; GetInput searches this list by Id.
        /// </summary>
        private System.Collections.Generic.List<XMLTreeInstance> inputs;
        /// <summary>
        /// Target tree; Execute replaces its stream and content list.
        /// </summary>
        private XMLTreeInstance output;
        /// <summary>
        /// Directory set through SetOutputPath. When null, GetOutputTempFilePath writes to the
        /// system temp folder, and Clean deletes the written file only in that case.
        /// </summary>
        private string outputPath;
        /// <summary>
        /// Last file written by GetOutputTempFilePath, kept so Clean can delete it.
        /// </summary>
        private string outputTempFilePath;

        [ComVisible(false)]
        public System.Collections.Generic.IEnumerable<XMLTreeInstance> Inputs { 
            get {
                return inputs; 
            }
        }

        [ComVisible(false)]
        public XMLTreeInstance Output { 
            get {
                return output; 
            }
        }

        [ComVisible(false)]
        public int Id
        {
            get
            {
                // The id attribute is a string; surrounding blanks are trimmed first, so " 3 "
                // gives 3. A non-numeric or missing id throws here.
                return int.Parse(mappingDefinition.id.Trim());
            }
        }

        [ComVisible(false)]
        public FlowInstance FlowInstance
        {
            get
            {
                return flowInstance;
            }
        }

        #region public interfaces
        /// <summary>
        /// Parameterless constructor for COM creation; it leaves every field null.
        /// </summary>
        public MappingInstance()
        {

        }

        /// <summary>
        /// Builds one input tree per source entry plus the output tree, each owned by this
        /// instance. mapping.source and mapping.target must be non-null or construction throws.
        /// </summary>
        internal MappingInstance(FlowInstance flow, mappingType mapping)
        {
            flowInstance = flow;
            mappingDefinition = mapping;
            inputs = new System.Collections.Generic.List<XMLTreeInstance>(mapping.source.Length);
            foreach (var oneInput in mapping.source)
            {
                inputs.Add(new XMLTreeInstance(oneInput, this));
            }

            output = new XMLTreeInstance(mapping.target.output, this);
        }
        
        /// <summary>
        /// Needs a complete target with a rule, otherwise it logs and throws. The rule must be XSLT
        /// version 1.0. The first rule parameter names the main input; the others are passed as
        /// stylesheet parameters. The result goes to a delete-on-close temp file or a memory
        /// stream, then placeholder files and mappings are carried from the secondary inputs to the
        /// output. Any failure inside the transform block is logged and rethrown as a
        /// FlowRunTimeException naming the mapping id.
        /// </summary>
        [ComVisible(false)]
        public void Execute(bool useTempFile)
        {
            if (mappingDefinition.target != null
                && mappingDefinition.target.output != null
                && mappingDefinition.target.output.rule != null)
            {
                // new decimal(10, 0, 0, false, 1) is 10 with scale 1, i.e. 1.0. Decimal equality
                // ignores scale, so a version of 1.00 also matches.
                if (mappingDefinition.target.output.rule.type == ruleTypeType.xslt
                    && mappingDefinition.target.output.rule.version == new decimal(10, 0, 0, false, 1))
                {
                    // execute xslt
                    try
                    {
                        // prepare parameters
                        var targetRule = mappingDefinition.target.output.rule;

                        // setup executable
                        var xslt = new System.Xml.Xsl.XslCompiledTransform();
                        // Enables the XSLT document() function and disables embedded script
                        // blocks.
                        var setting = new System.Xml.Xsl.XsltSettings(true, false);

                        // load rule
                        xslt.Load(targetRule.content, setting, null);

                        // add parameters
                        var paramList = new System.Xml.Xsl.XsltArgumentList();
                        // parameters[0] is the main input. Its stream is rewound because earlier
                        // steps may have read it. A missing or empty parameter list throws here,
                        // and the catch below wraps it.
                        var mainInput = GetInput(targetRule.parameters[0].refID).XmlContent;
                        mainInput.Seek(0, System.IO.SeekOrigin.Begin);
                        // non-main input as parameters in rule as $param1, $param2 ....
                        var mainReader = System.Xml.XmlReader.Create(mainInput);

                            // Each secondary input is parsed into an XPathDocument and passed as
                            // its root node set. The parameter takes the local part of its
                            // qualified name with no namespace, so name "param1" is read as
                            // $param1.
                            for (int index = 1; index < targetRule.parameters.Length; index++)
                        {
                            var oneInput = GetInput(targetRule.parameters[index].refID).XmlContent;
                            oneInput.Seek(0, System.IO.SeekOrigin.Begin);
                            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(oneInput);
                            // With no resolver, external references inside the input are not
                            // fetched while parsing.
                            reader.XmlResolver = null;
                            System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(reader);
                            System.Xml.XPath.XPathNavigator navigator = document.CreateNavigator();
                            System.Xml.XPath.XPathNodeIterator nodes = navigator.Select("/");

                            paramList.AddParam(targetRule.parameters[index].name.Name, 
                                                string.Empty, 
                                                nodes);
                        }

                        // Stylesheets reach these extension functions by declaring the extension
                        // namespace URI.
                        paramList.AddExtensionObject(Constants.the_extension_namespace, new BELLERIA.Runtime.Formula.ExtFunctions());

                        // target stream settings
                        System.IO.Stream xmlResult;

                        if (useTempFile)
                        {
                            // GetTempFileName creates an empty file, which File.Create reopens
                            // with a 32767-byte buffer. DeleteOnClose removes the file as soon as
                            // the stream is closed, so the output must keep this stream open for
                            // as long as it needs the data.
                            xmlResult = System.IO.File.Create(System.IO.Path.GetTempFileName(),
                                                                32767,
                                                                System.IO.FileOptions.DeleteOnClose);
                        }
                        else
                        {
                            xmlResult = new System.IO.MemoryStream();
                        }

                        // final transform, plus main task
                        xslt.Transform(mainReader, paramList, xmlResult);

                        // make the updated xml stream open for read
                        xmlResult.Seek(0, System.IO.SeekOrigin.Begin);
                        // The output now holds the result stream. Clearing ContentList drops
                        // placeholder files listed by a previous run.
                        output.XmlContent = xmlResult;
                        output.ContentList.Clear();

                        // copy mappings and placeholders from input to output
                        for (int index = 1; index < targetRule.parameters.Length; index++)
                        {
                            var input = GetInput(targetRule.parameters[index].refID);
                            if (input.MappingDic.Keys.Count == 0)
                            {
                                // Skips a secondary input that has no placeholder mappings;
                                // inputs after it are still copied.
                                continue;
                            }

                            // A rule without placeholder contents is treated as having none.
                            foreach (var ph in targetRule.placeHolderContents ?? new ruleTypePlaceHolderContent[0])
                            {
                                if (input.MappingDic.ContainsKey(ph.placeHolderId))
                                {
                                    // Reloads the same transform object with the placeholder
                                    // stylesheet, replacing the main rule. paramList is reused, so
                                    // the same parameters and extension functions stay available.
                                    xslt.Load(ph.Any, setting, null);

                                    foreach (var node in input.ContentList)
                                    {
                                        #region Do placeholder post processing
                                        // File names must look like "{placeholderId}_Pre?{uid}",
                                        // with one character between "_Pre" and the uid. Example:
                                        // "PH1_Pre_42.xml" gives pos 3, phid "PH1" and uid "42",
                                        // and is written as "PH1_Main_42.xml" in the same folder.
                                        // LastIndexOf lets the placeholder id itself contain
                                        // "_Pre". A name without "_Pre" makes Substring throw.
                                        string fname = System.IO.Path.GetFileNameWithoutExtension(node);
                                        int pos = fname.LastIndexOf("_Pre");
                                        string phid = fname.Substring(0, pos);
                                        string uid = fname.Substring(pos + 5);

                                        if (phid == ph.placeHolderId)
                                        {
                                            string newname = String.Format("{0}_Main_{1}.xml", phid, uid);
                                            string outputphfilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(node), newname);

                                            // The writer takes the placeholder stylesheet's
                                            // xsl:output settings; the using block closes the file
                                            // before it is listed.
                                            using (var phWriter = System.Xml.XmlWriter.Create(outputphfilename, xslt.OutputSettings))
                                            {
                                                xslt.Transform(node, paramList, phWriter);
                                            }

                                            // The output lists only transformed files, not the
                                            // input's originals.
                                            output.ContentList.Add(outputphfilename);
                                        }
                                        #endregion
                                    }
                                }
                            }

                            // Set for every secondary input that has mappings, even if none of its
                            // placeholders matched.
                            output.IsHeavyData = true;

                            // copyover the mappings too!
                            foreach (var k in input.MappingDic.Keys)
                            {
                                // Copied key by key, so the output holds the union of the mappings
                                // of all secondary inputs.
                                output.MappingDic.Add(k, input.MappingDic[k]);
                            }

                        }  // finish copying mappings

                        // Drops the compiled transform and forces a collection to free memory held
                        // by large transforms.
                        xslt = null;
                        GC.Collect();
                    }
                    catch (Exception ex)
                    {
                        var logger = LoggerHelper.GetLogger();
                        logger.Error("Error in MappingInstance.Execute() on format name = {0} and mapping id = {1}, technical details: {2}", flowInstance.formatDefinition.name, Id, ex.Message);
                        throw new FlowRunTimeException(string.Format("error happens in Executing the MappingInstance #{0}", mappingDefinition.id), ex);
                    }

                }
                else
                {
                    // Rules that are not XSLT version 1.0 are rejected with message "@4".
                    var e = new FlowRunTimeException("@4");
                    var logger = LoggerHelper.GetLogger();
                    logger.Error("Error in MappingInstance.Execute() on format name = {0} and mapping id = {1}, technical details: {2}", flowInstance.formatDefinition.name, Id, e.Message);
                    throw (e);
                }
            }
            else
            {
                var e = new FlowRunTimeException(string.Format("target of mapping #{0} is not completely defined", mappingDefinition.id));
                var logger = LoggerHelper.GetLogger();
                logger.Error("Error in MappingInstance.Execute() on format name = {0} and mapping id = {1}, technical details: {2}", flowInstance.formatDefinition.name, Id, e.Message);
                throw (e);
            }
        }

        /// <summary>
        /// Looks up the tree for every source entry and records its status. Returns true only if
        /// all are WellFormed or Valid; a source with no entries gives true and an empty array.
        /// </summary>
        [ComVisible(false)]
        public bool CheckInputs(out XMLTreeInstanceStatus[] status)
        {
            var stateList = new System.Collections.Generic.List<XMLTreeInstanceStatus>();
            bool result = true;
            foreach (var oneInput in mappingDefinition.source)
            {
                var targetInput = GetInput(oneInput.id);
                var state = new XMLTreeInstanceStatus(targetInput.Id, targetInput.Status);
                // &= keeps looping after a failure, so status covers every input.
                result &= (state.Status == TreeInstanceState.WellFormed || state.Status == TreeInstanceState.Valid);
                stateList.Add(state);
            }

            status = new XMLTreeInstanceStatus[stateList.Count];
            stateList.CopyTo(status);
            return result;
        }
        #endregion

        #region private member functions
        /// <summary>
        /// Linear, exact string match on Id, so " 1" does not match "1". The first match wins, and
        /// an unknown id throws with both ids in the message.
        /// </summary>
        private XMLTreeInstance GetInput(string id)
        {
            foreach (var oneInput in inputs)
            {
                if (oneInput.Id == id)
                {
                    return oneInput;
                }
            }

            throw new FlowRunTimeException(string.Format("input #{0} not found in mapping #{1}", id, mappingDefinition.id));
        }
        #endregion


        
        /// <summary>
        /// Returns a new array of the input trees only, marshalled to COM as a SAFEARRAY of
        /// IUnknown.
        /// </summary>
        [ComVisible(true)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(XMLTreeInstance))]
        public XMLTreeInstance[] GetTreeInstances() { return this.inputs.ToArray(); }

        /// <summary>
        /// Also tells Clean to keep the written output file.
        /// </summary>
        [ComVisible(true)]
        public void SetOutputPath(string path) {
            this.outputPath = path;
        }

        [ComVisible(true)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        public ValidateMessage[] ExecuteAndValidate()
        {
            // COM entry that runs in temp-file mode.
            return ExecuteAndValidateEx(true);
        }

        /// <summary>
        /// Recursively deletes the per-user FormatDefinition2 folder under ApplicationData. Delete
        /// errors are swallowed so Clean can finish.
        /// </summary>
        private void ClearResult()
        {
            string foldername = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP Business One", "FormatDefinition2");
            if (System.IO.Directory.Exists(foldername))
            {
                try
                {
                    System.IO.Directory.Delete(foldername, true);
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Returns the validation messages. If an input fails CheckInputs, or the output is not
        /// WellFormed or Valid after Execute, nothing further runs and the array is empty.
        /// Otherwise the output runs ApplyInterimStep1, ValidateContentByRule, PostProcessEx and
        /// ValidateContentBySchema in that order, and both validations add to the same list.
        /// </summary>
        [ComVisible(true)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        public ValidateMessage[] ExecuteAndValidateEx(bool useTempFile) {
            try
            {
                var result = new System.Collections.Generic.List<ValidateMessage>();
                XMLTreeInstanceStatus[] outStatus = null;
                if (CheckInputs(out outStatus))
                {
                    var logger = LoggerHelper.GetLogger();
                    logger.Debug("Executing mapping #{0}", this.Id);
                    Execute(useTempFile);
                    if (Output.Status == TreeInstanceState.WellFormed || Output.Status == TreeInstanceState.Valid)
                    {
                        logger.Debug("Calling ApplyInterimStep1() for output tree #{0}", Output.Id);
                        Output.ApplyInterimStep1();
                        GC.Collect();
                        logger.Debug("Calling ValidateContentByRule() for output tree #{0}", Output.Id);
                        Output.ValidateContentByRule(result);
                        GC.Collect();
                        logger.Debug("Calling PostProcess() for output tree #{0}", Output.Id);
                        Output.PostProcessEx(Output, useTempFile);
                        logger.Debug("Calling ValidateContentBySchema() for output tree #{0}", Output.Id);
                        Output.ValidateContentBySchema(result);
                        GC.Collect();
                    }
                }
                return result.ToArray();
            }
            catch (XmlRuleValidator.ValidatorException e) 
            {
                var logger = LoggerHelper.GetLogger();
                logger.Error("EFM XML Validator throws an exception on tree \"{0}\" in function \"ExecuteAndValidateEx\".\n Details: {1}", this.Output.Name, LoggerHelper.GetInnerExceptionMessage(e));
                // Validator failures surface to callers as FlowRunTimeException "@2", with the
                // original as inner exception.
                throw new FlowRunTimeException("@2", e);
            }
            catch (FlowRunTimeException e)
            {
                var logger = LoggerHelper.GetLogger(); ;
                logger.Error("EFM Run-time throws an exception on tree \"{0}\" in function \"ExecuteAndValidateEx\".\n Details: {1}", this.Output.Name, LoggerHelper.GetInnerExceptionMessage(e));
                throw e; 
            }
            catch (Exception e)
            {
                var logger = LoggerHelper.GetLogger();
                logger.Error("EFM Run-time throws a general exception on tree \"{0}\" in function \"ExecuteAndValidateEx\".\n Details: {1}", this.Output.Name, LoggerHelper.GetInnerExceptionMessage(e));
                // Any other exception becomes "@3", so callers only ever see FlowRunTimeException.
                throw new FlowRunTimeException("@3", e);
            }
        }

        /// <summary>
        /// Writes the output stream to a file named by the output's "filename" property, in
        /// outputPath or the system temp folder, and returns the full path. Without output content
        /// it throws; that throw is caught below and rethrown wrapped, like every other failure
        /// here.
        /// </summary>
        [ComVisible(true)]
        public string GetOutputTempFilePath()
        {
            string path = outputPath;
            string filename = string.Empty;
            try
            {
                if (output.XmlContent != null)
                {
                    filename = Output.GetProperty(PropertyNames.OutputFileName);

                    // Rewound because execution and post-processing leave the position elsewhere.
                    output.XmlContent.Seek(0, System.IO.SeekOrigin.Begin);

                    if (path == null)
                    {
                        path = System.IO.Path.GetTempPath();
                    }

                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    path = System.IO.Path.Combine(path, filename);


                    // encoding
                    var encodingType = Output.GetProperty(PropertyNames.encoding);
                    // The "encoding" property must be an integer; if it is missing or not numeric,
                    // int.Parse throws and the catch wraps it.
                    var encoding = StreamHelper.GetEncoding(int.Parse(encodingType));

                    if (Output.Type == TreeType.XML)
                    {
                        var settings = new System.Xml.XmlWriterSettings();
                        settings.Encoding = encoding;
                        using (var writer = System.Xml.XmlWriter.Create(path, settings))
                        {
                            System.Xml.XmlReaderSettings set = new System.Xml.XmlReaderSettings();
                            // Keeps the output stream open after the reader is disposed; in
                            // temp-file mode, closing it would delete its backing file.
                            set.CloseInput = false;

                            using (var rd = System.Xml.XmlReader.Create(output.XmlContent, set))
                            {
                                // skip to the first element to avoid writing an empty document
                                while (rd.Read() && rd.NodeType != System.Xml.XmlNodeType.Element);

                                // WriteNode copies the first element with its whole subtree. The
                                // loop then copies any trailing nodes until end of input; nodes
                                // before the first element are not copied.
                                do
                                {
                                    writer.WriteNode(rd, true);
                                }
                                while (rd.Read());
                            }

                        }
                    }
                    else  // text stream is saved as it is
                    {
                        // Non-XML trees are copied byte content through StreamHelper with the
                        // chosen encoding.
                        StreamHelper.SaveToFile(output.XmlContent, path, encoding);
                    }

                    outputTempFilePath = path;
                    return path;
                }

                throw new FlowRunTimeException("error happens dump ouput xml to disk");
            }
            catch (Exception e)
            {
                var logger = LoggerHelper.GetLogger();
                logger.Error("Failed to save output file \"{0}\" in function \"GetOutputTempFilePath\".\n Details: {1}", filename, LoggerHelper.GetInnerExceptionMessage(e));
                throw new FlowRunTimeException("error happens dump output xml to disk", e);
            }
        }

        /// <summary>
        /// Cleans every input tree and the output tree, deletes the written file when no outputPath
        /// was set, and wipes the per-user result folder. File deletion errors are ignored.
        /// </summary>
        [ComVisible(false)]
        public void Clean()
        {
            foreach (var oneInput in inputs)
            {
                oneInput.Clean();
            }

            // delete temp files
            try
            {
                // File.Exists returns false for a null path, so this is safe to run before any
                // file was written.
                if (string.IsNullOrEmpty(outputPath) && System.IO.File.Exists(outputTempFilePath))
                {
                    System.IO.File.Delete(outputTempFilePath);
                }

                outputTempFilePath = null;
            }
            catch (Exception)
            {
            }

            output.Clean();

            ClearResult();
        }

        [ComVisible(true)]
        public string GetOutputProperty(string name)
        {
            // Delegates to the output tree's property lookup, e.g. "filename" or "encoding".
            return this.Output.GetProperty(name);
        }

    }
}
