// Stand-in for IIS's configuration API (Microsoft.Web.Administration): sites, applications,
// virtual directories, bindings and application pools of system.applicationHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration {
    public enum ObjectState { Starting, Started, Stopping, Stopped, Unknown }

    //the child elements strItem of pParent, found by index or by their attribute strKey
    public class ConfigurationElementCollectionBase<T> : IEnumerable<T> where T : ConfigurationElement {
        internal XElement pParent;
        private string strItem;
        private string strKey;
        private Func<XElement, T> pCreate;

        internal ConfigurationElementCollectionBase(XElement pParent, string strItem, string strKey, Func<XElement, T> pCreate) {
            this.pParent = pParent;
            this.strItem = strItem;
            this.strKey = strKey;
            this.pCreate = pCreate;
        }

        private List<T> Items() {
            return pParent.Elements(strItem).Select(pCreate).ToList();
        }

        public int Count {
            get { return Items().Count; }
        }

        public T this[int iIndex] {
            get { return Items()[iIndex]; }
        }

        public T this[string strName] {
            get { return Items().FirstOrDefault(p => string.Equals((string)p.GetAttributeValue(strKey), strName, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<T> GetEnumerator() {
            return Items().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site> {
        internal SiteCollection(XElement pSites) : base(pSites, "site", "name", p => new Site(p)) {
        }

        public Site Add(string strName, string strPhysicalPath, int iPort) {
            XElement pSite = new XElement("site", new XAttribute("name", strName), new XAttribute("id", this.Select(p => p.Id).DefaultIfEmpty(0).Max() + 1),
                new XElement("application", new XAttribute("path", "/"),
                    new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", strPhysicalPath))),
                new XElement("bindings", new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:" + iPort + ":"))));
            pParent.Add(pSite);
            return new Site(pSite);
        }

        public void Remove(Site pSite) {
            pSite.pElement.Remove();
        }
    }

    public sealed class Site : ConfigurationElement {
        internal Site(XElement pElement) : base(pElement) {
        }

        public string Name {
            get { return (string)this["name"]; }
        }

        public long Id {
            get { return Convert.ToInt64(this["id"]); }
        }

        public bool ServerAutoStart {
            get { return (bool)this["serverAutoStart"]; }
        }

        //kept with the site while this ServerManager lives, not in the file
        public ObjectState State {
            get { return (ObjectState)(pElement.Annotation(typeof(ObjectState)) ?? ObjectState.Started); }
        }

        public ObjectState Start() {
            return SetState(ObjectState.Started);
        }

        public ObjectState Stop() {
            return SetState(ObjectState.Stopped);
        }

        /// <summary>
        /// Nothing is started or stopped here: the real Start and Stop ask IIS to run or halt the
        /// site, while this only records the state, and a site never set reads as Started.
        /// </summary>
        private ObjectState SetState(ObjectState pState) {
            pElement.RemoveAnnotations(typeof(ObjectState));
            pElement.AddAnnotation(pState);
            return pState;
        }

        public SiteLimits Limits {
            get { return new SiteLimits(Child("limits")); }
        }

        public ConfigurationElementCollectionBase<Application> Applications {
            get { return new ConfigurationElementCollectionBase<Application>(pElement, "application", "path", p => new Application(p)); }
        }

        public BindingCollection Bindings {
            get { return new BindingCollection(Child("bindings")); }
        }
    }

    public sealed class SiteLimits : ConfigurationElement {
        internal SiteLimits(XElement pElement) : base(pElement) {
        }

        public long MaxConnections {
            get { return Convert.ToInt64(this["maxConnections"]); }
            set { this["maxConnections"] = value; }
        }

        public long MaxBandwidth {
            get { return Convert.ToInt64(this["maxBandwidth"]); }
            set { this["maxBandwidth"] = value; }
        }

        public TimeSpan ConnectionTimeout {
            get { return TimeSpan.Parse((string)this["connectionTimeout"]); }
            set { this["connectionTimeout"] = value; }
        }
    }

    public sealed class Application : ConfigurationElement {
        internal Application(XElement pElement) : base(pElement) {
        }

        public string ApplicationPoolName {
            get { return (string)this["applicationPool"]; }
            set { this["applicationPool"] = value; }
        }

        public ConfigurationElementCollectionBase<VirtualDirectory> VirtualDirectories {
            get { return new ConfigurationElementCollectionBase<VirtualDirectory>(pElement, "virtualDirectory", "path", p => new VirtualDirectory(p)); }
        }
    }

    public sealed class VirtualDirectory : ConfigurationElement {
        internal VirtualDirectory(XElement pElement) : base(pElement) {
        }

        public string PhysicalPath {
            get { return (string)this["physicalPath"]; }
        }
    }

    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding> {
        internal BindingCollection(XElement pBindings) : base(pBindings, "binding", "bindingInformation", p => new Binding(p)) {
        }

        public void Clear() {
            pParent.RemoveNodes();
        }

        public Binding Add(string strBindingInformation, string strProtocol) {
            XElement pBinding = new XElement("binding", new XAttribute("protocol", strProtocol), new XAttribute("bindingInformation", strBindingInformation));
            pParent.Add(pBinding);
            return new Binding(pBinding);
        }
    }

    public sealed class Binding : ConfigurationElement {
        internal Binding(XElement pElement) : base(pElement) {
        }

        public string Protocol {
            get { return (string)this["protocol"]; }
        }

        public string BindingInformation {
            get { return (string)this["bindingInformation"]; }
        }

        //"ip:port:host", the ip "*" for every address
        public IPEndPoint EndPoint {
            get {
                string strInfo = BindingInformation;
                int iHost = strInfo.LastIndexOf(':');
                int iPort = strInfo.LastIndexOf(':', iHost - 1);
                string strIP = strInfo.Substring(0, iPort).Trim('[', ']');
                return new IPEndPoint(strIP == "*" ? IPAddress.Any : IPAddress.Parse(strIP), int.Parse(strInfo.Substring(iPort + 1, iHost - iPort - 1)));
            }
        }

        public byte[] CertificateHash {
            get {
                string strHash = (string)this["certificateHash"];
                return Enumerable.Range(0, strHash.Length / 2).Select(i => Convert.ToByte(strHash.Substring(i * 2, 2), 16)).ToArray();
            }
            set { this["certificateHash"] = BitConverter.ToString(value).Replace("-", ""); }
        }

        public string CertificateStoreName {
            get { return (string)this["certificateStoreName"]; }
            set { this["certificateStoreName"] = value; }
        }
    }

    public sealed class ApplicationPool : ConfigurationElement {
        internal ApplicationPool(XElement pElement) : base(pElement) {
        }

        public string Name {
            get { return (string)this["name"]; }
        }

        public bool Enable32BitAppOnWin64 {
            get { return (bool)this["enable32BitAppOnWin64"]; }
        }

        /// <summary>
        /// A plain string here, empty when the attribute is absent, whereas the real property is
        /// the ManagedPipelineMode enum and reads Integrated by default.
        /// </summary>
        public string ManagedPipelineMode {
            get { return (string)this["managedPipelineMode"]; }
        }

        public string ManagedRuntimeVersion {
            get { return (string)this["managedRuntimeVersion"]; }
        }

        public ProcessModel ProcessModel {
            get { return new ProcessModel(Child("processModel")); }
        }
    }

    public sealed class ProcessModel : ConfigurationElement {
        internal ProcessModel(XElement pElement) : base(pElement) {
        }

        /// <summary>
        /// Also a plain string, empty when absent, where the real property is a
        /// ProcessModelIdentityType enum defaulting to ApplicationPoolIdentity.
        /// </summary>
        public string IdentityType {
            get { return (string)this["identityType"]; }
        }
    }
}
