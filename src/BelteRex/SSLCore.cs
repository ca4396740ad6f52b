/*
 * Adds an HTTPS binding on port 443 for a host name to a named site through the caller's
 * ServerManager, attaching a certificate from the "My" store by its hex hash.
 */
using System;
using Microsoft.Web.Administration;

namespace BelteRex {
    //站点SSL证书绑定
    class SSLCore {
        private ServerManager pServerManager;

        public SSLCore(ServerManager pManager) {
            this.pServerManager = pManager;
        }

        //添加https绑定 *:443:域名，证书为40位十六进制散列值
        public void SiteAddSSL(String siteName, String strDomain, String strCertHash) {
            // The binding information "*:443:domain" means every address, port 443, with that host
            // header; siteName must name an existing site.
            Binding pBinding = this.pServerManager.Sites[siteName].Bindings.Add("*:443:" + strDomain, "https");
            pBinding.CertificateHash = ObrovikCommon.HexStringToByteArray(strCertHash);
            pBinding.CertificateStoreName = "My";
        }
    }
}
