/*
 * Plain settings holders with no methods. Every string field starts as an empty string rather than
 * null, numbers and flags start at zero or false, and the timeout starts at TimeSpan.Zero, so a
 * field that was never set reads as an empty value. BaseSiteInfo is the one composite type: it
 * owns a list of IPLimitInfo entries, a list of binding strings and one PoolInfo, each created
 * along with the object. The classes have no access modifier, so they are internal to the
 * assembly.
 */
using System;
using System.Collections.Generic;

namespace BelteRex {
    //部署策略配置
    class StrategyConfig {
        public String strStrategyID = "";
        public String strSiteID = "";
        public String strSiteName = "";
        public String strSitePath = "";
        public String strTemplateID = "";
        public String strPath = "";
        public String strLogin = "";
        public String strOperation = "";
        public String strWebUser = "";
        public String strWebPass = "";
        public String strAdminUser = "";
        public String strAdminPass = "";
        public String strRunSucc = "";
    }

    //部署策略模板
    class StrategyTemplate {
        public String strWeb_Script = "";
        public String strWeb_Denyscript = "";
        public String strWeb_Denyread = "";
        public String strAcl_Webwrite = "";
        public String strAcl_Denyweb = "";
        public String strAcl_Other = "";
        public String strFeaturefile = "";
        public String strWeb_allowip = "";
        public String strWeb_allowscript = "";
        public String strWeb_allowread = "";
    }

    //IP自动审批
    class IPApproveConfig {
        public String strIP = "";
        public String strValidity = "";
        public String strStartTime = "";
    }

    //IP限制
    class IPLimitInfo {
        public String strIP = "";
        public String strAllowed = "";
    }

    //处理程序
    class ScriptSetting {
        public String strName = "";
        public String strPath = "";
        public String strVerb = "";
        public String strModules = "";
        public String strScriptProcessor = "";
        public int iType = 0;
        public int iRequireAccess = 0;
    }

    //应用程序池
    class PoolInfo {
        public String strPoolName = "";
        public bool bBit32 = false;
        public String strMode = "";
        public String strVer = "";
    }

    //站点信息
    class BaseSiteInfo {
        public String strSiteName = "";
        public bool bState = false;
        public long iConnects = 0;
        public long iBandwidth = 0;
        public TimeSpan tTimeOut = TimeSpan.Zero;
        public String strRedir301 = "";
        public String strErr404 = "";
        public String strScript = "";
        public String strDefaultDoc = "";
        public String strPhpPath = "";
        public String strSSL = "";
        public String strSSLDom = "";
        public bool bIPState = false;
        /// <summary>
        /// Starts as an empty list, never null, so entries can be added or Count read without a
        /// null check.
        /// </summary>
        public List<IPLimitInfo> arrIPLimit = new List<IPLimitInfo>();
        /// <summary>
        /// Binding entries are kept as raw strings, with no parsing at this level.
        /// </summary>
        public List<String> arrBinding = new List<String>();
        /// <summary>
        /// Each new site object gets its own PoolInfo instance, so the pool fields of two freshly
        /// created sites are separate objects.
        /// </summary>
        public PoolInfo pPool = new PoolInfo();
        public String strFtpUserName = "";
    }
}
