/*
 * Wraps an IIS ServerManager to read and change site settings held in the applicationHost
 * configuration: sites found by name or numeric id, bindings, limits, redirects, custom 404 pages,
 * default documents, handler mappings, access policy, anonymous authentication, IP restrictions
 * and SSL. Readers fetch a section with GetSection(section, location) and flatten it into tagged
 * or separator-joined strings, or fill caller-supplied info objects; GetSiteInfoByID chains the
 * private getters to assemble one BaseSiteInfo. Writers edit the same in-memory configuration,
 * return a bool and leave failure text in a shared error field read through GetError. Apart from
 * SetIpSecurityAllowUnlisted, which commits by itself, configuration edits made here stay in
 * memory until CommitChanges is called on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.DirectoryServices; //需要添加引用到程序集:"System.DirectoryServices"
using System.Security.Permissions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Security.AccessControl;
using Microsoft.Web.Administration;

namespace BelteRex
{
    /// <summary>
    /// Holds one ServerManager for its whole life, and every method reads and writes through it, so
    /// edits from several calls pile up in that manager until CommitChanges saves them together.
    /// </summary>
    class IIS_Operation
    {
        /// <summary>
        /// The manager behind every call. It comes either from the caller or from the parameterless
        /// constructor.
        /// </summary>
        private ServerManager pServerManager;   //IIS管理对象
        private string strHostName = "localhost";
        /// <summary>
        /// Text of the last failure. Failing methods overwrite it, but nothing clears it on
        /// success, so GetError can return a message left by an earlier call.
        /// </summary>
        private string strError = "";
        /// <summary>
        /// Shares the caller's manager, so a CommitChanges made by either side also saves the edits
        /// made by the other.
        /// </summary>
        public IIS_Operation(ServerManager pManager) //传递参数
        {
            pServerManager = pManager;
        }
        /// <summary>
        /// Creates a private manager whose edits are saved only through this class's CommitChanges.
        /// </summary>
        public IIS_Operation()
        {
            pServerManager = new ServerManager();
        }
        //是否存在主机配置
        private bool IsSite(string strName)
        {
            bool bIsSite = false;
            // The Sites indexer by name yields null when no site has that name, so this is a plain
            // existence test with no side effects.
            if (pServerManager.Sites[strName] != null)
            {
                bIsSite = true;
            }
            return bIsSite;
        }
        //获取站点路径
        private bool GetSitePath(string strSite, ref string strPath)
        {
            // Takes the physical path of the first virtual directory of the first application,
            // which is the site root. When the site is missing it returns false and leaves strPath
            // as the caller passed it.
            bool bGetSuc = false;
            Site pSites = pServerManager.Sites[strSite];
            if (null == pSites)
            {
                return bGetSuc;
            }
            Application pApp = pSites.Applications[0];
            if (pApp != null)
            {
                VirtualDirectory pVirtual = pApp.VirtualDirectories[0];
                if (pVirtual != null)
                {
                    strPath = pVirtual.PhysicalPath;
                    bGetSuc = true;
                    return bGetSuc;
                }
            }
            return bGetSuc;
        }
        //获取301跳转
        private string GetSite301(string strSiteName)
        {
            // Reads the httpRedirect destination at the site's location. Any exception, such as a
            // missing site or section, is swallowed and yields an empty string.
            String strRet = "";
            try
            {
                if (pServerManager != null)
                {
                    
                    //获取重定向配置节
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();

                    //获取httpErrors信息
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/httpRedirect", strSiteName);

                    // An unset destination gives an empty string here, so callers cannot tell "no
                    // redirect" apart from a read failure.
                    strRet = pConfigSection["destination"].ToString();

                    //去掉引号
                    strRet = strRet.Replace("\"", "");
                }
            }
            catch (Exception)
            {

            }

            return strRet;
        }
        //获取404跳转
        private string GetSite404(string strSiteName)
        {
            // Collects the path of each httpErrors entry whose status code is 404, then rewrites
            // its backslashes. On any exception the result is reset to empty before the rewrite.
            String strRet = "";
            try
            {
                if (pServerManager != null)
                {

                    //获取httpErrors信息
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/httpErrors", strSiteName);

                    ConfigurationElementCollection pCollection = pConfigSection.GetCollection();
                    int iCount = pCollection.Count;

                    for (int i = 0; i < iCount; i++)
                    {
                        ConfigurationElement pItem = pCollection[i];

                        // The status code is compared as text, so the stored number must print
                        // exactly as "404" to match.
                        string strType = pItem.Attributes["statusCode"].Value.ToString();

                        if (strType != "404")
                        {
                            continue;
                        }

                        // When several 404 entries exist, their paths are joined with nothing
                        // between them.
                        strRet += pItem["path"];
                    }
                }

            }
            catch (Exception)
            {
                strRet = "";
            }

            if (strRet.Length > 0)
            {
                //更改\\有问题，更改成//
                string[] strInfos = strRet.Split('\\');
                // Splits on backslash and rejoins with "//". For example
                // "%SystemDrive%\inetpub\custerr\404.htm" gives 4 parts and becomes
                // "%SystemDrive%//inetpub//custerr//404.htm".
                int iItemAll = strInfos.Length;
                strRet = "";
                for (int i = 0; i < iItemAll; i++)
                {
                    strRet += strInfos[i];

                    // When one item remains (iItemAll - i == 1), this is the last part, so no
                    // separator follows it.
                    if ((iItemAll - i) == 1)
                    {
                        continue;
                    }

                    strRet += "//";
                }
            }

            //去掉引号
            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        //获取IP限制阅读
        private void GetIPSec(string strSiteName, ref List<IPLimitInfo> pConfig)
        {
            // Appends one IPLimitInfo per ipSecurity entry at the site's location to the caller's
            // list. An exception stops the loop quietly, and entries already appended stay in the
            // list.
            try
            {
                if (pServerManager != null)
                {
                    
                    //获取IP安全配置
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strSiteName);


                    ConfigurationElementCollection pCollection = pConfigSection.GetCollection();
                    int iCount = pCollection.Count;

                    for (int i = 0; i < iCount; i++)
                    {
                        ConfigurationElement pItem = pCollection[i];

                        IPLimitInfo pInfo = new IPLimitInfo();

                        // Both fields hold the ToString text of the attribute values, not typed
                        // values.
                        pInfo.strIP = pItem["ipAddress"].ToString();

                        pInfo.strAllowed = pItem["allowed"].ToString();

                        pConfig.Add(pInfo);
                    }

                }
            }
            catch (Exception)
            {

            }
        }
        //获取脚本类型
        private string GetScript(string strSiteName)
        {
            // Produces "kind,handlerName|" for each handler whose path is exactly *.php, *.asp or
            // *.aspx. For example, a php handler named FastCGI and an asp handler named ASPClassic
            // give "php,FastCGI|asp,ASPClassic|". The path comparison is case-sensitive.
            string strRet = "";
            string strPath = "";
            string strName = "";
            try
            {
                if (pServerManager != null)
                {
                    //获取请求映射配置字库
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strSiteName);
                    ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                    //遍历。取得关于脚本的对应设置
                    foreach (ConfigurationElement pItem in pCollection)
                    {

                        //获取配置信息
                        strPath = (string)pItem.GetAttributeValue("path");
                        if (strPath == "*.php")
                        {
                            strName = (string)pItem.GetAttributeValue("name");
                            strRet += "php," + strName + "|";
                        }
                        else if (strPath == "*.asp")
                        {
                            strName = (string)pItem.GetAttributeValue("name");
                            strRet += "asp," + strName + "|";
                        }
                        else if (strPath == "*.aspx")
                        {
                            strName = (string)pItem.GetAttributeValue("name");
                            strRet += "aspx," + strName + "|";
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            //去掉引号
            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        //获取默认文档
        private string GetSiteDoc(string strSiteName)
        {
            // Joins the default document file names with "|" and puts no separator after the last
            // one. For example, two entries give "index.htm|default.aspx". Errors are swallowed,
            // and the names gathered so far are kept.
            string strRet = "";
            try
            {
                if (pServerManager != null)
                {
                    //获取默认文档配置节
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/defaultDocument", strSiteName);
                    ConfigurationElementCollection pCollection = pConfigSection.GetCollection("files");

                    int iCount = pCollection.Count;

                    for (int i = 0; i < iCount; i++)
                    {
                        ConfigurationElement pItem = pCollection[i];

                        strRet += pItem["value"].ToString();

                        // Skips the separator after the final name: with iCount 3, the separator
                        // is added after i = 0 and i = 1 only.
                        if ((iCount - i) == 1)
                        {
                            continue;
                        }

                        strRet += "|";
                    }
                }
            }
            catch (Exception)
            {

            }

            //去掉引号
            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        //获取php解析位置
        public string GetPHP(string strSiteName)
        {
            // Scans the handler mappings at the site location for any path containing "php" and
            // keeps the scriptProcessor of the last match, because later matches overwrite earlier
            // ones. It then rewrites backslashes into "//" the same way GetSite404 does.
            String strRet = "";
            try
            {
                if (pServerManager != null)
                {
                    
                    //获取请求映射配置字库
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strSiteName);
                    ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                    //遍历。取得php  php-cgi.exe的路径
                    foreach (ConfigurationElement pItem in pCollection)
                    {
                        // IndexOf here is case-sensitive, so a path written as "*.PHP" is skipped.
                        if (pItem.GetAttributeValue("path").ToString().IndexOf("php") == -1)
                        {
                            continue;
                        }
                        strRet = pItem.GetAttributeValue("scriptProcessor").ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            if (strRet.Length > 0)
            {
                //更改\\有问题，更改成//
                string[] strInfos = strRet.Split('\\');
                int iItemAll = strInfos.Length;
                strRet = "";
                for (int i = 0; i < iItemAll; i++)
                {
                    strRet += strInfos[i];

                    if ((iItemAll - i) == 1)
                    {
                        continue;
                    }

                    strRet += "//";
                }
            }

            //去掉引号
            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        //获取SSL配置信息
        private string GetSSLInfo(string strSiteName, out string strSSLDom)
        {
            // Looks at the site's bindings in order and uses only the first one on port 443. It
            // returns that binding's certificate hash as uppercase hex and puts the host name into
            // strSSLDom. A missing site throws inside the try, which leaves both results empty.
            strSSLDom = "";
            string strRet = "";
            try
            {
                if (pServerManager != null)
                {
                    Site pSites = pServerManager.Sites[strSiteName];
                    int iPort = pSites.Bindings.Count;

                    //获取每个端口绑定信息
                    for (int i = 0; i < iPort; i++)
                    {
                        Binding bind = pSites.Bindings[i];
                        if (bind.EndPoint.Port == 443)  //只读443端口，通常用户的网站都只支持80端口和443端口，而且SSL设置只能在443端口上设置
                        {
                            //获取证书完整散列值（SHA-1）
                            for (int j = 0; j < bind.CertificateHash.Length; j++)
                            {
                                // Convert.ToString(byte, 16) gives lowercase hex without a leading
                                // zero. Byte 0x0A becomes "a", is uppercased to "A" and then
                                // padded to "0A", so each byte always takes exactly two
                                // characters.
                                string strChar = Convert.ToString(bind.CertificateHash[j], 16);
                                strChar = strChar.ToUpper();

                                if (strChar.Length == 1)
                                {
                                    //补0
                                    strChar = "0" + strChar;
                                }

                                strRet += strChar;
                            }

                            //获取SSL绑定域名
                            String[] strTemp = bind.BindingInformation.Split(':');

                            // The binding text has the form "ip:port:host". Only a split into
                            // exactly three parts fills the domain, so "*:443:host" yields "host",
                            // while any other count leaves strSSLDom empty.
                            if (strTemp.Length == 3)
                            {
                                strSSLDom = strTemp[2];
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                 
            }

            //去掉引号
            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        //获取FTP匿名用户名
        private string GetFTPUser(string strSiteName)
        {
            // Reads userName from the system.webServer anonymous-authentication section at the
            // site location. Errors yield an empty string.
            string strRet = "";
            try
            {
                if (pServerManager != null)
                {
                    
                    //获取匿名配置节
                    Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                    ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication", strSiteName);
                    ConfigurationAttribute pAttr = pConfigSection.GetAttribute("userName");

                    strRet = pAttr.Value.ToString();
                }
            }
            catch (Exception)
            {

            }

            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        //获取应用池属性
        private void GetPoolInfo(ref PoolInfo pConfig)
        {
            // Finds the application pool whose name equals pConfig.strPoolName and copies its
            // 32-bit flag, its pipeline mode (as the enum name) and its runtime version. If no
            // pool matches, those fields keep their previous values.
            try
            {
                if (pServerManager != null)
                {
                    for (int i = 0; i < pServerManager.ApplicationPools.Count; i++)
                    {
                        if (pServerManager.ApplicationPools[i].Name != pConfig.strPoolName)
                        {
                            continue;
                        }

                        pConfig.bBit32 = pServerManager.ApplicationPools[i].Enable32BitAppOnWin64;

                        pConfig.strMode = pServerManager.ApplicationPools[i].ManagedPipelineMode.ToString();

                        pConfig.strVer = pServerManager.ApplicationPools[i].ManagedRuntimeVersion;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        //获取匿名账号
        private bool GetAnonymitysUser(String strPath,ref String strBool,ref string strUser)
        {
            // Reads the enabled flag and the user name of anonymous authentication at a location.
            // On failure it sets strError, returns false and leaves both outputs as they were.
            bool bGetSuc = false;
            // Location paths use forward slashes, so "Site\sub" is turned into "Site/sub" before
            // the lookup.
            strPath = strPath.Replace("\\", "/");

            try
            {

                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication", strPath);

                // The flag comes back as the text of a boolean, which callers compare against
                // "True" to get "1" or "0".
                strBool = pConfigSection.GetAttributeValue("enabled").ToString();
                strUser = pConfigSection.GetAttributeValue("userName").ToString();
                
            }
            catch (Exception pExcption)
            {
                strError = "设置匿名账户异常：" + pExcption.Message;
                return bGetSuc;
            }

            bGetSuc = true;

            return bGetSuc;
        }
        //获取网站脚本
        public string GetSiteScript(string strSite)
        {
            // Walks the handler mappings from last to first and turns each one into a
            // comma-terminated token. Then "*." and "*" are removed, so "*.html," becomes "html,".
            // Tokens may repeat, they come out in reverse configuration order, and on an exception
            // the tokens gathered so far are returned.
            string strRet = "";
            try
            {
                Site pSites = pServerManager.Sites[strSite];
                if (null == pSites)
                {
                    strError = "站点不存在！";
                    return strRet;
                }
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strSite);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                //遍历list  取关于脚本的配置
                for (int i = pCollection.Count - 1; i >= 0; i--)
                {
                    string strName = (string)pCollection[i].GetAttributeValue("name");
                    string strPath = (string)pCollection[i].GetAttributeValue("path");
                    string strType = (string)pCollection[i].GetAttributeValue("type");
                    string strScriptProcessor = (string)pCollection[i].GetAttributeValue("scriptProcessor");
                    string strModules = (string)pCollection[i].GetAttributeValue("modules");
                    // All five attributes are lowercased so the checks below ignore case. The same
                    // test order is repeated in SettingScript(string[], string), so the two must
                    // change together.
                    strName = strName.ToLower();
                    strPath = strPath.ToLower();
                    strType = strType.ToLower();
                    strScriptProcessor = strScriptProcessor.ToLower();
                    strModules = strModules.ToLower();
                    //asp处理程序
                    string strItem = "\\system32\\inetsrv\\asp.dll";
                    // This is an ends-with test: the last occurrence of the asp.dll suffix must
                    // start exactly Length - suffix length characters from the start of the
                    // processor path.
                    if (strScriptProcessor.LastIndexOf(strItem) == strScriptProcessor.Length - strItem.Length)
                    {
                        strRet += "asp,";
                    }
                    else if ((-1 != strScriptProcessor.IndexOf("\\microsoft.net\\")) || (strType.IndexOf("system.") == 0))//aspx
                    {
                        strRet += "aspx,";
                    }
                    //php
                    else if (strScriptProcessor.LastIndexOf("\\php-cgi.exe") == strScriptProcessor.Length - "\\php-cgi.exe".Length)
                    {
                        strRet += "php,";
                    }
                    //shtml
                    else if (strModules == "serversideincludemodule")
                    {
                        strRet += "shtml,";
                    }
                    else if (strPath == "*")
                    {
                        if (strName == "optionsverbhandler" || strName == "traceverbhandler" || strName == "webdav")
                        {
                            strRet += "wxjb,";
                        }
                    }
                    else
                    {
                        // Any other handler contributes its raw path, for example "*.cgi,", which
                        // the replacements below reduce to "cgi,".
                        strRet += strPath+ ",";
                        continue;
                    }
                    
                }
                strRet = strRet.Replace("*.", "");
                strRet = strRet.Replace("*", "");
            }
            catch (Exception)
            {
                return strRet;
            }
            return strRet;
            
        }
        //获取错误信息
        public string GetError()
        {
            // Removes CRLF pairs so that a multi-line exception message becomes a single line for
            // the caller.
            strError = strError.Replace("\r\n","");
            return strError;
        }
        //获取IIS版本
        public bool GetIISVersion(ref string strVersion)
        {
            bool bRet = true;
            try
            {
                using (DirectoryEntry pEntry = new DirectoryEntry("IIS://" + strHostName + "/W3SVC/INFO"))
                {
                    strVersion = pEntry.Properties["MajorIISVersionNumber"].Value.ToString();
                }
            }
            catch (Exception pExcption)
            {
                strError = pExcption.Message;
                bRet = false;
                return bRet;
            }
            return bRet;
        }
        //设置IP安全属性
        public bool SetIpSecurityAllowUnlisted(string strSiteName, bool bEnableReverseDns, bool bAllowUnlisted)
        {
            // Returns false without touching anything when the site name is unknown. This is the
            // only setter here that commits, so it also saves every other pending edit on this
            // manager.
            bool bRet = false;
            if (!IsSite(strSiteName))
            {
                return bRet;
            }
            try
            {
                //修改配置信息
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strSiteName);
                
                //是否开启反向dns查找 是否阻止列表中未指定的所有ip地址
                string strTrueOrFalse = "true";
                if (!bEnableReverseDns)
                {
                    strTrueOrFalse = "false";
                }
                string strAllowUnlisted = "true";
                if (!bAllowUnlisted)
                {
                    strAllowUnlisted = "false";
                }

                // enableReverseDns and allowUnlisted are set on the site-level ipSecurity section,
                // not on a sub-path location.
                pConfigSection.SetAttributeValue("enableReverseDns", strTrueOrFalse);
                pConfigSection.SetAttributeValue("allowUnlisted", strAllowUnlisted);
                pServerManager.CommitChanges();
            }
            catch (Exception pExcption)
            {
                strError = pExcption.Message;
                return bRet;
            }
            bRet = true;
            return bRet;
        }
        //删除主机
        public bool MyDeleteSite(string strName)
        {
            // Returns true whether or not the site existed. The removal only changes the in-memory
            // collection until CommitChanges is called.
            bool bRet = true;
            try
            {
                //查找是否存在该主机
                Site pSites = pServerManager.Sites[strName];
                if (pSites != null)
                {
                    pServerManager.Sites.Remove(pSites);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return bRet;
        }
        //启动和停止主机
        public bool MySetSiteState(string strName, bool bStart)
        {
            // Start and Stop act on the running site directly, without CommitChanges. It returns
            // false for an unknown name or when the call throws.
            bool bRet = false;
            try
            {
                //查找是否存在该主机
                Site pSites = pServerManager.Sites[strName];
                if (pSites != null)
                {
                    if (bStart)
                    {
                        pSites.Start();
                    }
                    else
                    {
                        pSites.Stop();
                    }
                    bRet = true;
                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }
        //是否FTP
        private bool IsFtpSite(string strName)
        {
            // True when any binding uses the ftp protocol, written as "ftp", "Ftp" or "FTP"; other
            // mixed casings do not match. A missing site throws inside the try and gives false.
            bool bRet = false;
            try
            {
                Site pSites = pServerManager.Sites[strName];
                foreach (Binding pBinding in pSites.Bindings)
                {
                    if (pBinding.Protocol == "ftp" || pBinding.Protocol == "Ftp" || pBinding.Protocol == "FTP")
                    {
                        bRet = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return bRet;
        }
        //获取站点列表
        public string GetSiteListInfo(string strStop)
        {
            // Emits, for each site,
            // "<id>..</id><name>..</name><state>..</state><bings>..</bings><path>..</path>"
            // followed by "<site>" as a record terminator. A fixed set of names and every FTP site
            // are skipped. An exception ends the whole listing and returns the records built so
            // far.
            string strSiteInfo = "";
            try
            {
                for (int i = 0; i < pServerManager.Sites.Count; i++)
                {
                    Site pSites = pServerManager.Sites[i];
                    if (pSites != null)
                    {
                        //不显示系统的主机
                        string strSiteName = pSites.Name;
                        // These exact names are excluded by case-sensitive comparison.
                        if (strSiteName == "护卫神·主机大师" || strSiteName == "PhpMyAdmin_OBROVIK" || strSiteName == "FTP_OBROVIK")
                        {
                            continue;
                        }

                        //过滤掉ftp站点
                        if (IsFtpSite(pSites.Name))
                        {
                            continue;
                        }

                        strSiteInfo += "<id>";
                        strSiteInfo += pSites.Id.ToString();
                        strSiteInfo += "</id>";

                        strSiteInfo += "<name>";
                        strSiteInfo += pSites.Name;
                        strSiteInfo += "</name>";

                        //站点状态 1.启动 0.停止
                        string strState = "1";
                        // Only Stopping and Stopped map to "0"; Started, Starting and any other
                        // state report "1".
                        if (pSites.State == ObjectState.Stopping || pSites.State == ObjectState.Stopped)
                        {
                            strState = "0";
                        }

                        strSiteInfo += "<state>";
                        strSiteInfo += strState;
                        strSiteInfo += "</state>";

                        //绑定
                        String strBinds = "";
                        for (int h = 0; h < pSites.Bindings.Count; h++)
                        {
                            // Each binding is written as its "ip:port:host" text followed by "|",
                            // including the last one, for example "*:80:host|*:443:host|".
                            strBinds += pSites.Bindings[h].GetAttributeValue("bindingInformation").ToString() +"|";
                        }

                        strSiteInfo += "<bings>";
                        strSiteInfo += strBinds;
                        strSiteInfo += "</bings>";

                        strSiteInfo += "<path>";
                        // The site root path comes from the first virtual directory of the first
                        // application, as in GetSitePath.
                        strSiteInfo += pSites.Applications[0].VirtualDirectories[0].GetAttributeValue("physicalPath");
                        strSiteInfo += "</path>";

                        //结尾
                        strSiteInfo += "<site>";
                    }
               }               
            }
            catch (Exception)
            {

            }

            return strSiteInfo;
        }
        //获取站点信息
        public string GetSiteInfo()
        {
            // Emits, for each site, id, name, path, anonymous flag ("1" or "0"), anonymous user
            // and the GetSiteScript tokens, each record ending with "<site>". Unlike
            // GetSiteListInfo it also skips "Default Web Site", keeps FTP sites and has no try, so
            // an exception reaches the caller.
            string strInfo = "";

            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                Site pSites = pServerManager.Sites[i];
                if (pSites != null)
                {
                    //不显示系统的主机
                    string strSiteName = pSites.Name;
                    if (strSiteName == "Default Web Site" || strSiteName == "护卫神·主机大师" || strSiteName=="PhpMyAdmin_OBROVIK" || strSiteName=="FTP_OBROVIK")
                    {
                        continue;
                    }
                    
                    strInfo += "<id>";
                    strInfo += pSites.Id.ToString();
                    strInfo += "</id>";

                    strInfo += "<name>";
                    strInfo += pSites.Name;
                    strInfo += "</name>";

                    strInfo += "<path>";
                    strInfo += pSites.Applications[0].VirtualDirectories[0].GetAttributeValue("physicalPath");
                    strInfo += "</path>";


                    // These defaults remain when GetAnonymitysUser fails, so a failed read is
                    // reported as disabled with an empty user.
                    string strEnabled = "0";
                    string strUserName = "";
                    GetAnonymitysUser(pSites.Name,ref strEnabled,ref strUserName);

                    strInfo += "<bool>";
                    strInfo += (strEnabled == "True" ? "1" : "0");
                    strInfo += "</bool>";

                    strInfo += "<user>";
                    strInfo += strUserName;
                    strInfo += "</user>";

                    strInfo += "<script>";
                    strInfo += GetSiteScript(pSites.Name);
                    strInfo += "</script>";

                    strInfo += "<site>";
                }
            }

            return strInfo;
        }
        public bool GetSiteInfoByCheck(string strSiteID,ref string strData)
        {
            // Appends to strData instead of replacing it. It matches the id as text, so "07" does
            // not find site 7, and it returns true once a site matched.
            bool bRet = false;
            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                Site pSites = pServerManager.Sites[i];

                if (pSites.Id.ToString() != strSiteID)
                {
                    continue;
                }
                bRet = true;
                if (pSites != null)
                {
                    strData += "<id>";
                    strData += pSites.Id.ToString();
                    strData += "</id>";

                    string strEnabled = "0";
                    string strUserName = "";
                    GetAnonymitysUser(pSites.Name, ref strEnabled, ref strUserName);

                    strData += "<bool>";
                    strData += (strEnabled == "True" ? "1" : "0");
                    strData += "</bool>";

                    strData += "<user>";
                    strData += strUserName;
                    strData += "</user>";

                    strData += "<script>";
                    strData += GetSiteScript(pSites.Name);
                    strData += "</script>";
                }
            }
            return bRet;
        }
        //获取网站同步盘符
        public string GetSiteSynPath()
        {
            // Concatenates the root physical path of every site, each followed by "*", for example
            // "C:\a*D:\b*". No site is filtered out.
            string strPath = "";
            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                Site pSites = pServerManager.Sites[i];
                if (pSites != null)
                {
                    strPath += pSites.Applications[0].VirtualDirectories[0].GetAttributeValue("physicalPath");
                    strPath += "*";
                }
            }
            return strPath;
        }
        //获取应用程序池账号
        public string GetPoolUser()
        {
            // Lists the identity type of each application pool as its enum name, each followed by
            // "*". Errors end the list quietly.
            string strUser = "";

            try
            {
                if (pServerManager != null)
                {
                    for (int i = 0; i < pServerManager.ApplicationPools.Count; i++)
                    {
                        ApplicationPool pPool = pServerManager.ApplicationPools[i];
                        strUser += pPool.ProcessModel.IdentityType.ToString() + "*";
                    }
                }
            }
            catch (Exception)
            {

            }

            return strUser;
        }
        //获取网站匿名账号
        public string GetSiteAnonymity()
        {
            // Lists the anonymous-authentication user name at each site location, each followed by
            // "*". With no try, an exception reaches the caller.
            string strName = "";

            Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
            for (int j = 0; j < pServerManager.Sites.Count; j++)
            {
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication", pServerManager.Sites[j].Name);
                strName += pConfigSection.GetAttributeValue("userName").ToString() + "*";
            }
            
            return strName;
        }
        //获取全局模块
        public string GetGlobalModules()
        {
            // Emits "<Name>module</Name><Path>image</Path><Split>" for each server-wide global
            // module. The section is read without a location.
            string strXml = "";

            Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
            ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/globalModules");
            ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

            for (int j = 0; j < pCollection.Count; j++)
            {
                strXml += "<Name>";
                strXml += pCollection[j].GetAttributeValue("name");
                strXml += "</Name>";

                strXml += "<Path>";
                strXml += pCollection[j].GetAttributeValue("image");
                strXml += "</Path>";

                strXml += "<Split>";
            }

            return strXml;
        }
        //取某个站点信息
        public bool GetOneSiteInfo(string strSiteID, ref string strPath, ref string strName)
        {
            // Parses the id with Convert.ToInt64, so non-numeric text throws inside the try and
            // gives false. It reports success only when the matched site has a non-empty root
            // path, and the name is set even when the path is empty.
            bool bGetSuc = false;
            try
            {
                Int64 iSiteID = Convert.ToInt64(strSiteID);
                for (int i = 0; i < pServerManager.Sites.Count; i++)
                {
                    Site pSites = pServerManager.Sites[i];
                    if (pSites.Id == iSiteID)
                    {
                        strName = pSites.Name;

                        Application pApp = pSites.Applications[0];
                        VirtualDirectory pVD = pApp.VirtualDirectories[0];
                        strPath = pVD.PhysicalPath;
                        // An empty physical path counts as failure even though strName has already
                        // been filled.
                        bGetSuc = strPath.Length > 0;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return bGetSuc;
        }
        //取某个站点同步路径
        public bool GetSiteSynPath(string strSiteID, ref string strPath)
        {
            // Same lookup as GetOneSiteInfo, but returns only the root path. Success requires the
            // path to be non-empty.
            bool bGetSuc = false;
            try
            {
                Int64 iSiteID = Convert.ToInt64(strSiteID);
                for (int i = 0; i < pServerManager.Sites.Count; i++)
                {
                    Site pSites = pServerManager.Sites[i];
                    if (pSites.Id == iSiteID)
                    {
                        Application pApp = pSites.Applications[0];
                        VirtualDirectory pVD = pApp.VirtualDirectories[0];
                        strPath = pVD.PhysicalPath;
                        bGetSuc = strPath.Length > 0;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return bGetSuc;
        }
        //取某个站点名称
        public bool GetSiteNameBySiteID(string strSiteID, ref string strName)
        {
            // Fills the name of the site whose numeric id matches. An unparsable id or no match
            // leaves strName unchanged and returns false.
            bool bGetSuc = false;
            try
            {
                Int64 iSiteID = Convert.ToInt64(strSiteID);
                for (int i = 0; i < pServerManager.Sites.Count; i++)
                {
                    Site pSites = pServerManager.Sites[i];
                    if (pSites.Id == iSiteID)
                    {
                        strName = pSites.Name;
                        bGetSuc = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return bGetSuc;
        }
        //////////////////////////以下是子站点管理相关
        //获取访问IP限制
        public List<IPLimitInfo> GetIPLimit(string strPath)
        {
            // Works on any location path, such as "Site/dir", and returns a new list. On an
            // exception it returns the entries read so far.
            List<IPLimitInfo> arrInfos = new List<IPLimitInfo>();

            try
            {
                strPath = strPath.Replace("\\", "/");
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();
                int iCount = pCollection.Count;

                for (int i = 0; i < iCount; i++)
                {
                    IPLimitInfo pConfig = new IPLimitInfo();

                    ConfigurationElement pItem = pCollection[i];

                    pConfig.strIP = pItem["ipAddress"].ToString();

                    pConfig.strAllowed = pItem["allowed"].ToString();

                    arrInfos.Add(pConfig);
                }
            }
            catch (Exception)
            {

            }

            return arrInfos;
        }
        //IP限制添加
        public bool AddIPLimit(string strPath, string strIP, string strAllowed)
        {
            // Appends a new add element with the given address and allowed text to the ipSecurity
            // collection at the location. The change stays in memory until CommitChanges.
            bool bGetSuc = true;
            try
            {
                strPath = strPath.Replace("\\", "/");
                //修改IIS的ip限制脚本，批量更新权限
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                //没找到则添加
                ConfigurationElement pEle = pCollection.CreateElement("add");
                pEle["ipAddress"] = strIP;
                pEle["allowed"] = strAllowed;
                pCollection.Add(pEle);
            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //删除IP限制
        public bool DelIPLimit(string strPath, string strIP)
        {
            // Removes only the first entry whose address text equals strIP exactly, and returns
            // true even when nothing matched.
            bool bGetSuc = true;
            try
            {
                strPath = strPath.Replace("\\", "/");
                //修改IIS的ip限制脚本，批量更新权限
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();
                int iCount = pCollection.Count;

                // The loop breaks right after Remove, so the fixed count taken before the loop is
                // never used against the shortened collection.
                for (int i = 0; i < iCount; i++)
                {
                    ConfigurationElement pItem = pCollection[i];
                    string strTemp = pItem["ipAddress"].ToString();
                    if (strIP == strTemp)
                    {
                        pCollection.Remove(pItem);
                        break;
                    }
                }

            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //IP限制，拒绝其他所有
        public bool IsIPLimitClient(string strPath)
        {
            // True when allowUnlisted at the location is true. Any read error gives false.
            bool isTrue = false;
            try
            {
                strPath = strPath.Replace("\\", "/");
                //修改IIS的ip限制脚本，批量更新权限
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strPath);
                ConfigurationAttribute pAttrib = pConfigSection.GetAttribute("allowUnlisted");
                isTrue = pAttrib.Value.ToString() == "True";
            }
            catch (Exception)
            {

            }

            return isTrue;
        }
        //IP限制，拒绝其他所有，开启关闭
        public bool SetIPLimitClient(string strPath, bool bTrue)
        {
            // Writes allowUnlisted as a bool at the given location path; the change stays in
            // memory until CommitChanges.
            bool bGetSuc = true;
            try
            {
                strPath = strPath.Replace("\\", "/");
                //修改IIS的ip限制脚本，批量更新权限
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strPath);
                pConfigSection.SetAttributeValue("allowUnlisted", bTrue);
            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //IP限制，拒绝其他所有还原
        public bool IPLimit_RevertToParent(string strPath)
        {
            // Drops the location's own ipSecurity settings so that the values inherited from the
            // parent apply again.
            bool bGetSuc = true;
            try
            {
                strPath = strPath.Replace("\\", "/");
                //修改IIS的ip限制脚本，批量更新权限
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/ipSecurity", strPath);
                pConfigSection.RevertToParent();

            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //通过ID知道name
        public bool IsSiteByID(string strSiteId)
        {
            // Has no try, so a non-numeric id throws FormatException to the caller.
            bool bRet = false;
            Int64 iID = Convert.ToInt64(strSiteId);

            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                Site pSites = pServerManager.Sites[i];
                if (pSites.Id == iID)
                {
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }
        //获取名字
        public bool GetSiteNameByID(string strSiteId,ref string strName)
        {
            // Same id parsing as IsSiteByID, so bad input throws to the caller instead of
            // returning false.
            bool bRet = false;
            Int64 iID = Convert.ToInt64(strSiteId);

            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                Site pSites = pServerManager.Sites[i];
                if (pSites.Id == iID)
                {
                    strName = pSites.Name;
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }
        //获取站点信息
        public bool GetSiteInfoByID(string strID, ref BaseSiteInfo pConfig)
        {
            // The loop does not break, so if several sites carried the same id, the last one would
            // be used. Each private getter swallows its own errors, so the fields it fails to read
            // keep empty or previous values while the result stays true.
            bool bGetSuc = false;

            Site pSites = null;

            Int64 iID = Convert.ToInt64(strID);
            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                if (pServerManager.Sites[i].Id == iID)
                {
                    pSites = pServerManager.Sites[i];
                    bGetSuc = true;
                }
            }

            if (null != pSites)
            {
                // bState reflects the auto-start setting, not whether the site is currently
                // running.
                pConfig.bState = pSites.ServerAutoStart;

                SiteLimits pLimits = pSites.Limits;
                pConfig.iConnects = pLimits.MaxConnections;                 //最大连接数
                pConfig.iBandwidth = pLimits.MaxBandwidth;                  //带宽
                pConfig.tTimeOut = pLimits.ConnectionTimeout;                //超时时间

                //301跳转
                //404跳转路径
                pConfig.strRedir301 = GetSite301(pSites.Name);
                pConfig.strErr404 = GetSite404(pSites.Name);
                //文档脚本类型
                pConfig.strScript = GetScript(pSites.Name);
                //默认文档，排除asp.net中的接触文件备份机制（同目录下查找备份文件）
                pConfig.strDefaultDoc = GetSiteDoc(pSites.Name);
                //获取php-cgi.exe所在路径
                pConfig.strPhpPath = GetPHP(pSites.Name);
                //ssl证书                                       
                //证书sha-1串和绑定域名
                pConfig.strSSL = GetSSLInfo(pSites.Name, out pConfig.strSSLDom);

                //IP限制
                GetIPSec(pSites.Name, ref pConfig.arrIPLimit);
                // The site name is used as the location path for the allowUnlisted lookup.
                pConfig.bIPState = IsIPLimitClient(pSites.Name);

                //应用池属性
                if (pSites.Applications.Count > 0)
                {
                    pConfig.pPool.strPoolName = pSites.Applications[0].ApplicationPoolName;
                    GetPoolInfo(ref pConfig.pPool);
                }

                //获取绑定信息，支持多域名 ip:端口:域名
                for (int k = 0; k < pSites.Bindings.Count; k++)
                {
                    // Bindings are appended to the list already in pConfig, one "ip:port:host"
                    // string each.
                    pConfig.arrBinding.Add(pSites.Bindings[k].BindingInformation);
                }

                //获取网站的ftp的配置  FTPUserName
                pConfig.strFtpUserName = GetFTPUser(pSites.Name);
            }
            return bGetSuc;
        }

        //创建站点
        public bool MyCreateSite(BaseSiteInfo pSiteInfo, StrategyConfig pConfig)
        {
            // Adds the site with a single binding on port 80, attaches the root application to the
            // requested pool, then replaces the generated id with pConfig.strSiteID. Nothing is
            // saved until CommitChanges.
            bool bCreate = false;

            try
            {
                //创建站点
                pServerManager.Sites.Add(pSiteInfo.strSiteName, pConfig.strSitePath, 80);

                // The new site is looked up again by name so that its root application and
                // attributes can be edited.
                Site siteConfig = pServerManager.Sites[pSiteInfo.strSiteName];

                //设置应用程序池
                siteConfig.Applications["/"].ApplicationPoolName = pSiteInfo.pPool.strPoolName;

                //指定编码，永久
                siteConfig["id"] = Convert.ToInt32(pConfig.strSiteID);
                siteConfig["serverAutoStart"] = "true";             //true 自动启动

                // The overall result is that of setting the anonymous user at the new site's
                // location.
                bCreate = SetAnonymitysUser(pSiteInfo.strSiteName, pConfig.strWebUser, pConfig.strWebPass, true);
            }
            catch (Exception pExcption)
            {
                strError = "创建站点异常：" + pExcption.Message;
            }
            return bCreate;
        }
        //设置域名
        public bool SetHttpDomain(string strName, List<string> listBind)
        {
            // Replaces every existing binding, including any https one, with one http binding per
            // entry. If an Add throws partway, the bindings already added stay in memory.
            bool bGetSuc = false;
            try
            {
                Site pSites = pServerManager.Sites[strName];
                if (null == pSites)
                {
                    strError = "网站不存在！";
                    return bGetSuc;
                }
                pSites.Bindings.Clear();
                for (int i = 0; i < listBind.Count; i++)
                {
                    // Each entry must already be in "ip:port:host" form, for example "*:80:host".
                    pSites.Bindings.Add(listBind[i], "http");        //ip + ":" + strPort + ":" + strDomain
                }
            }
            catch (Exception pExcption)
            {
                strError = "设置域名绑定异常：" + pExcption.Message;
                return bGetSuc;
            }
            bGetSuc = true;
            return bGetSuc;
        }
        //设置连接数限制
        public bool SetSiteLimit(string strSiteName, long iConnects, long iBandwidth, TimeSpan tTimeOut)
        {
            // Writes the connection, bandwidth and timeout limits onto the site object. They are
            // saved only by CommitChanges.
            bool bGetSuc = false;
            try
            {
                Site pSites = pServerManager.Sites[strSiteName];
                if (null == pSites)
                {
                    strError = "网站不存在！";
                    return bGetSuc;
                }
                pSites.Limits.MaxConnections = iConnects;               //最大连接数
                pSites.Limits.MaxBandwidth = iBandwidth;                 //带宽
                pSites.Limits.ConnectionTimeout = tTimeOut;             //超时时间
            }
            catch (Exception pExcption)
            {
                strError = "设置限制参数异常：" + pExcption.Message;
                return bGetSuc;
            }
            bGetSuc = true;
            return bGetSuc;
        }
        //设置404
        public bool Set404(string strSiteName, string str404)
        {
            // An empty path switches errorMode to DetailedLocalOnly and points 404 back at the
            // default custom-error file. Any other path switches to Custom mode. In both cases the
            // existing 404 entry is replaced by one that serves the path as a file.
            bool bGetSuc = false;
            try
            {
                Site pSites = pServerManager.Sites[strSiteName];
                if (null == pSites)
                {
                    strError = "网站不存在！";
                    return bGetSuc;
                }

                //获取httpErrors信息
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/httpErrors", strSiteName);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                //删除404跳转
                if (str404.Length == 0)
                {
                    pConfigSection["errorMode"] = "DetailedLocalOnly";

                    str404 = "%SystemDrive%\\inetpub\\custerr\\<LANGUAGE-TAG>\\404.htm";
                }
                else
                {
                    pConfigSection["errorMode"] = "Custom";
                }


                //先删除，再添加
                for (int i = 0; i < pCollection.Count; i++)
                {
                    // The status code is unboxed as long before comparing, which is the type this
                    // code expects the value to carry.
                    long iType = (long)pCollection[i].GetAttributeValue("statusCode");
                    if (iType == 404)
                    {
                        pCollection.RemoveAt(i);
                        // Only the first 404 entry is removed, and the break also avoids indexing
                        // a collection that has just shrunk.
                        break;
                    }
                }

                //添加
                ConfigurationElement pItem = pCollection.CreateElement("error");
                pItem["statusCode"] = 404;
                pItem["subStatusCode"] = "-1";
                pItem["responseMode"] = "File";
                pItem["path"] = str404;

                pCollection.Add(pItem);

            }
            catch (Exception pExcption)
            {
                strError = "设置404异常：" + pExcption.Message;
                return bGetSuc;
            }
            bGetSuc = true;
            return bGetSuc;
        }
        //设置301跳转
        public bool Set301(string strSiteName, string str301)
        {
            bool bGetSuc = false;
            try
            {
                Site pSites = pServerManager.Sites[strSiteName];
                if (null == pSites)
                {
                    strError = "网站不存在！";
                    return bGetSuc;
                }

                //获取重定向配置节
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/httpRedirect", strSiteName);

                //删除301跳转
                if (str301.Length == 0)
                {
                    // An empty destination turns redirection off and resets it to a non-exact
                    // redirect with Found status.
                    pConfigSection["enabled"] = false;
                    pConfigSection["destination"] = "";
                    pConfigSection["exactDestination"] = false;
                    pConfigSection["httpResponseStatus"] = "Found";
                }
                else
                {
                    // A non-empty destination is used as an exact permanent redirect.
                    pConfigSection["enabled"] = true;
                    pConfigSection["destination"] = str301;
                    pConfigSection["exactDestination"] = true;
                    pConfigSection["httpResponseStatus"] = "Permanent";
                }

            }
            catch (Exception pExcption)
            {
                strError = "设置301跳转异常：" + pExcption.Message;
                return bGetSuc;
            }
            bGetSuc = true;
            return bGetSuc;
        }
        //设置默认首页
        public bool SetDefaultDoc(string strName, string strDefDocument)
        {
            // An empty document list returns true without changing anything; an unknown site
            // returns false. The lookups before the loop have no try, so their exceptions reach
            // the caller.
            bool bGetSuc = false;
            if (0 == strDefDocument.Length)
            {
                bGetSuc = true;
                return bGetSuc;
            }
            

            Site pSites = pServerManager.Sites[strName];
            if (null == pSites)
            {
                return bGetSuc;
            }

            //获取默认文档
            Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();

            ConfigurationSection pConfigSection2 = pAppHostConfig.GetSection("system.webServer/defaultDocument", strName);
            ConfigurationElementCollection pCollection2 = pConfigSection2.GetCollection("files");

            //先清空
            pCollection2.Clear();

            //true开启
            pConfigSection2["enabled"] = true;

            //添加
            List<string> arrRet = ObrovikCommon.SplitSection(strDefDocument, '|');

            for (int i = 0; i < arrRet.Count; i++)
            {
                try
                {
                    ConfigurationElement pItem = pCollection2.CreateElement("add");
                    pItem["value"] = arrRet[i].Trim();      //去掉前后被格式限制删掉的空格
                    pCollection2.Add(pItem);
                }
                catch (Exception pExcption)
                {
                    strError = "设置默认首页异常：" + pExcption.Message;
                    return bGetSuc;
                }
            }

            bGetSuc = true;
            return bGetSuc;
        }
        //处理脚本
        public bool SetHandler(string strSiteName, string strScript, string strPhpPath)
        {
            // Two modes, chosen by whether strScript contains "aspx". Without it, every handler is
            // removed and php, asp, SSI and static handlers are then rebuilt. With it, php
            // handlers are always removed and asp handlers are removed unless requested. Finally
            // accessPolicy is set to "Read, Script".
            bool bGetSuc = false;

            try
            {
                Site pSites = pServerManager.Sites[strSiteName];
                if (null == pSites)
                {
                    strError = "站点不存在！";
                    return bGetSuc;
                }
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strSiteName);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                bool bDelStatic = false;
                bool bDelStatic2 = false;

                //优化设置脚本，关闭aspx
                if (strScript.IndexOf("aspx") == -1)
                {
                    bDelStatic = true;

                    //关闭aspx全部删除
                    for (int i = pCollection.Count - 1; i >= 0; i--)
                    {
                        pCollection.RemoveAt(i);
                    }
                }
                else
                {
                    //正常关闭php和asp
                    for (int i = pCollection.Count - 1; i >= 0; i--)
                    {
                        string strNamePath = (string)pCollection[i].GetAttributeValue("path");
                        strNamePath = strNamePath.ToLower();

                        //是否删除php
                        if (strNamePath == "*.php")
                        {
                            pCollection.RemoveAt(i);
                        }
                        //是否删除asp
                        else if (strNamePath == "*.asp" || strNamePath == "*.asa")
                        {
                            // The check needs ",asp," with commas on both sides. So "php,asp,aspx"
                            // keeps the asp handlers, while "asp,aspx" removes them and lets the
                            // block below add a fresh ASPClassic.
                            if (strScript.IndexOf(",asp,") == -1)
                            {
                                pCollection.RemoveAt(i);
                            }
                            else
                            {
                                // Marks that the existing asp handlers were kept, so no duplicate
                                // ASPClassic is added below.
                                bDelStatic2 = true;
                            }
                        }

                    }
                }

                //开启php，php处理程序
                if (strScript.IndexOf("php") != -1 && strPhpPath.Length > 0)
                {
                    FileOperation pOp = new FileOperation();
                    // The php handler is added only when CheckObjectType reports a file (1), not a
                    // folder (2) or anything else.
                    int iRetType = pOp.CheckObjectType(strPhpPath);

                    //判断类型 1.文件  2.文件夹
                    if (1 == iRetType)
                    {
                        ConfigurationElement pItem = pCollection.CreateElement("add");
                        pItem["name"] = "FastCGI";
                        pItem["path"] = "*.php";
                        pItem["verb"] = "*";
                        pItem["modules"] = "FastCgiModule";
                        pItem["scriptProcessor"] = strPhpPath;
                        pItem["resourceType"] = "File";
                        // AddAt(0) puts each new handler at the front, so handlers added later
                        // come before those added earlier.
                        pCollection.AddAt(0, pItem);
                    }
                }

                //开启asp
                if (!bDelStatic2 && strScript.IndexOf("asp") != -1)
                {
                    ConfigurationElement pItem = pCollection.CreateElement("add");
                    pItem["name"] = "ASPClassic";
                    pItem["path"] = "*.asp";
                    pItem["verb"] = "GET,HEAD,POST,TRACE";
                    pItem["modules"] = "IsapiModule";
                    pItem["scriptProcessor"] = "%windir%\\system32\\inetsrv\\asp.dll";
                    pItem["resourceType"] = "File";
                    pItem["requireAccess"] = "Script";
                    pCollection.AddAt(0, pItem);
                }



                //这个必须搁后面
                if (bDelStatic)
                {
                    //添加静态文件脚本支持和siem支持

                    ConfigurationElement pItem1 = pCollection.CreateElement("add");
                    pItem1["name"] = "SSINC-shtm";
                    pItem1["path"] = "*.shtm";
                    pItem1["verb"] = "GET,HEAD,POST,TRACE";
                    pItem1["modules"] = "ServerSideIncludeModule";
                    pItem1["scriptProcessor"] = "";
                    pItem1["resourceType"] = "File";
                    pItem1["requireAccess"] = "Script";
                    pCollection.AddAt(0, pItem1);

                    ConfigurationElement pItem2 = pCollection.CreateElement("add");
                    pItem2["name"] = "SSINC-shtml";
                    pItem2["path"] = "*.shtml";
                    pItem2["verb"] = "GET,HEAD,POST,TRACE";
                    pItem2["modules"] = "ServerSideIncludeModule";
                    pItem2["scriptProcessor"] = "";
                    pItem2["resourceType"] = "File";
                    pItem2["requireAccess"] = "Script";
                    pCollection.AddAt(0, pItem2);

                    ConfigurationElement pItem3 = pCollection.CreateElement("add");
                    pItem3["name"] = "SSINC-stm";
                    pItem3["path"] = "*.stm";
                    pItem3["verb"] = "GET,HEAD,POST,TRACE";
                    pItem3["modules"] = "ServerSideIncludeModule";
                    pItem3["scriptProcessor"] = "";
                    pItem3["resourceType"] = "File";
                    pItem3["requireAccess"] = "Script";
                    pCollection.AddAt(0, pItem3);


                    ConfigurationElement pItem4 = pCollection.CreateElement("add");
                    pItem4["name"] = "StaticFile";
                    pItem4["path"] = "*";
                    pItem4["verb"] = "GET,HEAD,POST,TRACE";
                    pItem4["modules"] = "StaticFileModule,DefaultDocumentModule,DirectoryListingModule";
                    pItem4["scriptProcessor"] = "";
                    pItem4["resourceType"] = "Either";
                    pCollection.AddAt(0, pItem4);
                }

                //处理程序脚本配置如果开启则不删除 如果false则点击保存时候删除脚本
                pConfigSection["accessPolicy"] = "Read, Script";

            }
            catch (Exception pExcption)
            {
                strError = "设置脚本异常：" + pExcption.Message;
                return bGetSuc;
            }
            bGetSuc = true;
            return bGetSuc;
        }

        public bool SiteAddSSL(string siteName,string strDomain, string strCertHash)
        {
            // Skips the work and still returns true when the site or domain is empty, or when the
            // hash is not 40 characters (20 SHA-1 bytes in hex). It also returns true without
            // doing anything when no manager is held.
            bool bGetSuc = false;
            try
            {
                if (siteName.Length == 0 || strDomain.Length == 0 || strCertHash.Length != 40)
                {
                    bGetSuc = true;
                    return bGetSuc;
                }
                if (pServerManager != null)
                {
                    SSLCore pSSLCore = new SSLCore(pServerManager);
                    // The binding and certificate work is delegated to SSLCore on the same
                    // manager; exceptions from it set strError and give false.
                    pSSLCore.SiteAddSSL(siteName, strDomain, strCertHash);
                }
            }
            catch (Exception pExcption)
            {
                strError = "添加SSL证书异常：" + pExcption.Message;
                return bGetSuc;
            }
            bGetSuc = true;
            return bGetSuc;
        }
        /// <summary>
        /// Writes enabled, userName and password for anonymous authentication at a location.
        /// Backslashes in the path are turned into "/" first, as in GetAnonymitysUser.
        /// </summary>
        public bool SetAnonymitysUser(String strPath, String strUser, String strPass, bool bEnabled)
        {
            bool bGetSuc = false;
            strPath = strPath.Replace("\\", "/");

            try
            {

                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication", strPath);

                pConfigSection.SetAttributeValue("enabled", bEnabled);
                pConfigSection.SetAttributeValue("userName", strUser);
                pConfigSection.SetAttributeValue("password", strPass);

            }
            catch (Exception pExcption)
            {
                strError = "设置匿名账户异常：" + pExcption.Message;
                return bGetSuc;
            }

            bGetSuc = true;

            return bGetSuc;
        }
        //获取全部站点ID
        public List<Int64> GetSiteAllID()
        {
            // Lists the numeric id of every site in collection order, with no filtering.
            List<Int64> arrRet = new List<Int64>();

            for (int i = 0; i < pServerManager.Sites.Count; i++)
            {
                arrRet.Add(pServerManager.Sites[i].Id);
            }

            return arrRet;
        }
        //筛选
        private bool IsType(string[] arrScript, string strType)
        {
            // Exact, case-sensitive membership test. For example, {"php","asp"} contains "asp" but
            // not "ASP".
            bool bGetSuc = false;
            foreach (string strTemp in arrScript)
            {
                if (strTemp == strType)
                {
                    bGetSuc = true;
                    break;
                }
            }
            return bGetSuc;
        }
        //设置脚本
        public bool SettingScript(string[] arrScript, string strSiteName)
        {
            // Uses the same classification as GetSiteScript and removes each handler whose kind is
            // missing from arrScript. The OPTIONS, TRACE and WebDAV handlers are always removed,
            // other "*" handlers are always kept, and any other handler survives only if arrScript
            // holds its extension.
            bool bGetSuc = false;
            try
            {
                Site pSites = pServerManager.Sites[strSiteName];
                if (null == pSites)
                {
                    strError = "站点不存在！";
                    return bGetSuc;
                }
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strSiteName);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                //遍历list  取关于脚本的配置并修改
                for (int i = pCollection.Count - 1; i >= 0; i--)
                {
                    bool bDel = false;

                    string strName = (string)pCollection[i].GetAttributeValue("name");
                    string strPath = (string)pCollection[i].GetAttributeValue("path");
                    string strType = (string)pCollection[i].GetAttributeValue("type");
                    string strScriptProcessor = (string)pCollection[i].GetAttributeValue("scriptProcessor");
                    string strModules = (string)pCollection[i].GetAttributeValue("modules");
                    strName = strName.ToLower();
                    strPath = strPath.ToLower();
                    strType = strType.ToLower();
                    strScriptProcessor = strScriptProcessor.ToLower();
                    strModules = strModules.ToLower();
                    //asp处理程序
                    string strItem = "\\system32\\inetsrv\\asp.dll";
                    if (strScriptProcessor.LastIndexOf(strItem) == strScriptProcessor.Length - strItem.Length)
                    {
                        if (!IsType(arrScript, "asp"))
                        {
                            bDel = true;
                        }
                    }
                    else if ((-1 != strScriptProcessor.IndexOf("\\microsoft.net\\")) || (strType.IndexOf("system.") == 0))//aspx
                    {
                        if (!IsType(arrScript, "aspx"))
                        {
                            bDel = true;
                        }
                    }
                    //php
                    else if (strScriptProcessor.LastIndexOf("\\php-cgi.exe") == strScriptProcessor.Length - "\\php-cgi.exe".Length)
                    {
                        if (!IsType(arrScript, "php"))
                        {
                            bDel = true;
                        }
                    }
                    //shtml
                    else if (strModules == "serversideincludemodule")
                    {
                        if (!IsType(arrScript, "shtml"))
                        {
                            bDel = true;
                        }
                    }
                    else if (strPath == "*")
                    {
                        // For "*" handlers only these three names are removed, whatever arrScript
                        // contains.
                        if (strName == "optionsverbhandler" || strName == "traceverbhandler" || strName == "webdav")
                        {
                            bDel = true;
                        }
                    }
                    else
                    {
                        bool bIsDel = false;
                        for (int j = 0; j < arrScript.Length; j++)
                        {
                            string strItemTemp = "*." + arrScript[j];
                            // The token is lowercased because strPath was lowercased above. For
                            // example, "HTML" becomes "*.html", which keeps a "*.html" handler.
                            strItemTemp = strItemTemp.ToLower();
                            if (strPath == strItemTemp)
                            {
                                bIsDel = true;
                                break;
                            }
                        }

                        if (!bIsDel)
                        {
                            bDel = true;
                        }
                    }

                    if (bDel)
                    {
                        pCollection.RemoveAt(i);
                    }
                }
            }
            catch (Exception pExcption)
            {
                strError = "设置执行脚本异常：" + pExcption.Message;
                return bGetSuc;
            }

            bGetSuc = true;

            return bGetSuc;
        }
        //重置为继承绑定
        public bool SettingScriptByRead(string strPath)
        {
            // Replaces every handler at the location with a single StaticFile handler that
            // requires Read access. Errors are swallowed without setting strError and give false.
            bool bGetSuc = false;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                pCollection.Clear();

                ConfigurationElement pItem = pCollection.CreateElement("add");
                pItem["name"] = "StaticFile";
                pItem["path"] = "*";
                pItem["verb"] = "GET,HEAD,POST,TRACE";
                pItem["modules"] = "StaticFileModule,DefaultDocumentModule,DirectoryListingModule";
                pItem["scriptProcessor"] = "";
                pItem["resourceType"] = "Either";
                pItem["requireAccess"] = "Read";
                pCollection.AddAt(0, pItem);
                bGetSuc = true;

            }
            catch (Exception)
            {
                
            }
            return bGetSuc;
        }
        //设置绑定脚本读写
        public bool SettingScriptByReadWrite(string strPath, ref List<ScriptSetting> arr)
        {
            // Rebuilds the handler collection from arr. Each item is inserted at index 0, so the
            // last item of arr ends up first; a list read in order by GetScript and written back
            // here comes out reversed.
            bool bGetSuc = false;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                pCollection.Clear();


                foreach (ScriptSetting pConfig in arr)
                {
                    ConfigurationElement pItem = pCollection.CreateElement("add");
                    pItem["name"] = pConfig.strName;
                    pItem["path"] = pConfig.strPath;
                    pItem["verb"] = pConfig.strVerb;
                    pItem["modules"] = pConfig.strModules;
                    pItem["scriptProcessor"] = pConfig.strScriptProcessor;
                    // resourceType and requireAccess receive the int values held in the
                    // ScriptSetting, as GetScript read them.
                    pItem["resourceType"] = pConfig.iType;

                    pItem["requireAccess"] = pConfig.iRequireAccess;
                    pCollection.AddAt(0, pItem);

                }
                bGetSuc = true;
            }
            catch (Exception)
            {
            }
            return bGetSuc;
        }
        //设置静态脚本写
        public bool SettingScript(string strPath)
        {
            // Keeps only handlers named exactly "StaticFile" and removes every other mapping at
            // the location.
            bool bGetSuc = false;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                //遍历list  几种关于静态文件的配置
                for (int i = pCollection.Count - 1; i >= 0; i--)
                {
                    string strName = (string)pCollection[i].GetAttributeValue("name");
                    if (strName != "StaticFile")
                    {
                        pCollection.RemoveAt(i);
                    }
                }
                bGetSuc = true;
            }
            catch (Exception pExcption)
            {
                strError = "设置执行脚本异常：" + pExcption.Message;
            }
            return bGetSuc;
        }
        //设置静态脚本写
        public bool ClearScript(string strPath)
        {
            // Empties the handler collection at the location, leaving no mappings there.
            bool bGetSuc = false;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);
                ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

                //遍历list  清空脚本
                pCollection.Clear();

                bGetSuc = true;
            }
            catch (Exception pExcption)
            {
                strError = "设置执行脚本异常：" + pExcption.Message;
            }
            return bGetSuc;
        }
        //获取网站脚本
        public void GetScript(string strSiteName, ref List<ScriptSetting> arr)
        {
            //获取请求映射配置字库
            Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
            // Reads every handler in order into a new ScriptSetting. With no try, a missing
            // section or an unexpected attribute type throws to the caller.
            ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strSiteName);
            ConfigurationElementCollection pCollection = pConfigSection.GetCollection();

            //遍历。取得关于脚本的对应设置
            for (int i = 0; i < pCollection.Count; i++)
            {
                //存储变量
                ScriptSetting pConfigSet = new ScriptSetting();
                //获取配置信息
                pConfigSet.strName = (string)pCollection[i].GetAttributeValue("name");

                pConfigSet.strPath = (string)pCollection[i].GetAttributeValue("path");

                pConfigSet.strVerb = (string)pCollection[i].GetAttributeValue("verb");

                // resourceType and requireAccess are unboxed as int, matching what
                // SettingScriptByReadWrite writes back.
                pConfigSet.iType = (int)pCollection[i].GetAttributeValue("resourceType");

                pConfigSet.strScriptProcessor = (string)pCollection[i].GetAttributeValue("scriptProcessor");

                pConfigSet.strModules = (string)pCollection[i].GetAttributeValue("modules");

                pConfigSet.iRequireAccess = (int)pCollection[i].GetAttributeValue("requireAccess");

                arr.Add(pConfigSet);
            }
        }
        //脚本访问权限修改
        public bool SetAccessPolicy(string strPath, bool bRead, bool bScript, bool bExecute)
        {
            // Builds a comma-terminated flag list. Read, script and execute give
            // "Read,Script,Execute,". Execute is added only together with script. When neither
            // read nor script is set the value is "None", even if execute was requested.
            bool bGetSuc = true;
            try
            {
                string strAllow = "";
                if (!bRead && !bScript)
                {
                    strAllow = "None";
                }
                else
                {
                    if (bRead == true)
                    {
                        strAllow = "Read,";
                    }
                    if (bScript == true)
                    {
                        strAllow += "Script,";
                    }

                    if (bScript == true && bExecute == true)
                    {
                        strAllow += "Execute,";
                    }
                }

                // The policy is written on the handlers section at the given location and is saved
                // only by CommitChanges.
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);
                pConfigSection.SetAttributeValue("accessPolicy", strAllow);
            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //脚本访问权限还原
        public bool AccessPolicy_RevertToParent(string strPath)
        {
            // Drops the location's own handlers settings, including accessPolicy and any mapping
            // edits, so the parent's values apply.
            bool bGetSuc = true;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);
                pConfigSection.RevertToParent();
            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //权限还原
        public bool Authentication_RevertToParent(string strPath)
        {
            // Drops the location's own anonymous-authentication settings so the parent's user and
            // flag apply.
            bool bGetSuc = true;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication", strPath);
                pConfigSection.RevertToParent();
            }
            catch (Exception pExcption)
            {
                bGetSuc = false;
                strError = pExcption.Message;
            }

            return bGetSuc;
        }
        //获取脚本访问权限
        public bool GetAccessPolicy(string strPath, ref bool bRead, ref bool bScript, ref bool bExecute)
        {
            // Reads accessPolicy as text and converts it to an int. 517 maps to all three flags
            // true, 516 to script and execute, 513 to read and script, 1 to read only, and
            // anything else to all false. A conversion error returns false and leaves the flags
            // untouched.
            bool bGetSuc = true;
            try
            {
                Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
                ConfigurationSection pConfigSection = pAppHostConfig.GetSection("system.webServer/handlers", strPath);

                string strValue = pConfigSection.GetAttributeValue("accessPolicy").ToString();
                int iValue = Convert.ToInt32(strValue);
                if (iValue == 517)
                {
                    bRead = true;
                    bScript = true;
                    bExecute = true;
                }
                else if (iValue == 516)
                {
                    bRead = false;
                    bScript = true;
                    bExecute = true;
                }
                else if (iValue == 513)
                {
                    bRead = true;
                    bScript = true;
                    bExecute = false;
                }
                else if (iValue == 1)
                {
                    bRead = true;
                    bScript = false;
                    bExecute = false;
                }
                else
                {
                    bRead = false;
                    bScript = false;
                    bExecute = false;
                }

            }
            catch (Exception)
            {
                bGetSuc = false;
            }

            return bGetSuc;
        }
        //清空子站点设置
        public bool ClearLocation(string strSiteName, String strUser, String strPass)
        {
            // Matches location paths by prefix after appending "/" to both sides. So "Site" and
            // "Site/sub" match the site "Site" while "Site2" does not. Results are combined with
            // &=, so one failure gives false but the remaining reverts still run.
            bool bGetSuc = true;
            string strSiteFind = strSiteName.ToLower() + "/";

            Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
            string[] arrLocationPaths = pAppHostConfig.GetLocationPaths();
            foreach (string strPath in arrLocationPaths)
            {
                string strFind = strPath.ToLower() + "/";
                if (strFind.IndexOf(strSiteFind) != 0)
                {
                    continue;
                }

                //还原
                bGetSuc &= Authentication_RevertToParent(strPath);

                // The handlers revert is skipped only for a location exactly equal to the site
                // name, so the site root keeps its own handler settings.
                if(strPath != strSiteName)bGetSuc &= AccessPolicy_RevertToParent(strPath);

                bGetSuc &= IPLimit_RevertToParent(strPath);
            }
            return bGetSuc;
        }
        //设置子站点匿名子账号
        public void SetAnonymitysUser_Location(string strSiteName, String strUser, String strPass)
        {
            // Uses the same prefix match as ClearLocation and sets the anonymous user and password
            // on the site root and on each sub-location, ignoring each call's result.
            string strSiteFind = strSiteName.ToLower() + "/";

            Microsoft.Web.Administration.Configuration pAppHostConfig = pServerManager.GetApplicationHostConfiguration();
            string[] arrLocationPaths = pAppHostConfig.GetLocationPaths();
            foreach (string strPath in arrLocationPaths)
            {
                string strFind = strPath.ToLower() + "/";
                if(strFind.IndexOf(strSiteFind) != 0)
                {
                    continue;
                }

                SetAnonymitysUser(strPath, strUser, strPass, true);
            }
        }
        //保存操作
        public void CommitChanges()
        {
            // Writes every pending edit held by this manager to the configuration in one step.
            pServerManager.CommitChanges();
        }
    }
}
