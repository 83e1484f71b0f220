using System;

namespace BusinessObjects.Enterprise.Ras21 {

    /// <summary>
    /// The root cause identifier constants of the Ras21 component.
    /// </summary>
    public class RootCauseIdentifiers {

        // Root cause id 'RASLIB5000'. Component general
        public const String RASLIB5000 = "RASLIB5000";

        // Root cause id 'RASLIB5001'. Unexpected exception
        public const String RASLIB5001 = "RASLIB5001";

        // Root cause id 'RASLIB5002'. Missing manual libraries
        public const String RASLIB5002 = "RASLIB5002";

        // Root cause id 'RASLIB5003'. RAS internal error
        public const String RASLIB5003 = "RASLIB5003";

        // Root cause id 'RASLIB5004'. No such document
        public const String RASLIB5004 = "RASLIB5004";

        // Root cause id 'RASLIB5005'. Missing local resources
        public const String RASLIB5005 = "RASLIB5005";

        // Root cause id 'RASLIB5006'. Invalid server file argument
        public const String RASLIB5006 = "RASLIB5006";

        // Root cause id 'RASLIB5007'. Password-enabled invalid server file
        public const String RASLIB5007 = "RASLIB5007";

        // Root cause id 'RASLIB5008'. Invalid serveri arguments
        public const String RASLIB5008 = "RASLIB5008";

        // Root cause id 'RASLIB5009'. Open context required
        public const String RASLIB5009 = "RASLIB5009";

        // Root cause id 'RASLIB5010'. Document deleted
        public const String RASLIB5010 = "RASLIB5010";

        // Root cause id 'RASLIB5011'. Detach context required
        public const String RASLIB5011 = "RASLIB5011";

        // Root cause id 'RASLIB5012'. Invalid context handle
        public const String RASLIB5012 = "RASLIB5012";

        // Root cause id 'RASLIB5013'. Maximum number of documents open
        public const String RASLIB5013 = "RASLIB5013";

        // Root cause id 'RASLIB5014'. Document buffer too small
        public const String RASLIB5014 = "RASLIB5014";

        // Root cause id 'RASLIB5015'. Internal error in RAP
        public const String RASLIB5015 = "RASLIB5015";

        // Root cause id 'RASLIB5016'. Failed to write out document
        public const String RASLIB5016 = "RASLIB5016";

        // Root cause id 'RASLIB5017'. No write permission
        public const String RASLIB5017 = "RASLIB5017";

        // Root cause id 'RASLIB5018'. Corrupted document
        public const String RASLIB5018 = "RASLIB5018";

        // Root cause id 'RASLIB5019'. Document in upgrading
        public const String RASLIB5019 = "RASLIB5019";

        // Root cause id 'RASLIB5020'. Failed to file export server file to client file
        public const String RASLIB5020 = "RASLIB5020";

        // Root cause id 'RASLIB5021'. Retrieving service name is not specified
        public const String RASLIB5021 = "RASLIB5021";

        // Root cause id 'RASLIB5022'. Failed to establish connection with Default Data Access service
        public const String RASLIB5022 = "RASLIB5022";

        // Root cause id 'RASLIB5023'. Failed to activate Default Data Access service
        public const String RASLIB5023 = "RASLIB5023";

        // Root cause id 'RASLIB5024'. Failed to read from stream
        public const String RASLIB5024 = "RASLIB5024";

        // Root cause id 'RASLIB5025'. Failed to read from the file 
        public const String RASLIB5025 = "RASLIB5025";

        // Root cause id 'RASLIB5026'. No open document specified
        public const String RASLIB5026 = "RASLIB5026";

        // Root cause id 'RASLIB5027'. Unsupported operation for a rtd document context
        public const String RASLIB5027 = "RASLIB5027";

        // Root cause id 'RASLIB5028'. Unsupported operation for a level segment data access
        public const String RASLIB5028 = "RASLIB5028";

        // Root cause id 'RASLIB5029'. No resource database name specified as InstanceInitService
        public const String RASLIB5029 = "RASLIB5029";

        // Root cause id 'RASLIB5030'. No alerters specified as InstanceInitService
        public const String RASLIB5030 = "RASLIB5030";

        // Root cause id 'RASLIB5031'. Unimplemented operation in RAS
        public const String RASLIB5031 = "RASLIB5031";

        // Root cause id 'RASLIB5032'. Unexpected exception
        public const String RASLIB5032 = "RASLIB5032";

        // Root cause id 'RASLIB5033'. Too deep document nest
        public const String RASLIB5033 = "RASLIB5033";
    } // End of class RootCauseIdentifiers.
} // End of namespace BusinessObjects.Enterprise.Ras21.
