/*
 * Splits a command line into plain arguments and separator-led commands. Parse walks the text
 * once. Quoted segments, apostrophe-quoted segments and space-delimited words go to m_sArgs. A
 * separator seen with an empty word buffer cuts out the text up to the next separator, and
 * _ParseCommand turns that text into a CCommand (a name plus arguments) in m_sCmds. The argv
 * overload rebuilds one line for the string overload. ToLine and FindCommand read the lists that
 * Parse fills, and Parse never clears them, so repeated calls append.
 */
using System;
using System.Collections.Generic;

namespace GLib
{
    /// <summary>
    /// 命令行解析器
    /// 
    /// 修改的地方整理:
    /// 
    /// 1)增加了一个ToLine的方法
    /// 2)增加一个FindCommand的方法
    /// </summary>
    public class GUtCmdLineParser
    {
        // 具体指令
        public class CCommand
        {
            /// <summary>
            /// Words that followed the command name, in the order they appeared.
            /// </summary>
            public List<string> m_arArgs = new List<string>();

            // 指令
            public string m_sCommand = string.Empty;

            /// <summary>
            ///  查找指令参数
            /// </summary>
            /// <param name="arg">要查找的参数</param>
            /// <returns></returns>
            private bool FindArgument(string arg)
            {
                int pIdx = 0;
                return FindArgument(arg, ref pIdx);
            }

            /// <summary>
            /// Compares case-insensitively by lowering both sides and reports the first matching
            /// index through pIdx; when nothing matches, pIdx keeps the value it came in with.
            /// </summary>
            private bool FindArgument(string arg, ref int pIdx)
            {
                for (int i = 0; i < m_arArgs.Count; ++i)
                {
                    if (m_arArgs[i].ToLower() == arg.ToLower())
                    {
                        pIdx = i;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Joins the name and arguments with single spaces and no trailing space: name "x" with
            /// arguments "1" and "2" gives "x 1 2".
            /// </summary>
            public string ToLine()
            {
                string sLine = m_sCommand;

                for (int i = 0; i < m_arArgs.Count; ++i)
                {
                    sLine += " ";
                    sLine += m_arArgs[i];
                }

                return sLine;
            }
        };
        
        // 解析后的一般参数
        public List<string> m_sArgs = new List<string>();
        // 解析后的指令命令
        public List<CCommand> m_sCmds = new List<CCommand>();

        // 原始字符串
        public string m_sOrgString = string.Empty;

        // 指令分隔标志
        public char m_cSpChar = '-';

        // 分析一行文本
        public void Parse(string sLine, char cCmdsp)
        {
            // A null line is treated as empty, so the loop does nothing and only the separator and
            // original text are stored.
            if (sLine == null)
            {
                sLine = string.Empty;
            }

            m_cSpChar = cCmdsp;
            m_sOrgString = sLine;

            string sBuffer = string.Empty;
            int i = 0;

            if (sLine == null)
                return;

            while (i < sLine.Length)
            {
                char sCur = sLine[i];

                // 读取一个引号段
                if (sCur == '"')
                {
                    int j = 0;

                    // i continues one past the index returned through j; an empty quoted segment
                    // adds nothing.
                    string str = Utility.StringReadUntil(sLine, i+1, '"', ref j);
                    if (str != string.Empty)
                    {
                        m_sArgs.Add(str);
                    }

                    i = j;
                    ++i;
                }

                    // 读取一个撇段
                else if (sCur == '\'')
                {
                    int j = 0;

                    string str = Utility.StringReadUntilEx(sLine, i + 1, '\'', ref j);
                    if (str != string.Empty)
                    {
                        m_sArgs.Add(str);
                    }

                    i = j;
                    ++i;
                }

                    // 读取指令内容
                else if (sCur == cCmdsp && sBuffer == string.Empty)
                {
                    // Reached only when the separator begins a word, so "a-b" stays one plain
                    // argument while "-b" opens a command.
                    int j = 0;
                    string str = Utility.StringReadUntil(sLine, i+1, cCmdsp, ref j);
                    if (str != string.Empty)
                    {
                        _ParseCommand(str);
                    }

                    // Unlike the quote branches, i is set to j without stepping past it, so the
                    // character at j is examined again on the next pass and, if it is the
                    // separator, opens the next command.
                    i = j;
                }

                // 收集普通参数
                else if (sCur == ' ')
                {
                    // A space pushes the buffer only when it holds text: "a  b" gives "a" and "b".
                    if (sBuffer != string.Empty)
                    {
                        m_sArgs.Add(sBuffer);
                    }
                    sBuffer = string.Empty;

                    ++i;
                }
               
                else
                {
                    sBuffer = sBuffer + sCur;
                    ++i;
                }
            }

            // Flushes the last word, which has no trailing space to push it.
            if (sBuffer != string.Empty)
            {
                m_sArgs.Add(sBuffer);
            }
        }

        /// <summary>
        /// Rebuilds one line from the first iArgc elements and parses it; iArgc must not exceed the
        /// array length, and zero or less returns without touching any state.
        /// </summary>
        public void Parse(int iArgc, string[] cArgv, char cCmdsp)
        {
            if (iArgc <= 0)
            {
                return;
            }

            m_cSpChar = cCmdsp;
            // 合成一行
            string str = string.Empty;
            for (int i = 0; i < iArgc; i++)
            {
                // Each element needs at least one character, since its first one decides whether
                // it is a command.
                if (cArgv[i][0] == cCmdsp)
                {
                    str += cArgv[i];
                }

                else
                {
                    // Other elements are wrapped in double quotes so embedded spaces stay in one
                    // argument; nothing is put between elements.
                    str += '"';
                    str += cArgv[i];
                    str += '"';
                }
            }

            // 分析这一行
            Parse(str, cCmdsp);
        }

        /// <summary>
        ///  生成对应参数的字符串
        /// </summary>
        /// <returns></returns>
        public string ToLine()
        {
            // Every plain argument comes first, then every command prefixed by the separator, each
            // followed by a space: argument "a" and command "x" with argument "1" give "a -x 1 ",
            // trailing space kept.
            string sLine = string.Empty;

            for (int i = 0; i < m_sArgs.Count; ++i )
            {
                sLine += m_sArgs[i];
                sLine += " ";
            }

            for (int i = 0; i < m_sCmds.Count; ++i)
            {
                sLine += m_cSpChar;
                sLine += m_sCmds[i].ToLine();
                sLine += " ";
            }

            return sLine;
        }

        public CCommand FindCommand(string sCmd)
        {
            for (int i = 0; i < m_sCmds.Count; ++i)
            {
                // Exact, case-sensitive match; returns the first command with that name, or null.
                if (m_sCmds[i].m_sCommand == sCmd)
                {
                    return m_sCmds[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The first space- or comma-delimited word becomes the command name and later words become
        /// arguments; quoted segments always go to the arguments, even before a name is set.
        /// m_sOrgString is replaced with the command text.
        /// </summary>
        private void _ParseCommand(string sLine)
        {
            CCommand pCmd = new CCommand();

            m_sOrgString = sLine;

            string sBuffer = string.Empty;
            int i = 0;
            bool bCmd = true;

            while (i < sLine.Length)
            {
                char sCur = sLine[i];

                // 读取引号段
                if (sCur == '"')
                {
                    int j = 0;

                    string str = Utility.StringReadUntil(sLine, i+1, '"', ref j);
                    if (str != string.Empty)
                    {
                        pCmd.m_arArgs.Add(str);
                    }

                    i = j;
                    ++i;
                }

                    // 读取撇段
                else if (sCur == '\'')
                {
                    int j = 0;

                    string str = Utility.StringReadUntil(sLine, i + 1, '\'', ref j);
                    if (str != string.Empty)
                    {
                        pCmd.m_arArgs.Add(str);
                    }

                    i = j;
                    ++i;
                }

                    // 收集一般参数
                else if (sCur == ' ' || sCur == ',')
                {
                    if (bCmd == true)
                    {
                        pCmd.m_sCommand = sBuffer;
                        bCmd = false;
                    }
                    else
                    {
                        // Empty words are kept here: "a,,b" gives name "a" and arguments "" and
                        // "b".
                        pCmd.m_arArgs.Add(sBuffer);
                    }

                    sBuffer= string.Empty;
                }

                else
                {
                    sBuffer = sBuffer + sCur;
                }

                ++i;
            }

            if (sBuffer != string.Empty)
            {
                if (bCmd == true)
                {
                    pCmd.m_sCommand = sBuffer;
                }
                else
                {
                    pCmd.m_arArgs.Add(sBuffer);
                }
            }

            // A command is added on every call, even when no name was found.
            m_sCmds.Add(pCmd);
        }
    }
}
