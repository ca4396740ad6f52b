/*
 * Three request handlers, each driven by a file path. Each reads tag-delimited values from the
 * file, works on IIS, and overwrites the same file with a tag-delimited result. Check reports Read
 * and Script flags for a site's listed folders. DeploySitePolicies applies or removes a policy set
 * through one shared ServerManager. The policy set covers the anonymous identity, per-path
 * identities, script handlers, and deny and allow folder rules. ExternalLinks writes the lowest
 * unused site ID from 8000 up. Folder lists are separated by "{#}" and path lists by "|".
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using Microsoft.Web.Administration;

namespace BelteRex {
    /// <summary>
    /// Start calls Parsing first, which fills strID, strDenyscript and strDenyread; the rest of
    /// Start reads only these fields.
    /// </summary>
    class Check {
        private FileOperation pFileOperation;
        private IIS_Operation pIIS_Operation;
        private CPublicClass pPublicClass;

        private String strID = "";
        private String strDenyscript = "";
        private String strDenyread = "";

        public Check() {
            this.pFileOperation = new FileOperation();
            this.pIIS_Operation = new IIS_Operation();
            this.pPublicClass = new CPublicClass();
        }

        public void Start(String strPath) {
            String strDataInfo = "";

            // Every early exit still writes strDataInfo over the request file. A parse or site
            // lookup failure therefore leaves the file with whatever text strDataInfo held at that
            // point.
            if(false == this.Parsing(strPath))
                goto exit;
            String strSitePath = "";
            String strSiteName = "";
            if(false == this.pIIS_Operation.GetOneSiteInfo(strID, ref strSitePath, ref strSiteName))
                goto exit;
            if(false == this.pIIS_Operation.GetSiteInfoByCheck(strID, ref strDataInfo))
                goto exit;

            // Each folder entry is written as DirName, Read and Script tags followed by a bare
            // "<Split>" marker with no closing tag.
            strDataInfo += "<Denyscript>";

            String[] strDenyscriptSplit = this.pPublicClass.GetStringSplit(this.strDenyscript, "{#}");
            foreach(String strValue in strDenyscriptSplit) {
                String strDenyDir = strSitePath + '\\' + strValue + '\\';
                strDenyDir = strDenyDir.Replace("/", "\\");
                strDenyDir = strDenyDir.Replace("\\\\", "\\");
                strDataInfo += "<DirName>";
                strDataInfo += strValue;
                strDataInfo += "</DirName>";

                bool bRead = false;
                bool bWrite = false;
                bool bScript = false;
                // Only an existing folder is queried, and its flags start as true before being
                // passed by reference to GetAccessPolicy. A missing folder reports 0 for both
                // flags. bWrite is never written to the output.
                if(2 == this.pFileOperation.CheckObjectType(strDenyDir)) {
                    // The IIS path is "site/folder" with backslashes made into slashes and double
                    // slashes collapsed; "Site1" and "up\img" give "Site1/up/img".
                    String strIisPath = strSiteName + '/' + strValue;
                    strIisPath = strIisPath.Replace("\\", "/");
                    strIisPath = strIisPath.Replace("//", "/");
                    bRead = true;
                    bScript = true;
                    this.pIIS_Operation.GetAccessPolicy(strIisPath, ref bRead, ref bScript, ref bWrite);
                }
                strDataInfo += "<Read>";
                strDataInfo += (true == bRead) ? "1" : "0";
                strDataInfo += "</Read>";
                strDataInfo += "<Script>";
                strDataInfo += (true == bScript) ? "1" : "0";
                strDataInfo += "</Script>";
                strDataInfo += "<Split>";
            }
            strDataInfo += "</Denyscript>";

            strDataInfo += "<Denyread>";
            // Same steps as the Denyscript block, for the folders listed under Denyread.
            String[] strDenyreadSplit = this.pPublicClass.GetStringSplit(this.strDenyread, "{#}");
            foreach(String strValue in strDenyreadSplit) {
                String strDenyDir = strSitePath + '\\' + strValue + '\\';
                strDenyDir = strDenyDir.Replace("/", "\\");
                strDenyDir = strDenyDir.Replace("\\\\", "\\");
                strDataInfo += "<DirName>";
                strDataInfo += strValue;
                strDataInfo += "</DirName>";

                bool bRead = false;
                bool bWrite = false;
                bool bScript = false;
                if(2 == this.pFileOperation.CheckObjectType(strDenyDir)) {
                    String strIisPath = strSiteName + '/' + strValue;
                    strIisPath = strIisPath.Replace("\\", "/");
                    strIisPath = strIisPath.Replace("//", "/");
                    bRead = true;
                    bScript = true;
                    this.pIIS_Operation.GetAccessPolicy(strIisPath, ref bRead, ref bScript, ref bWrite);
                }
                strDataInfo += "<Read>";
                strDataInfo += (true == bRead) ? "1" : "0";
                strDataInfo += "</Read>";
                strDataInfo += "<Script>";
                strDataInfo += (true == bScript) ? "1" : "0";
                strDataInfo += "</Script>";
                strDataInfo += "<Split>";
            }
            strDataInfo += "</Denyread>";

exit:
            this.pFileOperation.WriteFileData(strPath, strDataInfo);
            return;
        }

        /// <summary>
        /// Fails when the file cannot be read or the ID tag is empty or missing. Missing Denyscript
        /// or Denyread tags leave empty strings, which split into no entries.
        /// </summary>
        private bool Parsing(String strPath) {
            bool bRetValue = false;
            String strData = "";
            if(false == this.pFileOperation.GetFileData(strPath, ref strData)) {
                goto exit;
            }

            this.strID = this.pPublicClass.GetStringToString(strData, "<ID>", "</ID>");
            if(this.strID.Length == 0) {
                goto exit;
            }

            this.strDenyscript = this.pPublicClass.GetStringToString(strData, "<Denyscript>", "</Denyscript>");

            this.strDenyread = this.pPublicClass.GetStringToString(strData, "<Denyread>", "</Denyread>");

            bRetValue = true;

        exit:
            return bRetValue;
        }
    }

    /// <summary>
    /// One ServerManager is shared with IIS_Operation, so the changes made through IIS_Operation
    /// during AddStrategy are saved by this class's own CommitChanges call.
    /// </summary>
    class DeploySitePolicies {
        private ServerManager pServerManager;
        private FileOperation pFileOperation;
        private IIS_Operation pIIS_Operation;
        private CPublicClass pPublicClass;

        private StrategyTemplate pStrategyTemplate;
        private StrategyConfig pStrategyConfig;

        public DeploySitePolicies() {
            this.pServerManager = new ServerManager();
            this.pFileOperation = new FileOperation();
            this.pIIS_Operation = new IIS_Operation(this.pServerManager);
            this.pPublicClass = new CPublicClass();

            this.pStrategyTemplate = new StrategyTemplate();
            this.pStrategyConfig = new StrategyConfig();
        }

        /// <summary>
        /// Operation "1" or "2" adds the policy and "3" removes it. Any other value leaves the
        /// result 0 with an empty error text. The result replaces the entire content of the config
        /// file.
        /// </summary>
        public void Start(String strConfigPath) {
            bool bResult = false;
            String strError = "";
            if(false == this.ParsingConfig(strConfigPath, ref strError))
                goto exit;

            if((this.pStrategyConfig.strOperation == "1") || (this.pStrategyConfig.strOperation == "2"))
                bResult = this.AddStrategy(ref strError);
            else if(this.pStrategyConfig.strOperation == "3")
                bResult = this.DelStrategy(ref strError);

        exit:
            String strData = "";
            strData += "<Results>";
            strData += (bResult == true) ? "1" : "0";
            strData += "</Results>";

            strData += "<Error>";
            strData += strError;
            strData += "</Error>";

            this.pFileOperation.WriteFileData(strConfigPath, strData);
        }

        private bool ParsingConfig(String strConfigPath, ref String strError) {
            bool bRetValue = false;
            String strConfig = "";
            if(false == this.pFileOperation.GetFileData(strConfigPath, ref strConfig)) {
                strError = "读取部署策略信息配置文件失败！";
                goto exit;
            }
            // The StrategyInfo block only has to be present and non-empty. Each field tag is then
            // searched across the whole file, not inside that block, and the first match wins.
            String strT = this.pPublicClass.GetStringToString(strConfig, "<StrategyInfo>", "</StrategyInfo>");
            if(strT.Length == 0) {
                strError = "读取部署策略信息配置信息不完整！";
                goto exit;
            }


            this.pStrategyConfig.strStrategyID = this.pPublicClass.GetStringToString(strConfig, "<StrategyID>", "</StrategyID>");
            this.pStrategyConfig.strSiteID = this.pPublicClass.GetStringToString(strConfig, "<SiteID>", "</SiteID>");
            this.pStrategyConfig.strSitePath = this.pPublicClass.GetStringToString(strConfig, "<SitePath>", "</SitePath>");
            this.pStrategyConfig.strOperation = this.pPublicClass.GetStringToString(strConfig, "<Operation>", "</Operation>");
            this.pStrategyConfig.strWebUser = this.pPublicClass.GetStringToString(strConfig, "<WebUser>", "</WebUser>");
            this.pStrategyConfig.strWebPass = this.pPublicClass.GetStringToString(strConfig, "<WebPass>", "</WebPass>");
            this.pStrategyConfig.strAdminUser = this.pPublicClass.GetStringToString(strConfig, "<AdminUser>", "</AdminUser>");
            this.pStrategyConfig.strAdminPass = this.pPublicClass.GetStringToString(strConfig, "<AdminPass>", "</AdminPass>");
            this.pStrategyConfig.strPath = this.pPublicClass.GetStringToString(strConfig, "<Path>", "</Path>");

            // StrategyID, SitePath, Operation, WebUser and WebPass must be non-empty. SiteID,
            // AdminUser, AdminPass and Path are not checked here.
            if((this.pStrategyConfig.strStrategyID.Length == 0)
                || (this.pStrategyConfig.strSitePath.Length == 0)
                || (this.pStrategyConfig.strOperation.Length == 0)
                || (this.pStrategyConfig.strWebUser.Length == 0)
                || (this.pStrategyConfig.strWebPass.Length == 0)) {
                strError = "读取部署策略信息配置信息不完整！";
                goto exit;
            }

            // Removal does not use the template, so only add operations require the
            // StrategyTemplateInfo block and its fields.
            if(this.pStrategyConfig.strOperation != "3") {
                strT = this.pPublicClass.GetStringToString(strConfig, "<StrategyTemplateInfo>", "</StrategyTemplateInfo>");
                if(strT.Length == 0) {
                    strError = "读取部署策略信息配置信息不完整！";
                    goto exit;
                }


                this.pStrategyTemplate.strWeb_Script = this.pPublicClass.GetStringToString(strConfig, "<Web_Script>", "</Web_Script>");
                this.pStrategyTemplate.strWeb_Denyscript = this.pPublicClass.GetStringToString(strConfig, "<Web_Denyscript>", "</Web_Denyscript>");
                this.pStrategyTemplate.strWeb_Denyread = this.pPublicClass.GetStringToString(strConfig, "<Web_Denyread>", "</Web_Denyread>");

                this.pStrategyTemplate.strAcl_Webwrite = this.pPublicClass.GetStringToString(strConfig, "<Acl_Webwrite>", "</Acl_Webwrite>");
                this.pStrategyTemplate.strAcl_Denyweb = this.pPublicClass.GetStringToString(strConfig, "<Acl_Denyweb>", "</Acl_Denyweb>");
                this.pStrategyTemplate.strAcl_Other = this.pPublicClass.GetStringToString(strConfig, "<Acl_Other>", "</Acl_Other>");

                this.pStrategyTemplate.strFeaturefile = this.pPublicClass.GetStringToString(strConfig, "<Featurefile>", "</Featurefile>");

                this.pStrategyTemplate.strWeb_allowip = this.pPublicClass.GetStringToString(strConfig, "<Web_allowip>", "</Web_allowip>");
                this.pStrategyTemplate.strWeb_allowscript = this.pPublicClass.GetStringToString(strConfig, "<Web_allowscript>", "</Web_allowscript>");
                this.pStrategyTemplate.strWeb_allowread = this.pPublicClass.GetStringToString(strConfig, "<Web_allowread>", "</Web_allowread>");
            }

            bRetValue = true;

        exit:
            return bRetValue;
        }

        /// <summary>
        /// Checks the site in order: it must exist, its physical path from IIS must equal the
        /// configured one, and that folder must exist. It then clears locations, commits, and
        /// applies the web user to the site. Next it applies the admin user to each listed path and
        /// runs the template. The ServerManager commit at the end happens only when the template
        /// succeeds.
        /// </summary>
        private bool AddStrategy(ref String strError) {
            Boolean bRetValue = false;
            String strSitePath = "";
            String strSiteName = "";
            if(false == this.pIIS_Operation.GetOneSiteInfo(this.pStrategyConfig.strSiteID, ref strSitePath, ref strSiteName)) {
                strError = "原始站点不存在！";
                goto exit;
            }

            // An exact, case-sensitive string comparison: "D:\Web" against "d:\web" fails.
            if(strSitePath != this.pStrategyConfig.strSitePath) {
                strError = "站点物理路径发生变动！";
                goto exit;
            }

            int nType = this.pFileOperation.CheckObjectType(strSitePath);
            if(2 != nType) {
                strError = "站点物理路不存在！";
                goto exit;
            }

            if(false == this.pIIS_Operation.ClearLocation(strSiteName, this.pStrategyConfig.strWebUser, this.pStrategyConfig.strWebPass)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            // The cleared state is committed before any identity or template changes are made.
            this.pIIS_Operation.CommitChanges();
            this.pIIS_Operation.SetAnonymitysUser(strSiteName, this.pStrategyConfig.strWebUser, this.pStrategyConfig.strWebPass, true);

            String[] strChildPath = this.pPublicClass.GetStringSplit(this.pStrategyConfig.strPath, "|");
            foreach(String strValue in strChildPath) {
                String strLocationPath = "";
                // "/" means the site itself and also gets the location-level call. Any other entry
                // is appended to the site name with no separator, so "/admin" gives "Site1/admin".
                if(strValue == "/")
                {
                    strLocationPath = strSiteName;
                    this.pIIS_Operation.SetAnonymitysUser_Location(strLocationPath, this.pStrategyConfig.strAdminUser, this.pStrategyConfig.strAdminPass);
                }
                else
                {
                    strLocationPath = strSiteName + strValue;
                }
                this.pIIS_Operation.SetAnonymitysUser(strLocationPath, this.pStrategyConfig.strAdminUser, this.pStrategyConfig.strAdminPass, true);
            }

            bRetValue = this.SettingTemplate(strSiteName, strSitePath, ref strError);
            if(bRetValue == true)
            {
                this.pServerManager.CommitChanges();
            }

        exit:
            return bRetValue;
        }

        /// <summary>
        /// Checks only that the site exists; it clears locations with "iusr" and an empty password,
        /// then commits both before and after setting that identity.
        /// </summary>
        private bool DelStrategy(ref String strError) {
            Boolean bRetValue = false;
            String strSitePath = "";
            String strSiteName = "";
            if(false == this.pIIS_Operation.GetOneSiteInfo(this.pStrategyConfig.strSiteID, ref strSitePath, ref strSiteName)) {
                strError = "原始站点不存在！";
                goto exit;
            }


            if(false == this.pIIS_Operation.ClearLocation(strSiteName, "iusr", "")) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            this.pIIS_Operation.CommitChanges();
            this.pIIS_Operation.SetAnonymitysUser(strSiteName, "iusr", "", true);
            this.pIIS_Operation.CommitChanges();

            bRetValue = true;

        exit:
            return bRetValue;
        }

        /// <summary>
        /// Runs the creation steps in order and stops at the first failure, copying IIS_Operation's
        /// error text. The results of SetIPLimitClient and of each AddIPLimit call are not checked.
        /// </summary>
        private bool CreateSite(BaseSiteInfo pSiteInfo, ref String strError) {
            bool bRetValue = false;

            if(false == this.pIIS_Operation.MyCreateSite(pSiteInfo, this.pStrategyConfig)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }

            if(false == this.pIIS_Operation.SetHttpDomain(pSiteInfo.strSiteName, pSiteInfo.arrBinding)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }

            if(false == this.pIIS_Operation.SetSiteLimit(pSiteInfo.strSiteName, pSiteInfo.iConnects, pSiteInfo.iBandwidth, pSiteInfo.tTimeOut)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            if(false == this.pIIS_Operation.Set404(pSiteInfo.strSiteName, pSiteInfo.strErr404)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            if(false == this.pIIS_Operation.Set301(pSiteInfo.strSiteName, pSiteInfo.strRedir301)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            if(false == this.pIIS_Operation.SetDefaultDoc(pSiteInfo.strSiteName, pSiteInfo.strDefaultDoc)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            if(false == this.pIIS_Operation.SetHandler(pSiteInfo.strSiteName, pSiteInfo.strScript, pSiteInfo.strPhpPath)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }
            this.pIIS_Operation.SetIPLimitClient(pSiteInfo.strSiteName, pSiteInfo.bIPState);
            for(int i = 0; i < pSiteInfo.arrIPLimit.Count; i++) {
                IPLimitInfo pIPLimitInfo = pSiteInfo.arrIPLimit[i];
                this.pIIS_Operation.AddIPLimit(pSiteInfo.strSiteName, pIPLimitInfo.strIP, pIPLimitInfo.strAllowed);
            }
            if(false == this.pIIS_Operation.SiteAddSSL(pSiteInfo.strSiteName, pSiteInfo.strSSLDom, pSiteInfo.strSSL)) {
                strError = this.pIIS_Operation.GetError();
                goto exit;
            }

            bRetValue = true;

        exit:
            return bRetValue;
        }

        /// <summary>
        /// Stages run in order: site script handlers from a comma list, then deny-script folders,
        /// then deny-read folders, then allow-IP, allow-read and allow-script entries. The allow
        /// stages come last, so their settings are applied after the deny rules. Only the first
        /// three stages can fail the method.
        /// </summary>
        private bool SettingTemplate(String strSiteName, String strSynPath, ref String strError) {
            bool bRetValue = false;
            //可执行脚本
            if(this.pStrategyTemplate.strWeb_Script.Length > 0) {
                String[] strScript = this.pPublicClass.GetStringSplit(this.pStrategyTemplate.strWeb_Script, ",");
                if(false == this.pIIS_Operation.SettingScript(strScript, strSiteName)) {
                    strError = this.pIIS_Operation.GetError();
                    goto exit;
                }
            }

            //禁止执行脚本
            bool bRetValue1 = true;
            String[] strDenyscript = this.pPublicClass.GetStringSplit(this.pStrategyTemplate.strWeb_Denyscript, "{#}");
            for(int i = 0; i < strDenyscript.Length; i++) {
                String strIisDir = "\\" + strDenyscript[i] + "\\";
                strIisDir = strIisDir.Replace("/", "\\");
                strIisDir = strIisDir.Replace("\\\\", "\\");

                String strFileDir = strSynPath + strIisDir;
                if(2 == this.pFileOperation.CheckObjectType(strFileDir)) {//strIisDir是目录，则进行处理
                    // The IIS path loses any trailing slash; "Site1" and "up/" give "Site1/up". It
                    // always holds at least the site name and a slash, so reading its last
                    // character stays in range.
                    String strAllDir = strSiteName + "/" + strDenyscript[i];
                    strAllDir = strAllDir.Replace("\\", "/");
                    strAllDir = strAllDir.Replace("//", "/");
                    if(strAllDir[strAllDir.Length - 1] == '/')
                        strAllDir = strAllDir.Remove(strAllDir.Length - 1);
                    if(false == this.pIIS_Operation.SetAccessPolicy(strAllDir, true, false, false)) //禁止目录文件被访问
                    {
                        strError = this.pIIS_Operation.GetError();
                        bRetValue1 = false;
                        break;
                    }
                    if(false == this.pIIS_Operation.SettingScriptByRead(strAllDir)) //禁脚本执行
                    {
                        strError = this.pIIS_Operation.GetError();
                        bRetValue1 = false;
                        break;
                    }
                }
            }
            // A failure on any folder stops the loop and ends the method with false, so
            // AddStrategy skips its final CommitChanges.
            if(bRetValue1 == false)
                goto exit;

            //拒绝读取
            bool bRetValue2 = true;
            String[] strDenyread = this.pPublicClass.GetStringSplit(this.pStrategyTemplate.strWeb_Denyread, "{#}");
            for(int i = 0; i < strDenyread.Length; i++) {
                String strIisDir = "\\" + strDenyread[i] + "\\";
                strIisDir = strIisDir.Replace("/", "\\");
                strIisDir = strIisDir.Replace("\\\\", "\\");

                String strFileDir = strSynPath + strIisDir;
                if(2 == this.pFileOperation.CheckObjectType(strFileDir)) {//strIisDir是目录，则进行处理
                    String strAllDir = strSiteName + "/" + strDenyread[i];
                    strAllDir = strAllDir.Replace("\\", "/");
                    strAllDir = strAllDir.Replace("//", "/");
                    if(strAllDir[strAllDir.Length - 1] == '/')
                        strAllDir = strAllDir.Remove(strAllDir.Length - 1);
                    // Same path handling as the deny-script stage, but with every flag false and
                    // ClearScript as the second step.
                    if(false == this.pIIS_Operation.SetAccessPolicy(strAllDir, false, false, false)) //拒绝读取目录
                    {
                        strError = this.pIIS_Operation.GetError();
                        bRetValue2 = false;
                        break;
                    }
                    if(false == this.pIIS_Operation.ClearScript(strAllDir)) //清空可执行权限
                    {
                        strError = this.pIIS_Operation.GetError();
                        bRetValue2 = false;
                        break;
                    }
                }
            }
            if(bRetValue2 == false)
                goto exit;


            //恢复读取IP（用IP来判断可不可以解禁，所以IP不能被覆盖）
            String[] strAllIpRead = this.pPublicClass.GetStringSplit(this.pStrategyTemplate.strWeb_allowip, "{#}");
            // Unlike the deny lists, these entries are not checked on disk, and the results of the
            // calls are ignored.
            foreach(String strDir in strAllIpRead) {
                String strAllDir = strSiteName + "/" + strDir;
                strAllDir = strAllDir.Replace("\\", "/");
                strAllDir = strAllDir.Replace("//", "/");
                if(strAllDir[strAllDir.Length - 1] == '/')
                    strAllDir = strAllDir.Remove(strAllDir.Length - 1);
                this.pIIS_Operation.SetIPLimitClient(strAllDir, true);
                //直接覆盖
            }

            //恢复允许读取
            String[] strAllRead = this.pPublicClass.GetStringSplit(this.pStrategyTemplate.strWeb_allowread, "{#}");
            foreach(String strDir in strAllRead) {
                String strAllDir = strSiteName + "/" + strDir;
                strAllDir = strAllDir.Replace("\\", "/");
                strAllDir = strAllDir.Replace("//", "/");
                if(strAllDir[strAllDir.Length - 1] == '/')
                    strAllDir = strAllDir.Remove(strAllDir.Length - 1);
                // Read is turned on for the folder, and SettingScriptByRead is then applied to it.
                this.pIIS_Operation.SetAccessPolicy(strAllDir, true, false, false);
                this.pIIS_Operation.SettingScriptByRead(strAllDir); //禁脚本执行
                //直接覆盖
            }

            //恢复执行脚本的文件
            String[] strAllScript = this.pPublicClass.GetStringSplit(this.pStrategyTemplate.strWeb_allowscript, "{#}");
            foreach(String strDir in strAllScript) {
                String strAllDir = strSiteName + "/" + strDir;
                strAllDir = strAllDir.Replace("\\", "/");
                strAllDir = strAllDir.Replace("//", "/");
                if(strAllDir[strAllDir.Length - 1] == '/')
                    strAllDir = strAllDir.Remove(strAllDir.Length - 1);
                this.pIIS_Operation.SetAccessPolicy(strAllDir, true, true, false);
                // The site's script handlers are fetched again for each entry and passed by
                // reference to SettingScriptByReadWrite for that folder.
                List<ScriptSetting> arrScriptSetting = new List<ScriptSetting>();
                this.pIIS_Operation.GetScript(strSiteName, ref arrScriptSetting);
                this.pIIS_Operation.SettingScriptByReadWrite(strAllDir, ref arrScriptSetting);//设置脚本执行
                //直接覆盖
            }

            bRetValue = true;

        exit:
            return bRetValue;
        }
    }

    //返回当前最小未使用的站点ID
    //参数：
    //        strPath：返回ID结果存放的文件
    class ExternalLinks {
        /// <summary>
        /// Scans IDs from 8000 through 11999 and stops at the first one not in use. If all are
        /// taken the loop ends with 12000, and that value is written. Existing IDs 8000, 8001 and
        /// 8003 give 8002.
        /// </summary>
        public void GetSiteID(String strPath) {
            IIS_Operation pIIS_Operation = new IIS_Operation();

            List<Int64> arrInfo = pIIS_Operation.GetSiteAllID();

            int i = 8000;
            for(; i < 12000; i++) {
                if(false == arrInfo.Contains(i))
                    break;
            }
            String strData1 = "";
            strData1 += "<SiteID>";
            strData1 += i.ToString();
            strData1 += "</SiteID>";

            FileOperation pFileOperation = new FileOperation();
            pFileOperation.WriteFileData(strPath, strData1);
        }
    };
}
