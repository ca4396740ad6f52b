/*
 * Path and string helpers. Two methods find a working directory ending in a backslash.
 * GetStringToString returns the text between a start marker and the first end marker after it.
 * GetStringSplit splits on a separator of several characters. The request-file readers in the
 * Check and DeploySitePolicies classes take every field through GetStringToString and split their
 * lists with GetStringSplit.
 */
using System;
using System.IO;

namespace BelteRex {
    class CPublicClass {
        public String GetWorkDir() {
            String strWorkDir = Directory.GetCurrentDirectory() + "\\";
            return strWorkDir;
        }

        /// <summary>
        /// Cuts the startup path at its last backslash, which gives the parent of the executable's
        /// folder with a backslash appended; e.g. C:\app\bin becomes C:\app\.
        /// </summary>
        public String GetUpWorkDir() {
            String strWorkDir = System.Windows.Forms.Application.StartupPath;
            int nIndex = strWorkDir.LastIndexOf("\\");
            strWorkDir = strWorkDir.Substring(0, nIndex) + "\\";

            return strWorkDir;
        }

        //读取字符之间的信息
        //参数：
        //   strData：要读取的原数据
        //   strBeg：字符段的头标识
        //   strEnd：字符段的尾标识
        //返回：
        //   取到的字符串
        public String GetStringToString(String strData, String strBeg, String strEnd) {
            String strRetValue = "";
            try {
                int nBegIndex = strData.IndexOf(strBeg);
                if(nBegIndex == -1)
                    goto exit;
                // The search for the end marker starts just past the begin marker, so the begin
                // marker's own text can never count as the end; e.g. "<ID>7</ID>" gives begin 0
                // and end 5, so Substring(4, 1) is "7". Only the first begin marker is used.
                int nEndIndex = strData.IndexOf(strEnd, nBegIndex + strBeg.Length);
                if(nEndIndex == -1)
                    goto exit;
                if(nEndIndex <= nBegIndex)
                    goto exit;
                strRetValue = strData.Substring(nBegIndex + strBeg.Length, nEndIndex - nBegIndex - strBeg.Length);
            } catch(Exception e) {
                goto exit;
            }
        exit:
            return strRetValue;
        }

        public String[] GetStringSplit(String strData, String strSplit) {
            // RemoveEmptyEntries drops empty pieces: "a{#}{#}b" gives ["a","b"], and an empty
            // input gives an empty array.
            String[] strSplit2 = { strSplit };
            return strData.Split(strSplit2, StringSplitOptions.RemoveEmptyEntries);
        }
    };
}
