/*
 * Builds the text of two SNMP MIB files from the objects, tables, enum types and OID metadata held
 * by a QualeliaSnmp instance: a general module, and a product module that imports from it.
 * Generate clears earlier output, gathers the objects, then writes the general file and the
 * product file in a fixed order, sending every AddLine call to one of two StringBuilders through
 * _currentOutputString. Both passes share _processedOids, which maps each OID node already written
 * to its MIB name. Later definitions look up their parent's name there, so parents must be written
 * before children, and the general header must run before the product header. After both passes
 * the text is normalized (tabs to spaces, CRLF to LF) and can be read as strings or written with
 * SaveToFile, while the static naming helpers validate and normalize MIB identifiers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RenviMex
{
    #region QualeliaSnmpMibGenerator
    /// <summary>
    /// This class generates MIB files for your qualelia SNMP-device.
    /// </summary>
    public class QualeliaSnmpMibGenerator
    {

        #region Private fields

        /// <summary>
        /// Source of every object, table, metadata entry and fixed OID used here; it is set once in
        /// the constructor.
        /// </summary>
        private readonly QualeliaSnmp _qualeliaSnmp;

        /// <summary>
        /// Builder that AddLine appends to; Generate points it at _generalFileString or
        /// _productFileString, so the Add helpers only work while Generate is running.
        /// </summary>
        private StringBuilder _currentOutputString;

        /// <summary>
        /// Snapshot of every registered object, taken at the start of Generate and filtered by
        /// branch for the general, product and user sections.
        /// </summary>
        private List<QualeliaSnmpObjectBase> _allObjects;
        /// <summary>
        /// Objects that are not table members and lie under the product-specific branch;
        /// AddUserObjects requires each one to be a leaf.
        /// </summary>
        private List<QualeliaSnmpObjectBase> _userObjects;
        private List<QualeliaSnmpTable> _tableObjects;

        private readonly StringBuilder _productFileString = new StringBuilder();
        private readonly StringBuilder _generalFileString = new StringBuilder();

        /// <summary>
        /// Maps each OID node already written to its MIB name; it is used to reject a duplicate OID
        /// or name and to fill the parent name in each "{ parent subId }" clause. Only OID nodes,
        /// the two module identities and table entries are recorded, never OBJECT-TYPE objects, so
        /// only those can serve as a parent name.
        /// </summary>
        private readonly Dictionary<QualeliaSnmpOid, string> _processedOids = new Dictionary<QualeliaSnmpOid, string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is generated here; output exists only after Generate runs.
        /// </summary>
        public QualeliaSnmpMibGenerator(QualeliaSnmp qualeliaSnmp)
        {
            _qualeliaSnmp = qualeliaSnmp;
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Name of the MIB file for general qualelia MIB
        /// </summary>
        public string GeneralMibFilename => "QUALELIA-GENERAL-MIB.TXT";
        /// <summary>
        /// Name of the MIB file for your qualelia product
        /// </summary>
        public string ProductMibFilename => $"QUALELIA-PRODUCT-{_qualeliaSnmp.QualeliaProductId.ToString().ToUpper()}-MIB.TXT";

        /// <summary>
        /// Date of the last modification of qualelia MIB file structure
        /// </summary>
        public string QualeliaModuleIdentityLastUpdated => "201706270000Z";

        #endregion

        #region Public methods

        /// <summary>
        /// Clears the output builders and the processed names; _userObjects and _tableObjects are
        /// reassigned by Generate right after.
        /// </summary>
        private void Reset()
        {
            _allObjects = null;
            _currentOutputString = null;
            _generalFileString.Clear();
            _productFileString.Clear();
            _processedOids.Clear();
        }

        /// <summary>
        /// Generate MIB file contents
        /// </summary>
        public void Generate()
        {
            // Required for repeated calls: without clearing _processedOids, a second run would hit
            // the "already processed" checks in AddOid at the first OID.
            Reset();

            _allObjects = _qualeliaSnmp.GetListOfAllObjects();
            // Table columns are excluded here because AddTableObjects writes them with their table
            // and entry.
            _userObjects = _allObjects.Where(obj => !obj.IsPartOfTable && obj.Oid.StartsWith(_qualeliaSnmp.OidQualeliaProductSpecific)).ToList();
            _tableObjects = _qualeliaSnmp.GetListOfAllTables();

            // 1) General MIB

            _currentOutputString = _generalFileString;

            // 1.1) Header
            AddGeneralHeader();

            // 1.2) Oids
            AddGeneralOids();
            // 1.3) Objects
            AddGeneralObjects();
            // 1.4) Tail
            AddTail();


            // 2) Product MIB

            _currentOutputString = _productFileString;

            // 2.1) Header
            AddProductHeader();
            // 2.2) User data types
            AddUserDataTypes();

            // 2.3) Oids
            AddProductOids();
            // Writes the intermediate OID nodes above each user object. It must follow
            // AddProductOids, because each chain ends at the product-specific branch registered
            // there, and it must precede AddUserObjects, which reads the parent names from
            // _processedOids.
            AddUserOids();

            // 2.4) Objects
            AddProductObjects();
            AddUserObjects();
            // Tables come last; they write any missing parent OIDs themselves and register each
            // entry name before writing the column objects that refer to it.
            AddTableObjects();

            // 2.5) Tail
            AddTail();

            // Runs after both passes so the normalization covers every line, including the tabs
            // inside the literal text written by the helpers.
            DoGenerationPostProcessing(_generalFileString);
            DoGenerationPostProcessing(_productFileString);
        }

        /// <summary>
        /// Works in place: "\tSYNTAX" becomes four spaces plus "SYNTAX", and the CRLF line breaks
        /// that AppendLine produces where the newline is CRLF become bare LF.
        /// </summary>
        private static void DoGenerationPostProcessing(StringBuilder sb)
        {
            // 1) Replace tabs with 4 spaces
            sb.Replace("\t", new string(' ', 4));

            // 2) Remove extra CRs
            sb.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Returns the post-processed text; it is empty until Generate has run.
        /// </summary>
        public string ProductFileString => _productFileString.ToString();

        public string GeneralFileString => _generalFileString.ToString();

        /// <summary>
        /// Writes both builders as they stand, so Generate should run first; CreateDirectory does
        /// nothing if the directory already exists.
        /// </summary>
        public void SaveToFile(string dir)
        {
            Directory.CreateDirectory(dir);

            var generalFilename = Path.Combine(dir, GeneralMibFilename);
            var productFilename = Path.Combine(dir, ProductMibFilename);

            CreateFileFromString(_generalFileString, generalFilename);
            CreateFileFromString(_productFileString, productFilename);
        }

        public static void CreateFileFromString(StringBuilder sb, string fullPath)
        {
            CreateFileFromString(sb.ToString(), fullPath);
        }

        /// <summary>
        /// Removes any existing file, then writes the text as ASCII; the ASCII encoder replaces any
        /// non-ASCII character, for example one in a description, with '?'.
        /// </summary>
        public static void CreateFileFromString(string str, string fullPath)
        {
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            File.WriteAllText(fullPath, str, Encoding.ASCII);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Writes the general module preamble: banner comments, the module name, imports, the
        /// MODULE-IDENTITY for the root OID, and the two floating-point textual conventions that
        /// the product module imports.
        /// </summary>
        private void AddGeneralHeader()
        {
            AddComment("*****************************************************************");
            AddComment("Example Automation GmbH");
            AddComment("this MIB file was autogenerated by qualeliaSnmp library");
            AddComment("this is the common MIB file for all qualelia products");
            AddComment("*****************************************************************");
            AddLine();

            // "QUALELIA-GENERAL-MIB.TXT" gives the module name "QUALELIA-GENERAL-MIB", which has
            // to match the FROM clause written in AddProductHeader.
            AddLine(Path.GetFileNameWithoutExtension(GeneralMibFilename) + " DEFINITIONS::= BEGIN");
            AddLine();

            AddLine("IMPORTS");
            AddLine("\tMODULE-IDENTITY,");
            AddLine("\tOBJECT-TYPE,");
            AddLine("\tGauge32,");
            AddLine("\tInteger32,");
            AddLine("\tTimeTicks,");
            AddLine("\tenterprises");
            AddLine("\t\tFROM SNMPv2-SMI");
            AddLine("\tTEXTUAL-CONVENTION,");
            AddLine("\tDateAndTime,");
            AddLine("\tTruthValue");
            AddLine("\t\tFROM SNMPv2-TC;");
            AddLine();

            var oidQualeliaRoot = _qualeliaSnmp.OidQualeliaRoot;
            var mibName = _qualeliaSnmp.GetMibName(oidQualeliaRoot);
            // Registers the root's name so the product identity, and any OID directly below the
            // root, can name it as parent.
            _processedOids[oidQualeliaRoot] = mibName;

            AddLine($"{mibName} MODULE-IDENTITY");
            AddLine($"\tLAST-UPDATED \"{QualeliaModuleIdentityLastUpdated}\"");
            AddCompanyInfo();
            AddLine("\tDESCRIPTION");
            AddLine("\t\t\"The MIB module for all qualelia products.\"");
            AddLine($"\tREVISION \"{QualeliaModuleIdentityLastUpdated}\"");
            AddLine("\tDESCRIPTION");
            AddLine("\t\t\"The latest version of this MIB module.\"");
            AddLine("\tREVISION \"201611170000Z\"");
            AddLine("\tDESCRIPTION");
            AddLine("\t\t\"The initial version of this MIB module.\"");
            AddLine("\t::= { enterprises 45120}");
            AddLine();


            AddLine("Float32TC ::= TEXTUAL-CONVENTION");
            AddLine("\tSTATUS current");
            AddLine("\tDESCRIPTION \t\"This type represents a 32-bit (4-octet) IEEE");
            AddLine("\t\tfloating - point number in binary interchange format.\"");
            AddLine("\tREFERENCE \t\"IEEE Standard for Floating-Point Arithmetic, ");
            AddLine("\t\tStandard 754 - 2008\"");
            AddLine("\tSYNTAX \tOCTET STRING(SIZE(4))");
            AddLine();

            AddLine("Float64TC ::= TEXTUAL-CONVENTION");
            AddLine("\tSTATUS current");
            AddLine("\tDESCRIPTION \t\"This type represents a 64-bit (8-octet) IEEE");
            AddLine("\t\tfloating - point number in binary interchange format.\"");
            AddLine("\tREFERENCE \t\"IEEE Standard for Floating-Point Arithmetic, ");
            AddLine("\t\tStandard 754 - 2008\"");
            AddLine("\tSYNTAX \tOCTET STRING(SIZE(8))");
            AddLine();
        }

        private void AddCompanyInfo()
        {
            AddLine("\tORGANIZATION \"Example Automation GmbH\"");
            AddLine("\tCONTACT-INFO");
            AddLine("\t   \"Address");
            AddLine("\t\tSample Street 1");
            AddLine("\t\tDE-00000 Sampletown");
            AddLine();
            AddLine("\t\tPostal address");
            AddLine("\t\tPostfach 0000");
            AddLine("\t\tDE-00001 Sampletown");
            AddLine();
            AddLine("\t\tPhone: +49(000)00000-00");
            AddLine("\t\tEmail: support@vendor.example\"");
        }

        /// <summary>
        /// Mirrors AddGeneralHeader for the product module: it imports the root name and the float
        /// conventions from the general module and places the product identity under the root.
        /// </summary>
        private void AddProductHeader()
        {
            AddComment("*****************************************************************");
            AddComment("Example Automation GmbH");
            AddComment("this MIB file was autogenerated by qualeliaSnmp library");
            AddComment($"this is the MIB file for qualelia product {_qualeliaSnmp.QualeliaProductId.DisplayName()}");
            AddComment("*****************************************************************");
            AddLine();

            AddLine(Path.GetFileNameWithoutExtension(ProductMibFilename) + " DEFINITIONS::= BEGIN");
            AddLine();

            AddLine("IMPORTS");
            AddLine("\tMODULE-IDENTITY,");
            AddLine("\tOBJECT-TYPE,");
            AddLine("\tGauge32,");
            AddLine("\tInteger32,");
            AddLine("\tTimeTicks,");
            AddLine("\tenterprises");
            AddLine("\t\tFROM SNMPv2-SMI");
            AddLine("\tTEXTUAL-CONVENTION,");
            AddLine("\tDateAndTime,");
            AddLine("\tTruthValue");
            AddLine("\t\tFROM SNMPv2-TC");
            AddLine("\tqualelia,");
            AddLine("\tFloat32TC,");
            AddLine("\tFloat64TC");
            AddLine("\t\tFROM QUALELIA-GENERAL-MIB;");
            AddLine();

            var oidQualeliaProduct = _qualeliaSnmp.OidQualeliaProduct;
            var mibName = _qualeliaSnmp.GetMibName(oidQualeliaProduct);
            // Taken once so that LAST-UPDATED and REVISION carry the same stamp; it changes on
            // every Generate call, so the product output differs between runs.
            var dt = DateTime.UtcNow;

            _processedOids[oidQualeliaProduct] = mibName;

            AddLine($"{mibName} MODULE-IDENTITY");
            AddLine($"\tLAST-UPDATED \"{dt:yyyyMMddHHmm}Z\"");
            AddCompanyInfo();
            AddLine("\tDESCRIPTION");
            AddLine($"\t\t\"The MIB module for {_qualeliaSnmp.QualeliaProductId.DisplayName()}.\"");
            AddLine($"\tREVISION \"{dt:yyyyMMddHHmm}Z\"");
            AddLine("\tDESCRIPTION");
            AddLine("\t\t\"The latest version of this MIB module.\"");
            // The parent is written by name from _processedOids, which only works after
            // AddGeneralHeader has registered the root; the sub-id is the last component of the
            // product OID.
            AddLine($"\t::= {{ {_processedOids[_qualeliaSnmp.OidQualeliaRoot]} {_qualeliaSnmp.OidQualeliaProduct.GetLeastSignificantSubId()} }}");
            AddLine();
        }

        /// <summary>
        /// Writes one textual convention per registered enum type, before any object whose syntax
        /// may use it.
        /// </summary>
        private void AddUserDataTypes()
        {
            var dts = _qualeliaSnmp.GetAllRegisteredEnumDataTypes();

            foreach (var dt in dts)
            {
                AddUserDataType(dt.Value);
            }
        }

        private void AddUserDataType(QualeliaSnmpEnumDataTypeEntry et)
        {
            var values = new StringBuilder();
            // Values are sorted by key, so {2:"off", 1:"on"} gives the lines "on(1)," and
            // "off(2),". The TrimEnd below strips the last comma and line break, and AddLine then
            // adds back a single newline.
            foreach (var kvp in et.Values.OrderBy(kvp=>kvp.Key))
            {
                values.AppendLine($"\t\t\t{kvp.Value}({kvp.Key}),");
            }
            var valuesStr = values.ToString();
            valuesStr = valuesStr.TrimEnd(',', '\r', '\n');

            AddLine($"{et.Fullname} ::= TEXTUAL-CONVENTION");
            AddLine($"\tSTATUS current");
            AddLine($"\tDESCRIPTION \t\"{et.Description}\"");
            AddLine($"\tSYNTAX \tINTEGER {{");
            AddLine(valuesStr);
            AddLine($"\t\t}}");
            AddLine();
        }

        /// <summary>
        /// Writes the library's own branch node; it must have metadata or AddOid throws.
        /// </summary>
        private void AddGeneralOids()
        {
            AddComment("*****   OIDs *****");
            AddLine();

            // Oid for renviMex
            AddOid(_qualeliaSnmp.OidRenviMex);
        }

        /// <summary>
        /// Writes the three fixed product branches, which all need metadata; each one's parent must
        /// already be registered when it is written.
        /// </summary>
        private void AddProductOids()
        {
            AddComment("*****   OIDs *****");
            AddLine();
            AddComment($"Currently selected product is {_qualeliaSnmp.QualeliaProductId}");
            AddLine();

            // Oid for general qualelia SNMP product branch
            AddOid(_qualeliaSnmp.OidQualeliaProductGeneral);
            // Oid for product licensing branch
            AddOid(_qualeliaSnmp.OidQualeliaProductGeneralLicensing);
            // Oid for qualelia SNMP product-specific branch
            AddOid(_qualeliaSnmp.OidQualeliaProductSpecific);
        }

        /// <summary>
        /// Starts from each object's parent rather than the object itself, since objects are
        /// written as OBJECT-TYPE blocks and not as OID nodes.
        /// </summary>
        private void AddUserOids()
        {
            // Oids for user objects and their parents
            foreach (var userOid in _userObjects)
            {
                AddOidAndItsParents(userOid.Oid.GetParent());
            }
        }

        /// <summary>
        /// Recurses upward until it reaches an OID already in _processedOids, then writes the
        /// missing nodes on the way back down, so a parent always comes before its child. Reaching
        /// a null parent means no registered ancestor exists, which raises ArgumentNullException.
        /// </summary>
        private void AddOidAndItsParents(QualeliaSnmpOid oid)
        {
            if (oid == null)
            {
                throw new ArgumentNullException(nameof(oid));
            }
            // This also skips the work when several user objects share a parent.
            if (_processedOids.ContainsKey(oid))
            {
                return;
            }

            AddOidAndItsParents(oid.GetParent());

            var metadata = _qualeliaSnmp.GetOidMetadata(oid) ?? new QualeliaSnmpOidMetadata(oid, null, null, null);

            var suffixOid = _qualeliaSnmp.GetOidSuffixForFullOid(oid);

            // An unnamed node gets a generated name: with product-specific branch name "p" and
            // suffix 3.1, the result is "p-3-1".
            if (string.IsNullOrWhiteSpace(metadata.MibName))
            {
                metadata.MibName = $"{_qualeliaSnmp.GetMibName(_qualeliaSnmp.OidQualeliaProductSpecific)}-{OidToStringWithHyphens(suffixOid)}";
            }

            // Generate an oid
            AddOid(oid, metadata.MibName, metadata.MibDescription);
        }

        /// <summary>
        /// Writes every object under the library branch, without filtering out table members; each
        /// one needs metadata, or AddObject throws.
        /// </summary>
        private void AddGeneralObjects()
        {
            AddComment("*****   Objects   *****");
            AddLine();

            var objs = _allObjects.Where(obj => obj.Oid.StartsWith(_qualeliaSnmp.OidRenviMex)).ToList();

            AddComment($"Library general objects (count = {objs.Count}):");
            AddLine();
            foreach (var obj in objs)
            {
                AddObject(obj);
            }
            AddLine();
        }

        /// <summary>
        /// Same as AddGeneralObjects, for the product's general branch.
        /// </summary>
        private void AddProductObjects()
        {
            AddComment("*****   Objects   *****");
            AddLine();

            var objs = _allObjects.Where(obj => obj.Oid.StartsWith(_qualeliaSnmp.OidQualeliaProductGeneral)).ToList();

            AddComment($"Product general objects (count = {objs.Count}):");
            AddLine();
            foreach (var obj in objs)
            {
                AddObject(obj);
            }
            AddLine();
        }

        /// <summary>
        /// Unlike AddObject(obj), missing metadata is allowed here: the name falls back to a
        /// generated one and the description to an empty string.
        /// </summary>
        private void AddUserObjects()
        {
            AddComment($"Product-specific objects (count = {_userObjects.Count}):");
            AddLine();
            foreach (var obj in _userObjects)
            {
                // Check that it is a user object (leaf of the tree)
                if (_userObjects.Where(suboid => suboid.Oid.StartsWith(obj.Oid)).Count() > 1)
                {
                    // The count includes obj itself, so more than one match means another user
                    // object lies beneath it; objects at X and X.1 would make X fail.
                    throw new InvalidOperationException($"An object '{obj}' is not a leaf of the object tree.");
                }

                // Built from the object's suffix below the product-specific branch: suffix 2.5
                // becomes "2-5".
                var expectedObjName = OidToStringWithHyphens(obj.OidSuffix);

                var md = _qualeliaSnmp.GetOidMetadata(obj.Oid) ?? new QualeliaSnmpOidMetadata(obj.Oid, null, null, null);

                if (string.IsNullOrWhiteSpace(md.MibName))
                {
                    md.MibName = $"{_qualeliaSnmp.GetMibName(_qualeliaSnmp.OidQualeliaProductSpecific)}-{expectedObjName}";
                }

                // The parent name must have been registered by AddUserOids; a missing key makes
                // the dictionary indexer throw KeyNotFoundException.
                AddObject(obj.Oid, md.MibName, obj.GetMibSyntaxString(), md.MibDescription ?? "",
                    _processedOids[obj.Oid.GetParent()],
                    obj.Oid.GetLeastSignificantSubId());
            }
        }

        /// <summary>
        /// For each table with columns, writes in turn the table node, its entry node with INDEX,
        /// the entry's SEQUENCE type, and then the column and index objects.
        /// </summary>
        private void AddTableObjects()
        {
            AddComment($"Table objects (count = {_tableObjects.Count}):");
            AddLine();
            foreach (var table in _tableObjects)
            {
                // A table without columns produces nothing, not even its parent OIDs.
                if (table.Columns.Count == 0)
                {
                    continue;
                }

                var tableEntryName = table.GetEntryName();
                var entryDataType = table.GetEntryType();

                // Makes sure the chain above the table exists, so the lookup of the table's parent
                // name just below succeeds.
                AddOidAndItsParents(table.Oid.GetParent());

                // Add an OID for the table
                var oid = table.Oid;
                // Both the table and the entry are written as not-accessible; only the column
                // objects carry the default read-only access.
                AddObject(oid, table.MibName, table.GetSyntaxString(entryDataType),
                    table.MibDescription,
                    _processedOids[oid.GetParent()],
                    oid.GetLeastSignificantSubId(),
                    maxAccess: "not-accessible");

                // Add additional oid for the table's entry
                var entryOid = table.EntryOid;
                // The parent is given as the table's own name, because the table is written as an
                // object and so never enters _processedOids.
                AddObject(entryOid, tableEntryName, entryDataType,
                    $"Entry in {table.MibName}.",
                    table.MibName,
                    entryOid.GetLeastSignificantSubId(),
                    maxAccess: "not-accessible",
                    index: _qualeliaSnmp.GetMibName(table.IndexColumn?.Oid));
                // Registered so that each column, whose parent is the entry, finds its parent name
                // when AddObject looks it up.
                _processedOids[entryOid] = tableEntryName;

                // Columns are listed with trailing commas and the index column last without one,
                // the same order in which the objects are written below.
                AddLine($"{entryDataType} ::=");
                AddLine("\tSEQUENCE {");
                foreach (var c in table.Columns)
                {
                    AddLine($"\t\t{_qualeliaSnmp.GetMibName(c.Oid)} {c.GetMibSyntaxString()},");
                }
                AddLine($"\t\t{_qualeliaSnmp.GetMibName(table.IndexColumn?.Oid)} {table.IndexColumn?.GetMibSyntaxString()}");
                AddLine("\t}");
                AddLine();

                foreach (var c in table.Columns)
                {
                    AddObject(c);
                }
                AddObject(table.IndexColumn);
            }
        }

        /// <summary>
        /// Used for fixed branch OIDs, which must have metadata; without it there is no name to
        /// write.
        /// </summary>
        private void AddOid(QualeliaSnmpOid oid)
        {
            var metadata = _qualeliaSnmp.GetOidMetadata(oid);
            if (metadata == null)
            {
                throw new Exception($"No metadata found for OID '{oid}'");
            }
            AddOid(oid, metadata.MibName, metadata.MibDescription);
        }

        /// <summary>
        /// Takes the parent name and the last sub-id from the OID; the parent must already be
        /// registered.
        /// </summary>
        private void AddOid(QualeliaSnmpOid oid, string oidName, string comment = null)
        {
            AddOid(oid, oidName, _processedOids[oid.GetParent()], oid.GetLeastSignificantSubId(), comment);
        }

        /// <summary>
        /// Rejects a second definition of the same OID or name, and any name that fails
        /// IsAlphadigitalLowerCamelName, before recording the pair so that children can refer to
        /// it.
        /// </summary>
        private void AddOid(QualeliaSnmpOid oid, string oidName, string parent, uint littleId, string comment = null)
        {
            if (_processedOids.ContainsKey(oid))
            {
                throw new InvalidOperationException($"OID '{oid}' was already processed");
            }
            // ContainsValue scans all entries, so each check takes time in proportion to the OIDs
            // written so far.
            if (_processedOids.ContainsValue(oidName))
            {
                throw new InvalidOperationException($"OID with name '{oidName}' was already processed");
            }
            if (!IsAlphadigitalLowerCamelName(oidName))
            {
                throw new FormatException($"Wrong OID name '{oidName}'. " +
                               "It should consist only of english letters, digits, underscores and start with a lowercase letter.");
            }

            _processedOids[oid] = oidName;

            AddComment($"OID {oid}");
            AddComment(comment);
            // Name "sensors", parent "prod" and sub-id 3 give "sensors OBJECT IDENTIFIER ::= {
            // prod 3 }".
            AddLine($"{oidName} OBJECT IDENTIFIER ::= {{ {parent} {littleId} }}");
            AddLine();
        }

        /// <summary>
        /// Looks up metadata when none is passed and throws if there is none; the parent name and
        /// sub-id come from the object's OID.
        /// </summary>
        private void AddObject(QualeliaSnmpObjectBase obj, QualeliaSnmpOidMetadata md = null, string comment = null)
        {
            if (md == null)
            {
                md = _qualeliaSnmp.GetOidMetadata(obj.Oid);
            }
            if (md == null)
            {
                throw new InvalidOperationException($"Cannot find metadata for an oid {obj.Oid}");
            }
            AddObject(obj.Oid, md.MibName, obj.GetMibSyntaxString(), md.MibDescription,
                _processedOids[obj.Oid.GetParent()],
                obj.Oid.GetLeastSignificantSubId(),
                comment);
        }

        /// <summary>
        /// Writes one OBJECT-TYPE block after checking its inputs: the description may be empty but
        /// not null, and the name must be lower camel. It does not add to _processedOids.
        /// </summary>
        private void AddObject(QualeliaSnmpOid oid, string objName, string syntax, string description,
            string parent, uint littleId, string comment = null, string maxAccess = "read-only", string index = null)
        {
            if (string.IsNullOrWhiteSpace(objName))
            {
                throw new ArgumentNullException(nameof(objName));
            }
            if (string.IsNullOrWhiteSpace(syntax))
            {
                throw new ArgumentNullException(nameof(syntax));
            }
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }
            if (string.IsNullOrWhiteSpace(parent))
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (!IsAlphadigitalLowerCamelName(objName))
            {
                throw new FormatException($"Wrong object name '{objName}'. " +
                               "It should consist only of english letters, digits, underscores and start with a lowercase letter.");
            }

            AddComment($"Object {oid}");
            AddComment(comment);

            AddLine($"{objName} OBJECT-TYPE");
            AddLine($"\tSYNTAX \t{syntax}");
            AddLine($"\tMAX-ACCESS \t{maxAccess}");
            AddLine("\tSTATUS \tcurrent");
            AddLine($"\tDESCRIPTION \t\"{description}\"");
            // Only table entries pass an index, which adds the INDEX clause.
            if (index != null)
            {
                AddLine($"\tINDEX \t{{ {index} }}");
            }
            AddLine($"\t::= \t{{ {parent} {littleId} }}");
            AddLine();
        }

        /// <summary>
        /// Lines start with "--", the ASN.1 comment marker; skipping null lets callers pass their
        /// optional comment arguments straight through.
        /// </summary>
        private void AddComment(string comment)
        {
            // Do not add if the comment is null
            if (comment == null)
            {
                return;
            }

            AddLine($"-- {comment}");
        }

        private void AddTail()
        {
            AddLine("END");
        }

        /// <summary>
        /// Appends to whichever builder Generate selected; the default argument produces a blank
        /// line.
        /// </summary>
        private void AddLine(string str = "")
        {
            _currentOutputString.AppendLine(str);
        }

        /// <summary>
        /// OID 3.1 gives "3-1"; a null OID gives null.
        /// </summary>
        private static string OidToStringWithHyphens(QualeliaSnmpOid oid)
        {
            if (oid == null)
            {
                return null;
            }

            return oid.ToString().Replace(".", "-");
        }

        #endregion

        #region Naming methods
        /// <summary>
        /// The first character must be a letter, and the rest letters, digits or hyphens: "a-1"
        /// passes, while "1a" and "a_b" fail.
        /// </summary>
        public static bool IsAlphadigitalName(string str)
        {
            return !string.IsNullOrWhiteSpace(str) && Regex.IsMatch(str, "^[a-zA-Z][a-zA-Z0-9-]*$");
        }

        /// <summary>
        /// Same rule, but with a lowercase first letter; every OID and object name written goes
        /// through this check.
        /// </summary>
        public static bool IsAlphadigitalLowerCamelName(string str)
        {
            return !string.IsNullOrWhiteSpace(str) && Regex.IsMatch(str, "^[a-z][a-zA-Z0-9-]*$");
        }

        public static bool IsAlphadigitalUpperCamelName(string str)
        {
            return !string.IsNullOrWhiteSpace(str) && Regex.IsMatch(str, "^[A-Z][a-zA-Z0-9-]*$");
        }

        /// <summary>
        /// Accepts ASCII letters only, so accented letters fail.
        /// </summary>
        public static bool IsEnglishLetter(char c)
        {
            return c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z';
        }

        public static bool IsEnglishLetterOrDigit(char c)
        {
            // char.IsDigit also accepts decimal digits outside ASCII.
            return IsEnglishLetter(c) || char.IsDigit(c);
        }

        public static bool IsEnglishLetterDigitOrHyphen(char c)
        {
            return IsEnglishLetterOrDigit(c) || c == '-';
        }

        /// <summary>
        /// Strips leading characters until an ASCII letter, lowercases that letter, and drops every
        /// later character that is not a letter or digit. The builder is created only when
        /// something changes, so an already valid name comes back unchanged. For "1Temp_value", the
        /// "1" is removed, "T" becomes "t" and "_" is dropped, giving "tempvalue"; a name with no
        /// letters becomes empty.
        /// </summary>
        public static string NormalizeObjectName(string objectName)
        {
            // The main purpose of this method is to make the name lower camel:
            // Starts with an english letter followed by english letters and digits

            if (string.IsNullOrEmpty(objectName))
            {
                return objectName;
            }

            StringBuilder sb = null;

            // 1) Remove non-letter chars from the beginning of the name
            while (objectName.Length > 0)
            {
                var firstChar = objectName[0];

                // Remove all non-alphabetic chars from the beginning of the name
                if (!IsEnglishLetter(firstChar))
                {
                    objectName = objectName.Substring(1);
                    continue;
                }

                // make lower camel
                if (char.IsUpper(firstChar))
                {
                    sb = new StringBuilder();
                    sb.Append(char.ToLower(firstChar));
                    break;
                }
                break;
            }


            // 2) Remove other chars from the name
            for (var i = 1; i < objectName.Length; ++i)
            {
                var c = objectName[i];
                if (!IsEnglishLetterOrDigit(c))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        // At the first invalid character, the builder starts from the valid prefix
                        // before it: "ab-c" copies "ab" and then appends "c".
                        sb.Append(objectName.Substring(0, i));
                    }
                    continue;
                }
                sb?.Append(c);
            }

            return sb != null ? sb.ToString() : objectName;
        }

        /// <summary>
        /// Validates a configured MIB name and returns the final name, or null for a null name. A
        /// plain name gets its first letter lowercased ("Temp" becomes "temp"). A name starting
        /// with QualeliaSnmpOidMetadata.ParentWildcard loses that character, gets its first letter
        /// uppercased and has the parent OID's MIB name put in front, so wildcard plus "temp" under
        /// parent "sensor" gives "sensorTemp"; that parent name must itself be valid lower camel.
        /// </summary>
        public static string CheckMibNameAndResolveWildcard(QualeliaSnmp qualeliaSnmp, QualeliaSnmpOid oid, string name)
        {
            if (name == null)
            {
                return null;
            }

            if (qualeliaSnmp == null)
            {
                throw new ArgumentNullException(nameof(qualeliaSnmp));
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new FormatException($"MIB name '{name}' cannot be blank");
            }

            var isParentWildcard = name[0] == QualeliaSnmpOidMetadata.ParentWildcard;

            var mibName = isParentWildcard ? name.Substring(1) : name;

            if (!IsAlphadigitalName(mibName))
            {
                throw new FormatException($"MIB name '{mibName}' is not a proper alphadigital name");
            }

            var firstChar = mibName[0];
            if (!IsEnglishLetter(firstChar))
            {
                throw new FormatException($"MIB name '{mibName}' should start with an english letter");
            }

            // Make MIB name camel or upper camel
            firstChar = isParentWildcard ? char.ToUpper(firstChar) : char.ToLower(firstChar);

            mibName = $"{firstChar}{mibName.Substring(1)}";

            var suffix = "";
            if (isParentWildcard)
            {
                var parent = oid?.GetParent();
                if (parent == null)
                {
                    throw new InvalidOperationException($"Cannot resolve a wildcard for the name '{name}' (OID = {oid}), because cannot get its parent");
                }
                suffix = qualeliaSnmp.GetMibName(parent);
                if (string.IsNullOrWhiteSpace(suffix))
                {
                    throw new InvalidOperationException($"Cannot resolve a wildcard for the name '{name}' (OID = {oid}), because its parent's name is null or blank");
                }
                if (!IsAlphadigitalLowerCamelName(suffix))
                {
                    throw new InvalidOperationException($"Cannot resolve a wildcard for the name '{name}' (OID = {oid}), because its parent's name {suffix} is not a valid mibName");
                }
            }

            return suffix + mibName;
        }

        /// <summary>
        /// Descriptions are written inside double-quoted DESCRIPTION strings, so double quotes
        /// become single quotes; null stays null.
        /// </summary>
        public static string NormalizeObjectDescription(string description)
        {
            return description?.Replace('"', '\'');
        }

        #endregion
    }
    #endregion
}
