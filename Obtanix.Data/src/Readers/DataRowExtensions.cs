/*
 * Extension methods that read a DataRow cell by trying several candidate column names and can
 * parse the text into a nullable struct, falling back to a default when the cell is absent, empty
 * or unparsable.
 */
using System;
using System.Data;

namespace Obtanix.Data.Readers
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// 返回第一个找到的Key的值，如果都没有找到，返回空字符串
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string Get(this DataRow dr, params string[] keys)
        {
            if (keys != null)
            {
                // Keys are tried in order, and the first one naming an existing column wins even
                // if its cell is empty; later keys are then not consulted.
                foreach (var key in keys)
                {
                    if (dr.Table.Columns.Contains(key))
                    {
                        // A DBNull cell is not null here, but its ToString gives an empty string,
                        // so blank and missing cells both read as empty.
                        return (dr[key] ?? "").ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Passing null as the default means every failure yields null; for example,
        /// Get&lt;int&gt;(dr, "Age") on an empty cell returns null.
        /// </summary>
        public static T? Get<T>(this DataRow dr, params string[] keys) where T : struct
        {
            return Get<T>(dr, null, keys);
        }

        public static T? Get<T>(this DataRow dr, T? defaultValue, params string[] keys) where T : struct
        {
            var type = typeof(T);

            var cell = dr.Get(keys);

            if (string.IsNullOrEmpty(cell))
            {
                return defaultValue;
            }

            var result = defaultValue;
            if (type.IsEnum)
            {
                T v;
                // This overload is case-sensitive and accepts member names or numbers, so "2"
                // parses while a miss leaves result at defaultValue.
                if (Enum.TryParse<T>(cell, out v))
                {
                    result = v;
                }
            }
            else if (!type.IsValueType && !type.IsPrimitive)
            {
                return defaultValue;
            }
            else
            {
                try
                {
                    // The type's converter parses with the current culture (and reads Guids,
                    // which Convert.ChangeType cannot). Conversion errors are swallowed, so
                    // result keeps defaultValue.
                    result = (T)System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromString(cell);
                }
                catch { }
            }
            return result;
        }
    }
}
