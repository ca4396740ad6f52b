// Stand-in for IIS's configuration API (Microsoft.Web.Administration): ServerManager keeps IIS's
// configuration in the applicationHost.config file that the setting IIS_APPHOST_CONFIG names.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration {
    public sealed class ServerManager {
        private string strFile;
        private XDocument pDocument;

        public ServerManager() {
            // The file path comes from the IIS_APPHOST_CONFIG environment variable, while the real
            // ServerManager opens the machine's own applicationHost.config.
            strFile = Environment.GetEnvironmentVariable("IIS_APPHOST_CONFIG");
            pDocument = XDocument.Load(strFile);
        }

        private XElement AppHost {
            get { return pDocument.Root.Element("system.applicationHost"); }
        }

        public SiteCollection Sites {
            get { return new SiteCollection(AppHost.Element("sites")); }
        }

        public ConfigurationElementCollectionBase<ApplicationPool> ApplicationPools {
            get { return new ConfigurationElementCollectionBase<ApplicationPool>(AppHost.Element("applicationPools"), "add", "name", p => new ApplicationPool(p)); }
        }

        public Configuration GetApplicationHostConfiguration() {
            return new Configuration(pDocument.Root);
        }

        public void CommitChanges() {
            pDocument.Save(strFile);
        }
    }

    public sealed class Configuration {
        internal XElement pRoot;

        internal Configuration(XElement pRoot) {
            this.pRoot = pRoot;
        }

        public ConfigurationSection GetSection(string strPath) {
            return new ConfigurationSection(this, strPath, null);
        }

        public ConfigurationSection GetSection(string strPath, string strLocationPath) {
            return new ConfigurationSection(this, strPath, strLocationPath);
        }

        public string[] GetLocationPaths() {
            return pRoot.Elements("location").Select(p => (string)p.Attribute("path")).ToArray();
        }

        //the <location> of that path, created when bCreate and absent
        internal XElement Location(string strLocationPath, bool bCreate) {
            if(strLocationPath == null)
                return pRoot;
            XElement pLocation = pRoot.Elements("location").FirstOrDefault(p => string.Equals((string)p.Attribute("path"), strLocationPath, StringComparison.OrdinalIgnoreCase));
            if(pLocation == null && bCreate)
                pRoot.Add(pLocation = new XElement("location", new XAttribute("path", strLocationPath)));
            return pLocation;
        }

        //the element at the path "a/b/c" below pScope, created when bCreate and absent
        internal static XElement Find(XElement pScope, string strPath, bool bCreate) {
            foreach(string strPart in strPath.Split('/')) {
                if(pScope == null)
                    break;
                XElement pChild = pScope.Element(strPart);
                if(pChild == null && bCreate)
                    pScope.Add(pChild = new XElement(strPart));
                pScope = pChild;
            }
            return pScope;
        }

        //the section in force at a location: its own, else its nearest parent's, else the global one
        internal XElement InForce(string strPath, string strLocationPath) {
            for(string strLocation = strLocationPath; strLocation != null; ) {
                XElement pSection = Find(Location(strLocation, false), strPath, false);
                if(pSection != null)
                    return pSection;
                int iIndex = strLocation.LastIndexOf('/');
                strLocation = (iIndex < 0) ? null : strLocation.Substring(0, iIndex);
            }
            // A section found nowhere yields an empty detached element here; the real API throws
            // for a section path that has no declaration in the schema.
            return Find(pRoot, strPath, false) ?? new XElement(strPath.Substring(strPath.LastIndexOf('/') + 1));
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement {
        private Configuration pConfig;
        private string strPath;
        private string strLocationPath;

        internal ConfigurationSection(Configuration pConfig, string strPath, string strLocationPath) : base(pConfig.InForce(strPath, strLocationPath)) {
            this.pConfig = pConfig;
            this.strPath = strPath;
            this.strLocationPath = strLocationPath;
        }

        //the first write to an inherited section copies it into the location
        internal override XElement Writable() {
            XElement pScope = pConfig.Location(strLocationPath, true);
            XElement pOwn = Configuration.Find(pScope, strPath, false);
            if(pOwn == null) {
                // The whole inherited section, attributes and children, is copied into the
                // location; the real API writes only the values set there and leaves the rest
                // inherited.
                pOwn = new XElement(pElement);
                int iIndex = strPath.LastIndexOf('/');
                (iIndex < 0 ? pScope : Configuration.Find(pScope, strPath.Substring(0, iIndex), true)).Add(pOwn);
            }
            return pElement = pOwn;
        }

        //removes the section from the location, and what it leaves empty
        public void RevertToParent() {
            XElement pOwn = Configuration.Find(pConfig.Location(strLocationPath, false), strPath, false);
            if(strLocationPath == null || pOwn == null)
                return;
            while(pOwn.Parent != pConfig.pRoot && pOwn.Parent.Elements().Count() == 1)
                pOwn = pOwn.Parent;
            pOwn.Remove();
            pElement = pConfig.InForce(strPath, strLocationPath);
        }
    }
}
