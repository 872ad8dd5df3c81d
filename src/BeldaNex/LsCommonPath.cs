/*
 * Builds the program's folder paths once, from the folder that holds the running executable, into
 * static fields the rest of the program reads.
 */
using System.IO;
using System.Windows.Forms;

namespace BeldaNex
{
    /***
     * 软件所用文件夹路径
     */
    public class LsCommonPath
    {
        /// <summary>
        /// 用户配置文件所在目录
        /// </summary>
        public static string UserConfigDir;
        /// <summary>
        /// 临时文件目录
        /// </summary>
        public static string TempDir;

        /// <summary>
        /// Runs once before first use; each path ends with a backslash, so a file name can be
        /// appended directly, as with an executable in D:\App giving D:\App\Configuration\.
        /// </summary>
        static LsCommonPath()
        {
            UserConfigDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Configuration\\";
            TempDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\System\\Temp\\";
        }
    }
}
