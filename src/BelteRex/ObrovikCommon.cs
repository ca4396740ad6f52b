/*
 * Static helpers that share no state. They open a URL through the shell and build random strings
 * from a cryptographic generator. They trim paths and substrings and format dates and time spans.
 * They check IP addresses and drive paths and parse hex strings and separated lists. They read the
 * Windows version. They change an IIS 6 site's IP restrictions through its IPSecurity object.
 * GetHtmlData builds on GetRightSubstring and GetLeftSubstring, and IsIIS6 builds on
 * GetWindowsVersion.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections.Generic;


namespace BelteRex {
    public class ObrovikCommon {

        #region API Common

        /**
         * Api：打开URL
         * 
         * 输入参数：string strUrl ：url路径
         * 输出参数：
         * 
         * 返回值：void
         */
        public static void ApiOpenUrl(String strUrl) {
            // An empty string does nothing. Otherwise Process.Start passes the text to the shell,
            // which opens it with the default handler for that kind of address.
            if(strUrl.Length == 0)
                return;

            Process.Start(strUrl);
        }

        //参数bExt：是否包含特殊字符
        public static string GetRandString(int iNum=6, bool bExt = false) {
            if(0 == iNum) {
                iNum = 6;
            }
            string strSeed = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if(true == bExt) {
                strSeed += "!" + '\"' + "#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            }

            StringBuilder builder = new StringBuilder();
            using(RNGCryptoServiceProvider random = new RNGCryptoServiceProvider()) {
                byte[] bytes = new byte[4];
                for(int i = 0; i < iNum; i++) {
                    random.GetBytes(bytes);
                    // Each character comes from a fresh random 32-bit value taken modulo the seed
                    // length; e.g. with 62 seed characters a value of 125 gives index 1, the
                    // character '1'.
                    int nIndex = (int)(BitConverter.ToUInt32(bytes, 0) % (uint)strSeed.Length);
                    builder.Append(strSeed.Substring(nIndex, 1));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same generator with only the ten digits; a count of 0 becomes 6, and a negative count
        /// gives "".
        /// </summary>
        public static string GetRandString(int iNum = 6) {
            if(0 == iNum) {
                iNum = 6;
            }
            string strSeed = "0123456789";

            StringBuilder builder = new StringBuilder();
            using(RNGCryptoServiceProvider random = new RNGCryptoServiceProvider()) {
                byte[] bytes = new byte[4];
                for(int i = 0; i < iNum; i++) {
                    random.GetBytes(bytes);
                    int nIndex = (int)(BitConverter.ToUInt32(bytes, 0) % (uint)strSeed.Length);
                    builder.Append(strSeed.Substring(nIndex, 1));
                }
            }
            return builder.ToString();
        }

        //获取父目录
        //返回的目录不包括尾部的'/'，返回不为""
        //chSplit为"/"或"\"
        public static string GetParentPath(string strCheck, char chSplit = '/') {
            // Input with no separator returns "". Doubled separators are collapsed and trailing
            // ones stripped. The text is then cut just after the last separator, so the parent
            // keeps its trailing separator: "a//b/c/" becomes "a/b/c", then "a/b/". "a/" strips to
            // "a" and gives "".
            if(-1 == strCheck.IndexOf(chSplit))
                return "";

            string strRet;
            string strRepeat = chSplit.ToString() + chSplit.ToString();
            strCheck = strCheck.Replace(strRepeat, chSplit.ToString());
            while(true) {
                if(strCheck.Length > 0 && strCheck[strCheck.Length - 1] == chSplit)
                    strCheck = strCheck.Substring(0, strCheck.Length - 1);
                else
                    break;
            }

            int nEnd = strCheck.LastIndexOf(chSplit);
            if(-1 != nEnd)
                strRet = strCheck.Substring(0, nEnd + 1);
            else
                strRet = "";

            return strRet;
        }

        /// <summary>
        /// A negative count or one longer than the string returns the whole string; ("abcdef", 2)
        /// gives "ef".
        /// </summary>
        public static string GetRightSubstring(string strBase, int iCount) {
            if(iCount < 0) {
                return strBase;
            }
            if(iCount > strBase.Length) {
                return strBase;
            }

            String strChild = strBase.Substring(strBase.Length - iCount, iCount);
            return strChild;
        }

        /// <summary>
        /// Same bounds rule from the left; ("abcdef", 2) gives "ab".
        /// </summary>
        public static string GetLeftSubstring(string strBase, int iCount) {
            if(iCount < 0) {
                return strBase;
            }
            if(iCount > strBase.Length) {
                return strBase;
            }

            String strChild = strBase.Substring(0, iCount);
            return strChild;
        }

        public static string GetCurrDate() {
            string strDate = DateTime.Now.ToString("yyyy-MM-dd");
            return strDate;
        }

        public static string GetCurrDateTime() {
            string strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return strDate;
        }

        public static long GetCurrSeconds() {
            DateTime now = DateTime.Now;
            // Seconds since local midnight, e.g. 01:02:03 gives 3723; the value starts again at 0
            // each day.
            long lRet = now.Hour * 3600 + now.Minute * 60 + now.Second;
            return lRet;
        }

        public static String GetCurrWorkingDir() {
            // Adding a backslash and then collapsing doubles leaves exactly one trailing
            // backslash, whether or not BaseDirectory already ends with one.
            String strWorkingDir = AppDomain.CurrentDomain.BaseDirectory + "\\";
            strWorkingDir = strWorkingDir.Replace("\\\\", "\\");
            return strWorkingDir;
        }

        public static string GetTimeSpanFormat(DateTime dt0, DateTime dt1) {
            // Only non-zero day, hour, minute and second parts are listed, and milliseconds are
            // ignored; 1 day and 5 minutes gives "1天5分". A span under one second, including zero,
            // gives "1秒".
            TimeSpan ts = dt1 - dt0;
            String strTime = "";
            if(0 != ts.Days)
                strTime += ts.Days + "天";
            if(0 != ts.Hours)
                strTime += ts.Hours + "小时";
            if(0 != ts.Minutes)
                strTime += ts.Minutes + "分";
            if(0 != ts.Seconds)
                strTime += ts.Seconds + "秒";
            if(0 == strTime.Length)
                strTime = "1秒";

            return strTime;
        }

        /// <summary>
        /// 判断当前应用程序是否运行在64位模式
        /// </summary>
        public static bool IsWOW64() {
            return false;
        }

        
		public static String GetHtmlData(String strBase, String strStart, String strEnd)
        {
			String strRet = "";
			String strChild = "";
			// Takes the text after the first strStart and keeps it up to the first strEnd; for
			// ("<a>x</a>", "<a>", "</a>") the right part has length 8-0-3=5, "x</a>", and cutting
			// at index 1 gives "x". Either marker missing gives "".
			int nIndex = strBase.IndexOf(strStart);
			if(nIndex == -1)
				return strRet;
			strChild = GetRightSubstring(strBase, strBase.Length-nIndex-strStart.Length);
			nIndex = strChild.IndexOf(strEnd);
			if(nIndex == -1)
				return strRet;
			strRet = GetLeftSubstring(strChild, nIndex);
			return strRet;
        }

        /**
         * 判断IP地址是否合法
         */
        public static bool IsValidIP(string ip) {
            if(ip.Length == 0)
                return false;

            // Exactly four dot-separated parts, each parsing as an int from 0 to 255, are needed;
            // a part that does not parse throws and is caught as false.
            string[] ips = ip.Split('.');
            if(ips.Length == 4) {
                try {
                    //a negative part is out of range as uint
                    if((uint)int.Parse(ips[0]) < 256 &&
                        (uint)int.Parse(ips[1]) < 256 &
                        (uint)int.Parse(ips[2]) < 256 &
                        (uint)int.Parse(ips[3]) < 256) {
                        return true;
                    } else {
                        return false;
                    }
                } catch(Exception) {
                    return false;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// 判断路径是否安全（需为带盘符的路径，且不指向系统目录）
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static bool ApiIsSafePath(string strPath) {
            // Lowercasing first makes every later check case-insensitive. The path must have a
            // colon at index 1, as in "d:...", and must not contain '%', "..", or '~'. After
            // slashes are turned into backslashes and doubles collapsed, any path containing one
            // of the listed C: system folders is rejected; "D:\sites\a" passes and "C:/Windows/x"
            // fails.
            strPath = strPath.ToLower();
            if(0 == strPath.Length)
                return false;

            if(1 != strPath.IndexOf(':'))
                return false;

            if(-1 != strPath.IndexOf('%') || -1 != strPath.IndexOf("..") || -1 != strPath.IndexOf("~")) {
                return false;
            }

            strPath = strPath.Replace("/", "\\");
            strPath = strPath.Replace("\\\\", "\\");
            if(-1 != strPath.IndexOf("c:\\windows") || -1 != strPath.IndexOf("c:\\program files") || -1 != strPath.IndexOf("c:\\program files (x86)") || -1 != strPath.IndexOf("c:\\users") || -1 != strPath.IndexOf("c:\\programdata")) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// string16进制数据转换为byte
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(string s) {
            // Spaces are removed and each pair of characters is read as one hex byte; "0A FF"
            // gives {0x0A, 0xFF}.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];

            for(int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);

            return buffer;
        }
        /// <summary>
        /// 以chDot为基准分割字符串
        /// </summary>
        /// <param name="strSrc"></param>
        /// <param name="chDot"></param>
        /// <returns></returns>
        public static List<string> SplitSection(string strSrc, char chDot) {
            // Splits on chDot and drops empty pieces: ",a,,b," gives [a, b]. Text with no
            // separator gives a single-item list, or an empty list when the text is "".
            List<string> strRet = new List<string>();
            if(-1 == strSrc.IndexOf(chDot)) {
                if(0 != strSrc.Length)
                    strRet.Add(strSrc);
                return strRet;
            }
            String[] strSplit = strSrc.Split(chDot);
            for(int i = 0; i < strSplit.Length; i++) {
                String strThis = strSplit[i];
                if(0 == strThis.Length)
                    continue;
                strRet.Add(strThis);
            }

            return strRet;
        }

        /// <summary>
        /// 获取操作系统主版本号
        /// </summary>
        public static int GetWindowsVersion() {
            OperatingSystem OSInfo = Environment.OSVersion;
            // Major times ten plus minor: version 6.1 gives 61, 6.0 gives 60, 5.2 gives 52.
            int nVersionNum = OSInfo.Version.Major * 10 + OSInfo.Version.Minor;
            return nVersionNum;
        }

        public static bool IsIIS6() {
            // Any version below 6.0 (value under 60) is treated as an IIS 6 host.
            if(GetWindowsVersion() >= 60)
                return false;
            return true;
        }

        public static bool ObrovikIis6SetIp(System.DirectoryServices.DirectoryEntry directoryEntry, bool bDefault, object [] newIPDenyList) {
            try {
                // The IPSecurity value is a COM object whose members are reached by late-bound
                // InvokeMember calls. GrantByDefault is written only when it differs from
                // bDefault. With grant by default the list goes to IPDeny, otherwise to IPGrant.
                // The object is then stored back and committed, and the cache is refreshed. Any
                // failure returns false.
                System.Type IPSecurityType = directoryEntry.Properties["IPSecurity"][0].GetType();
                object IPSec = directoryEntry.Properties["IPSecurity"][0]; //获取IIS上IPSecurity这个项目信息值
                bool DefaultBool = (bool)IPSecurityType.InvokeMember("GrantByDefault", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, IPSec, null);
                if(DefaultBool != bDefault) {
                    IPSecurityType.InvokeMember("GrantByDefault", System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, IPSec, new object[] { bDefault });
                }
                string ipkind = bDefault ? "IPDeny" : "IPGrant";
                IPSecurityType.InvokeMember(ipkind, System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, IPSec, new object[] { newIPDenyList });
                directoryEntry.Properties["IPSecurity"][0] = IPSec; //修改后IPSecurity值保存在IIS目录中
                directoryEntry.CommitChanges();
                directoryEntry.RefreshCache();
                return true;
            }
            catch(System.Exception w) {
                return false; //修改IP失败。
            }
        }
        #endregion

    }
}
