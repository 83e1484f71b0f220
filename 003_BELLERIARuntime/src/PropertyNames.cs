/*
 * String keys for format-definition properties and for attributes of property elements. These let
 * ReadXml, WriteXml and the runtime look up values under matching spellings.
 */
namespace BELLERIA.Runtime
{
    public class PropertyNames
    {
        public const string menu = "menu";
        public const string module = "module";
        public const string show_welcome_page = "ShowWelcomePage";
        /// <summary>
        /// Together with name and encoding, used as attribute names by complexPropertyType ReadXml
        /// and WriteXml.
        /// </summary>
        public const string type = "type";
        public const string version = "version";
        public const string name = "name";
        public const string description = "description";
        public const string validation_rule_xml = "validation.rule";
        public const string preprocess_content_xml = "preprocess.content";
        public const string postprocess_content_xml = "postprocess.content";
        public const string countries = "countries";
        public const string sboversions = "SBOVersions";
        public const string designer_version = "designer";
        public const string desinger_model_version = "data_model";
        public const string interim_step1_content_xml = "interim_step1.content";
        public const string schema_content_xml = "schema";
        public const string content_base64 = "content";
        public const string preview = "AllowPreview";
        public const string isMainReport = "IsMainReport";
        public const string mainReportName = "MainReportName";
        public const string schema_version = "schema_version";
        public const string sbo_version = "sbo_version";
        public const string category = "category";
        /// <summary>
        /// GetOutputTempFilePath reads this output property as the file name to write.
        /// </summary>
        public const string OutputFileName = "filename";
        /// <summary>
        /// Serves as a property-element attribute and also as an output property that
        /// GetOutputTempFilePath parses as an integer.
        /// </summary>
        public const string encoding = "encoding";
        public const string AlwaysGenerated = "always_generated";
        public const string dependencies_prarameters_xml = "dependencies.prarameters";
        public const string dependencies_content_xml = "dependencies.content";
        public const string parameter = "parameter";
        public const string parameter_refID = "refID";
        /// <summary>
        /// Same string as name.
        /// </summary>
        public const string parameter_name = "name";
        public const string property_type_xml = "xml";
        public const string property_encoding_base64 = "base64";
        /// <summary>
        /// Differs from property_placholderMappings_Name only by the trailing "s"; the two are
        /// separate keys.
        /// </summary>
        public const string property_placholder_mapping = "PlaceHolderList.Mapping";
        public const string property_placholder_mappinguid = "UID";
        public const string property_placholder_mappingnodepath = "NodePath";
        public const string isPlaceHolder = "isPlaceHolder";
        public const string placeHolderId = "placeHolderId";
        public const string placeHolderContents = "placeHolderContents";
        public const string placeHolderContent = "placeHolderContent";
        public const string postprocess_placeholders_xml = "postprocess.placeholders";
        public const string interim_step1_placeholders_xml = "interim_step1.placeholders";
        public const string property_placholderMappings_Name = "PlaceHolderList.Mappings";
    }
}
