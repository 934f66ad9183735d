namespace JSON.GTA.BasicLibrary
{
    using System;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Reads typed values from a row: a null or missing column gives null, or the default where one
    /// is given.
    /// </summary>
    public static class DataRowExtensions
    {
        public static int? ToInt32(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        public static int ToInt32(this DataRow row, string column, int defaultValue)
        {
            return row.ToInt32(column) ?? defaultValue;
        }

        public static bool ToBoolean(this DataRow row, string column, bool defaultValue)
        {
            object value = GetValue(row, column);
            return value == null ? defaultValue : Convert.ToBoolean(value);
        }

        public static byte? ToByte(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? (byte?)null : Convert.ToByte(value);
        }

        public static double? ToDouble(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? (double?)null : Convert.ToDouble(value);
        }

        public static DateTime? ToDateTime(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? (DateTime?)null : Convert.ToDateTime(value);
        }

        public static string GetString(this DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Splits the column's text; a null column gives null and an empty one an empty array.
        /// </summary>
        public static string[] GetArray(this DataRow row, string column, char separator)
        {
            string value = row.GetString(column);
            return value == null ? null : value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static object GetValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
                return null;
            return row[column];
        }
    }

    public static class ArrayExtensions
    {
        public static int[] ToInt32(this string[] values)
        {
            return values == null ? null : values.Select(int.Parse).ToArray();
        }

        /// <summary>
        /// Joins the values with the separator; a null array gives null.
        /// </summary>
        public static string ToString<T>(this T[] values, char separator)
        {
            return values == null ? null : string.Join(separator.ToString(), values);
        }
    }
}
