/*
 * Looks up text by key, either from a resource set embedded in the assembly or from tab-separated
 * .txt files loaded from a folder into two parallel static lists. LoadFile must run before
 * GetIDString: it reads every line of every .txt file, sorts the lines, and splits each one that
 * has exactly one tab into an ID and a value. GetIDString binary-searches the ID list, so it
 * relies on that sorted order.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Resources;
using System.Reflection;

namespace MLanguage
{
    /// <summary>
    /// MLang 的摘要说明
    /// </summary>
    public class MLang
    {
        /// <summary>
        /// ID ArrayList 静态对象
        /// </summary>
        static ArrayList alID;

        /// <summary>
        /// 值 ArrayList 静态对象
        /// </summary>
        static ArrayList alValue;

        /// <summary>
        /// 获取方法
        /// </summary>
        /// <param name="MLanguageName">资源关键词</param>
        /// <returns>返回对应字符串</returns>
        public static string GetMLangValue(string MLanguageName)
        {
            // A new manager is built on every call and reads the resource set
            // "MLanguage.Resource1" from this assembly, using the current UI culture; GetString
            // returns null for an unknown key.
            ResourceManager rm = new ResourceManager("MLanguage.Resource1", Assembly.GetExecutingAssembly());
            return rm.GetString(MLanguageName);
        }

        /// <summary>
        /// 加载文件的方法
        /// </summary>
        /// <param name="DirectoryPath">文件夹路径参数</param>
        /// <returns>返回作用行数</returns>
        public static int LoadFile(string DirectoryPath)
        {
            // Raw lines from all files are gathered here first, so the sort covers every file at
            // once.
            ArrayList allArray = new ArrayList();
            string[] fileList;
            string strRow = "";

            //路径分隔符改为本机的（Mono 下 "Lang\\TC" 才找得到）
            DirectoryPath = DirectoryPath.Replace('\\', Path.DirectorySeparatorChar);

            //获得文件夹下的所有文件
            if (Directory.Exists(DirectoryPath)) fileList = Directory.GetFiles(DirectoryPath); else return 0;

            //遍历
            foreach (string path in fileList)
            {
                //如果是文件
                if (System.IO.File.Exists(path))
                {
                    //不是文本文件直接跳过
                    if (System.IO.Path.GetExtension(path).ToLower() != ".txt") { continue; }
                    //读取文件
                    try
                    {
                        // Any read error ends the load with 0. The earlier lists stay in place,
                        // because they are only replaced after reading.
                        using (StreamReader reader = File.OpenText(path))
                        {
                            while ((strRow = reader.ReadLine()) != null) allArray.Add(strRow);
                        }
                    }
                    catch { return 0; }
                }
                else return 0;
            }

            //排序
            allArray.Sort();

            //开始分离
            alID = new ArrayList();
            // Both lists are rebuilt together, so the same index pairs an ID with its value.
            alValue = new ArrayList();
            // For example, "Hello\tNihao" adds ID "Hello" and value "Nihao", while a line with no
            // tab or with two tabs is dropped. Duplicate IDs are all kept.
            foreach (string row in allArray) if (row.Split('\t').Length == 2) { alID.Add(row.Split('\t')[0]); alValue.Add(row.Split('\t')[1]); }

            // Returns 1 even when no line held a pair. Returns 0 when the folder is missing or a
            // file fails.
            return 1;
        }

        /// <summary>
        /// 对方法
        /// </summary>
        /// <param name="StringID">字符串ID</param>
        /// <returns></returns>
        public static string GetIDString(string StringID)
        {
            // A missing ID makes BinarySearch negative, and an unloaded list is null. Both throw,
            // so both end up as null.
            try { return alValue[alID.BinarySearch(StringID)].ToString(); } catch { return null; }
        }

    }
}
