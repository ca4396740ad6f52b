/*
 * Tests the request-file jobs (Check, DeploySitePolicies, ExternalLinks.GetSiteID and CIPApprove)
 * against a private copy of applicationHost.config. Each test gets a fresh temp folder as its
 * current directory, with the config copied into it, IIS_APPHOST_CONFIG pointing at that copy, and
 * the shop site's folders created on disk. Run writes a request to request.xml, hands the job that
 * relative name, and reads the same file back as the job's answer. Section and Items then reload
 * the saved config to check what a job wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BelteRex;
using Xunit;

//the jobs share the process-wide configuration setting and working folder
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable {
    /// <summary>
    /// The placeholders take site ID, site path, operation and web user; the doubled braces come
    /// out of string.Format as the literal {#} that separates folder names, and Path holds two
    /// sub-paths separated by |.
    /// </summary>
    const string Deploy = "<StrategyInfo><StrategyID>5</StrategyID><SiteID>{0}</SiteID><SitePath>{1}</SitePath><Operation>{2}</Operation>"
        + "<WebUser>{3}</WebUser><WebPass>wp</WebPass><AdminUser>adm_shop</AdminUser><AdminPass>ap</AdminPass><Path>/admin|/manage</Path></StrategyInfo>"
        + "<StrategyTemplateInfo><Web_Script>php,asp</Web_Script><Web_Denyscript>upload{{#}}images</Web_Denyscript>"
        + "<Web_Denyread>data</Web_Denyread><Web_allowscript>js</Web_allowscript></StrategyTemplateInfo>";
    /// <summary>
    /// An absolute path, so the constructor really creates these folders on drive D.
    /// </summary>
    const string ShopPath = @"D:\wwwroot\shop";

    private string strDir;

    public JobTests() {
        // xUnit builds a new instance for every test, so each test starts in its own folder with
        // an unmodified config.
        strDir = Path.Combine(Path.GetTempPath(), "belterex-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(strDir);
        // The source config ships beside the test binaries; File.Copy throws if it is missing.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config"), Path.Combine(strDir, "applicationHost.config"));
        Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", Path.Combine(strDir, "applicationHost.config"));
        // From here on, the relative names request.xml and applicationHost.config resolve inside
        // this folder.
        Directory.SetCurrentDirectory(strDir);
        //the site's folders under the names that the code joins with backslashes
        foreach(string strFolder in new[] { ShopPath, ShopPath + @"\upload\", ShopPath + @"\data\", ShopPath + @"\js\" })
            Directory.CreateDirectory(strFolder);
    }

    public void Dispose() {
        // Step out of the folder first, because Windows can refuse to delete the current
        // directory.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(strDir, true);
    }

    /// <summary>
    /// The answer is whatever the job left in request.xml; if the job writes nothing, the request
    /// text comes back unchanged.
    /// </summary>
    private static string Run(Action<string> pJob, string strRequest) {
        File.WriteAllText("request.xml", strRequest);
        pJob("request.xml");
        return File.ReadAllText("request.xml");
    }

    /// <summary>
    /// The defaults describe a valid first deployment (operation 1) for site 8000 at ShopPath.
    /// </summary>
    private static string DeployRequest(string strSiteID = "8000", string strSitePath = ShopPath, string strOperation = "1", string strWebUser = "web_shop") {
        return string.Format(Deploy, strSiteID, strSitePath, strOperation, strWebUser);
    }

    private static XElement Section(string strLocation, string strPath) {
        // SingleOrDefault throws if two location elements share the path. Each missing step turns
        // the result into null through ?., so Section("shop/images", "system.webServer/handlers")
        // is null when there is no shop/images location at all.
        XElement pScope = XDocument.Load("applicationHost.config").Root.Elements("location").SingleOrDefault(p => (string)p.Attribute("path") == strLocation);
        foreach(string strPart in strPath.Split('/'))
            pScope = pScope?.Element(strPart);
        return pScope;
    }

    /// <summary>
    /// The attribute values come in document order, with null for a child that lacks the attribute.
    /// </summary>
    private static string[] Items(XElement pSection, string strAttribute) {
        return pSection.Elements().Select(p => (string)p.Attribute(strAttribute)).ToArray();
    }

    [Fact]
    public void CheckReportsTheSiteAndTheAccessOfEachFolder() {
        string strAnswer = Run(f => new Check().Start(f), "<ID>8000</ID><Denyscript>upload{#}images</Denyscript><Denyread>data</Denyread>");

        // images is the one listed folder the constructor does not create, and it is expected to
        // report Read 0 and Script 0, while the existing upload and data report 1 and 1.
        Assert.Equal("<id>8000</id><bool>1</bool><user>IUSR</user><script>wxjb,wxjb,shtml,php,aspx,asp,</script>"
            + "<Denyscript><DirName>upload</DirName><Read>1</Read><Script>1</Script><Split><DirName>images</DirName><Read>0</Read><Script>0</Script><Split></Denyscript>"
            + "<Denyread><DirName>data</DirName><Read>1</Read><Script>1</Script><Split></Denyread>", strAnswer);
    }

    [Theory]
    [InlineData("|8000|", "|", "|")]
    [InlineData("</ID><ID>8000</ID>", "<ID>", "</ID>")]
    public void TagsAreReadFromAfterTheStartMarker(string strData, string strBeg, string strEnd) {
        // In the second case "</ID>" occurs before "<ID>", and the result is still "8000", so the
        // end marker is searched only after the start marker; the first case uses "|" as both
        // markers.
        Assert.Equal("8000", new CPublicClass().GetStringToString(strData, strBeg, strEnd));
    }

    [Fact]
    public void CheckWithoutIDLeavesTheFileEmpty() {
        // With an empty ID the job writes an empty answer, discarding the request text.
        Assert.Equal("", Run(f => new Check().Start(f), "<ID></ID><Denyscript>upload</Denyscript>"));
    }

    [Fact]
    public void DeploySetsUsersScriptsAndFolderPolicies() {
        Assert.Equal("<Results>1</Results><Error></Error>", Run(f => new DeploySitePolicies().Start(f), DeployRequest()));

        Assert.Equal("web_shop", (string)Section("shop", "system.webServer/security/authentication/anonymousAuthentication").Attribute("userName"));
        Assert.Equal("adm_shop", (string)Section("shop/manage", "system.webServer/security/authentication/anonymousAuthentication").Attribute("userName"));
        // Only the handlers for the listed scripts, php and asp, remain, plus StaticFile.
        Assert.Equal(new[] { "ASPClassic", "PHP_via_FastCGI", "StaticFile" }, Items(Section("shop", "system.webServer/handlers"), "name"));
        // The Denyread folder data gets accessPolicy None.
        Assert.Equal("None", (string)Section("shop/data", "system.webServer/handlers").Attribute("accessPolicy"));
        // images is not on disk, so its Denyscript entry produces no location.
        Assert.Null(Section("shop/images", "system.webServer/handlers"));
        XElement pScripts = Section("shop/js", "system.webServer/handlers");
        // The allowed-script folder js gets three handlers, and the second one runs PHP through
        // php-cgi.exe.
        Assert.Equal(new[] { "*", "GET,HEAD,POST", "GET,HEAD,POST" }, Items(pScripts, "verb"));
        Assert.Equal(@"C:\php\php-cgi.exe", Items(pScripts, "scriptProcessor")[1]);

        //Check reads the policy in force at each folder
        string strAnswer = Run(f => new Check().Start(f), "<ID>8000</ID><Denyscript>upload{#}js</Denyscript><Denyread>data</Denyread>");
        Assert.Contains("<user>web_shop</user><script>php,asp,</script>", strAnswer);
        Assert.Contains("<DirName>upload</DirName><Read>1</Read><Script>0</Script>", strAnswer);
        Assert.Contains("<DirName>js</DirName><Read>1</Read><Script>1</Script>", strAnswer);
        Assert.Contains("<DirName>data</DirName><Read>0</Read><Script>0</Script>", strAnswer);
    }

    [Fact]
    public void DeployKeepsTheHandlerOfAScriptWrittenInCapitals() {
        XDocument pConfig = XDocument.Load("applicationHost.config");
        // A server-level handler for *.pl is inserted first; the request below lists the extension
        // as "PL".
        pConfig.Root.Element("system.webServer").Element("handlers").AddFirst(new XElement("add", new XAttribute("name", "Perl-CGI"), new XAttribute("path", "*.pl"), new XAttribute("modules", "CgiModule")));
        pConfig.Save("applicationHost.config");

        Assert.Equal("<Results>1</Results><Error></Error>", Run(f => new DeploySitePolicies().Start(f), DeployRequest().Replace("php,asp", "php,asp,PL")));

        // Perl-CGI is kept at the front of the site's handlers, so "PL" matched the lowercase
        // "*.pl" path.
        Assert.Equal(new[] { "Perl-CGI", "ASPClassic", "PHP_via_FastCGI", "StaticFile" }, Items(Section("shop", "system.webServer/handlers"), "name"));
    }

    [Fact]
    public void RemovingPoliciesRevertsTheSiteLocations() {
        Run(f => new DeploySitePolicies().Start(f), DeployRequest());

        // Operation 3 undoes the deployment from the previous step.
        Assert.Equal("<Results>1</Results><Error></Error>", Run(f => new DeploySitePolicies().Start(f), DeployRequest(strOperation: "3")));

        // All sub-locations are gone, only "shop" remains, and its anonymous user is back to iusr.
        Assert.Equal(new[] { "shop" }, XDocument.Load("applicationHost.config").Root.Elements("location").Select(p => (string)p.Attribute("path")));
        Assert.Equal("iusr", (string)Section("shop", "system.webServer/security/authentication/anonymousAuthentication").Attribute("userName"));
    }

    [Theory]
    [InlineData("8000", ShopPath, "", "读取部署策略信息配置信息不完整！")]
    [InlineData("8000", @"D:\wwwroot\other", "web_shop", "站点物理路径发生变动！")]
    [InlineData("8999", ShopPath, "web_shop", "原始站点不存在！")]
    public void DeployErrorsLeaveTheConfigurationAlone(string strSiteID, string strSitePath, string strWebUser, string strError) {
        // This snapshot lets the test check that a failed request leaves the file byte-for-byte
        // identical.
        string strBefore = File.ReadAllText("applicationHost.config");

        // These cases use operation 2: an empty web user, a changed site path, and an unknown site
        // ID, each with its own error text.
        string strAnswer = Run(f => new DeploySitePolicies().Start(f), DeployRequest(strSiteID, strSitePath, "2", strWebUser));

        Assert.Equal("<Results>0</Results><Error>" + strError + "</Error>", strAnswer);
        Assert.Equal(strBefore, File.ReadAllText("applicationHost.config"));
    }

    [Fact]
    public void GetSiteIDSkipsTheUsedIDs() {
        // The request is empty; against the shipped config, the job answers 8002.
        Assert.Equal("<SiteID>8002</SiteID>", Run(f => new ExternalLinks().GetSiteID(f), ""));
    }

    //shop refuses all but the listed IPs, blog's strategy did not run, forum's is removed (Operation 3)
    private static string IPRequest(params string[] arrIP) {
        // Strategy records are separated by <Split>, and every IP is followed by <Split>,
        // including the last one.
        return "<StrategyConfig><Parameter>"
            + "<StrategyID>1</StrategyID><SiteID>8000</SiteID><Path>/admin|/manage</Path><Login>1</Login><Operation>1</Operation><RunSucc>1</RunSucc><Split>"
            + "<StrategyID>2</StrategyID><SiteID>8001</SiteID><Path>/</Path><Login>1</Login><Operation>1</Operation><RunSucc>0</RunSucc><Split>"
            + "<StrategyID>3</StrategyID><SiteID>8003</SiteID><Path>/</Path><Login>1</Login><Operation>3</Operation><RunSucc>1</RunSucc>"
            + "</Parameter></StrategyConfig><IPConfig>" + string.Concat(arrIP.Select(s => "<IP>" + s + "</IP><Split>")) + "</IPConfig>";
    }

    [Fact]
    public void RefuseReplacesTheIPsOfEachPath() {
        bool bResult = false;
        // The second run lists a different IP; its result is the one asserted, and it must replace
        // the first run's IPs rather than add to them.
        Run(f => new CIPApprove().IPApprove_Refuse(f), IPRequest("192.0.2.10", "192.0.2.11"));
        Run(f => bResult = new CIPApprove().IPApprove_Refuse(f), IPRequest("198.51.100.7"));

        Assert.True(bResult);

        foreach(string strLocation in new[] { "shop/admin", "shop/manage" }) {
            XElement pSecurity = Section(strLocation, "system.webServer/security/ipSecurity");
            Assert.Equal("false", (string)pSecurity.Attribute("allowUnlisted"));
            Assert.Equal(new[] { "198.51.100.7" }, Items(pSecurity, "ipAddress"));
            Assert.Equal(new[] { "true" }, Items(pSecurity, "allowed"));
        }
        // blog's strategy has RunSucc 0, so no system.webServer section is written for it.
        Assert.Null(Section("blog", "system.webServer"));
        XElement pForum = Section("forum", "system.webServer/security/ipSecurity");
        // The removed forum strategy leaves ipSecurity open to everyone, with no entries.
        Assert.Equal("true", (string)pForum.Attribute("allowUnlisted"));
        Assert.Empty(pForum.Elements());
    }

    [Fact]
    public void AllowLetsUnlistedClientsIn() {
        Run(f => new CIPApprove().IPApprove_Refuse(f), IPRequest("192.0.2.10"));

        // Allow keeps the listed IP but sets allowUnlisted back to true on the same paths.
        Run(f => new CIPApprove().IPApprove_Allow(f), IPRequest("192.0.2.10"));

        XElement pSecurity = Section("shop/admin", "system.webServer/security/ipSecurity");
        Assert.Equal("true", (string)pSecurity.Attribute("allowUnlisted"));
        Assert.Equal(new[] { "192.0.2.10" }, Items(pSecurity, "ipAddress"));
        Assert.Null(Section("blog", "system.webServer"));
    }
}
