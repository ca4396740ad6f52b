// Stand-in for IIS's configuration API (Microsoft.Web.Administration): configuration elements,
// sections and collections over the XML of an applicationHost.config file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration {
    public class ConfigurationElement {
        static readonly string[] BoolNames = { "enabled", "allowUnlisted", "allowed", "enableReverseDns", "exactDestination", "serverAutoStart", "enable32BitAppOnWin64" };
        static readonly Dictionary<string, string[]> EnumNames = new Dictionary<string, string[]> {
            { "resourceType", new[] { "File", "Directory", "Either", "Unspecified" } },
            { "requireAccess", new[] { "None", "Read", "Write", "Script", "Execute" } } };
        static readonly Dictionary<string, int> AccessFlags = new Dictionary<string, int> {
            { "None", 0 }, { "Read", 1 }, { "Write", 2 }, { "Execute", 4 }, { "Source", 16 }, { "Script", 512 } };
        //IIS's own defaults of the attributes that its schema gives one
        static readonly Dictionary<string, string> Defaults = new Dictionary<string, string> {
            { "accessPolicy", "Read" }, { "resourceType", "Unspecified" }, { "requireAccess", "Script" }, { "allowUnlisted", "true" },
            { "serverAutoStart", "true" }, { "maxConnections", "4294967295" }, { "maxBandwidth", "4294967295" }, { "connectionTimeout", "00:02:00" } };

        internal XElement pElement;

        internal ConfigurationElement(XElement pElement) {
            this.pElement = pElement;
        }

        //the element that a write changes
        internal virtual XElement Writable() {
            return pElement;
        }

        public object this[string strName] {
            get { return GetAttributeValue(strName); }
            set { SetAttributeValue(strName, value); }
        }

        public ConfigurationAttributeCollection Attributes {
            get { return new ConfigurationAttributeCollection(this); }
        }

        public ConfigurationAttribute GetAttribute(string strName) {
            return new ConfigurationAttribute(GetAttributeValue(strName));
        }

        /// <summary>
        /// Only the names in BoolNames come back as bool, statusCode comes back as a long, and the
        /// enum and flag names come back as an int. Every other attribute comes back as its raw
        /// string, and one that is absent with no entry in Defaults comes back as an empty string.
        /// The real API instead types each attribute and supplies its default from the IIS schema.
        /// </summary>
        public object GetAttributeValue(string strName) {
            string strDefault;
            string strValue = (string)pElement.Attribute(strName) ?? (Defaults.TryGetValue(strName, out strDefault) ? strDefault : "");
            if(BoolNames.Contains(strName))
                return strValue.Trim().ToLower() == "true";
            if(strName == "statusCode")
                return Convert.ToInt64(strValue);
            if(strName == "accessPolicy" || EnumNames.ContainsKey(strName))
                return ParseEnum(strName, strValue);
            return strValue;
        }

        public void SetAttributeValue(string strName, object pValue) {
            string strValue = (pValue is bool) ? pValue.ToString().ToLower() : Convert.ToString(pValue);
            if(strName == "accessPolicy") {
                int iFlags = ParseEnum(strName, strValue);
                strValue = string.Join(", ", AccessFlags.Where(p => p.Value != 0 && (iFlags & p.Value) != 0).Select(p => p.Key));
                if(strValue.Length == 0)
                    strValue = "None";
            } else if(EnumNames.ContainsKey(strName)) {
                strValue = EnumNames[strName][ParseEnum(strName, strValue)];
            }
            Writable().SetAttributeValue(strName, strValue);
        }

        //a flags or enum value written as names ("Read, Script") or as a number
        static int ParseEnum(string strName, string strValue) {
            int iValue = 0;
            foreach(string strPart in strValue.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0)) {
                int iPart;
                if(int.TryParse(strPart, out iPart))
                    iValue |= iPart;
                else if(strName == "accessPolicy")
                    iValue |= AccessFlags[strPart];
                else
                    iValue = Array.IndexOf(EnumNames[strName], strPart);
            }
            return iValue;
        }

        public ConfigurationElementCollection GetCollection() {
            return new ConfigurationElementCollection(this, null);
        }

        public ConfigurationElementCollection GetCollection(string strName) {
            return new ConfigurationElementCollection(this, strName);
        }

        //a child element, created when absent
        internal XElement Child(string strName) {
            XElement pChild = pElement.Element(strName);
            if(pChild == null)
                pElement.Add(pChild = new XElement(strName));
            return pChild;
        }
    }

    public sealed class ConfigurationAttribute {
        public object Value { get; private set; }

        internal ConfigurationAttribute(object pValue) {
            Value = pValue;
        }
    }

    public sealed class ConfigurationAttributeCollection {
        private ConfigurationElement pOwner;

        internal ConfigurationAttributeCollection(ConfigurationElement pOwner) {
            this.pOwner = pOwner;
        }

        public ConfigurationAttribute this[string strName] {
            get { return pOwner.GetAttribute(strName); }
        }
    }

    //the items of an element, or of its child element strChild
    public sealed class ConfigurationElementCollection : IEnumerable<ConfigurationElement> {
        private ConfigurationElement pOwner;
        private string strChild;

        internal ConfigurationElementCollection(ConfigurationElement pOwner, string strChild) {
            this.pOwner = pOwner;
            this.strChild = strChild;
        }

        private XElement Scope(bool bWrite) {
            XElement pScope = bWrite ? pOwner.Writable() : pOwner.pElement;
            if(strChild == null)
                return pScope;
            XElement pChild = pScope.Element(strChild);
            if(pChild == null && bWrite)
                pScope.Add(pChild = new XElement(strChild));
            return pChild;
        }

        private List<XElement> Items(bool bWrite = false) {
            XElement pScope = Scope(bWrite);
            // Every child element counts as an item here, clear and remove tags included, while
            // the real collection applies those tags and lists only the items left in force.
            return (pScope == null) ? new List<XElement>() : pScope.Elements().ToList();
        }

        public int Count {
            get { return Items().Count; }
        }

        public ConfigurationElement this[int iIndex] {
            get { return new ConfigurationElement(Items()[iIndex]); }
        }

        public IEnumerator<ConfigurationElement> GetEnumerator() {
            return Items().Select(p => new ConfigurationElement(p)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public ConfigurationElement CreateElement(string strName) {
            return new ConfigurationElement(new XElement(strName));
        }

        public void Add(ConfigurationElement pItem) {
            Scope(true).Add(pItem.pElement);
        }

        public void AddAt(int iIndex, ConfigurationElement pItem) {
            List<XElement> arrItems = Items(true);
            if(iIndex < arrItems.Count)
                arrItems[iIndex].AddBeforeSelf(pItem.pElement);
            else
                Scope(true).Add(pItem.pElement);
        }

        public void Remove(ConfigurationElement pItem) {
            int iIndex = Items().IndexOf(pItem.pElement);
            if(iIndex >= 0)
                RemoveAt(iIndex);
        }

        public void RemoveAt(int iIndex) {
            Items(true)[iIndex].Remove();
        }

        public void Clear() {
            Scope(true).RemoveNodes();
        }
    }
}
