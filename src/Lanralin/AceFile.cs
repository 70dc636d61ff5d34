using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Lanralin
{
    /// <summary>
    /// The program's files: the user's folder (application data + "Ixnelix") and the program
    /// folder (RunDir). A "dir" argument picks the base folder: null is the user's folder, a
    /// relative dir is a folder under it, a rooted dir is itself. subDir is a folder under the
    /// base; a rooted fileName is used as it is.
    /// </summary>
    public class AceFile
    {
        #region Fields

        private static readonly AceFile m_Instance = new AceFile();
        private readonly string m_UserAppData;
        private readonly string m_RunDir;

        #endregion

        protected AceFile()
        {
            m_UserAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixnelix");
            // CodeBase: the folder the program was started from, also when the runtime shadow-copies it.
            m_RunDir = Path.GetDirectoryName(new Uri(typeof(AceFile).Assembly.CodeBase).LocalPath);
        }

        public static AceFile Instance
        {
            get { return m_Instance; }
        }

        #region Folders

        /// <summary>The folder of the running program.</summary>
        public string RunDir
        {
            get { return m_RunDir; }
        }

        /// <summary>The user's folder of the program.</summary>
        public string UserAppData
        {
            get { return m_UserAppData; }
        }

        /// <summary>
        /// The program's data folder; the program keeps its data (images, Templates/Upgrade) in
        /// the user's folder, so this is UserAppData.
        /// </summary>
        public string AceAppData
        {
            get { return m_UserAppData; }
        }

        private string UserBase(string dir)
        {
            return dir == null ? m_UserAppData : Path.Combine(m_UserAppData, dir);
        }

        private string SysBase(string dir)
        {
            return dir == null ? m_RunDir : Path.Combine(m_RunDir, dir);
        }

        /// <summary>True when path lies in the program folder.</summary>
        public bool IsSysPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            return full.Equals(m_RunDir, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(m_RunDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        public void CreateUserFolder(string dir, string folder)
        {
            Directory.CreateDirectory(Path.Combine(UserBase(dir), folder ?? string.Empty));
        }

        #endregion

        #region Finding files

        public bool FileExists(string dir, string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(Path.Combine(UserBase(dir), path));
        }

        /// <summary>The file in the user's folder, else in the program folder; null if in neither.</summary>
        public string FindFile(string dir, string fileName, string subDir)
        {
            return FindUserFile(dir, fileName, subDir) ?? Existing(Path.Combine(SysBase(dir), subDir ?? string.Empty), fileName);
        }

        /// <summary>The file in the user's folder; null if it is not there.</summary>
        public string FindUserFile(string dir, string fileName, string subDir)
        {
            return Existing(Path.Combine(UserBase(dir), subDir ?? string.Empty), fileName);
        }

        private static string Existing(string folder, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            string path = Path.Combine(folder, fileName);
            return File.Exists(path) ? path : null;
        }

        /// <summary>
        /// Files of the user's folder (not of its subfolders) that match pattern, sorted by name;
        /// with includeSystem also the program folder's ones the user has no file of that name
        /// for, as FindFile finds them.
        /// </summary>
        public List<FileInfo> GetUserFiles(string dir, bool includeSystem, string subDir, string pattern)
        {
            List<FileInfo> files = new List<FileInfo>();
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(UserBase(dir), subDir ?? string.Empty));
            if (folder.Exists)
                files.AddRange(folder.GetFiles(pattern));
            DirectoryInfo sysFolder = new DirectoryInfo(Path.Combine(SysBase(dir), subDir ?? string.Empty));
            if (includeSystem && sysFolder.Exists)
            {
                foreach (FileInfo file in sysFolder.GetFiles(pattern))
                {
                    if (FindUserFile(dir, file.Name, subDir) == null)
                        files.Add(file);
                }
            }
            files.Sort(delegate(FileInfo a, FileInfo b) { return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase); });
            return files;
        }

        #endregion

        #region Reading and writing

        /// <summary>Where to write fileName in the user's folder; the folder is created.</summary>
        public string GetFilePathForWrite(string dir, string subDir, string fileName)
        {
            string path = Path.Combine(UserBase(dir), subDir ?? string.Empty, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        public bool TryDelUserFile(string dir, string path)
        {
            return TryDelUserFile(dir, null, path);
        }

        public bool TryDelUserFile(string dir, string subDir, string fileName)
        {
            string path = FindUserFile(dir, fileName, subDir);
            if (path == null)
                return false;
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteException(e, "Failed to delete {0}", path);
                return false;
            }
        }

        public bool TryReadUserXmlFile(string dir, XmlDocument doc, string fileName)
        {
            return TryReadUserXmlFile(dir, doc, null, fileName);
        }

        /// <summary>
        /// Loads the user's file into doc, or the program's copy when the user has none
        /// (FindFile); false when neither exists or it cannot be read.
        /// </summary>
        public bool TryReadUserXmlFile(string dir, XmlDocument doc, string subDir, string fileName)
        {
            string path = FindFile(dir, fileName, subDir);
            if (path == null)
                return false;
            try
            {
                doc.Load(path);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteException(e, "Failed to read {0}", path);
                return false;
            }
        }

        public bool TryWriteUserXmlFile(string dir, XmlDocument doc, string fileName)
        {
            return TryWriteUserXmlFile(dir, doc, null, fileName);
        }

        /// <summary>Saves doc in the user's folder, creating the folder; false on failure.</summary>
        public bool TryWriteUserXmlFile(string dir, XmlDocument doc, string subDir, string fileName)
        {
            try
            {
                doc.Save(GetFilePathForWrite(dir, subDir, fileName));
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteException(e, "Failed to write {0}", fileName);
                return false;
            }
        }

        #endregion
    }
}
