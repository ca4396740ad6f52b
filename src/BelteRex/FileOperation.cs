/*
 * Wraps System.IO file and directory calls so that a failure comes back as false, "", -1, 0 or the
 * current time instead of an exception. Text is read and written with Encoding.Default, the system
 * ANSI code page on .NET Framework. The request handlers read their input with GetFileData. They
 * write their result over the same path with WriteFileData. They test whether a path is an
 * existing folder with CheckObjectType.
 */
using System;
using System.IO;
using System.Text;

namespace BelteRex {
    //文件处理类
    class FileOperation {//文件操作类
        /// <summary>
        /// Returns true only when the file exists and the read succeeds; on failure strData keeps
        /// whatever the caller passed in.
        /// </summary>
        public bool GetFileData(String strPath, ref String strData) {
            Boolean bRetValue = false;
            if(false == File.Exists(strPath))
                goto exit;
            try {
                strData = File.ReadAllText(strPath, Encoding.Default);
            } catch(Exception e1) {
                goto exit;
            }
            bRetValue = true;
        exit:
            return bRetValue;
        }

        /// <summary>
        /// Without bAppend the file is created or fully replaced. With bAppend it is created if
        /// needed and the text is added at the end. Any I/O exception gives false.
        /// </summary>
        public bool WriteFileData(String strPath, String strData, bool bAppend = false) {
            Boolean bRetValue = true;
            try {
                if(bAppend)
                    File.AppendAllText(strPath, strData, Encoding.Default);
                else
                    File.WriteAllText(strPath, strData, Encoding.Default);
            } catch(Exception e) {
                bRetValue = false;
            }
            return bRetValue;
        }

        /// <summary>
        /// Returns 1 for an existing file, 2 for an existing directory, and 0 for neither or on an
        /// exception. Callers act on a folder only when the result is 2.
        /// </summary>
        public int CheckObjectType(String strPath) {
            int nRetValue = 0;

            try {
                if(File.Exists(strPath))
                    nRetValue = 1;
                else if(Directory.Exists(strPath))
                    nRetValue = 2;
            } catch(Exception e) {
            }

            return nRetValue;
        }

        public string GetFileExtension(string strFilePath) {
            string strRet = "";
            try {
                // FileInfo parses the trimmed path without needing the file to exist; Extension
                // includes the dot, e.g. "a.txt" gives ".txt", and a name with no dot gives "".
                System.IO.FileInfo fi = new System.IO.FileInfo(strFilePath.Trim());
                strRet = fi.Extension; //文件扩展名，含"."符号 
            } catch {
            }
            return strRet;
        }

        public string GetFileDirPath(string strFilePath) {
            string strRet = "";
            try {
                System.IO.FileInfo fi = new System.IO.FileInfo(strFilePath.Trim());
                // For "C:\a\b.txt" DirectoryName is "C:\a", so the result is "C:\a\".
                strRet = fi.DirectoryName + "\\"; //文件路径，返回不含文件名
            } catch {
            }
            return strRet;
        }

        public string GetFileNameFromPath(string strFilePath) {
            string strRet = "";
            try {
                System.IO.FileInfo fi = new System.IO.FileInfo(strFilePath.Trim());
                strRet = fi.Name; //文件名称，含扩展名
            } catch {
            }
            return strRet;
        }

        //获取文件的修改时间
        public System.DateTime GetFileModifyTime(string strFilePath) {
            try {
                System.IO.FileInfo fi = new System.IO.FileInfo(strFilePath.Trim());
                // On an exception, such as an invalid path, the current time is returned, so the
                // caller cannot tell a failure from a real timestamp.
                return fi.LastWriteTime;
            } catch {
                return DateTime.Now;
            }
        }

        //获取目录名，自动去掉末尾的符号"//"
        public string GetDirNameFromPath(string strFilePath) {
            string strRet;
            if(string.IsNullOrEmpty(strFilePath)) {
                strRet = "";
                goto exit;
            }

            try {
                // DirectoryInfo.Name ignores a trailing separator: "C:\a\b\" gives "b". A null or
                // empty path returns "" before this point.
                System.IO.DirectoryInfo fi = new System.IO.DirectoryInfo(strFilePath);
                strRet = fi.Name; //目录名称
                goto exit;
            } catch(Exception e1) {
                goto exit0;
            }

        exit0:
            strRet = "";

        exit:
            return strRet;
        }

        /// <summary>
        /// Success is judged by checking again that the folder exists after CreateDirectory, which
        /// also creates any missing parent folders. An exception therefore just shows up as false.
        /// </summary>
        public bool CreateDirTree(String strDirPath) {
            if(Directory.Exists(strDirPath))
                return true;
            try {
                Directory.CreateDirectory(strDirPath);
            } catch(Exception e) {
            }
            if(Directory.Exists(strDirPath))
                return true;
            else
                return false;
        }

        /// <summary>
        /// With bCover and an existing target, File.Replace puts strFrom's content in place of
        /// strTo and removes strFrom; the null argument means no backup copy is kept. Otherwise
        /// MoveTo is used, and it fails when the target already exists.
        /// </summary>
        public Boolean RenameFile(string strFrom, string strTo, bool bCover = true) {
            Boolean bRetValue = true;
            try {
                System.IO.FileInfo fi = new System.IO.FileInfo(strFrom);
                if(bCover && File.Exists(strTo))
                    File.Replace(strFrom, strTo, null);
                else
                    fi.MoveTo(strTo);
            } catch {
                bRetValue = false;
                goto exit;
            }

        exit:
            return bRetValue;
        }

        /// <summary>
        /// Deletes only files in the top level of path that match filter; subfolders and their
        /// files are left alone. A failed delete does not stop the loop, but it makes the result
        /// false.
        /// </summary>
        public bool ClearOneDirectory(string path, string filter="*") {
            bool bRetValue = true;
            try {
                //取得指定文件夹下的文件名称数组
                string[] fn = Directory.GetFiles(path,filter);
                if(fn.Length > 0) {  //如果取得的文件名称数组长度>0,也就是说目标文件夹不为空
                    foreach(string strFile in fn) { //使用枚举器读取数组中的文件名称
                        if(false == DeleteFile(strFile))    //删除文件
                            bRetValue = false;
                    }
                }
            } catch(Exception e) {
                bRetValue = false;
            }
            return bRetValue;
        }

        public long GetFileLength(string strFilePath) {
            Int64 iRetValue = -1;
            try {
                System.IO.FileInfo fi = new System.IO.FileInfo(strFilePath);

                // Reading Length on a missing file throws, so the result stays -1.
                iRetValue = fi.Length;
            } catch(Exception e) {

            }

            return iRetValue;
        }

        public bool DeleteFile(string strFilePath) {
            try {
                // File.Delete does not throw for a file that does not exist, so that case returns
                // true.
                File.Delete(strFilePath);
            } catch(Exception e) {
                return false;
            }
            return true;
        }

        public bool CreateFile(string strFilePath, string strContent = "") {
            bool bRetValue = true;
            try {
                // CreateText creates the file or overwrites an existing one and writes the content
                // as UTF-8.
                using(StreamWriter sw2 = File.CreateText(strFilePath)) {
                    sw2.Write(strContent);
                    sw2.Flush();
                    sw2.Close();
                }
            } catch {
                bRetValue = false;
            }
            return bRetValue;
        }
    }
}
