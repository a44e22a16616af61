using System;

namespace GLib
{
    /// <summary>
    /// 文件加载器基类: where files are read from, what the caller keeps with a load, and the
    /// callback told when it ends (error is null or empty on success).
    /// </summary>
    public class GUtFileLoaderBase
    {
        public delegate void FnLoaded(GUtFileLoaderBase loader, string error);

        // 文件所在目录 (URL)
        public string WorkingDirectory { get; set; }

        // 调用者自带的数据
        public object UserData { get; set; }

        protected FnLoaded m_OnLoaded;

        // 目录和文件名合成地址
        protected string _MakeUrl(string sFileName)
        {
            string sDirectory = WorkingDirectory ?? string.Empty;
            if (sDirectory.Length > 0 && !sDirectory.EndsWith("/"))
            {
                sDirectory += "/";
            }

            return sDirectory + sFileName;
        }
    }
}
