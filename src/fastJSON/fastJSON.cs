/*
 * Holds a small dataset-schema data type and a formatter that re-indents compact JSON text without
 * parsing it. PrettyPrint walks the characters once, tracking the nesting depth, and calls
 * AppendIndent to write Indent once for each level.
 */
namespace fastJSON
{
    using System;
    using System.Collections.Generic;
    using System.Reflection.Emit;
    using System.Runtime.Serialization;
    using System.Text;

    public sealed class DatasetSchema
    {
        public List<string> Info;
        public string Name;
    }

    internal static class Formatter
    {
        /// <summary>
        /// Three spaces per nesting level. Because this is a public static field, changing it
        /// affects all later output.
        /// </summary>
        public static string Indent = "   ";

        public static void AppendIndent(StringBuilder sb, int count)
        {
            for (; count > 0; count--)
            {
                sb.Append(Indent);
            }
        }

        /// <summary>
        /// Example: {"a":1} becomes '{', a new line, three spaces, "a" : 1, a new line and '}'.
        /// Brackets and braces open or close a line and change the depth, each comma ends a line,
        /// each colon becomes " : ", and whitespace outside strings is dropped.
        /// </summary>
        public static string PrettyPrint(string input)
        {
            StringBuilder sb = new StringBuilder();
            int depth = 0;
            int length = input.Length;
            char[] chars = input.ToCharArray();

            for (int i = 0; i < length; i++)
            {
                char c = chars[i];
                // String contents are copied as they are, including spaces and braces. After a
                // backslash the next character is taken too, so an escaped quote does not end the
                // string. The closing quote is left in c and appended by the default case. A
                // string with no closing quote runs past the end of the input and throws
                // IndexOutOfRangeException.
                if (c == '\"')
                {
                    bool exit = false;
                    while (!exit)
                    {
                        sb.Append(c);
                        c = chars[++i];
                        if (c == '\\')
                        {
                            sb.Append(c);
                            c = chars[++i];
                        }
                        else if (c == '\"')
                        {
                            exit = true;
                        }
                    }
                }

                switch (c)
                {
                    case '[':
                    case '{':
                        sb.Append(c);
                        sb.AppendLine();
                        AppendIndent(sb, ++depth);
                        break;
                    case ']':
                    case '}':
                        sb.AppendLine();
                        // Depth is not checked, so extra closing brackets make it negative, and
                        // AppendIndent then writes no indent.
                        AppendIndent(sb, --depth);
                        sb.Append(c);
                        break;
                    case ',':
                        sb.Append(c);
                        sb.AppendLine();
                        AppendIndent(sb, depth);
                        break;
                    case ':':
                        sb.Append(" : ");
                        break;
                    default:
                        if (!Char.IsWhiteSpace(c))
                            sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }
    }
}
