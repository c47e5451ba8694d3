/*
 * A test-mode wizard model driven by an XML definition file. The constructor loads the root's add
 * elements into Settings and the CDATA of the setup element into scenarioScript. Typed properties
 * then parse those settings, falling back to defaults for missing values.
 * DetermineStartingDatabaseVersion builds the test database through TestScenario before running
 * the base logic. Scripts come from a directory beside the test file, which is zipped in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Linq;
using WinRecs.Updater.Content;
using WinRecs.Updater.Tasks;
using LORLANIX.Utils;
using LORLANIX.Utils.Logging;
using LORLANIX.Zipper;

namespace WinRecs.Updater.Model
{
    public class TestWizardModel : WizardModel
    {
        public enum VersionTableSchemaType { None, New, Old };
        
        private readonly string testFilePath;
        public string scenarioScript;

        public TestWizardModel(string testFilePath) : base()
        {
            this.testFilePath = testFilePath;
            InitializeTestDefinition();
        }

        public override bool IsTestMode
        {
            get { return true; }
        }

        public override string WizardCaption
        {
            get
            {
                return string.Format("{0} - TEST MODE - {1}", base.WizardCaption, TestName);
            }
        }

        public override string DatabaseName
        {
            get
            {
                return string.Format("TEST_WR3DBU_{0}", TestName);
            }
            // Assignments are ignored, so the name always follows TestName. A missing TestName
            // leaves only the TEST_WR3DBU_ prefix.
            set
            {
            }
        }
        
        public NameValueCollection Settings { get; set; }

        public string TestFilePath { get { return testFilePath; } }

        public string TestFileDirectory { get { return Path.GetDirectoryName(testFilePath); } }

        public string TestName { get { return Settings["TestName"]; } }

        public bool UseExistingDatabase
        {
            get
            {
                return ParseBoolean("UseExistingDatabase");
            }
        }

        public Version ClientVersion
        {
            get
            {
                return ParseVersion("ClientVersion");
            }
        }

        public Version DatabaseVersion
        {
            get
            {
                return ParseVersion("DatabaseVersion");
            }
        }

        public bool CreateVersionTable
        {
            get
            {
                return ParseBoolean("CreateVersionTable");
            }
        }

        public VersionTableSchemaType VersionTableSchema
        {
            get
            {
                return ParseEnum<VersionTableSchemaType>("VersionTableSchema", VersionTableSchemaType.None);
            }
        }

        private Version ParseVersion(string propertyName)
        {
            // A missing setting passes null and an invalid one fails to parse; both fall back to
            // 0.0. A two-part value such as 3.5 leaves Build and Revision at -1.
            string value = Settings.Get(propertyName);
            try
            {
                return new Version(value);
            }
            catch 
            {
                return new Version(0,0);
            }
        }

        private bool ParseBoolean(string propertyName, bool defaultValue = false)
        {
            bool result;
            // TryParse accepts only true or false, in any case. Anything else, including a missing
            // key, gives defaultValue.
            if (!bool.TryParse(Settings.Get(propertyName), out result))
            {
                result = defaultValue;
            }

            return result;
        }

        private TEnum ParseEnum<TEnum>(string propertyName, TEnum defaultValue) where TEnum : struct
        {
            string value = Settings.Get(propertyName);
            // A missing key gives the default. A present value parses case-insensitively, so old
            // maps to Old, and an unknown name throws.
            if (value == null)
                return defaultValue;

            return (TEnum)Enum.Parse(typeof(TEnum), value, true);
        }

        private void InitializeTestDefinition()
        {
            try
            {
                Settings = new NameValueCollection();

                XDocument doc = XDocument.Load(TestFilePath);
                foreach (XElement setting in doc.Root.Elements("add"))
                {
                    string key = setting.Attribute("key").Value;
                    string value = setting.Attribute("value").Value;

                    // Add keeps duplicates: two entries for one key make Get return both values
                    // joined by a comma.
                    Settings.Add(key, value);
                }

                // The first node under setup must be CDATA. Otherwise the cast throws and lands in
                // the catch below, like any other load error.
                var setupNode = (XCData)doc.Root.Element("setup").FirstNode;
                scenarioScript = setupNode.Value;
            }
            catch (Exception ex)
            {
                throw Log.Exception(ex);
            }

        }

        public IEnumerable<string> Scenario
        {
            get
            {
                // Splits the script into batches at lines that hold only GO, ignoring case and
                // surrounding spaces, and skips empty batches. The iterator is lazy, so each
                // enumeration re-reads scenarioScript. For example, the lines a, GO, go, b yield
                // two batches, a and b.
                using (StringReader reader = new StringReader(scenarioScript))
                {
                    StringBuilder buffer = new StringBuilder();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                        {
                            string scriptEntry = buffer.ToString();
                            buffer.Clear();
                            if (!string.IsNullOrWhiteSpace(scriptEntry))
                                yield return scriptEntry;
                        }
                        else
                        {
                            buffer.AppendLine(line);
                        }
                    }

                    {
                        string scriptEntry = buffer.ToString();
                        buffer.Clear();
                        if (!string.IsNullOrWhiteSpace(scriptEntry))
                            yield return scriptEntry;
                    }
                }
            }
        }

        public override void DetermineStartingDatabaseVersion()
        {
            IDbConnection serverConnection = GetDatabaseConnection(false);
            IDbConnection databaseConnection = GetDatabaseConnection(true);

            // Setup runs before the base call, so the test database and any version row already
            // exist when it runs.
            TestScenario testScenario = new TestScenario(serverConnection, databaseConnection, this);
            testScenario.InitializeTestScenario();

            base.DetermineStartingDatabaseVersion();
        }

        protected override IVersionedScriptEnumerator GetScriptEnumerator()
        {
           // For a test file tests\t1.xml, the scripts are read from the directory tests\t1.
           string dir = Path.Combine(TestFileDirectory, Path.GetFileNameWithoutExtension(TestFilePath));
           MemoryStream buffer = new MemoryStream();
           new ZipPackager().ZipDirectory(dir, buffer);
           // Rewinds the stream after zipping so the repository reads the archive from its start.
           buffer.Position = 0;
           return new ScriptRepository().GetScriptEnumerator(buffer);
        }
    }
}
