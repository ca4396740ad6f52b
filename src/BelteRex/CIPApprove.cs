/*
 * Reads an automatic IP approval config file and applies IP access rules to IIS site locations
 * through one shared ServerManager. Both public methods first call ParsingConfig, which reads the
 * file and fills two dictionaries: strategies keyed by strategy ID and approved IPs keyed by
 * address. IPApprove_Refuse then clears the IP list on each location of a strategy and, when Login
 * is "1" and Operation is not "3", calls AddIP to re-add every approved IP with SetIPLimitClient
 * set to false. IPApprove_Allow only calls SetIPLimitClient with true on each location. A location
 * is the site name, looked up by site ID, joined with each "|"-separated path. Each public method
 * ends with a single CommitChanges call.
 */
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelteRex
{
    /// <summary>
    /// Holds the parsed dictionaries between calls. Entries are only ever added, never cleared, so
    /// an instance that is reused keeps the entries from earlier calls.
    /// </summary>
    class CIPApprove
    {
        //定义全局变量
        private ServerManager pServerManager;
        private FileOperation pFileOperation;//文件操作类
        private IIS_Operation pIIS_Operation;//IIS操作类
        private CPublicClass pPublicClass;//公共类
        /// <summary>
        /// Keyed by strStrategyID. A duplicate ID keeps the first entry, because Dictionary.Add
        /// throws and InitStrategyConfig swallows the exception.
        /// </summary>
        private Dictionary<string, StrategyConfig> mapStrategyConfig;//策略集合
        /// <summary>
        /// Keyed by IP address. AddIP passes every key to AddIPLimit for each location.
        /// </summary>
        private Dictionary<string, IPApproveConfig> mapIPApproveConfig;//Ip数量集合

        //定义构造函数对全局变量初始化
        public CIPApprove()
        {
            // The same ServerManager is handed to IIS_Operation, and it is this instance that
            // IPApprove_Refuse and IPApprove_Allow commit at their end.
            pServerManager = new ServerManager();
            pFileOperation = new FileOperation();
            pIIS_Operation = new IIS_Operation(pServerManager);
            pPublicClass = new CPublicClass();
            mapStrategyConfig = new Dictionary<string, StrategyConfig>();
            mapIPApproveConfig = new Dictionary<string, IPApproveConfig>();
        }

        //解析Ips自动审批配置文件
        private bool ParsingConfig(string strPath)
        {
            bool bReturn = false;
            string strIpsConfig = "";//Ips自动审批的配置文件
            // A failed read leaves bReturn false and both dictionaries unchanged.
            if (!pFileOperation.GetFileData(strPath, ref strIpsConfig))
            { 
            }
            else
            {
                //解析策略配置数据
                string strStrategyConfig = pPublicClass.GetStringToString(strIpsConfig, "<StrategyConfig>", "</StrategyConfig>");
                if (strStrategyConfig.Length == 0)//说明有问题，程序退出
                {
                    return bReturn;
                }
                else
                {
                    InitStrategyConfig(strStrategyConfig);
                    // The count includes entries left by an earlier call on this instance, so a
                    // later file with no valid strategies can still pass this check.
                    if (mapStrategyConfig.Count == 0)//没有相关的分配策略信息，程序退出
                    {
                        return bReturn;
                    }
                    else
                    {
                        //解析IP配置数量信息
                        string strIPConfig = pPublicClass.GetStringToString(strIpsConfig, "<IPConfig>", "</IPConfig>");
                        // The IP section is optional: without it, parsing still succeeds and the
                        // IP dictionary keeps whatever it already held, which is nothing on a
                        // fresh instance.
                        if (strIPConfig.Length != 0)
                        {
                            InitIPApprove(strIPConfig); 
                        }
                        bReturn = true;
                    }
                }
            }
            return bReturn;
        }

        //解析相关的固有策略
        private void InitStrategyConfig(string strConfig)
        {
            //解析策略配置数据
            string strParameter = pPublicClass.GetStringToString(strConfig, "<Parameter>", "</Parameter>");
            if (strParameter.Length > 0)
            {
                // Each chunk between "<Split>" markers describes one strategy, and each of its
                // fields is taken from its own tag pair within that chunk.
                string[] arrConfig = pPublicClass.GetStringSplit(strParameter, "<Split>");
                for (int i = 0; i < arrConfig.Length; i++)
                {
                    string strValue = arrConfig[i];
                    StrategyConfig pStrategyConfig = new StrategyConfig();
                    pStrategyConfig.strStrategyID = pPublicClass.GetStringToString(strValue, "<StrategyID>", "</StrategyID>");
                    pStrategyConfig.strSiteID = pPublicClass.GetStringToString(strValue, "<SiteID>", "</SiteID>");
                    pStrategyConfig.strSiteName = pPublicClass.GetStringToString(strValue, "<SiteName>", "</SiteName>");
                    pStrategyConfig.strSitePath = pPublicClass.GetStringToString(strValue, "<SitePath>", "</SitePath>");
                    pStrategyConfig.strTemplateID = pPublicClass.GetStringToString(strValue, "<TemplateID>", "</TemplateID>");
                    pStrategyConfig.strPath = pPublicClass.GetStringToString(strValue, "<Path>", "</Path>");
                    pStrategyConfig.strLogin = pPublicClass.GetStringToString(strValue, "<Login>", "</Login>");
                    pStrategyConfig.strOperation = pPublicClass.GetStringToString(strValue, "<Operation>", "</Operation>");
                    pStrategyConfig.strWebUser = pPublicClass.GetStringToString(strValue, "<WebUser>", "</WebUser>");
                    pStrategyConfig.strWebPass = pPublicClass.GetStringToString(strValue, "<WebPass>", "</WebPass>");
                    pStrategyConfig.strAdminUser = pPublicClass.GetStringToString(strValue, "<AdminUser>", "</AdminUser>");
                    pStrategyConfig.strAdminPass = pPublicClass.GetStringToString(strValue, "<AdminPass>", "</AdminPass>");
                    pStrategyConfig.strRunSucc = pPublicClass.GetStringToString(strValue, "<RunSucc>", "</RunSucc>");
                    try
                    {
                        // Dictionary.Add throws on a key that is already present; the catch drops
                        // that chunk, so the first strategy with a given ID wins.
                        mapStrategyConfig.Add(pStrategyConfig.strStrategyID, pStrategyConfig);
                    }
                    catch (Exception)
                    { 
                    }
                }
            }
        }

        //解析Ip自动审批的数据
        private void InitIPApprove(string strConfig)
        {
            string[] arrConfig = pPublicClass.GetStringSplit(strConfig, "<Split>");
            for (int i = 0; i < arrConfig.Length; i++)
            {
                string strValue = arrConfig[i];
                IPApproveConfig pIPApproveConfig = new IPApproveConfig();
                pIPApproveConfig.strIP = pPublicClass.GetStringToString(strValue, "<IP>", "</IP>");
                // Chunks with an empty IP value are skipped.
                if (pIPApproveConfig.strIP.Length == 0)
                {
                }
                else
                {
                    pIPApproveConfig.strValidity = pPublicClass.GetStringToString(strValue, "<Validity>", "</Validity>");//可用时间真 ，不可用时间假
                    pIPApproveConfig.strStartTime = pPublicClass.GetStringToString(strValue, "<StartTime>", "</StartTime>");//指定时间分析，主要是让那个时间点生效。
                    try
                    {
                        // A repeated IP throws here and is ignored, so the first entry's validity
                        // and start time are kept.
                        mapIPApproveConfig.Add(pIPApproveConfig.strIP, pIPApproveConfig);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        //Ip自动审批拒绝
        public bool IPApprove_Refuse(string strPath)
        {
            bool bReturn = false;
            // A parse failure skips all IIS edits but still reaches CommitChanges below, and the
            // result stays false.
            if (!ParsingConfig(strPath))
            { 
            }
            else
            {
                //遍历数据分配站点
                foreach (KeyValuePair<string, StrategyConfig> pPair in mapStrategyConfig)
                {
                    StrategyConfig pStrategyConfig = pPair.Value;
                    // Only strategies whose RunSucc is exactly "1" are reset here. IPApprove_Allow
                    // skips only "0", so a strategy with an empty RunSucc is handled there but not
                    // here.
                    if (pStrategyConfig.strRunSucc != "1")
                        continue;
                    string strName = "";//站点名称
                    // Strategies whose site ID does not resolve to a site name are skipped.
                    if (!pIIS_Operation.GetSiteNameByID(pStrategyConfig.strSiteID, ref strName))
                        continue;
                    //Ip限制清除
                    string[] arrPath = pPublicClass.GetStringSplit(pStrategyConfig.strPath, "|");//分配站点路径
                    if (arrPath.Length == 0)
                        continue;
                    //清除iis相关目录的访问限制
                    DelAllDir(strName, arrPath);
                    //启动登录
                    if (pStrategyConfig.strOperation != "3")
                    {
                        // Clearing always comes first. A strategy with Operation "3", or with
                        // Login other than "1", therefore ends with an empty IP list and
                        // SetIPLimitClient true on every location; otherwise AddIP switches each
                        // location to false and adds the approved IPs.
                        if (pStrategyConfig.strLogin == "1")
                        {
                            AddIP(strName, arrPath, pStrategyConfig.strAdminUser, pStrategyConfig.strAdminPass);
                        }
                    }
                }
                // True means only that the file parsed; it does not report whether any strategy
                // was applied.
                bReturn = true;
            }
            // One commit writes every change made on the shared ServerManager during the loop.
            pServerManager.CommitChanges();
            return bReturn;
        }

        //Ip自动审批允许
        public void IPApprove_Allow(string strPath)
        {
            if (!ParsingConfig(strPath))
            { 
            }
            else
            {
                //遍历数据分配站点
                foreach (KeyValuePair<string, StrategyConfig> pPair in mapStrategyConfig)
                {
                    StrategyConfig pStrategyConfig = pPair.Value;
                    if (pStrategyConfig.strRunSucc == "0")
                        continue;
                    string strName = "";//站点名称
                    if (!pIIS_Operation.GetSiteNameByID(pStrategyConfig.strSiteID, ref strName))
                        continue;
                    string[] arrPath = pPublicClass.GetStringSplit(pStrategyConfig.strPath, "|");//分配站点路径
                    //允许所有客户端访问
                    foreach (var strValue in arrPath)
                    {
                        string strLocationPath = "";
                        // For site "Site1", path "/" gives location "Site1" and "/img" gives
                        // "Site1/img". AddIP and DelAllDir repeat the same mapping.
                        if (strValue == "/")
                        {
                            strLocationPath = strName;
                        }
                        else
                        {
                            strLocationPath = strName + strValue;
                        }
                        // No IP entries are removed or added here; each location only gets
                        // SetIPLimitClient with true.
                        pIIS_Operation.SetIPLimitClient(strLocationPath, true); 
                    }
                }
            }
            // Commits even when parsing failed.
            pServerManager.CommitChanges();
        }


        //添加IP
        private void AddIP(string strName, string[] arrPath, string strUser, string strPass)
        {
            for (int i = 0; i < arrPath.Length; i++)
            {
                string strLocationPath = "";
                if (arrPath[i] == "/")
                {
                    strLocationPath = strName;
                }
                else
                {
                    strLocationPath = strName + arrPath[i];
                }
                // Set to false before the IPs are added, which is the opposite of the value that
                // DelAllDir and IPApprove_Allow use.
                pIIS_Operation.SetIPLimitClient(strLocationPath, false);
                foreach (var pPair in mapIPApproveConfig)
                {
                    // Every approved IP is added to every location, with "true" passed for each.
                    // If the IP dictionary is empty, only the false setting is applied.
                    pIIS_Operation.AddIPLimit(strLocationPath, pPair.Key, "true");
                }
            }
        }

        //删除所有的目录
        private void DelAllDir(string strName, string[] arrPath)
        {
            for (int i = 0; i < arrPath.Length; i++)
            {
                string strLocationPath = "";
                if (arrPath[i] == "/")
                {
                    strLocationPath = strName;
                }
                else
                {
                    strLocationPath = strName + arrPath[i];
                }
                pIIS_Operation.SetIPLimitClient(strLocationPath, true);
                // The current list is read after the true setting, and each entry is deleted by
                // its IP, which leaves the location with no entries.
                List<IPLimitInfo> arrInfo = pIIS_Operation.GetIPLimit(strLocationPath);
                for (int j = 0; j < arrInfo.Count; j++)
                {
                    pIIS_Operation.DelIPLimit(strLocationPath, arrInfo[j].strIP);
                }
            }
        }
    }
}
