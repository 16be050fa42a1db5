/*
 * Reads and writes key=value lines grouped under [section] headers, keeping only the file path
 * between calls and re-reading the whole file each time. Both the read and the write go through
 * FindKey. It scans the lines once, follows which header is current, and returns the first
 * matching key line in the requested section. It also returns where a new key would go. The write
 * then replaces that line or inserts a new one, and saves the whole file again.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IniFilesHelp
{
    /// <summary>
    /// ini 配置文件读写：[section] 节下的 key=value 行，节名与键名不分大小写
    /// </summary>
    public class IniFiles
    {
        /// <summary>
        /// ini 文件路径
        /// </summary>
        string inipath;

        public IniFiles(string INIPath)
        {
            inipath = INIPath;
        }

        /// <summary>
        /// ini 文件是否存在
        /// </summary>
        /// <returns></returns>
        public bool ExistINIFile()
        {
            return File.Exists(inipath);
        }

        /// <summary>
        /// 读取键值
        /// </summary>
        /// <returns>键值；文件、节或键不存在时为 ""</returns>
        public string IniReadvalue(string Section, string Key)
        {
            if (!ExistINIFile())
                return "";
            List<string> lines = new List<string>(File.ReadAllLines(inipath));
            int end;
            int index = FindKey(lines, Section, Key, out end);
            // The value is everything after the first '=' on the line, trimmed, so "language = 1"
            // gives "1".
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 写入键值：替换节中的键或加在节末尾，节或文件不存在时新建，其余各行不变
        /// </summary>
        public void IniWritevalue(string Section, string Key, string Value)
        {
            List<string> lines = ExistINIFile() ? new List<string>(File.ReadAllLines(inipath)) : new List<string>();
            int end;
            int index = FindKey(lines, Section, Key, out end);
            if (index >= 0)
                lines[index] = Key + "=" + Value;
            else
            {
                // There is no matching header anywhere, so the section goes at the end of the file
                // and the key goes straight after it.
                if (end < 0)
                {
                    lines.Add("[" + Section + "]");
                    end = lines.Count;
                }
                // For "[a]","x=1","","[b]", end is 2, so the key is inserted before the blank line
                // and the blank line still separates the two sections.
                lines.Insert(end, Key + "=" + Value);
            }
            File.WriteAllLines(inipath, lines);
        }

        /// <summary>
        /// 查找键所在行
        /// </summary>
        /// <param name="end">节最后一个非空行之后的位置，节不存在时为 -1</param>
        /// <returns>键所在行号，不存在时为 -1</returns>
        int FindKey(List<string> lines, string Section, string Key, out int end)
        {
            bool insection = false;
            end = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                // Any bracketed line switches the current section, so keys under other headers are
                // never matched.
                if (text.StartsWith("[") && text.EndsWith("]"))
                    insection = text.Substring(1, text.Length - 2).Trim().Equals(Section, StringComparison.OrdinalIgnoreCase);
                else if (insection && text.IndexOf('=') > 0
                    && text.Substring(0, text.IndexOf('=')).Trim().Equals(Key, StringComparison.OrdinalIgnoreCase))
                    return i;
                // The matching header line itself sets end, so an empty section still gets header
                // index + 1.
                if (insection && text != "")
                    end = i + 1;
            }
            return -1;
        }
    }
}
