/*
 * Extension methods shared by the libraries: enumerating the rows and columns of a DataTable,
 * joining and cutting byte arrays, adding or replacing a dictionary entry, and the HTTP verb and
 * JSON hook types of DalsaTia.HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;

namespace ValreZo
{
    public static class ValreZoClass
    {
        public enum PostPachEnum
        {
            POST,
            PATCH,
            PUT,
            Post = POST,
            Patch = PATCH,
            post = POST,
            patch = PATCH
        }

        public static System.Net.Http.HttpMethod ToHttpMethod(PostPachEnum postPatch) =>
            postPatch == PostPachEnum.PATCH ? new System.Net.Http.HttpMethod("PATCH") : postPatch == PostPachEnum.PUT ? System.Net.Http.HttpMethod.Put : System.Net.Http.HttpMethod.Post;

        /// <summary>
        /// Takes the JSON text of a reply and returns the text to deserialize in its place.
        /// </summary>
        public delegate string JsonResultUpdater(string json);

        /// <summary>
        /// Compares the two amounts rounded to decimals places: -1, 0 or 1.
        /// </summary>
        public static int CompareTo(this double value, double other, int decimals) => Math.Round(value, decimals).CompareTo(Math.Round(other, decimals));

        /// <summary>
        /// The text with up to levels indentation units (a tab or four spaces) taken from the
        /// start of each line.
        /// </summary>
        public static string UnIndent(this string text, int levels)
        {
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                int at = 0;
                for (int level = 0; level < levels; level++)
                {
                    if (at < lines[i].Length && lines[i][at] == '\t') at++;
                    else if (lines[i].Length >= at + 4 && lines[i].Substring(at, 4) == "    ") at += 4;
                    else break;
                }
                lines[i] = lines[i].Substring(at);
            }
            return string.Join("\n", lines);
        }

        public static IEnumerable<DataRow> RowsEnumerable(this DataTable dataTable, Func<DataRow, bool> predicate = null)
        {
            IEnumerable<DataRow> rows = dataTable.Rows.Cast<DataRow>();
            return predicate == null ? rows : rows.Where(predicate);
        }

        /// <summary>
        /// Each row as a T: the columns fill T's public fields or properties in their order.
        /// </summary>
        public static IEnumerable<T> RowsEnumerable<T>(this DataTable dataTable)
        {
            // each column fills the public field or writable property of its name
            var members = dataTable.Columns.Cast<DataColumn>().Select(c => (column: c.Ordinal, member: typeof(T).GetMember(c.ColumnName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)
                .FirstOrDefault(m => m is System.Reflection.FieldInfo || m is System.Reflection.PropertyInfo p && p.CanWrite))).Where(c => c.member != null).ToArray();
            foreach (DataRow row in dataTable.Rows)
            {
                object item = Activator.CreateInstance(typeof(T));
                foreach (var (i, member) in members)
                {
                    object value = row[i] == DBNull.Value ? null : row[i];
                    if (member is System.Reflection.FieldInfo f) f.SetValue(item, value == null ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(f.FieldType) ?? f.FieldType));
                    else if (member is System.Reflection.PropertyInfo p) p.SetValue(item, value == null ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
                }
                yield return (T)item;
            }
        }

        public static bool ContentEquals(this byte[] bytes, byte[] other) => other != null && bytes.SequenceEqual(other);

        public static IEnumerable<DataColumn> ColumnsEnumerable(this DataTable dataTable, Func<DataColumn, bool> predicate = null)
        {
            IEnumerable<DataColumn> columns = dataTable.Columns.Cast<DataColumn>();
            return predicate == null ? columns : columns.Where(predicate);
        }

        /// <summary>
        /// A new array holding bytes followed by each of the others in turn.
        /// </summary>
        public static byte[] Append(this byte[] bytes, params byte[][] others)
        {
            byte[] result = new byte[bytes.Length + others.Sum(o => o.Length)];
            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            int position = bytes.Length;
            foreach (byte[] other in others)
            {
                Buffer.BlockCopy(other, 0, result, position, other.Length);
                position += other.Length;
            }
            return result;
        }

        public static bool EqualsOr(this string s, params string[] values) => values.Contains(s);

        /// <summary>
        /// The nodes of the document, depth first, that predicate accepts.
        /// </summary>
        public static IEnumerable<XmlNode> FindNodesRecursive(this XmlDocument xmlDoc, Func<XmlNode, bool> predicate)
        {
            Stack<XmlNode> stack = new Stack<XmlNode>(xmlDoc.ChildNodes.Cast<XmlNode>().Reverse());
            while (stack.Count > 0)
            {
                XmlNode node = stack.Pop();
                if (predicate(node))
                    yield return node;
                foreach (XmlNode child in node.ChildNodes.Cast<XmlNode>().Reverse())
                    stack.Push(child);
            }
        }

        /// <summary>
        /// A copy of length elements from start.
        /// </summary>
        public static T[] Slice<T>(this T[] array, int start, int length)
        {
            T[] result = new T[length];
            Array.Copy(array, start, result, 0, length);
            return result;
        }

        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

#if NETFRAMEWORK
        public static Task<int> SendAsync(this Socket socket, byte[] buffer) => socket.SendAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
#endif
    }
}
