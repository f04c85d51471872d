/*
 * Holds database connection settings as a process-wide cached instance that is loaded from, and
 * saved to, a settings file beside the executable. GetSetting reads the file once through the
 * replaceable ReadFromFile delegate and patches a missing server or user. When nothing can be
 * read, it creates defaults and saves them. The static constructor picks the root folder for
 * file-based databases, and GetDBDirectory derives a per-type subfolder from it, creating folders
 * as needed and keeping the result in a shared static.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Script.Serialization;

namespace AlveTix
{
    [Serializable]
    public class DBSetting : IDBSetting, IDBAccount
    {
        public const string DEFAULT_SEVERR = "LOCALHOST";

        /// <summary>
        /// Cached instance returned by GetSetting. It is assigned only there, and only while null,
        /// so it is read from disk at most once.
        /// </summary>
        protected static DBSetting Setting;


        /// <summary>
        /// SQLITE
        /// </summary>
        public  const int DBTYPE_SQLITE = 2;
        public const int DBTYPE_DAMENG = 3;

        /// <summary>
        /// MYSQL
        /// </summary>
        public const int DBTYPE_MYSQL = 0;

        /// <summary>
        /// ACCESS
        /// </summary>
        public const int DBTYPE_ACCESS = 1;
        /// <summary>
        /// 数据库类型
        /// - 默认0：mysql
        /// </summary>
        public int DBType { get; set; } = DBTYPE_MYSQL;

        private string oDBCVersion = "5.3";
        /// <summary>
        /// 是否使用SSL
        /// </summary>
        public bool IsUseSSL { get; set; } = false;
        /// <summary>
        /// 是否虚拟证书
        /// </summary>
        public bool IsUseCertificate { get; set; } = false;

        /// <summary>
        /// CA证书文件
        /// </summary>
        public string CAFile { get; set; } = string.Empty;

        /// <summary>
        /// Shared JSON serializer used by both default delegates, saveSetting and readSetting.
        /// </summary>
        private static JavaScriptSerializer serializer = new JavaScriptSerializer();
        /// <summary>
        /// 配置保存进某个文件的委托
        /// </summary>
        public static Action<DBSetting, string> SaveToFile { get; set; } = saveSetting;

        /// <summary>
        /// 某个文件读出配置的委托
        /// </summary>
        public static Func<string, DBSetting> ReadFromFile { get; set; } = readSetting;
        /// <summary>
        /// 数据库配置文件
        /// </summary>
        public static string DBSETTING_FILE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.dat");
        public static string DBSETTING_FILE_BACKUP =Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.dat.backup");
        /// <summary>
        /// A new instance targets a local server on port 3306 with fixed default credentials.
        /// GetSetting saves such an instance when no file can be read.
        /// </summary>
        public DBSetting()
        {
            this.Port = 3306;
            this.UserID = "root";
            this.PassWord = "123456";
            this.Server = "localhost";
        }

        public string Server
        {
            get;
            set;
        }

        public string OpeningDB
        {
            get;
            set;
        }
        public bool IsLogSql
        {
            get;
            set;
        }
        public int Port
        {
            get;
            set;
        }
        public string UserID
        {
            get;
            set;
        }

        public string PassWord
        {
            get;
            set;
        }

        public static DBSetting GetSetting()
        {
            // Returns the cached instance, so changes made to the file later are not picked up.
            if (Setting != null) return Setting;
            Setting = ReadFromFile(DBSETTING_FILE);
            if (Setting != null)
            {
                // An empty server or user ID resets that field to its default and also forces the
                // type back to MySQL, replacing whatever type the file held.
                if (String.IsNullOrEmpty(Setting.Server))
                {
                    Setting.Server = "localhost";
                    Setting.DBType = DBTYPE_MYSQL;
                }
                if (String.IsNullOrEmpty(Setting.UserID))
                {
                    Setting.UserID = "root";
                    Setting.DBType = DBTYPE_MYSQL;
                }
            }
            else
            {
                // File missing or unreadable: defaults are created and written at once, so the
                // next start finds a file.
                Setting = new DBSetting();
                Setting.SaveSetting();
            }
            return Setting;
        }

        /// <summary>
        /// sqlite存放主路径
        /// </summary>
        public static string DbRootDir { get; private set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DB");
        static DBSetting()
        {
            // Static field initializers run before this body, so DbRootDir already points to DB
            // under the base directory. It is kept only if that folder exists and holds at least
            // one .db file in any subfolder; otherwise a fixed machine-wide folder is used.
            if (Directory.Exists(DbRootDir) && Directory.GetFiles(DbRootDir, "*.db", SearchOption.AllDirectories).Length > 0)
                return;
            DbRootDir = @"C:\ProgramData\fmos\DB";
        }
        /// <summary>
        /// Replaces the root chosen by the static constructor. Only later GetDBDirectory calls see
        /// it, and the folder is created there on demand.
        /// </summary>
        public static void SetDbRootDir(string dir)
        { 
            DbRootDir = dir; 
        }
        /// <summary>
        /// 实际存放的路径
        /// </summary>
        static string DbDir { get; set; }
       


        public void SaveSetting()
        {
            SaveToFile(this, DBSETTING_FILE);
        }
        /// <summary>
        /// Default save delegate: writes the settings as JSON text and discards any error, so a
        /// failed save is silent.
        /// </summary>
        static void saveSetting(DBSetting model, string fileName)
        {
            try
            {
                File.WriteAllText(fileName, serializer.Serialize(model));
            }
            catch { }
        }
        /// <summary>
        /// Default read delegate: returns null when the file is absent. Otherwise it tries JSON
        /// first, then binary deserialization, and returns null when both fail.
        /// </summary>
        static DBSetting readSetting(string fileName)
        {
          
            DBSetting setting;
            if (!File.Exists(fileName))
            {
                return null;
            }
            try
            {
                setting = serializer.Deserialize<DBSetting>( File.ReadAllText(fileName));
            }
            catch
            {
                try
                {
                    MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName));
                    // The binder maps only the DBSetting type name and throws for any other, which
                    // ends in the null result below.
                    BinaryFormatter formatter = new BinaryFormatter { Binder = new DBSettingBinder() };
                    setting = formatter.Deserialize(ms) as DBSetting;
                }
                catch
                {
                    setting = null;
                }
            }
            return setting;
        }

        private sealed class DBSettingBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(DBSetting).FullName) return typeof(DBSetting);
                throw new SerializationException(typeName);
            }
        }
        /// <summary>
        /// 获取数据库存放目录
        /// - 数据库类型不同，路径不同
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns>路径</returns>
        public static string GetDBDirectory(int dbType)
        {
            //主路径不存在就创建
            if (!Directory.Exists(DbRootDir))
            {
                // Failure to create the root is ignored here, but the later CreateDirectory for
                // the subfolder is not wrapped and can throw.
                try { Directory.CreateDirectory(DbRootDir); } catch { }
            }

            //判断数据库类型，创建对应子路径
            switch (dbType)
            {
                case DBTYPE_ACCESS://ACCESS
                    DbDir = Path.Combine(DbRootDir, "AccessDb");
                    break;
                case DBTYPE_SQLITE://SQLITE
                    DbDir = Path.Combine(DbRootDir, "SqliteDb");
                    break;
                case DBTYPE_DAMENG:
                    DbDir = Path.Combine(DbRootDir, "DaMengDb");
                    break;
                // MySQL and unknown types choose no subfolder. DbDir then keeps the value from the
                // previous call, or null before any call. DbDir is shared by all instances.
                default:
                    break;
            }
            // Example: dbType 2 with root R yields R\SqliteDb, which is created if missing.
            if (!String.IsNullOrEmpty(DbDir) && !Directory.Exists(DbDir))
            {
                Directory.CreateDirectory(DbDir);
            }
            return DbDir;
        }
        /// <summary>
        /// ODBC版本
        /// </summary>
        public string ODBCVersion
        {
            get { return oDBCVersion; }
            set { oDBCVersion = value; }
        }

        /// <summary>
        /// 数据库目录
        /// - 目录跟着数据库类型
        /// </summary>
        public string DBDirectory
        {
            get
            {
                // Computed on every read, so reading this property can create folders on disk.
                return GetDBDirectory(this.DBType);

            }
        }

    }
}
